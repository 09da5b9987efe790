/*
 * Replaces the game window's Win32 window procedure so that key-down, key-up and character
 * messages become managed events and an IME context stays attached. Hook installs HookProc once
 * and stores the procedure it replaced. HookProc passes every message to that previous procedure
 * first and then acts on a few message types. Handlers subscribe through the Add and Remove pairs
 * and are raised with a null sender.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

internal static class WindowHook
{
    private const int GWL_WNDPROC = -4;
    private const uint WM_INPUTLANGCHANGE = 0x51;
    private const uint WM_GETDLGCODE = 0x87;
    private const uint WM_KEYDOWN = 0x100;
    private const uint WM_KEYUP = 0x101;
    private const uint WM_CHAR = 0x102;
    private const uint WM_IME_SETCONTEXT = 0x281;
    private const int DLGC_WANTALLKEYS = 4;

    private static event TextInputHandler textInput;
    private static event KeyEventHandler keyDown;
    private static event KeyEventHandler keyUp;

    private static bool initialized;
    private static IntPtr previousWndProc;
    /// <summary>
    /// Keeping the delegate in a static field keeps it reachable, so the function pointer handed to
    /// native code is not collected.
    /// </summary>
    private static WindowProcDelegate hookProc;
    private static IntPtr inputContext;

    [DllImport("Imm32.dll")]
    private static extern IntPtr ImmGetContext(IntPtr hWnd);

    [DllImport("Imm32.dll")]
    private static extern IntPtr ImmAssociateContext(IntPtr hWnd, IntPtr hIMC);

    [DllImport("user32.dll")]
    private static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    internal static void AddTextInput(TextInputHandler handler)
    {
        textInput += handler;
    }

    internal static void RemoveTextInput(TextInputHandler handler)
    {
        textInput -= handler;
    }

    internal static void AddKeyDown(KeyEventHandler handler)
    {
        keyDown += handler;
    }

    internal static void RemoveKeyDown(KeyEventHandler handler)
    {
        keyDown -= handler;
    }

    internal static void AddKeyUp(KeyEventHandler handler)
    {
        keyUp += handler;
    }

    internal static void RemoveKeyUp(KeyEventHandler handler)
    {
        keyUp -= handler;
    }

    internal static void Hook(GameWindow window)
    {
        // A second call throws, so the stored previous procedure is never overwritten by the hook
        // itself.
        if (initialized)
            throw new InvalidOperationException(ResourceStrings.ResolveString(474076850));

        hookProc = new WindowProcDelegate(HookProc);
        previousWndProc = (IntPtr)SetWindowLong(window.Handle, GWL_WNDPROC, (int)Marshal.GetFunctionPointerForDelegate(hookProc));
        // The window's input context is captured once here and reassociated whenever HookProc sees
        // an IME context or language change.
        inputContext = ImmGetContext(window.Handle);
        initialized = true;
    }

    private static IntPtr HookProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        // Default processing runs first, and its result is returned unless a case below changes
        // it.
        IntPtr result = CallWindowProc(previousWndProc, hWnd, msg, wParam, lParam);
        switch (msg)
        {
            case WM_GETDLGCODE:
                // OR-ing in DLGC_WANTALLKEYS makes the window ask for all keys, so keys a dialog
                // would otherwise consume still arrive.
                result = (IntPtr)(result.ToInt32() | DLGC_WANTALLKEYS);
                break;
            case WM_KEYDOWN:
                if (keyDown != null)
                    keyDown(null, new KeyEventArgs((Keys)(int)wParam));
                break;
            case WM_KEYUP:
                if (keyUp != null)
                    keyUp(null, new KeyEventArgs((Keys)(int)wParam));
                break;
            case WM_CHAR:
                // The character comes from wParam, and lParam passes its key data along unchanged.
                if (textInput != null)
                    textInput(null, new CharInputEventArgs((char)(int)wParam, lParam.ToInt32()));
                break;
            case WM_IME_SETCONTEXT:
                // A wParam of 1 means the window is being activated, so the saved context is
                // attached again.
                if (wParam.ToInt32() == 1)
                    ImmAssociateContext(hWnd, inputContext);
                break;
            case WM_INPUTLANGCHANGE:
                ImmAssociateContext(hWnd, inputContext);
                // The result is set to 1 after the context is reattached on a language change,
                // replacing the value from default processing.
                result = (IntPtr)1;
                break;
        }
        return result;
    }

    private delegate IntPtr WindowProcDelegate(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
}
