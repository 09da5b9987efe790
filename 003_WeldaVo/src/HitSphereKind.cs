/// <summary>
/// Part of a body or vehicle that a hit sphere covers. Values follow the hit-part numbering of the
/// other server copy (head 0, body 1, legs 2, then the vehicle and creature parts); the part is
/// only stored with each sphere and never sent.
/// </summary>
internal enum HitSphereKind
{
    Head = 0,
    Body = 1,
    Torso = 1,
    Legs = 2,
    Front = 4,
    Part = 5,
    Wheel = 7,
    Hull = 8,
    Mount = 9,
    Top = 10,
    Bottom = 11,
    Segment = 12
}
