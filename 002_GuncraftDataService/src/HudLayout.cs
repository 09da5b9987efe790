/// <summary>Which loadout slot a loadout list edits; Lethal/Tactical are the two grenade slots, Class the perk, Trade the equipment.</summary>
internal enum HudLayout
{
    Primary,
    Secondary,
    Melee,
    Grenade1,
    Grenade2,
    Equipment,
    Perk,
    Skin,
    Lethal = Grenade1,
    Tactical = Grenade2,
    Trade = Equipment,
    Class = Perk
}
