/// <summary>The interface languages, in the order of the language table; First..Sixth name the same six by position.</summary>
public enum SlotKind
{
    English,
    German,
    Swedish,
    BinaryCode,
    French,
    Dutch,
    First = English, Second = German, Third = Swedish, Fourth = BinaryCode, Fifth = French, Sixth = Dutch
}
