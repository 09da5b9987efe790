/*
 * Where a player's hook shot is: XYZ_None when no hook is out, XYZ_Shooting from the shot until it
 * hits, XYZ_Retracting while it pulls its owner after hitting a block, XYZ_Returning while it
 * flies back to its owner.
 */
namespace WeldaVo.Guncraft
{
    internal enum HookShotState : byte
    {
        XYZ_None,
        XYZ_Shooting,
        XYZ_Retracting,
        XYZ_Returning
    }
}
