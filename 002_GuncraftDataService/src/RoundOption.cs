// Transition state of a Screen; Left (and any other value) also picks the side ItemList.LayoutItems slides its items to.
internal enum RoundOption {
    TransitionOn,
    ShownCompletely,
    TransitionOff,
    Hidden,
    Left,
    XYZ_Everything
}
