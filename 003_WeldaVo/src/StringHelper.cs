using System;

static class StringHelper
{
    //returns true if string is empty, whitespace only or nullstring.
    static public bool IsBlank(string s)
    {
        if (s == null)
            return true;
        foreach (char c in s)
            if (Char.IsWhiteSpace(c) == false)
                return false;
        return true;
    }
}
