using System.Globalization;

// The program's string table: its literals are not in the repository, so each one reads as "#" + its key.
internal static class StringTable
{
    internal static string GetString(int key)
    {
        return "#" + key.ToString(CultureInfo.InvariantCulture);
    }

    internal static string ckg(int key) { return GetString(key); }

    internal static string Get(int key) { return GetString(key); }

    internal static string Lookup(int key) { return GetString(key); }
}
