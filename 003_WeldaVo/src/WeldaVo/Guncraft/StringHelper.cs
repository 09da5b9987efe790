/*
 * Checks whether text is null or made only of whitespace.
 */
namespace WeldaVo.Guncraft
{
    #region Using Directives
    using System;
    #endregion

    internal static class StringHelper
    {
        internal static bool IsNullOrWhiteSpace(string value)
        {
            if (value == null) return true;
            // Stops at the first non-whitespace character, so empty text counts as whitespace.
            foreach (var c in value) if (!char.IsWhiteSpace(c)) return false;
            return true;
        }
    }
}
