// The kind of a custom gun model: the model editor's mode (GameOptions2.Mode, index 0..4 from MainMenuScreen4,
// also the index into ModelEditorScreen's stat tables) and the kind byte stored in a model file (WeaponModel2.Kind).
internal enum ModelKind
{
    None,
    AIDom,
    CapturePoints,
    Shotgun,
    DomBlocks,
    Melee,
    Pistol,
    SniperRifle,
    SubmachineGun,
    Primary,
    Secondary,
    Tertiary,
    Skin,
    XYZ_Misc,
    XYZ_Melee = Melee
}
