/*
 * Immutable display settings for one team: a colour, visibility and lock flags, and an optional
 * label that defaults to null.
 */
#region Using Directives

using Microsoft.Xna.Framework;

#endregion

internal sealed class TeamStyle
{
    #region Fields
    internal readonly Color TeamColor;

    internal readonly bool IsVisible;

    internal readonly bool IsLocked;

    internal readonly string Label;
    #endregion

    #region Constructors
    internal TeamStyle(Color teamColor, bool isVisible, bool isLocked, string label = null)
    {
        this.TeamColor = teamColor;
        this.IsVisible = isVisible;
        this.IsLocked = isLocked;
        this.Label = label;
    }
    #endregion
}
