// Binding ids: the index of a binding in InputBindings.Bindings (InputBindings.InitBindings).
internal enum InputContext {
    Fire = 13,
    Aim = 14,
    Reload = 15,
    Melee = 16,
    Grenade = 17
}
