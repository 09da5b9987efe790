/*
 * Defines a small value type that pairs a prefix (sender) and a postfix (text) with two XNA colors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal struct LogEntry
{
    internal string PrefixStr;
    internal string PostfixStr;
    internal Microsoft.Xna.Framework.Color PrefixColor;
    internal Microsoft.Xna.Framework.Color PostfixColor;
}
