/*
 * Animation clips as bytes numbered by position, from XYZ_Idle = 0 through XYZ_MeleeTwo = 26.
 */
namespace WeldaVo.Guncraft.view
{
    enum AnimationType : byte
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

        /// <summary>
        /// XYZ_Max, 27, follows the last clip and equals the clip count; new clips go above it to
        /// keep that true.
        /// </summary>
        XYZ_Max
    }
}
