using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Controls controller rumble in a way that works well for games that layer
/// collision, damage, bullets and other sources of rumble.  All vibration
/// requests include a duration and vibrations are eased out over that time.
/// </summary>
public sealed class VibrationManager : GameComponent
{
  /// <summary>
  /// Upper bound that motor power requests are clamped to.
  /// </summary>
  const float PowerScale = 1;

  /// <summary>
  /// Singleton.
  /// </summary>
  static VibrationManager instance;

  /// <summary>
  /// Are vibrations currently suppressed?
  /// </summary>
  bool suppressed;

  /// <summary>
  /// Per-player vibration state.
  /// </summary>
  readonly Dictionary<PlayerIndex, VibrationManager.VibrationState> states = new Dictionary<PlayerIndex, VibrationManager.VibrationState>();

  public VibrationManager(Game game)
    : base(game)
  {
    if (instance != null)
    {
      throw new InvalidOperationException(ResourceStrings.ResolveString(474054614));
    }

    instance = this;

    this.states.Add(PlayerIndex.One, new VibrationManager.VibrationState());
    this.states.Add(PlayerIndex.Two, new VibrationManager.VibrationState());
    this.states.Add(PlayerIndex.Three, new VibrationManager.VibrationState());
    this.states.Add(PlayerIndex.Four, new VibrationManager.VibrationState());
  }

  /// <summary>
  /// Request a vibration effect that fades from the specified power over
  /// the specified number of seconds.
  /// </summary>
  public static void Vibrate(
    PlayerIndex player,
    float leftMotor,
    float rightMotor,
    float durationSeconds)
  {
    if (
      (InputBindings.ActivePlayer == InputMode.KeyboardMouse && !GameSession.PlaySoundEffects) ||
      !GameContext.GetGame().IsActive)
    {
      return;
    }

    // Force into the proper range.
    leftMotor = MathHelper.Clamp(leftMotor, 0, PowerScale);
    rightMotor = MathHelper.Clamp(rightMotor, 0, PowerScale);

    // Don't do anything if vibrations are off.
    if (instance.suppressed)
    {
      return;
    }

    VibrationManager.VibrationState currentVibration = instance.states[player];
    currentVibration.leftMotor = leftMotor;
    currentVibration.rightMotor = rightMotor;
    currentVibration.duration = durationSeconds;
    currentVibration.elapsed = 0;

    // Send an initial vibration to the gamepad.
    GamePad.SetVibration(player, leftMotor, rightMotor);
  }

  /// <summary>
  /// Suppresses vibrations and stops all motors.
  /// </summary>
  public static void SuspendVibration()
  {
    instance.suppressed = true;

    for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
    {
      GamePad.SetVibration(pi, 0, 0);
    }
  }

  /// <summary>
  /// Lifts the suppression and restores the current vibrations.
  /// </summary>
  public static void ResumeVibration()
  {
    instance.suppressed = false;

    for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
    {
      VibrationManager.VibrationState vibs = instance.states[pi];
      VibrationManager.ApplyVibration(pi, vibs);
    }
  }

  public static void StopVibration()
  {
    for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
    {
      VibrationManager.VibrationState vibs = instance.states[pi];
      vibs.duration = 0;
      GamePad.SetVibration(pi, 0, 0);
    }
  }

  /// <summary>
  /// Update the component.
  /// </summary>
  public override void Update(GameTime gameTime)
  {
    if (instance.suppressed)
    {
      return;
    }

    // Slowly fade the vibration.
    float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

    for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
    {
      VibrationManager.VibrationState vibs = states[pi];

      // If this is still playing.
      if (vibs.elapsed < vibs.duration)
      {
        vibs.elapsed = Math.Min(vibs.elapsed + elapsed, vibs.duration);

        VibrationManager.ApplyVibration(pi, vibs);
      }
    }
  }

  static void ApplyVibration(PlayerIndex player, VibrationManager.VibrationState vibs)
  {
    if (vibs.elapsed >= vibs.duration)
    {
      GamePad.SetVibration(player, 0, 0);
    }
    else
    {
      var t = vibs.elapsed / vibs.duration;
      var left = vibs.leftMotor * (1 - t);
      var right = vibs.rightMotor * (1 - t);
      GamePad.SetVibration(player, left, right);
    }
  }

  /// <summary>
  /// Current playing vibrations.
  /// </summary>
  sealed class VibrationState
  {
    /// <summary>
    /// Left motor power.
    /// </summary>
    public float leftMotor;

    /// <summary>
    /// Right motor power.
    /// </summary>
    public float rightMotor;

    /// <summary>
    /// The total duration of the vibration effect.
    /// </summary>
    public float duration;

    /// <summary>
    /// The elapsed time of the vibration effect.
    /// </summary>
    public float elapsed;
  }
}
