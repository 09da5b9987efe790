// Kind of a ChatMessage (0 channel line, 1 private message); callers give it by value.
internal enum ChatKind {
}
