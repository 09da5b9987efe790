/*
 * Holds one case-insensitive regex, built once from the string table.
 */
using System.Text.RegularExpressions;

static class PatternHolder
{
    static Regex pattern = new Regex(ResourceStrings.ResolveString(474073599), RegexOptions.IgnoreCase);

    public static Regex GetPattern() => pattern;
}
