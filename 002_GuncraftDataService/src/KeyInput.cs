/// <summary>
/// Routes keyboard messages from the WinForms message loop to two static subscriber lists. A single
/// KeyMessageFilter is created and registered in the static constructor, so delivery starts the
/// first time the class is touched. Key-down messages go to key handlers as a Keys value, and
/// character messages go to char handlers as a char. Each key-down is also passed to
/// TranslateMessage, so the system can post the matching character message, which the same filter
/// then picks up. UnregisterMessageFilter and RegisterMessageFilter remove and re-add that one
/// shared instance, while subscribers stay in place.
/// </summary>
internal sealed class KeyInput
{
    /// <summary>
    /// Null while nothing is subscribed; otherwise a multicast delegate invoked once per character
    /// message.
    /// </summary>
    private static System.Action<char> charHandlers;

    private static System.Action<System.Windows.Forms.Keys> keyHandlers;

    private static KeyInput.KeyMessageFilter filter;
    static KeyInput()
    {
        KeyInput.filter = new KeyInput.KeyMessageFilter();
        KeyInput.RegisterMessageFilter();
    }
    public static void AddCharHandler(System.Action<char> handler)
    {
        // Lock-free update: the combined delegate is built from a snapshot and stored only if the
        // field still holds that snapshot. If another thread changed it first, CompareExchange
        // returns the newer value and the loop retries with it.
        System.Action<char> action = KeyInput.charHandlers;
        System.Action<char> action2;
        do
        {
            action2 = action;
            System.Action<char> value = (System.Action<char>)System.Delegate.Combine(action2, handler);
            action = System.Threading.Interlocked.CompareExchange<System.Action<char>>(ref KeyInput.charHandlers, value, action2);
        }
        while ((object)action != (object)action2);
    }
    public static void RemoveCharHandler(System.Action<char> handler)
    {
        System.Action<char> action = KeyInput.charHandlers;
        System.Action<char> action2;
        do
        {
            action2 = action;
            // Delegate.Remove drops the last matching occurrence and leaves the list unchanged if
            // the handler is absent. It yields null once the last handler is gone, which the null
            // checks in PreFilterMessage rely on.
            System.Action<char> value = (System.Action<char>)System.Delegate.Remove(action2, handler);
            action = System.Threading.Interlocked.CompareExchange<System.Action<char>>(ref KeyInput.charHandlers, value, action2);
        }
        while ((object)action != (object)action2);
    }
    public static void AddKeyHandler(System.Action<System.Windows.Forms.Keys> handler)
    {
        System.Action<System.Windows.Forms.Keys> action = KeyInput.keyHandlers;
        System.Action<System.Windows.Forms.Keys> action2;
        do
        {
            action2 = action;
            System.Action<System.Windows.Forms.Keys> value = (System.Action<System.Windows.Forms.Keys>)System.Delegate.Combine(action2, handler);
            action = System.Threading.Interlocked.CompareExchange<System.Action<System.Windows.Forms.Keys>>(ref KeyInput.keyHandlers, value, action2);
        }
        while ((object)action != (object)action2);
    }
    public static void RemoveKeyHandler(System.Action<System.Windows.Forms.Keys> handler)
    {
        System.Action<System.Windows.Forms.Keys> action = KeyInput.keyHandlers;
        System.Action<System.Windows.Forms.Keys> action2;
        do
        {
            action2 = action;
            System.Action<System.Windows.Forms.Keys> value = (System.Action<System.Windows.Forms.Keys>)System.Delegate.Remove(action2, handler);
            action = System.Threading.Interlocked.CompareExchange<System.Action<System.Windows.Forms.Keys>>(ref KeyInput.keyHandlers, value, action2);
        }
        while ((object)action != (object)action2);
    }
    internal static void UnregisterMessageFilter()
    {
        System.Windows.Forms.Application.RemoveMessageFilter(KeyInput.filter);
    }
    internal static void RegisterMessageFilter()
    {
        System.Windows.Forms.Application.AddMessageFilter(KeyInput.filter);
    }
    internal sealed class KeyMessageFilter : System.Windows.Forms.IMessageFilter
    {
        [System.Runtime.InteropServices.DllImport("user32.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "TranslateMessage")]
        public static extern bool TranslateMessage(nint p0);
        public bool PreFilterMessage(ref System.Windows.Forms.Message message)
        {
            // 256 is WM_KEYDOWN. TranslateMessage takes a pointer to a message, so the managed
            // struct is copied into a temporary unmanaged buffer that is freed after the call.
            if (message.Msg == 256)
            {
                nint hGlobal = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(message));
                System.Runtime.InteropServices.Marshal.StructureToPtr(message, hGlobal, true);
                try
                {
                    KeyInput.KeyMessageFilter.TranslateMessage(hGlobal);
                }
                catch (System.TypeLoadException)
                {
                    // no user32 (Mono): the window's message loop (Application.DoEvents) makes the WM_CHAR itself
                }
                System.Runtime.InteropServices.Marshal.FreeHGlobal(hGlobal);
                if (KeyInput.keyHandlers != null)
                {
                    // WParam holds the virtual-key code, which maps directly onto the Keys
                    // enumeration.
                    KeyInput.keyHandlers((System.Windows.Forms.Keys)(int)message.WParam);
                }
            }
            else if (message.Msg == 258)
            {
                // For WM_CHAR (258), WParam carries the character code; the cast keeps its low 16
                // bits.
                char obj = (char)(int)message.WParam;
                if (KeyInput.charHandlers != null)
                {
                    KeyInput.charHandlers(obj);
                }
            }
            // Returning false lets every message continue on to its window, so this filter only
            // observes and never swallows input.
            return false;
        }
    }
}
