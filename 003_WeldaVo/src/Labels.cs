struct Labels
{
    internal static string Value;

    static Labels()
    {
        byte[] letters = {7, 8, 21, 4, 12, 8, 13, 3};
        foreach (var letter in letters)
        {
            Value = string.Concat(Value, (char) (97 + letter));
        }
    }
}
