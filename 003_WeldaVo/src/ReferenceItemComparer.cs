/*
 * Supplies one shared equality comparer for WeaponKind, which tests equality with == and hashes
 * with the value's own GetHashCode, for use by hash-based collections.
 */
using System.Collections.Generic;
using Lidgren.Network;

public sealed class ReferenceItemComparer : IEqualityComparer<WeaponKind>
{
    public static ReferenceItemComparer GetInstance()
    {
        // The instance is created on the first call and returned on every later call.
        bool flag = ReferenceItemComparer.instance == null;
        if (flag)
        {
            ReferenceItemComparer.instance = new ReferenceItemComparer();
        }
        return ReferenceItemComparer.instance;
    }

    public bool Equals(WeaponKind first, WeaponKind second)
    {
        return first == second;
    }

    public int GetHashCode(WeaponKind item)
    {
        return item.GetHashCode();
    }

    private static ReferenceItemComparer instance;
}
