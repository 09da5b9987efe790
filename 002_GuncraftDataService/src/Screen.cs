/*
 * Provides the base for a screen that a ScreenManager updates, draws and removes. Update records
 * whether another screen has focus and moves transitionPosition between 1 (fully off) and 0 (fully
 * on) through UpdateTransition, setting the transition state from its result. ExitScreen either
 * removes the screen at once or marks it exiting, so later Updates fade it off before removal.
 * SetScreenManager must be called before Update or ExitScreen reach a removal, since the manager
 * starts null.
 */
using System;

internal abstract class Screen
{
	private RoundOption transitionState;
	private bool isExiting;
	private bool isPopup;
	private bool otherScreenHasFocus;
	private ScreenManager screenManager = null;
	private System.Nullable<Microsoft.Xna.Framework.PlayerIndex> controllingPlayer = null;
	private TimeSpan transitionOnTime = TimeSpan.Zero, transitionOffTime = TimeSpan.Zero;
	/// <summary>
	/// Starts at 1, the fully off end, so a new screen fades in from hidden.
	/// </summary>
	private float transitionPosition = 1f;

	protected Screen ( )
	{
	}

	protected internal bool IsActive ()
	{
		return CanAcceptInput();
	}

	protected internal TimeSpan GetTransitionOnTime ()
	{
		return transitionOnTime;
	}

	protected void SetTransitionOnTime ( TimeSpan value )
	{
		transitionOnTime = value;
	}

	protected internal TimeSpan GetTransitionOffTime ()
	{
		return transitionOffTime;
	}

	protected void SetTransitionOffTime ( TimeSpan value )
	{
		transitionOffTime = value;
	}

	protected internal float GetTransitionPosition ()
	{
		return transitionPosition;
	}

	protected void SetTransitionPosition ( float value )
	{
		transitionPosition = value;
	}

	protected internal RoundOption GetTransitionState ()
	{
		return transitionState;
	}

	protected void SetTransitionState ( RoundOption value )
	{
		transitionState = value;
	}

	protected internal bool IsPopup ()
	{
		return isPopup;
	}

	protected void SetPopup ( bool value )
	{
		isPopup = value;
	}

	protected internal bool IsExiting ()
	{
		return isExiting;
	}

	internal void SetExiting ( bool value )
	{
		isExiting = value;
	}

	internal bool CanAcceptInput ( )
	{
		// Uses the focus flag from the most recent Update. Input is refused during fade-off, while
		// hidden, and whenever another screen has focus.
		return otherScreenHasFocus ? false : ((transitionState == RoundOption.TransitionOn) || transitionState == RoundOption.ShownCompletely);
	}

	protected internal ScreenManager GetScreenManager ()
	{
		return screenManager;
	}

	internal void SetScreenManager ( ScreenManager value )
	{
		screenManager = value;
	}

	protected internal System.Nullable<Microsoft.Xna.Framework.PlayerIndex> GetControllingPlayer ()
	{
		return controllingPlayer;
	}

	internal void SetControllingPlayer ( System.Nullable<Microsoft.Xna.Framework.PlayerIndex> value )
	{
		controllingPlayer = value;
	}

	internal virtual void LoadContent ()
	{
	}

	internal virtual void UnloadContent ()
	{
	}

	internal virtual void Update ( Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen )
	{
		this.otherScreenHasFocus = otherScreenHasFocus;

		if (isExiting) {
			// If the screen is going away to die, it should transition off
			transitionState = RoundOption.TransitionOff;

			// An exiting screen fades off even if it is covered, and it is removed on the Update
			// where the position reaches 1.
			if (!UpdateTransition( gameTime, transitionOffTime, 1 )) {
				// When the transition finishes, remove the screen
				GetScreenManager().RemoveScreen( this );
			}
		} else {
			if (coveredByOtherScreen) {
				// If the screen is covered by another, it should transition off
				if (UpdateTransition( gameTime, transitionOffTime, 1 )) {
					// Still busy transitioning
					transitionState = RoundOption.TransitionOff;
				} else {
					// Transition finished
					transitionState = RoundOption.Hidden;
				}
			} else {
				// Otherwise the screen should transition on and become active
				if (UpdateTransition( gameTime, transitionOnTime, -1 )) {
					// Still busy transitioning
					transitionState = RoundOption.TransitionOn;
				} else {
					// Transition finished
					transitionState = RoundOption.ShownCompletely;
				}
			}
		}
	}

	/// <summary>
	/// Moves the position toward 0 for direction -1 or toward 1 for direction 1, and returns true
	/// while the end has not been reached.
	/// </summary>
	private bool UpdateTransition ( Microsoft.Xna.Framework.GameTime gameTime, TimeSpan transition_time, int direction )
	{
		float transitionDelta;

		if (transition_time == TimeSpan.Zero) {
			// A zero duration jumps a full step, which finishes in one Update and avoids dividing
			// by zero.
			transitionDelta = 1f;
		} else {
			// Example: a 500 ms transition with 16 ms frames adds 0.032 per frame, so going from 1
			// to 0 takes 32 frames.
			transitionDelta = (float) (gameTime.ElapsedGameTime.TotalMilliseconds / transition_time.TotalMilliseconds);
		}

		transitionPosition += transitionDelta * direction;

		// Did we reach the end of the transition?
		if (((direction < 0) && (transitionPosition <= 0)) || ((direction > 0) && (transitionPosition >= 1))) {
			// Clamps any overshoot; for example, 0.98 plus 0.032 becomes 1.
			transitionPosition = Microsoft.Xna.Framework.MathHelper.Clamp( transitionPosition, 0f, 1f );

			return false;
		}

		// Otherwise we are still busy transitioning
		return true;
	}

	internal virtual void HandleInput ( InputSnapshot input )
	{
	}

	internal virtual void Draw3 ( Microsoft.Xna.Framework.GameTime gameTime )
	{
	}

	internal void ExitScreen ()
	{
		// With no fade-off time the screen is removed right away and never enters the exiting
		// state.
		if (GetTransitionOffTime() == TimeSpan.Zero) {
			GetScreenManager().RemoveScreen( this );
		} else {
			isExiting = true;
		}
	}

	internal bool ContainsPoint ( Microsoft.Xna.Framework.Rectangle bounds, Microsoft.Xna.Framework.Point position )
	{
		// Both edges are inclusive, so a point at bounds.Right (X plus Width) counts as inside.
		return (position.X >= bounds.Left) && (position.X <= bounds.Right) && (position.Y >= bounds.Top) && (position.Y <= bounds.Bottom)
			? true : false;
	}

	internal virtual void Activate ()
	{
	}

	internal virtual void ResetFocus ()
	{
	}

	internal virtual void OnDispose ()
	{
	}

	internal virtual void Deactivate ()
	{
	}
}
