/// <summary>
/// The player's animation clips, sent as a byte and numbered as the server's AnimationType (XYZ_Idle = 0 .. XYZ_MeleeTwo = 26);
/// Death, Die, Laugh01 and SpawnPose have no clip of their own in that table and follow it.
/// </summary>
internal enum Animation : byte
{
    XYZ_Idle,
    XYZ_Walk,
    XYZ_Run,
    XYZ_Sprint,
    XYZ_CrouchIdle,
    XYZ_CrouchRun,
    XYZ_Reload,
    XYZ_GrenadeThrow,
    XYZ_CrouchGrenadeThrow,
    XYZ_DeathHeadShot,
    XYZ_Death01,
    XYZ_Death02,
    XYZ_IronSights,
    XYZ_PickingIdle,
    XYZ_CrouchIronsights,
    XYZ_CrouchReload,
    XYZ_DeathBodyShot,
    XYZ_DrillingIdle,
    XYZ_AttackBike,
    XYZ_PassengerBikeDriver,
    XYZ_PassengerBikePassenger,
    XYZ_IronSightsIdle,
    XYZ_CrouchIronSightsIdle,
    XYZ_Picking,
    XYZ_Drilling,
    XYZ_MeleeOne,
    XYZ_MeleeTwo,
    Death,
    Die,
    Laugh01,
    SpawnPose,
    Idle = XYZ_Idle, DeathHeadShot = XYZ_DeathHeadShot, Death01 = XYZ_Death01, Death02 = XYZ_Death02, DeathBodyShot = XYZ_DeathBodyShot,
    IronSights = XYZ_IronSights, CrouchIronsights = XYZ_CrouchIronsights, IronSightsIdle = XYZ_IronSightsIdle, CrouchIronSightsIdle = XYZ_CrouchIronSightsIdle
}
