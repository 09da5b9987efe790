using System.Globalization;

// The program's string table: its literals are not in the repository, so each one reads as "#" + its key.
internal static class ResourceStrings
{
    internal static string ResolveString(int key)
    {
        return "#" + key.ToString(CultureInfo.InvariantCulture);
    }
}
