// The gun-part statistics the model editor scores (ModelEditorScreen).
internal enum PartSlot
{
    Damage,
    Accuracy,
    HeadshotDamage,
    FireRate,
    PrimaryMode,
    SecondaryMode,
    Zoom,
    ReloadTime,
    EquipTime,
    Pellets,
    ClipSize,
    ClipCount,
    BlastRadius,
    ProjectileSpeed
}
