/*
 * Maps game actions to keyboard, mouse, scroll-wheel and gamepad inputs, and answers per-frame
 * queries about them using a shared InputManager. SetState must run first: it stores the manager
 * and fills the 60-slot Bindings table with defaults. LoadBindings can then overwrite those
 * defaults from a stream, and SaveBindings writes them back. Most queries funnel into IsInputDown,
 * IsInputPressed or IsInputReleased, which test only pad buttons when ActivePlayer is a pad mode
 * and only keys, mouse and wheel when it is KeyboardMouse. UpdateInputCache records inputs held
 * while input is suspended or chat is open, so that IsInputPressed ignores them until they are let
 * go.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion Using Statements

internal static class InputBindings
{
    #region Fields
    /// <summary>
    /// The manager every query reads. It is null until SetState assigns it, so any method that
    /// touches State before then throws a NullReferenceException.
    /// </summary>
    internal static InputManager State;

    /// <summary>
    /// Indexed by binding number, and in GetBindingName by a cast InputContext. InitBindings fills
    /// every one of the 60 slots, and LoadBindings and SaveBindings each walk exactly 60, so
    /// growing the table means changing those loops as well.
    /// </summary>
    internal static ControlBinding[] Bindings = new ControlBinding[ 60 ];

    /// <summary>
    /// Chooses the input family. KeyboardMouse enables keys, mouse buttons and the wheel, and any
    /// other value enables only pad buttons. A pad value is also cast to int to pick a list in
    /// PadButtons, so it must map to 0–3 or that index throws.
    /// </summary>
    internal static InputMode ActivePlayer = InputMode.KeyboardMouse;

    /// <summary>
    /// Keys that were down while UpdateInputCache was capturing input. IsInputPressed treats a
    /// listed key as not pressed until UpdateInputCache drops it after the key is released.
    /// </summary>
    internal static List< Keys > PressedKeys = new List< Keys >();

    /// <summary>
    /// Mouse counterpart of PressedKeys. Only the left, right and middle buttons are ever added, so
    /// other buttons are never filtered.
    /// </summary>
    internal static List< MouseButton > PressedMouseButtons = new List< MouseButton >();

    /// <summary>
    /// One list per pad slot 0–3, filled and drained like PressedKeys. A button can appear several
    /// times, because UpdateInputCache adds pad buttons without a duplicate check.
    /// </summary>
    internal static List< Buttons >[] PadButtons = new List< Buttons >[]
    {   new List< Buttons >(), new List< Buttons >(), new List< Buttons >(),
        new List< Buttons >() };

    /// <summary>
    /// When true, IsInputDown answers false for every input. IsInputPressed, IsInputReleased and
    /// the helpers that call State directly do not read this flag.
    /// </summary>
    internal static bool IsSuspended;

    /// <summary>
    /// Subtracted from the raw mouse X before ScaleX is applied in GetMousePosition; the Y pair
    /// below works the same way on the vertical axis.
    /// </summary>
    internal static float OffsetX = 0;

    internal static float OffsetY = 0;

    /// <summary>
    /// Multiplier applied after the offset. With the default 1.0 and zero offsets, GetMousePosition
    /// returns the raw coordinates unchanged.
    /// </summary>
    internal static float ScaleX = 1.0F;

    internal static float ScaleY = 1.0F;
    #endregion Fields

    #region Methods
    /// <summary>
    /// Binding 2 defaults to the comma key or DPadLeft. Like the other one-line wrappers it only
    /// indexes Bindings, so its meaning follows whatever LoadBindings stored in that slot.
    /// </summary>
    internal static bool IsBinding2Down()
    {   return IsBindingDown( Bindings[ 2 ] ); }

    internal static bool IsBinding3Down()
    {   return IsBindingDown( Bindings[ 3 ] ); }

    /// <summary>
    /// Binding 17 sets a key, a pad button and a mouse button (G, RightShoulder, middle click). In
    /// keyboard mode either G or the middle button satisfies it.
    /// </summary>
    internal static bool IsBinding17Down()
    {   return IsBindingDown( Bindings[ 17 ] ); }

    /// <summary>
    /// Goes through IsInputPressed, so a G key or middle button still listed from a capture period
    /// does not count here, even though IsBinding17Down would report it.
    /// </summary>
    internal static bool IsBinding17Pressed()
    {   return IsBindingPressed( Bindings[ 17 ] ); }

    /// <summary>
    /// Release test for the same slot. It has no IsSuspended check, so a release still registers
    /// while input is suspended.
    /// </summary>
    internal static bool IsBinding17Released()
    {   return IsBindingReleased( Bindings[ 17 ] ); }

    internal static bool IsBinding27Down()
    {   return IsBindingDown( Bindings[ 27 ] ); }

    internal static bool IsBinding18Down()
    {   return IsBindingDown( Bindings[ 18 ] ); }

    internal static bool IsBinding18Pressed()
    {   return IsBindingPressed( Bindings[ 18 ] ); }

    internal static bool IsBinding18Released()
    {   return IsBindingReleased( Bindings[ 18 ] ); }

    internal static bool IsBinding28Down()
    {   return IsBindingDown( Bindings[ 28 ] ); }

    internal static bool IsBinding29Down()
    {   return IsBindingDown( Bindings[ 29 ] ); }

    internal static bool IsBinding30Down()
    {   return IsBindingDown( Bindings[ 30 ] ); }

    /// <summary>
    /// Bypasses the table and tests pad B only with no key, so in KeyboardMouse mode this is always
    /// false.
    /// </summary>
    internal static bool IsButton8192Pressed()
    {   return IsInputDown( Buttons.B, Keys.None, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding31Down()
    {   return IsBindingDown( Bindings[ 31 ] ); }

    internal static bool IsBinding32Down()
    {   return IsBindingDown( Bindings[ 32 ] ); }

    /// <summary>
    /// The Shift test goes through IsInputPressed, which returns false for a key-only input in any
    /// pad mode, so with a pad this reduces to the binding alone. A Shift held since a capture
    /// period is still in PressedKeys and does not count as held.
    /// </summary>
    internal static bool IsBinding33DownUnmodified()
    {   return IsBindingDown( Bindings[ 33 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Same Shift rule as above, but the binding is also tested through IsBindingPressed, so the
    /// binding's own key is ignored while it sits in PressedKeys.
    /// </summary>
    internal static bool IsBinding33PressedUnmodified()
    {   return IsBindingPressed( Bindings[ 33 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding4Down()
    {   return IsBindingDown( Bindings[ 4 ] ); }

    internal static bool IsBinding5Down()
    {   return IsBindingDown( Bindings[ 5 ] ); }

    internal static bool IsBinding39Down()
    {   return IsBindingDown( Bindings[ 39 ] ); }

    /// <summary>
    /// Binding 35 (PageUp or DPadUp by default) with neither Shift counted. It pairs with
    /// IsBinding35DownModified: at most one of the two is true, and together they cover every frame
    /// the binding is down.
    /// </summary>
    internal static bool IsBinding35DownUnmodified()
    {   return IsBindingDown( Bindings[ 35 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding35PressedUnmodified()
    {   return IsBindingPressed( Bindings[ 35 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding40Down()
    {   return IsBindingDown( Bindings[ 40 ] ); }

    internal static bool IsBinding41Down()
    {   return IsBindingDown( Bindings[ 41 ] ); }

    /// <summary>
    /// Pad Start or the Enter key through IsInputDown, so it honours IsSuspended and checks only
    /// the family that ActivePlayer selects.
    /// </summary>
    internal static bool IsButton16Pressed()
    {   return IsInputDown( Buttons.Start, Keys.Enter, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding37DownUnmodified()
    {   return IsBindingDown( Bindings[ 37 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding37PressedUnmodified()
    {   return IsBindingPressed( Bindings[ 37 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Binding 34 defaults to the Left arrow with BigButton as its pad button, so in pad mode
    /// neither this nor its Modified partner can be true.
    /// </summary>
    internal static bool IsBinding34DownUnmodified()
    {   return IsBindingDown( Bindings[ 34 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding36DownUnmodified()
    {   return IsBindingDown( Bindings[ 36 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding38DownUnmodified()
    {   return IsBindingDown( Bindings[ 38 ] ) &&
               !IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) &&
               !IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// The Shift checks are key-only and return false in any pad mode. So this and every other
    /// Modified variant is never true with a gamepad, and the Unmodified partner takes all of the
    /// binding's frames.
    /// </summary>
    internal static bool IsBinding33DownModified()
    {   return IsBindingDown( Bindings[ 33 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding33PressedModified()
    {   return IsBindingPressed( Bindings[ 33 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding35DownModified()
    {   return IsBindingDown( Bindings[ 35 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding35PressedModified()
    {   return IsBindingPressed( Bindings[ 35 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding37DownModified()
    {   return IsBindingDown( Bindings[ 37 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding37PressedModified()
    {   return IsBindingPressed( Bindings[ 37 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding34DownModified()
    {   return IsBindingDown( Bindings[ 34 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding36DownModified()
    {   return IsBindingDown( Bindings[ 36 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsBinding38DownModified()
    {   return IsBindingDown( Bindings[ 38 ] ) &&
               ( IsInputPressed( Buttons.BigButton, Keys.LeftShift, MouseButton.XYZ_None, 0 ) ||
               IsInputPressed( Buttons.BigButton, Keys.RightShift, MouseButton.XYZ_None, 0 ) ); }

    /// <summary>
    /// Pad A only with no key, so it is false in keyboard mode.
    /// </summary>
    internal static bool IsButton4096Pressed()
    {   return IsInputDown( Buttons.A, Keys.None, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Binding 46 has no key by default, so in keyboard mode it fires only on a positive wheel
    /// step; a pad uses RightShoulder.
    /// </summary>
    internal static bool IsBinding46Down()
    {   return IsBindingDown( Bindings[ 46 ] ); }

    internal static bool IsBinding47Down()
    {   return IsBindingDown( Bindings[ 47 ] ); }

    /// <summary>
    /// Raw scroll steps from the manager. Its sign is what IsInputDown compares against a binding's
    /// Direction: positive matches Direction 1, negative matches Direction -1.
    /// </summary>
    internal static int GetWheelDelta()
    {   return State.GetScrollSteps(); }

    /// <summary>
    /// Reads End straight from State, skipping IsSuspended, ActivePlayer and PressedKeys.
    /// IsEndKeyPressed makes the same call.
    /// </summary>
    internal static bool IsEndKeyDown()
    {   return State.WasKeyPressed( Keys.End ); }

    internal static bool IsBinding26Down()
    {   return IsBindingDown( Bindings[ 26 ] ); }

    /// <summary>
    /// held selects the test: true uses IsBindingPressed (filters captured inputs, ignores
    /// IsSuspended), false uses IsBindingDown (honours IsSuspended). Binding 13 has no key, so in
    /// keyboard mode only the left mouse button drives it.
    /// </summary>
    internal static bool IsBinding13Active( bool held )
    {   if( held ) return IsBindingPressed( Bindings[ 13 ] );
        return IsBindingDown( Bindings[ 13 ] ); }

    internal static bool IsBinding13Pressed()
    {   return IsBindingReleased( Bindings[ 13 ] ); }

    internal static bool IsBinding14Released()
    {   return IsBindingReleased( Bindings[ 14 ] ); }

    /// <summary>
    /// Same switch for binding 14, which defaults to the right mouse button or LeftTrigger.
    /// </summary>
    internal static bool IsBinding14Active( bool held )
    {   if( held ) return IsBindingPressed( Bindings[ 14 ] );
        return IsBindingDown( Bindings[ 14 ] ); }

    internal static bool IsBinding14Pressed()
    {   return IsBindingPressed( Bindings[ 14 ] ); }

    internal static bool IsBinding0Down()
    {   return IsBindingDown( Bindings[ 0 ] ); }

    /// <summary>
    /// Same switch for binding 1. Its defaults (right mouse, LeftTrigger) match slots 14 and 19, so
    /// all three react to the same input until rebound.
    /// </summary>
    internal static bool IsBinding1Active( bool held )
    {   if( held ) return IsBindingPressed( Bindings[ 1 ] );
        return IsBindingDown( Bindings[ 1 ] ); }

    /// <summary>
    /// Indexes GamePadStates by the player the manager reports, not by ActivePlayer, and returns
    /// the stick in either mode.
    /// </summary>
    internal static Vector2 GetRightThumbStick()
    {   return State.GamePadStates[ (int) GetActivePlayer() ].ThumbSticks.Right; }

    internal static bool IsBinding23Down()
    {   return IsBindingDown( Bindings[ 23 ] ); }

    internal static bool IsBinding24Down()
    {   return IsBindingDown( Bindings[ 24 ] ); }

    internal static bool IsBinding15Released()
    {   return IsBindingReleased( Bindings[ 15 ] ); }

    /// <summary>
    /// Binding 12 defaults to Space or pad A. Pressed semantics mean a Space held through chat does
    /// not trigger it after chat closes.
    /// </summary>
    internal static bool IsBinding12Pressed()
    {   return IsBindingPressed( Bindings[ 12 ] ); }

    internal static bool IsBinding20Down()
    {   return IsBindingDown( Bindings[ 20 ] ); }

    internal static bool IsBinding21Down()
    {   return IsBindingDown( Bindings[ 21 ] ); }

    internal static bool IsBinding22Down()
    {   return IsBindingDown( Bindings[ 22 ] ); }

    internal static bool IsBinding16Down()
    {   return IsBindingDown( Bindings[ 16 ] ); }

    /// <summary>
    /// Binding 7 defaults to the A key or LeftThumbstickLeft, tested through IsInputPressed like
    /// its neighbours 6, 8 and 9.
    /// </summary>
    internal static bool IsBinding7Pressed()
    {   return IsBindingPressed( Bindings[ 7 ] ); }

    internal static bool IsBinding8Pressed()
    {   return IsBindingPressed( Bindings[ 8 ] ); }

    internal static bool IsBinding7PressedAlt()
    {   return IsBindingPressed( Bindings[ 7 ] ); }

    internal static bool IsBinding8PressedAlt()
    {   return IsBindingPressed( Bindings[ 8 ] ); }

    internal static bool IsBinding6Pressed()
    {   return IsBindingPressed( Bindings[ 6 ] ); }

    internal static bool IsBinding9Pressed()
    {   return IsBindingPressed( Bindings[ 9 ] ); }

    internal static bool IsBinding6PressedAlt()
    {   return IsBindingPressed( Bindings[ 6 ] ); }

    internal static bool IsBinding9PressedAlt()
    {   return IsBindingPressed( Bindings[ 9 ] ); }

    internal static bool IsBinding10Pressed()
    {   return IsBindingPressed( Bindings[ 10 ] ); }

    /// <summary>
    /// Binding 11 defaults to LeftControl or LeftStick; the Down and Pressed forms differ in
    /// whether captured inputs and IsSuspended are honoured.
    /// </summary>
    internal static bool IsBinding11Down()
    {   return IsBindingDown( Bindings[ 11 ] ); }

    internal static bool IsBinding11Pressed()
    {   return IsBindingPressed( Bindings[ 11 ] ); }

    internal static bool IsBinding44Down()
    {   return IsBindingDown( Bindings[ 44 ] ); }

    /// <summary>
    /// Pad LeftTrigger only, through IsInputDown, so it is false in keyboard mode and while
    /// suspended.
    /// </summary>
    internal static bool IsButton8388608Pressed()
    {   return IsInputDown( Buttons.LeftTrigger, Keys.None, MouseButton.XYZ_None, 0 ); }

    internal static bool IsButton4194304Pressed()
    {   return IsInputDown( Buttons.RightTrigger, Keys.None, MouseButton.XYZ_None, 0 ); }

    internal static bool IsBinding45Down()
    {   return IsBindingDown( Bindings[ 45 ] ); }

    /// <summary>
    /// Requires that neither Control key is down, then reads M from State directly. Shift is not
    /// checked, and IsSuspended and PressedKeys are bypassed.
    /// </summary>
    internal static bool IsKey77WithoutCtrlShift()
    {   return
        !State.IsKeyDown( Keys.LeftControl ) &&
        !State.IsKeyDown( Keys.RightControl ) &&
        State.WasKeyPressed( Keys.M ); }

    internal static bool IsKey78WithoutCtrlShift()
    {   return
        !State.IsKeyDown( Keys.LeftControl ) &&
        !State.IsKeyDown( Keys.RightControl ) &&
        State.WasKeyPressed( Keys.N ); }

    /// <summary>
    /// F11 read directly from State, independent of mode, suspension and the capture lists.
    /// </summary>
    internal static bool IsKey122Down()
    {   return State.WasKeyPressed( Keys.F11 ); }

    internal static bool IsEndKeyPressed()
    {   return State.WasKeyPressed( Keys.End ); }

    internal static bool IsBinding48Pressed()
    {   return IsBindingPressed( Bindings[ 48 ] ); }

    internal static bool IsKey123Down()
    {   return State.WasKeyPressed( Keys.F12 ); }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is PrintScreen alone, or Shift held together with
    /// binding 49's key (P by default). Example: Shift down with P on the frame gives true; P
    /// without Shift gives false unless PrintScreen also reports.
    /// </summary>
    internal static bool IsBackspaceOrModifierHeld()
    {   return
            State.WasKeyPressed( Keys.PrintScreen ) ||
            ( State.IsKeyDown( Keys.LeftShift ) || State.IsKeyDown( Keys.RightShift ) )
            && State.WasKeyPressed( Bindings[ 49 ].Key ); }

    internal static bool IsBinding50Down()
    {   return IsBindingDown( Bindings[ 50 ] ); }

    internal static bool IsBinding25Down()
    {   return IsBindingDown( Bindings[ 25 ] ); }

    /// <summary>
    /// Tests C through IsInputDown and a Control key through IsInputPressed. Both are key-only, so
    /// the chord works only in keyboard mode, and a Control key still in PressedKeys blocks it.
    /// </summary>
    internal static bool IsBinding67Chord()
    {   return
            IsInputDown( Buttons.BigButton, Keys.C, MouseButton.XYZ_None, 0 ) &&
            ( IsInputPressed( Buttons.BigButton, Keys.RightControl, MouseButton.XYZ_None, 0 ) ||
            IsInputPressed( Buttons.BigButton, Keys.LeftControl, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsKey88Chord()
    {   return
            IsInputDown( Buttons.BigButton, Keys.X, MouseButton.XYZ_None, 0 ) &&
            ( IsInputPressed( Buttons.BigButton, Keys.RightControl, MouseButton.XYZ_None, 0 ) ||
            IsInputPressed( Buttons.BigButton, Keys.LeftControl, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsKey86Chord()
    {   return
            IsInputDown( Buttons.BigButton, Keys.V, MouseButton.XYZ_None, 0 ) &&
            ( IsInputPressed( Buttons.BigButton, Keys.RightControl, MouseButton.XYZ_None, 0 ) ||
            IsInputPressed( Buttons.BigButton, Keys.LeftControl, MouseButton.XYZ_None, 0 ) ); }

    internal static bool IsKey83Chord()
    {   return
            IsInputDown( Buttons.BigButton, Keys.S, MouseButton.XYZ_None, 0 ) &&
            ( IsInputPressed( Buttons.BigButton, Keys.RightControl, MouseButton.XYZ_None, 0 ) ||
            IsInputPressed( Buttons.BigButton, Keys.LeftControl, MouseButton.XYZ_None, 0 ) ); }

    /// <summary>
    /// Unpacks the four fields. In the default table only slots 46 and 47 carry a nonzero
    /// Direction.
    /// </summary>
    internal static bool IsBindingDown( ControlBinding binding )
    {   return IsInputDown( binding.Button, binding.Key, binding.MouseButton, binding.Direction ); }

    /// <summary>
    /// BigButton serves as "no pad button" and Keys.None as "no key"; a mouse value of 0 is
    /// skipped. Example: Direction 1 with GetScrollSteps() returning 2 gives true, and returning 0
    /// or -1 gives false.
    /// </summary>
    internal static bool IsInputDown
    (   Buttons button, Keys key, MouseButton mouseButton, int direction )
    {
        // Suspension silences every Down query before the mode is even considered.
        if( IsSuspended ) return false;

        if( ActivePlayer != InputMode.KeyboardMouse )
        {   if( button != Buttons.BigButton &&
                   State.WasGamePadButtonPressed( button ) )
            {   return true; }
        }

        // In pad mode the method returns here whatever the pad answered, so keys, mouse and wheel
        // are never consulted with a gamepad, and pad buttons are never consulted in keyboard
        // mode.
        if( ActivePlayer != InputMode.KeyboardMouse )
        {   return false; }

        // When a key is set, the key, mouse button and wheel are tried in turn and the method ends
        // in this branch. The code below repeats the mouse and wheel tests for key-less bindings
        // such as slots 0, 13 and 46.
        if( key != Keys.None )
        {   if( State.WasKeyPressed( key ) ||
                ( mouseButton != 0 && State.WasMouseButtonPressed( mouseButton ) ) )
            {   return true; }

            if( direction != 0 &&
                ( ( direction > 0 && State.GetScrollSteps() > 0 ) ||
                ( direction < 0 && State.GetScrollSteps() < 0 ) ) )
            {   return true; }

            return false;
        }

        if( mouseButton != 0 &&
            State.WasMouseButtonPressed( mouseButton ) )
        {   return true; }

        if( direction != 0 &&
            ( ( direction > 0 && State.GetScrollSteps() > 0 ) ||
            ( direction < 0 && State.GetScrollSteps() < 0 ) ) )
        {   return true; }

        return false;
    }

    /// <summary>
    /// Passes no Direction, so wheel-only bindings never report a release.
    /// </summary>
    internal static bool IsBindingReleased( ControlBinding binding )
    {   return IsInputReleased( binding.Button, binding.Key, binding.MouseButton ); }

    internal static bool IsInputReleased( Buttons button, Keys key, MouseButton mouseButton )
    {
        // Mirrors IsInputDown's mode split but uses the manager's release checks, and it has no
        // suspension gate.
        if( ActivePlayer != InputMode.KeyboardMouse )
        {   if( button != Buttons.BigButton &&
                State.WasGamePadButtonReleased( button ) )
            {   return true; }
        }

        if( ActivePlayer != InputMode.KeyboardMouse )
        {   return false; }

        if( key != Keys.None )
        {   if( State.WasKeyReleased( key ) ||
                ( mouseButton != 0 && State.WasMouseButtonReleased( mouseButton ) ) )
            {   return true; }

            return false;
        }

        if( mouseButton != 0 &&
            State.WasMouseButtonReleased( mouseButton ) )
        {   return true; }

        return false;
    }

    /// <summary>
    /// Unlike IsBindingDown, this reads current held state through IsKeyDown, IsMouseButtonDown and
    /// IsGamePadButtonDown, then filters out anything UpdateInputCache recorded.
    /// </summary>
    internal static bool IsBindingPressed( ControlBinding binding )
    {   return IsInputPressed( binding.Button, binding.Key, binding.MouseButton, binding.Direction ); }

    internal static bool IsInputPressed
    (   Buttons button, Keys key, MouseButton mouseButton, int direction )
    {
        if( ActivePlayer != InputMode.KeyboardMouse )
        {
            // The filter list is chosen by ActivePlayer, so a button captured on one pad is
            // filtered only while that same slot is active.
            if( button != Buttons.BigButton &&
                State.IsGamePadButtonDown( button ) &&
                !PadButtons[ (int) ActivePlayer ].Contains( button ) )
            {   return true; }
        }

        if( ActivePlayer != InputMode.KeyboardMouse )
        {   return false; }

        // Each source is checked on its own, so any one of key, mouse button or wheel is enough.
        if( key != Keys.None &&
            State.IsKeyDown( key ) &&
            !PressedKeys.Contains( key ) )
        {   return true; }

        if( mouseButton != 0 &&
            State.IsMouseButtonDown( mouseButton ) &&
            !PressedMouseButtons.Contains( mouseButton ) )
        {   return true; }

        // The wheel counts only in the binding's direction, and Direction 0 never matches.
        return
            ( direction > 0 && State.GetScrollSteps() > 0 ) ||
            ( direction < 0 && State.GetScrollSteps() < 0 );
    }

    /// <summary>
    /// Reads the manager's active pad for stick-down or DPadDown directly, regardless of
    /// ActivePlayer or IsSuspended.
    /// </summary>
    internal static bool IsShiftOrControlHeld()
    {   return
            State.WasGamePadButtonPressed( Buttons.LeftThumbstickDown ) ||
            State.WasGamePadButtonPressed( Buttons.DPadDown ); }

    /// <summary>
    /// Same direct pad read for stick-up or DPadUp.
    /// </summary>
    internal static bool IsUpOrJumpHeld()
    {   return
            State.WasGamePadButtonPressed( Buttons.LeftThumbstickUp ) ||
            State.WasGamePadButtonPressed( Buttons.DPadUp ); }

    /// <summary>
    /// Same direct pad read for stick-left or DPadLeft.
    /// </summary>
    internal static bool IsLeftOrFireHeld()
    {   return
            State.WasGamePadButtonPressed( Buttons.LeftThumbstickLeft ) ||
            State.WasGamePadButtonPressed( Buttons.DPadLeft ); }

    /// <summary>
    /// Same direct pad read for stick-right or DPadRight.
    /// </summary>
    internal static bool IsDownOrCrouchHeld()
    {   return
            State.WasGamePadButtonPressed( Buttons.LeftThumbstickRight ) ||
            State.WasGamePadButtonPressed( Buttons.DPadRight ); }

    /// <summary>
    /// Same button pair as IsShiftOrControlHeld, but for an explicit player index instead of the
    /// one the manager picks.
    /// </summary>
    internal static bool IsPadDpadUpDown( PlayerIndex player )
    {   return
            State.WasGamePadButtonPressedBy( Buttons.LeftThumbstickDown, player ) ||
            State.WasGamePadButtonPressedBy( Buttons.DPadDown, player ); }

    /// <summary>
    /// Stick-up or DPadUp for the given player.
    /// </summary>
    internal static bool IsPadDpadLeftDown( PlayerIndex player )
    {   return
            State.WasGamePadButtonPressedBy( Buttons.LeftThumbstickUp, player ) ||
            State.WasGamePadButtonPressedBy( Buttons.DPadUp, player ); }

    /// <summary>
    /// Stick-left or DPadLeft for the given player.
    /// </summary>
    internal static bool IsPadDpadRightDown( PlayerIndex player )
    {   return
            State.WasGamePadButtonPressedBy( Buttons.LeftThumbstickLeft, player ) ||
            State.WasGamePadButtonPressedBy( Buttons.DPadLeft, player ); }

    /// <summary>
    /// Stick-right or DPadRight for the given player.
    /// </summary>
    internal static bool IsPadDpadDownDown( PlayerIndex player )
    {   return
           State.WasGamePadButtonPressedBy( Buttons.LeftThumbstickRight, player ) ||
           State.WasGamePadButtonPressedBy( Buttons.DPadRight, player ); }

    /// <summary>
    /// Pad A or Enter through IsInputDown, so suspension and mode apply; IsButton4096Released makes
    /// the identical call.
    /// </summary>
    internal static bool IsButton4096Held()
    {   return
            IsInputDown( Buttons.A, Keys.Enter, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Pad A for an explicit player, read from State without the mode or suspension checks.
    /// </summary>
    internal static bool IsPadButton4096Down( PlayerIndex player )
    {   return
            State.WasGamePadButtonPressedBy( Buttons.A, player ); }

    internal static bool IsButton8192Held()
    {   return
            IsInputDown( Buttons.B, Keys.None, MouseButton.XYZ_None, 0 ); }

    internal static bool IsPadButton8192Down( PlayerIndex player )
    {   return
            State.WasGamePadButtonPressedBy( Buttons.B, player ); }

    /// <summary>
    /// Pad Start only, unlike IsButton16Pressed, which also accepts Enter.
    /// </summary>
    internal static bool IsButton16Held()
    {   return
            IsInputDown( Buttons.Start, Keys.None, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Delegates to the manager. ActivePlayer is a separate field and is not read here.
    /// </summary>
    internal static PlayerIndex GetActivePlayer()
    {   return State.GetActivePlayer(); }

    /// <summary>
    /// Wraps the same value in a nullable, so from this path the result is never null.
    /// </summary>
    internal static PlayerIndex? GetActivePlayerNullable()
    {   return State.GetActivePlayer(); }

    /// <summary>
    /// Right arrow or stick-right, or DPadRight in a second call with no key. In keyboard mode only
    /// the Right arrow can satisfy it.
    /// </summary>
    internal static bool IsFireChordHeld()
    {   return
            IsInputDown( Buttons.LeftThumbstickRight, Keys.Right, MouseButton.XYZ_None, 0 ) ||
            IsInputDown( Buttons.DPadRight, Keys.None, MouseButton.XYZ_None, 0 ); }

    internal static bool IsJumpChordHeld()
    {   return
            IsInputDown( Buttons.LeftThumbstickLeft, Keys.Left, MouseButton.XYZ_None, 0 ) ||
            IsInputDown( Buttons.DPadLeft, Keys.None, MouseButton.XYZ_None, 0 ); }

    internal static bool IsMenuChordHeld()
    {   return
            IsInputDown( Buttons.LeftThumbstickUp, Keys.Up, MouseButton.XYZ_None, 0 ) ||
            IsInputDown( Buttons.DPadUp, Keys.None, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Down arrow or stick-down, or DPadDown; the same key-then-pad pattern as the three chords
    /// above.
    /// </summary>
    internal static bool IsPauseChordHeld()
    {   return
            IsInputDown( Buttons.LeftThumbstickDown, Keys.Down, MouseButton.XYZ_None, 0 ) ||
            IsInputDown( Buttons.DPadDown, Keys.None, MouseButton.XYZ_None, 0 ); }

    internal static bool IsButton4096Released()
    {   return
            IsInputDown( Buttons.A, Keys.Enter, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Backspace read directly from State, outside mode and suspension.
    /// </summary>
    internal static bool IsBackspaceDown()
    {   return State.WasKeyPressed( Keys.Back ); }

    /// <summary>
    /// Left mouse read directly from State, so it reports even in pad mode.
    /// </summary>
    internal static bool IsMouseLeftDown()
    {   return State.WasMouseButtonPressed( MouseButton.XYZ_Left ); }

    internal static bool IsMouseRightDown()
    {   return State.WasMouseButtonPressed( MouseButton.XYZ_Right ); }

    internal static bool IsBinding51Down()
    {   return IsBindingDown( Bindings[ 51 ] ); }

    internal static bool IsBinding52Down()
    {   return IsBindingDown( Bindings[ 52 ] ); }

    internal static bool IsBinding53Down()
    {   return IsBindingDown( Bindings[ 53 ] ); }

    /// <summary>
    /// Binding 54 (X by default) only while no Control key is down. The Control test reads State
    /// directly, unlike the Shift tests above that go through IsInputPressed.
    /// </summary>
    internal static bool IsBinding54DownUnshifted()
    {   return !State.IsKeyDown( Keys.RightControl ) &&
            !State.IsKeyDown( Keys.LeftControl ) &&
            IsBindingDown( Bindings[ 54 ] ); }

    internal static bool IsBinding55DownUnshifted()
    {   return !State.IsKeyDown( Keys.RightControl ) &&
            !State.IsKeyDown( Keys.LeftControl ) &&
            IsBindingDown( Bindings[ 55 ] ); }

    internal static bool IsBinding56Down()
    {   return IsBindingDown( Bindings[ 56 ] ); }

    internal static bool IsBinding57Down()
    {   return IsBindingDown( Bindings[ 57 ] ); }

    /// <summary>
    /// Right mouse through IsInputDown, so it is false in pad mode and while suspended.
    /// </summary>
    internal static bool IsMouseRightPressed()
    {   return IsInputDown( Buttons.BigButton, Keys.None, MouseButton.XYZ_Right, 0 ); }

    internal static bool IsKey165Pressed()
    {   return IsInputDown( Buttons.BigButton, Keys.RightAlt, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Pad DPadDown only, with no key.
    /// </summary>
    internal static bool IsButton2Pressed()
    {   return IsInputDown( Buttons.DPadDown, Keys.None, MouseButton.XYZ_None, 0 ); }

    /// <summary>
    /// Bindings 58 and 59 both default to Space and are split by Control. Space alone satisfies 58
    /// and Control plus Space satisfies 59, never both in one frame. Both use BigButton, so both
    /// are false with a pad.
    /// </summary>
    internal static bool IsBinding58Pressed()
    {   return !IsInputPressed( Buttons.BigButton, Keys.LeftControl, MouseButton.XYZ_None, 0 ) &&
            !IsInputPressed( Buttons.BigButton, Keys.RightControl, MouseButton.XYZ_None, 0 ) &&
            IsBindingPressed( Bindings[ 58 ] ); }

    internal static bool IsBinding59Pressed()
    {   return
            ( IsInputPressed( Buttons.BigButton, Keys.LeftControl, MouseButton.XYZ_None, 0 ) ||
            IsInputPressed( Buttons.BigButton, Keys.RightControl, MouseButton.XYZ_None, 0 ) ) &&
            IsBindingPressed( Bindings[ 59 ] ); }
    #endregion Methods

    #region Other
    /// <summary>
    /// Assigning a manager also resets every binding to its default, so LoadBindings must come
    /// after this call or its values are overwritten.
    /// </summary>
    internal static void SetState( InputManager state )
    {   State = state;
        InitBindings(); }

    /// <summary>
    /// Call once per frame after State has fresh readings. It first drops entries whose input is no
    /// longer down, then, while capture applies, records everything that is down now.
    /// </summary>
    internal static void UpdateInputCache()
    {   for( int keyIndex = 0; keyIndex < PressedKeys.Count; ) if( !State.IsKeyDown( PressedKeys[ keyIndex ] )
        ) { PressedKeys.RemoveAt( keyIndex ); } else {   keyIndex++; }
        for( int mouseIndex = 0; mouseIndex < PressedMouseButtons.Count; ) if( !State.IsMouseButtonDown( PressedMouseButtons[ mouseIndex ] )
        ) { PressedMouseButtons.RemoveAt( mouseIndex ); } else {   mouseIndex++; }
        // Each pad list is checked against its own player index, independent of ActivePlayer.
        for( int player = 0; player <= 3; player++ )
        {   for( int buttonIndex = 0; buttonIndex < PadButtons[ player ].Count; )
            {   if( !State.IsGamePadButtonDownBy
                (   PadButtons[ player ][ buttonIndex ],
                    (PlayerIndex) player )
                ) { PadButtons[ player ].RemoveAt( buttonIndex ); } else
                {   buttonIndex++; }
            }
        }

        // Capture runs while the game is active and input is suspended, or while the local
        // player's chat is open. The null checks let this run before a session or local player
        // exists.
        if( ( GameContext.GetGame().IsActive &&
            IsSuspended ) ||
            ( GameContext.Session != null &&
            GameContext.Session.GetLocalPlayer() != null &&
            GameContext.Session.GetLocalPlayer().IsChatOpen ) )
        {   foreach( Keys key in State.CurrentKeyboard.GetPressedKeys() )
            {   if( !PressedKeys.Contains( key ) )
                {   PressedKeys.Add( key ); }
            }

            // Only left, right and middle are captured, so other mouse buttons still pass
            // IsInputPressed.
            if( !PressedMouseButtons.Contains( MouseButton.XYZ_Left ) &&
                State.IsMouseButtonDown( MouseButton.XYZ_Left ) )
            {   PressedMouseButtons.Add( MouseButton.XYZ_Left ); }

            if( !PressedMouseButtons.Contains( MouseButton.XYZ_Right ) &&
                State.IsMouseButtonDown( MouseButton.XYZ_Right ) )
            {   PressedMouseButtons.Add( MouseButton.XYZ_Right ); }

            if( !PressedMouseButtons.Contains( MouseButton.XYZ_Middle ) &&
                State.IsMouseButtonDown( MouseButton.XYZ_Middle ) )
            {   PressedMouseButtons.Add( MouseButton.XYZ_Middle ); }

            // Pad buttons are added without a Contains check, so a button held across several
            // capture frames is listed several times. The removal loop above drops every copy once
            // the button is up.
            for( int player = 0; player <= 3; player++ )
            {   GamePadState padState = State.GamePadStates[ player ];

                if( padState.Buttons.A == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.A ); }

                if( padState.Buttons.B == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.B ); }

                if( padState.Buttons.Back == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.Back ); }

                if( padState.Buttons.BigButton == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.BigButton ); }

                if( padState.Buttons.LeftShoulder == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.LeftShoulder ); }

                if( padState.Buttons.LeftStick == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.LeftStick ); }

                if( padState.Buttons.RightShoulder == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.RightShoulder ); }

                if( padState.Buttons.RightStick == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.RightStick ); }

                if( padState.Buttons.Start == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.Start ); }

                if( padState.Buttons.X == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.X ); }

                if( padState.Buttons.Y == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.Y ); }

                if( padState.DPad.Down == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.DPadDown ); }

                if( padState.DPad.Left == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.DPadLeft ); }

                if( padState.DPad.Right == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.DPadRight ); }

                if( padState.DPad.Up == ButtonState.Pressed )
                {   PadButtons[ player ].Add( Buttons.DPadUp ); }

                // Triggers are read through IsButtonDown because the pad's Buttons group has no
                // trigger fields.
                if( padState.IsButtonDown( Buttons.LeftTrigger ) )
                {   PadButtons[ player ].Add( Buttons.LeftTrigger ); }

                if( padState.IsButtonDown( Buttons.RightTrigger ) )
                {   PadButtons[ player ].Add( Buttons.RightTrigger ); }
            }
        }
    }

    /// <summary>
    /// Writes defaults into all 60 slots; this is the only place Action is set.
    /// </summary>
    internal static void InitBindings()
    {   Bindings[ 2 ] = new ControlBinding
        {   Key = Keys.OemComma,
            Button = Buttons.DPadLeft,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 3 ] = new ControlBinding
        {   Key = Keys.OemPeriod,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 4 ] = new ControlBinding
        {   Key = Keys.Delete,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 5 ] = new ControlBinding
        {   Key = Keys.Insert,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 6 ] = new ControlBinding
        {   Key = Keys.W,
            Button = Buttons.LeftThumbstickUp,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 7 ] = new ControlBinding
        {   Key = Keys.A,
            Button = Buttons.LeftThumbstickLeft,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 8 ] = new ControlBinding
        {   Key = Keys.D,
            Button = Buttons.LeftThumbstickRight,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 9 ] = new ControlBinding
        {   Key = Keys.S,
            Button = Buttons.LeftThumbstickDown,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 10 ] = new ControlBinding
        {   Key = Keys.LeftShift,
            Button = Buttons.LeftShoulder,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 11 ] = new ControlBinding
        {   Key = Keys.LeftControl,
            Button = Buttons.LeftStick,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 12 ] = new ControlBinding
        {   Key = Keys.Space,
            Button = Buttons.A,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 17 ] = new ControlBinding
        {   Key = Keys.G,
            Button = Buttons.RightShoulder,
            MouseButton = MouseButton.XYZ_Middle,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 18 ] = new ControlBinding
        {   Key = Keys.V,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        // Binding 13 has no key, so in keyboard mode it answers only to the left mouse button, and
        // GetBindingName shows the mouse label.
        Bindings[ 13 ] = new ControlBinding
        {   Key = Keys.None,
            Button = Buttons.RightTrigger,
            MouseButton = MouseButton.XYZ_Left,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 14 ] = new ControlBinding
        {   Key = Keys.None,
            Button = Buttons.LeftTrigger,
            MouseButton = MouseButton.XYZ_Right,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 16 ] = new ControlBinding
        {   Key = Keys.F,
            Button = Buttons.RightStick,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        // Slots 1, 14 and 19 share right mouse and LeftTrigger, and slots 0 and 13 share left
        // mouse and RightTrigger.
        Bindings[ 19 ] = new ControlBinding
        {   Key = Keys.None,
            Button = Buttons.LeftTrigger,
            MouseButton = MouseButton.XYZ_Right,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 0 ] = new ControlBinding
        {   Key = Keys.None,
            Button = Buttons.RightTrigger,
            MouseButton = MouseButton.XYZ_Left,
            Action = EventIds.XYZ_Build };

        Bindings[ 1 ] = new ControlBinding
        {   Key = Keys.None,
            Button = Buttons.LeftTrigger,
            MouseButton = MouseButton.XYZ_Right,
            Action = EventIds.XYZ_Build };

        Bindings[ 15 ] = new ControlBinding
        {   Key = Keys.R,
            Button = Buttons.X,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 20 ] = new ControlBinding
        {   Key = Keys.D1,
            Button = Buttons.DPadLeft,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 21 ] = new ControlBinding
        {   Key = Keys.D2,
            Button = Buttons.DPadUp,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 22 ] = new ControlBinding
        {   Key = Keys.D3,
            Button = Buttons.DPadRight,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 23 ] = new ControlBinding
        {   Key = Keys.Q,
            Button = Buttons.Y,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        // Slots 23 and 24 share Q and pad Y and differ only in Action.
        Bindings[ 24 ] = new ControlBinding
        {   Key = Keys.Q,
            Button = Buttons.Y,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 25 ] = new ControlBinding
        {   Key = Keys.D4,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 26 ] = new ControlBinding
        {   Key = Keys.B,
            Button = Buttons.B,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 27 ] = new ControlBinding
        {   Key = Keys.E,
            Button = Buttons.X,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 28 ] = new ControlBinding
        {   Key = Keys.Tab,
            Button = Buttons.Y,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 29 ] = new ControlBinding
        {   Key = Keys.I,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 30 ] = new ControlBinding
        {   Key = Keys.R,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 31 ] = new ControlBinding
        {   Key = Keys.T,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 32 ] = new ControlBinding
        {   Key = Keys.Y,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 33 ] = new ControlBinding
        {   Key = Keys.Right,
            Button = Buttons.DPadRight,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 35 ] = new ControlBinding
        {   Key = Keys.PageUp,
            Button = Buttons.DPadUp,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 37 ] = new ControlBinding
        {   Key = Keys.Up,
            Button = Buttons.DPadDown,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 34 ] = new ControlBinding
        {   Key = Keys.Left,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 36 ] = new ControlBinding
        {   Key = Keys.PageDown,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 38 ] = new ControlBinding
        {   Key = Keys.Down,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 39 ] = new ControlBinding
        {   Key = Keys.F5,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 40 ] = new ControlBinding
        {   Key = Keys.PageUp,
            Button = Buttons.DPadUp,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 41 ] = new ControlBinding
        {   Key = Keys.PageDown,
            Button = Buttons.DPadDown,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 42 ] = new ControlBinding
        {   Key = Keys.LeftControl,
            Button = Buttons.X,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 43 ] = new ControlBinding
        {   Key = Keys.RightControl,
            Button = Buttons.X,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 44 ] = new ControlBinding
        {   Key = Keys.E,
            Button = Buttons.X,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 45 ] = new ControlBinding
        {   Key = Keys.Enter,
            Button = Buttons.A,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        // Wheel-only in keyboard mode. With no key, IsInputDown matches only when GetScrollSteps()
        // is positive, and GetBindingName shows the wheel-up text.
        Bindings[ 46 ] = new ControlBinding
        {   Key = Keys.None,
            Button = Buttons.RightShoulder,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = 1 };

        // Mirror of slot 46: a negative scroll step, or LeftShoulder on a pad.
        Bindings[ 47 ] = new ControlBinding
        {   Key = Keys.None,
            Button = Buttons.LeftShoulder,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = -1 };

        Bindings[ 48 ] = new ControlBinding
        {   Key = Keys.Tab,
            Button = Buttons.Back,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        // IsBackspaceOrModifierHeld reads this slot's Key directly rather than through
        // IsBindingDown.
        Bindings[ 49 ] = new ControlBinding
        {   Key = Keys.P,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Menu };

        Bindings[ 50 ] = new ControlBinding
        {   Key = Keys.H,
            Button = Buttons.RightStick,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build };

        Bindings[ 51 ] = new ControlBinding
        {   Key = Keys.Right,
            Button = Buttons.RightShoulder,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 52 ] = new ControlBinding
        {   Key = Keys.Left,
            Button = Buttons.LeftShoulder,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 53 ] = new ControlBinding
        {   Key = Keys.Back,
            Button = Buttons.A,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Shoot };

        Bindings[ 54 ] = new ControlBinding
        {   Key = Keys.X,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = 0 };

        Bindings[ 55 ] = new ControlBinding
        {   Key = Keys.Z,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = 0 };

        Bindings[ 56 ] = new ControlBinding
        {   Key = Keys.OemSemicolon,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = 0 };

        Bindings[ 57 ] = new ControlBinding
        {   Key = Keys.OemQuotes,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = 0 };

        // Same key as slot 59; the query methods tell them apart by whether Control is held.
        Bindings[ 58 ] = new ControlBinding
        {   Key = Keys.Space,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = 0 };

        Bindings[ 59 ] = new ControlBinding
        {   Key = Keys.Space,
            Button = Buttons.BigButton,
            MouseButton = MouseButton.XYZ_None,
            Action = EventIds.XYZ_Build,
            Direction = 0 };
    }

    /// <summary>
    /// In keyboard mode it returns the first that applies: the key name, the wheel-up text, the
    /// wheel-down text, a mouse label plus a suffix, or a fallback. In pad mode it always returns
    /// the button's enum name, so a BigButton slot shows that name. The context is cast straight to
    /// a slot index, so its value must be below 60.
    /// </summary>
    internal static string GetBindingName( InputContext context )
    {   if( ActivePlayer == InputMode.KeyboardMouse )
        {   if( Bindings[ (int) context ].Key != Keys.None )
            {   return Bindings[ (int) context ].Key.ToString(); }

            if( Bindings[ (int) context ].Direction > 0 )
            {   return ResourceStrings2.cli(); }

            if( Bindings[ (int) context ].Direction < 0 )
            {   return ResourceStrings2.clj(); }

            // The mouse button's numeric value indexes the label table. For example, slot 13 in
            // keyboard mode gives the left-button label followed by the clg() text.
            if( Bindings[ (int) context ].MouseButton != 0 )
            {   return CategoryLabels.MouseButtonLabels[ (int) Bindings[ (int) context ].MouseButton ] + ResourceStrings2.clg(); }

            return ResourceStrings2.cnf();
        }

        return Bindings[ (int) context ].Button.ToString();
    }

    /// <summary>
    /// Slots that the given version predates are skipped and keep their InitBindings values.
    /// Example: version 12 reads 46 and 47 but skips 54–59, and version 10 also skips 46 and 47. A
    /// failed parse throws out of the loop, leaving earlier slots loaded and later ones at their
    /// previous values.
    /// </summary>
    internal static void LoadBindings
    (   StreamReader reader, int version,
        System.Globalization.CultureInfo culture )
    {   for( int index = 0; index < 60; index++ )
        {   if( version < 11 &&
                ( index == 46 || index == 47 ) )
            {   continue; }

            if( version < 13 &&
                ( index == 54 || index == 55 ||
                index == 56 || index == 57 ) )
            {   continue; }

            if( version < 21 &&
                ( index == 58 || index == 59 ) )
            {   continue; }

            // Load is called on the array element itself, so the struct is updated in place;
            // copying it into a local first would discard the change.
            Bindings[ index ].Load( reader, version, culture ); }
    }

    /// <summary>
    /// Writes all 60 slots at four lines each, regardless of version. The version LoadBindings
    /// gates on is not written here.
    /// </summary>
    internal static void SaveBindings( StreamWriter writer )
    {   for( int index = 0; index < 60; index++ )
        {   Bindings[ index ].Save( writer ); }
    }

    /// <summary>
    /// Returns false for Grenade, Melee, Fire, Aim and Reload, and true for every other context.
    /// </summary>
    internal static bool IsContextActive( InputContext context )
    {   if( context == InputContext.Grenade ||
            context == InputContext.Melee ||

            context == InputContext.Fire ||
            context == InputContext.Aim ||
            context == InputContext.Reload )
        {   return false; }

        return true;
    }

    /// <summary>
    /// Like GetRightThumbStick, it indexes by the manager's active player and ignores ActivePlayer.
    /// </summary>
    internal static Vector2 GetLeftThumbStick()
    {   return State.GamePadStates[ (int) State.GetActivePlayer() ].ThumbSticks.Left; }

    /// <summary>
    /// Subtracts the offset, scales, then truncates toward zero. Example: X 500, OffsetX 100 and
    /// ScaleX 0.5 give (500 − 100) × 0.5 = 200, while a result of −0.5 becomes 0.
    /// </summary>
    internal static Point GetMousePosition()
    {   return
        new Point
        (   (int) ( ( State.CurrentMouse.X - OffsetX ) * ScaleX ),
            (int) ( ( State.CurrentMouse.Y - OffsetY ) * ScaleY ) ); }
    #endregion Other
    #region Nested Types
    /// <summary>
    /// Holds one action's inputs: a key, a pad button, a mouse button and a wheel direction, any of
    /// which may be unset. Action is kept only in memory, since Load and Save skip it, so it always
    /// comes from InitBindings.
    /// </summary>
    internal struct ControlBinding
    {   internal Keys Key;

        internal Buttons Button;

        internal MouseButton MouseButton;

        /// <summary>
        /// Sign selects wheel up (positive) or down (negative); 0 means the wheel is not used.
        /// </summary>
        internal int Direction;

        internal EventIds Action;

        /// <summary>
        /// Reads one integer per line in the order Key, Button, MouseButton, Direction. Files older
        /// than version 11 have no Direction line, so it becomes 0. Values are cast without range
        /// checks, and a missing line makes int.Parse throw.
        /// </summary>
        internal void Load
        (   StreamReader reader, int version,
            System.Globalization.CultureInfo culture )
        {   Key = (Keys)
                int.Parse( reader.ReadLine(), culture );
            Button = (Buttons)
                int.Parse( reader.ReadLine(), culture );
            MouseButton = (MouseButton)
                int.Parse( reader.ReadLine(), culture );
            Direction =
                version < 11 ? 0 : int.Parse( reader.ReadLine(), culture ); }

        /// <summary>
        /// Writes the same field order that Load reads, always including Direction, in invariant
        /// culture, so any later load must pass a version of 11 or above to read the fourth line.
        /// </summary>
        internal void Save( StreamWriter writer )
        {   writer.WriteLine
            (   ( (int) Key ).ToString(
                System.Globalization.CultureInfo.InvariantCulture ) );
            writer.WriteLine
            (   ( (int) Button ).ToString(
                System.Globalization.CultureInfo.InvariantCulture ) );
            writer.WriteLine
            (   ( (int) MouseButton ).ToString(
                System.Globalization.CultureInfo.InvariantCulture ) );
            writer.WriteLine
            (   Direction.ToString(
                System.Globalization.CultureInfo.InvariantCulture ) ); }
    }
    #endregion Nested Types
}
