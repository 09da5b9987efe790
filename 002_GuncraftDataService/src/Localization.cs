/*
 * Chooses the UI culture from a list of allowed languages. SetLanguage rejects null, empty or
 * out-of-range input, then looks up the machine's current culture through a code-to-language
 * table. If that language is unknown or not in the list, it sets the culture of the first listed
 * language and calls ReloadTexts. ReloadTexts copies nine resource texts into SaveHost so they
 * follow the culture just set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static class Localization
{
    /// <summary>
    /// Keyed by lowercase two-letter language code, matching the lowercased
    /// TwoLetterISOLanguageName lookup in SetLanguage.
    /// </summary>
    static readonly Dictionary<string, SlotKind> LanguagesByCode = new Dictionary<string, SlotKind>
    {
        { ResourceStrings.ResolveString(474072512), SlotKind.English },
        { ResourceStrings.ResolveString(474072521), SlotKind.German },
        { ResourceStrings.ResolveString(474072530), SlotKind.Swedish },
        { ResourceStrings.ResolveString(474072539), SlotKind.BinaryCode },
        { ResourceStrings.ResolveString(474072556), SlotKind.French },
        { ResourceStrings.ResolveString(474072565), SlotKind.Dutch }
    };

    /// <summary>
    /// Culture name for each language, passed to GetCulture when switching.
    /// </summary>
    static readonly Dictionary<SlotKind, string> CultureNames = new Dictionary<SlotKind, string>
    {
        { SlotKind.English, ResourceStrings.ResolveString(474072574) },
        { SlotKind.German, ResourceStrings.ResolveString(474072450) },
        { SlotKind.Swedish, ResourceStrings.ResolveString(474072470) },
        { SlotKind.BinaryCode, ResourceStrings.ResolveString(474072474) },
        { SlotKind.French, ResourceStrings.ResolveString(474072494) },
        { SlotKind.Dutch, ResourceStrings.ResolveString(474072498) }
    };

    public static void SetLanguage(SlotKind[] languages)
    {
        if (languages == null)
            throw new ArgumentNullException(ResourceStrings.ResolveString(474072390));

        if (languages.Length == 0)
            throw new ArgumentException(ResourceStrings.ResolveString(474072393));

        foreach (var language in languages)
        {
            // Only values 0 through 5 pass; one bad entry rejects the whole array.
            if ((int) language < 0 || (int) language > 5)
                throw new ArgumentException(ResourceStrings.ResolveString(474072393));
        }

        bool isSupported;
        {
            SlotKind current;

            // A culture code missing from the table counts as unsupported, so it also leads to a
            // switch.
            if (!LanguagesByCode.TryGetValue(CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower(), out current))
            {
                isSupported = false;
            }
            else
                isSupported = languages.Contains(current);

            //	if the current culture does not belong in the applied languages, pick the first one
            if (!isSupported)
            {
                Strings.SetCulture(GetCulture(CultureNames[languages[0]]));
                ReloadTexts();
            }
        }
    }

    // The culture of that name, or the invariant culture where the name is a hidden string's placeholder.
    internal static CultureInfo GetCulture(string name)
    {
        return CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(c => c.Name == name) ?? CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// Must run after the culture changes; each SaveHost text is read again from Strings under that
    /// culture.
    /// </summary>
    public static void ReloadTexts()
    {
        SaveHost.SetText05(Strings.GetResourceText05());
        SaveHost.SetText11(Strings.GetResourceText11());
        SaveHost.SetText04(Strings.GetResourceText04());
        SaveHost.SetText08(Strings.GetResourceText08());
        SaveHost.SetText09(Strings.GetResourceText09());
        SaveHost.SetText02(Strings.GetResourceText02());
        SaveHost.SetText07(Strings.GetResourceText07());
        SaveHost.SetText01(Strings.GetResourceText01());
        SaveHost.SetText06(Strings.GetResourceText06());
    }
}
