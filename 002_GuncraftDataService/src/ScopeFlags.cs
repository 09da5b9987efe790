using System;

// Channel rank of an IRC user (ScopedName): Global ranks above Local.
[Flags]
internal enum ScopeFlags {
    None = 0,
    Local = 1,
    Global = 2
}
