using System.Text;

/// <summary>Writes numbers into the HUD's reused StringBuilder without making strings every frame.</summary>
internal static class TextFormatter
{
    /// <summary>Appends the decimal digits of value (with a leading minus sign when negative).</summary>
    internal static void AppendInt(StringBuilder builder, int value)
    {
        if (value < 0)
        {
            builder.Append('-');
            if (value == int.MinValue)
            {
                builder.Append('2');
                value = -147483648;
            }
            value = -value;
        }
        int start = builder.Length;
        do
        {
            builder.Insert(start, (char)('0' + value % 10));
            value /= 10;
        }
        while (value > 0);
    }
}
