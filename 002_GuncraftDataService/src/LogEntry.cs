/*
 * Defines a small value type that pairs a display name and a short name with two XNA colors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal struct LogEntry
{
    internal string DisplayName;
    internal string ShortName;
    internal Microsoft.Xna.Framework.Color PrimaryColor;
    internal Microsoft.Xna.Framework.Color SecondaryColor;
}
