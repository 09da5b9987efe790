// Part of the stand-in for the XNA Framework 4: keyboard state, read from the key events of the game window.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    // Values are the Windows virtual-key codes, as in XNA.
    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32, PageUp = 33, PageDown = 34, End = 35, Home = 36,
        Left = 37, Up = 38, Right = 39, Down = 40, PrintScreen = 44, Insert = 45, Delete = 46,
        D0 = 48, D1 = 49, D2 = 50, D3 = 51, D4 = 52, D5 = 53, D6 = 54, D7 = 55, D8 = 56, D9 = 57,
        A = 65, B = 66, C = 67, D = 68, E = 69, F = 70, G = 71, H = 72, I = 73, J = 74, K = 75, L = 76, M = 77,
        N = 78, O = 79, P = 80, Q = 81, R = 82, S = 83, T = 84, U = 85, V = 86, W = 87, X = 88, Y = 89, Z = 90,
        NumPad6 = 102, NumPad7 = 103, NumPad8 = 104, F5 = 116, F6 = 117, F11 = 122, F12 = 123,
        LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163, LeftAlt = 164, RightAlt = 165,
        OemSemicolon = 186, OemComma = 188, OemPeriod = 190, OemQuotes = 222
    }

    public struct KeyboardState
    {
        readonly Keys[] pressed;

        public KeyboardState(params Keys[] keys) { pressed = (Keys[])keys.Clone(); }

        public bool IsKeyDown(Keys key) { return pressed != null && System.Array.IndexOf(pressed, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
        public Keys[] GetPressedKeys() { return pressed == null ? new Keys[0] : (Keys[])pressed.Clone(); }

        public static bool operator ==(KeyboardState a, KeyboardState b)
        {
            Keys[] x = a.GetPressedKeys(), y = b.GetPressedKeys();
            if (x.Length != y.Length) return false;
            foreach (Keys k in x) if (System.Array.IndexOf(y, k) < 0) return false;
            return true;
        }
        public static bool operator !=(KeyboardState a, KeyboardState b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is KeyboardState && this == (KeyboardState)obj; }
        public override int GetHashCode() { int h = 0; foreach (Keys k in GetPressedKeys()) h ^= (int)k * 31; return h; }
    }

    public static class Keyboard
    {
        static readonly HashSet<Keys> down = new HashSet<Keys>();
        static Control source;

        public static KeyboardState GetState()
        {
            lock (down)
            {
                Keys[] keys = new Keys[down.Count];
                down.CopyTo(keys);
                return new KeyboardState(keys);
            }
        }

        public static KeyboardState GetState(PlayerIndex playerIndex) { return GetState(); }

        // Follows the key events of the given window.
        internal static void Attach(Control control)
        {
            if (control == null || control == source) return;
            if (source != null)
            {
                source.KeyDown -= OnKeyDown;
                source.KeyUp -= OnKeyUp;
                source.LostFocus -= OnLostFocus;
            }
            source = control;
            Form form = control as Form;
            if (form != null) form.KeyPreview = true;
            control.KeyDown += OnKeyDown;
            control.KeyUp += OnKeyUp;
            control.LostFocus += OnLostFocus;
        }

        static Keys Map(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.ShiftKey: return Keys.LeftShift;
                case System.Windows.Forms.Keys.ControlKey: return Keys.LeftControl;
                case System.Windows.Forms.Keys.Menu: return Keys.LeftAlt;
                default: return (Keys)(int)e.KeyCode;
            }
        }

        static void OnKeyDown(object sender, KeyEventArgs e) { lock (down) down.Add(Map(e)); }
        static void OnKeyUp(object sender, KeyEventArgs e) { lock (down) down.Remove(Map(e)); }
        static void OnLostFocus(object sender, System.EventArgs e) { lock (down) down.Clear(); }
    }
}
