/*
 * Polls the keyboard, the mouse and four gamepad slots once per update and keeps the current and
 * previous snapshot of each. The query methods use those pairs to report held state as well as
 * single-update press and release edges. A change on any device makes it the active input mode in
 * InputBindings and resets the local player's IdleTime. The constructor hands this instance to
 * InputBindings, so every query reads the snapshots from the last Update. Mouse wheel movement is
 * also turned into whole scroll steps, at most one per update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

internal sealed class InputManager : GameComponent
{
    /// <summary>
    /// Current snapshots. The edge queries compare each one with the matching previous snapshot.
    /// </summary>
    internal KeyboardState CurrentKeyboard;
    internal MouseState CurrentMouse;
    private KeyboardState previousKeyboard;
    private MouseState previousMouse;
    /// <summary>
    /// Wheel movement not yet turned into a step. It keeps its sign and carries any remainder
    /// between updates.
    /// </summary>
    private int scrollAccumulator;
    private int scrollSteps;
    /// <summary>
    /// Indexed by PlayerIndex 0 to 3. A disconnected pad holds the default state, which reports no
    /// button down.
    /// </summary>
    internal readonly GamePadState[] GamePadStates = new GamePadState[4];
    private readonly GamePadState[] previousGamePadStates = new GamePadState[4];

    internal InputManager(Game assets) : base(assets)
    {
        InputBindings.SetState(this);
    }

    public override void Update(GameTime assets)
    {
        // Polling pauses only when the window is inactive and no session is loaded. Because the
        // return comes before the snapshots, every stored state stays as it was.
        if (!GameContext.GetGame().IsActive && !GameSession.IsLoaded)
        {
            return;
        }

        // The previous states must be copied before the new poll; otherwise both sides of each
        // pair would match and no edge could be seen.
        previousKeyboard = CurrentKeyboard;
        previousMouse = CurrentMouse;

        CurrentKeyboard = Keyboard.GetState();

        CurrentMouse = Mouse.GetState();
        if (CurrentKeyboard != previousKeyboard || CurrentMouse != previousMouse)
        {
            // A keyboard or mouse change selects keyboard and mouse, but a pad change later in the
            // same update overrides it.
            InputBindings.ActivePlayer = InputMode.KeyboardMouse;
            if (GameContext.Session != null && GameContext.Session.GetLocalPlayer() != null && Game.IsActive)
            {
                GameContext.Session.GetLocalPlayer().IdleTime = 0.0f;
            }
        }

        for (int i = 0; i <= 3; i++)
        {
            if (GamePad.GetCapabilities((PlayerIndex)i).IsConnected)
            {
                this.previousGamePadStates[i] = this.GamePadStates[i];

                GamePadStates[i] = GamePad.GetState((PlayerIndex)i);
                if (GamePadStates[i] != previousGamePadStates[i])
                {
                    // The pad index becomes the InputMode value, which GetActivePlayer casts back
                    // to a PlayerIndex.
                    InputBindings.ActivePlayer = (InputMode)i;
                    if (GameContext.Session != null && GameContext.Session.GetLocalPlayer() != null && Game.IsActive)
                    {
                        GameContext.Session.GetLocalPlayer().IdleTime = 0.0f;
                    }
                }
            }
            else
            {
                // The last state is shifted into previous before clearing, so a button held at
                // disconnect shows up once as released.
                this.previousGamePadStates[i] = this.GamePadStates[i];
                GamePadStates[i] = default(GamePadState);
            }
        }

        // The delta is previous minus current wheel value, and 120 units make one step. A 240-unit
        // jump gives step 1 now and step 1 again on the next update, because the leftover 120
        // stays in the accumulator.
        this.scrollAccumulator = this.scrollAccumulator + this.GetScrollDelta();
        // Steps reset every update, so a step is visible only on the update that produced it.
        this.scrollSteps = 0;

        if (this.scrollAccumulator >= 120)
        {
            this.scrollAccumulator = this.scrollAccumulator - 120;
            this.scrollSteps = 1;
        }

        if (this.scrollAccumulator <= -120)
        {
            this.scrollAccumulator = this.scrollAccumulator + 120;
            this.scrollSteps = -1;
        }
        base.Update(assets);
    }

    internal PlayerIndex GetActivePlayer()
    {
        // Keyboard and mouse map to PlayerIndex.One, so pad queries without an explicit index then
        // read pad one.
        if (InputBindings.ActivePlayer == InputMode.KeyboardMouse)
        {
            return PlayerIndex.One;
        }
        return (PlayerIndex)InputBindings.ActivePlayer;
    }

    internal bool WasKeyPressed(Keys assets)
    {
        // True only on the update where the key goes from up to down. Holding the key returns
        // false after that.
        if (previousKeyboard.IsKeyUp(assets))
        {
            return this.CurrentKeyboard.IsKeyDown(assets);
        }

        return false;
    }

    internal bool WasKeyReleased(Keys assets)
    {
        if (previousKeyboard.IsKeyDown(assets))
        {
            return this.CurrentKeyboard.IsKeyUp(assets);
        }

        return false;
    }

    internal bool WasMouseButtonPressed(MouseButton assets)
    {
        MouseButton button = assets;
        switch (button)
        {
            default:
                break;
            case MouseButton.XYZ_Left:
                return (this.previousMouse.LeftButton == ButtonState.Released && CurrentMouse.LeftButton == ButtonState.Pressed);
            case MouseButton.XYZ_Right:
                return (this.previousMouse.RightButton == ButtonState.Released && CurrentMouse.RightButton == ButtonState.Pressed);
            case MouseButton.XYZ_Middle:
                return (this.previousMouse.MiddleButton == ButtonState.Released && CurrentMouse.MiddleButton == ButtonState.Pressed);
        }

        // Any MouseButton value other than the three handled ones throws ArgumentException.
        throw new ArgumentException(ResourceStrings.ResolveString(474061085));
    }

    internal bool WasMouseButtonReleased(MouseButton assets)
    {
        MouseButton button = assets;
        switch (button)
        {
            default:
                break;
            case MouseButton.XYZ_Left:
                return (this.previousMouse.LeftButton == ButtonState.Pressed && CurrentMouse.LeftButton == ButtonState.Released);
            case MouseButton.XYZ_Right:
                return (this.previousMouse.RightButton == ButtonState.Pressed && CurrentMouse.RightButton == ButtonState.Released);
            case MouseButton.XYZ_Middle:
                return (this.previousMouse.MiddleButton == ButtonState.Pressed && CurrentMouse.MiddleButton == ButtonState.Released);
        }

        throw new ArgumentException(ResourceStrings.ResolveString(474061085));
    }

    internal bool WasGamePadButtonPressed(Buttons assets)
    {
        return this.WasGamePadButtonPressedBy(assets, GetActivePlayer());
    }

    internal bool WasGamePadButtonPressedBy(Buttons assets, PlayerIndex playerIndex)
    {
        // The index must be 0 to 3 to stay inside both arrays.
        if (this.previousGamePadStates[(int)playerIndex].IsButtonUp(assets))
        {
            return this.GamePadStates[(int)playerIndex].IsButtonDown(assets);
        }

        return false;
    }

    internal bool WasGamePadButtonReleased(Buttons assets)
    {
        return this.WasGamePadButtonReleasedBy(assets, GetActivePlayer());
    }

    internal bool WasGamePadButtonReleasedBy(Buttons assets, PlayerIndex playerIndex)
    {
        if (this.previousGamePadStates[(int)playerIndex].IsButtonDown(assets))
        {
            return this.GamePadStates[(int)playerIndex].IsButtonUp(assets);
        }

        return false;
    }

    internal bool IsKeyDown(Keys assets)
    {
        return this.CurrentKeyboard.IsKeyDown(assets);
    }

    internal bool IsMouseButtonDown(MouseButton assets)
    {
        MouseButton button = assets;
        switch (button)
        {
            default:
                break;
            case MouseButton.XYZ_Left:
                return this.CurrentMouse.LeftButton == ButtonState.Pressed;
            case MouseButton.XYZ_Right:
                return this.CurrentMouse.RightButton == ButtonState.Pressed;
            case MouseButton.XYZ_Middle:
                return this.CurrentMouse.MiddleButton == ButtonState.Pressed;

        }

        throw new ArgumentException(ResourceStrings.ResolveString(474061085));
    }

    internal bool IsGamePadButtonDown(Buttons assets)
    {
        return this.IsGamePadButtonDownBy(assets, GetActivePlayer());
    }

    internal bool IsGamePadButtonDownBy(Buttons assets, PlayerIndex playerIndex)
    {
        return this.GamePadStates[(int)playerIndex].IsButtonDown(assets);
    }

    internal int GetScrollWheelValue()
    {
        return this.CurrentMouse.ScrollWheelValue;
    }

    internal int GetScrollDelta()
    {
        // Positive when the wheel value fell since the last update.
        return this.previousMouse.ScrollWheelValue - this.CurrentMouse.ScrollWheelValue;
    }

    internal int GetScrollSteps()
    {
        return this.scrollSteps;
    }

    internal bool IsControlDown()
    {
        return this.CurrentKeyboard.IsKeyDown(Keys.LeftControl) || this.CurrentKeyboard.IsKeyDown(Keys.RightControl);
    }

    internal bool IsAltDown()
    {
        return this.CurrentKeyboard.IsKeyDown(Keys.LeftAlt) || this.CurrentKeyboard.IsKeyDown(Keys.RightAlt);
    }

    internal bool IsShiftDown()
    {
        return this.CurrentKeyboard.IsKeyDown(Keys.LeftShift) || this.CurrentKeyboard.IsKeyDown(Keys.RightShift);
    }

    internal PlayerIndex? GetFirstActivePlayer()
    {
        PlayerIndex? result = default(PlayerIndex?);
        // Pads are checked in index order, so the lowest index with input wins, and null means
        // none has input. Triggers are not checked, and any nonzero stick value counts.
        for (int i = 0; i <= 3; i++)
        {
            GamePadState gamePadState = this.GamePadStates[i];

            if (gamePadState.Buttons.A == ButtonState.Pressed
                || gamePadState.Buttons.B == ButtonState.Pressed
                || gamePadState.Buttons.X == ButtonState.Pressed
                || gamePadState.Buttons.Y == ButtonState.Pressed
                || gamePadState.Buttons.Back == ButtonState.Pressed
                || gamePadState.Buttons.Start == ButtonState.Pressed
                || gamePadState.Buttons.LeftShoulder == ButtonState.Pressed
                || gamePadState.Buttons.RightShoulder == ButtonState.Pressed
                || gamePadState.Buttons.LeftStick == ButtonState.Pressed
                || gamePadState.Buttons.RightStick == ButtonState.Pressed
                || gamePadState.DPad.Up == ButtonState.Pressed
                || gamePadState.DPad.Down == ButtonState.Pressed
                || gamePadState.DPad.Left == ButtonState.Pressed
                || gamePadState.DPad.Right == ButtonState.Pressed
                || gamePadState.ThumbSticks.Left.X != 0.0f
                || gamePadState.ThumbSticks.Left.Y != 0.0f
                || gamePadState.ThumbSticks.Right.X != 0.0f
                || gamePadState.ThumbSticks.Right.Y != 0.0f)
            {
                result = new PlayerIndex?((PlayerIndex)i);
                break;
            }
        }

        return result;
    }
}
