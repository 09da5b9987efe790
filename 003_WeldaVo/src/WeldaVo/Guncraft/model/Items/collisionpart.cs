/*
 * Hit zones numbered by position: head 0, body 1, legs 2, then vehicle and creature parts up to
 * XYZ_Graboid at 12.
 */
namespace WeldaVo.Guncraft.model.Items
{
    enum CollisionPart
    {
        XYZ_Head,
        XYZ_Body,
        XYZ_Legs,
        XYZ_HelicopterBody,
        XYZ_HelicopterTail,
        XYZ_Turret,
        XYZ_Flag,
        XYZ_HoverDrone,
        XYZ_AC1337,
        XYZ_AIDrones,
        XYZ_HoverbikeFront,
        XYZ_HoverbikeRear,
        XYZ_Graboid
    }
}
