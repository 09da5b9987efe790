/// <summary>The frames a loadout panel cycles through: the class portrait, then the weapon; Count ends the cycle.</summary>
internal enum PanelPhase
{
    Portrait,
    Weapon,
    Count
}
