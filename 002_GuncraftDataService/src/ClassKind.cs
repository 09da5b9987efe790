/*
 * The player classes in the order of the class table (GameState2's ModifierSet list); the byte a
 * ClassOverride message carries.
 */
internal enum ClassKind : byte
{
    XYZ_None = 0,
    XYZ_Soldier = 1,
    XYZ_Demolitionist = 2,
    XYZ_Scout = 3,
    XYZ_Ninja = 4
}
