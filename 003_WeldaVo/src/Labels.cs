/// <summary>
/// Builds PWHashSalt once in the static constructor by offsetting each byte of a fixed table by 97
/// and appending the resulting character.
/// </summary>
struct Labels
{
    internal static string PWHashSalt;

    static Labels()
    {
        byte[] letters = {7, 8, 21, 4, 12, 8, 13, 3};
        foreach (var letter in letters)
        {
            PWHashSalt = string.Concat(PWHashSalt, (char) (97 + letter));
        }
    }
}
