/// <summary>Hit parts, numbered as the server's CollisionPart: head 0, body 1, legs 2, vehicle body 3, tail 4, turret 5, flag 6, AC1337 8, drones 9, graboid 12.</summary>
internal enum HitboxKind
{
    Head, Body, Legs, Vehicle,
    Torso = 5, Flag, XYZ_BST_PowerUp = 8, Sphere,
    XYZ_BigGranade = 13, None,
    XYZ_Head = Head, XYZ_Body = Body, XYZ_Legs = Legs, XYZ_Torso = Torso, XYZ_BST_PowerUpBase = Torso, NoExplode = Torso
}
