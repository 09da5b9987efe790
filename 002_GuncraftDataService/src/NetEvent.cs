/*
 * The sound event a Sound message carries for a player's looping weapon and item sounds
 * (WeaponSoundPlayer). A weapon's own use sound is sent as its WeaponKind byte; the first three
 * members are such weapon bytes (Empty, Max, None), the item sounds follow WeaponKind.None.
 */
internal enum NetEvent : byte
{
    BX_Empty = 51,
    BX_Unknown = 55,
    BX_Other = 56,
    BX_MiniGun = 57,
    BX_MiniGun28mm = 58,
    BX_Blowtorch = 59,
    BX_IronCannon = 60,
    BX_Incinerator = 61
}
