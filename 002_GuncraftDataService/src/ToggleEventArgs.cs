/*
 * Event arguments carrying a consumed flag, false by default and settable only inside this
 * assembly.
 */
using System;

public sealed class ToggleEventArgs : EventArgs
{
    private bool consumed;

    public bool IsConsumed()
    {
        return consumed;
    }

    internal void SetConsumed(bool value)
    {
        consumed = value;
    }
}
