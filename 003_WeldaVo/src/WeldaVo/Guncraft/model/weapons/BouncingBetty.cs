/*
 * A mine grenade: on its first block contact it stops on the struck face and keeps that face's
 * normal in SurfaceNormal. Once SensedPlayer is set it no longer collides with blocks.
 */
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft.model.weapons
{
    internal class BouncingBetty : Grenade
    {
        internal Vector3 SurfaceNormal;
        internal bool SensedPlayer;
    }
}
