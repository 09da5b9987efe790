/*
 * Pairs a name with scope flags so that names can be sorted and printed by scope. When sorting,
 * entries are grouped by their resolved scope first, then ordered by name with case ignored.
 * Comparing against a plain string checks the name alone.
 */
using System;

internal sealed partial class ScopedName : IComparable<ScopedName>, IComparable<string>
{
    /// <summary>
    /// May hold both scope bits at once; GetScope and ToString resolve such a mix differently.
    /// </summary>
    internal ScopeFlags flags;
    internal TagKind kind;
    private string name;

    internal ScopedName(ScopeFlags flags, string name)
    {
        this.flags = flags;
        SetName(name);
        // Every new instance starts with kind set to Unknown.
        kind = TagKind.Unknown;
    }

    internal string GetName()
    {
        return name;
    }

    private void SetName(string value)
    {
        name = value;
    }

    private ScopeFlags GetScope()
    {
        // Global is tested first, so flags holding both bits resolve to Global.
        if ((flags & ScopeFlags.Global) != 0)
        {
            return ScopeFlags.Global;
        }
        if ((flags & ScopeFlags.Local) != 0)
        {
            return ScopeFlags.Local;
        }
        return ScopeFlags.None;
    }

    public int CompareTo(ScopedName other)
    {
        ScopeFlags scope = GetScope();
        if (scope != other.GetScope())
        {
            // Subtracts this scope from the other, so the scope with the larger numeric value
            // sorts first.
            return (int)other.GetScope() - (int)GetScope();
        }
        return string.Compare(GetName(), other.GetName(), StringComparison.InvariantCultureIgnoreCase);
    }

    public int CompareTo(string other)
    {
        // Ignores scope entirely, so a global and a local entry with the same name both compare
        // equal to that name.
        return string.Compare(GetName(), other, StringComparison.InvariantCultureIgnoreCase);
    }

    public override string ToString()
    {
        string prefix;
        // Uses exact equality, not the bit test in GetScope, so flags holding both bits get an
        // empty prefix.
        if (flags == ScopeFlags.Global)
        {
            prefix = ResourceStrings.ResolveString(474061700);
        }
        else if (flags == ScopeFlags.Local)
        {
            prefix = ResourceStrings.ResolveString(474061820);
        }
        else
        {
            prefix = string.Empty;
        }
        return prefix + GetName();
    }
}
