// One choice offered by a loadout picker: its label, its id (weapon kind, model hash ...) and whether it is a custom model.
internal struct Hint {
    internal string Label;
    internal uint Id;
    internal bool IsCustom;
}
