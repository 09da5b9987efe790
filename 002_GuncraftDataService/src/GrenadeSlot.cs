// Loadout slot of a grenade (LocalizedLabel.category): lethal or tactical.
internal enum GrenadeSlot {
    Lethal,
    Tactical
}
