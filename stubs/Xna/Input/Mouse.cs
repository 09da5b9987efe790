// Part of the stand-in for the XNA Framework 4: mouse state, read from the mouse events of the game window.
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    public struct MouseState
    {
        int x, y, scrollWheel;
        ButtonState left, middle, right, xButton1, xButton2;

        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton,
                          ButtonState xButton1, ButtonState xButton2)
        {
            this.x = x; this.y = y; this.scrollWheel = scrollWheel;
            left = leftButton; middle = middleButton; right = rightButton;
            this.xButton1 = xButton1; this.xButton2 = xButton2;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public int ScrollWheelValue { get { return scrollWheel; } }
        public ButtonState LeftButton { get { return left; } }
        public ButtonState MiddleButton { get { return middle; } }
        public ButtonState RightButton { get { return right; } }

        public static bool operator ==(MouseState a, MouseState b)
        {
            return a.x == b.x && a.y == b.y && a.scrollWheel == b.scrollWheel && a.left == b.left && a.middle == b.middle &&
                   a.right == b.right && a.xButton1 == b.xButton1 && a.xButton2 == b.xButton2;
        }
        public static bool operator !=(MouseState a, MouseState b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is MouseState && this == (MouseState)obj; }
        public override int GetHashCode() { return x ^ (y << 12) ^ (scrollWheel << 4) ^ ((int)left << 1) ^ ((int)right << 2) ^ ((int)middle << 3); }
    }

    public static class Mouse
    {
        static readonly object sync = new object();
        static Control source;
        static int x, y, wheel;
        static MouseButtons buttons;

        // The window whose client area the positions refer to; setting it follows that window's mouse events.
        public static IntPtr WindowHandle
        {
            get { return source == null ? IntPtr.Zero : source.Handle; }
            set
            {
                Control control = Control.FromHandle(value);
                Attach(control);
                Keyboard.Attach(control);
            }
        }

        public static MouseState GetState()
        {
            lock (sync)
            {
                return new MouseState(x, y, wheel, State(MouseButtons.Left), State(MouseButtons.Middle), State(MouseButtons.Right),
                                      State(MouseButtons.XButton1), State(MouseButtons.XButton2));
            }
        }

        // Moves the cursor to a point of the window's client area.
        public static void SetPosition(int x, int y)
        {
            lock (sync)
            {
                Mouse.x = x;
                Mouse.y = y;
            }
            if (source != null && !source.IsDisposed)
                Cursor.Position = source.PointToScreen(new System.Drawing.Point(x, y));
        }

        static ButtonState State(MouseButtons b) { return (buttons & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }

        internal static void Attach(Control control)
        {
            if (control == null || control == source) return;
            if (source != null)
            {
                source.MouseMove -= OnMove;
                source.MouseDown -= OnDown;
                source.MouseUp -= OnUp;
                source.MouseWheel -= OnWheel;
            }
            source = control;
            control.MouseMove += OnMove;
            control.MouseDown += OnDown;
            control.MouseUp += OnUp;
            control.MouseWheel += OnWheel;
        }

        static void OnMove(object sender, MouseEventArgs e) { lock (sync) { x = e.X; y = e.Y; } }
        static void OnDown(object sender, MouseEventArgs e) { lock (sync) { x = e.X; y = e.Y; buttons |= e.Button; } }
        static void OnUp(object sender, MouseEventArgs e) { lock (sync) { x = e.X; y = e.Y; buttons &= ~e.Button; } }
        static void OnWheel(object sender, MouseEventArgs e) { lock (sync) wheel += e.Delta; }
    }
}
