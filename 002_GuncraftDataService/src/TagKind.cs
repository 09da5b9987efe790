// Kind of tag shown with a ScopedName; Unknown until it is known.
internal enum TagKind {
    Unknown
}
