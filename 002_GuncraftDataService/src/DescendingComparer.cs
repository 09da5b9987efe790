/*
 * Sorts players from highest to lowest score by negating the ascending comparison of their
 * GetScore values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

sealed class DescendingComparer : IComparer<PlayerCharacter>
{
    public int Compare(PlayerCharacter z1, PlayerCharacter z2)
    {
        return -z1.GetScore().CompareTo(z2.GetScore());
    }
}
