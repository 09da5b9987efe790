/*
 * Holds game-wide state in static fields that any code in the assembly can read and overwrite, so
 * every value is shared by all callers for the life of the process.
 */
namespace WeldaVo.Guncraft
{
    #region Using Directives

    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;

    using WeldaVo.Guncraft.model.Block;
    using WeldaVo.Guncraft.model.Physics;
    using WeldaVo.Guncraft.model.Physics.Bones;
    using WeldaVo.Guncraft.model;
    using WeldaVo.Guncraft.model.Items;
    #endregion

    /// <summary>
    /// An object class of constants for accessing resources instanced for the current game.
    /// </summary>
    static class CurrentGame
    {
        internal static bool IsFreeBuild = false;
        internal static byte ControllingPlayerIndex = 0;
        internal static TrebuchetModeSections TrebuchetSections;
        internal static float LavaLocation = 0;

        /// <summary>
        /// Starts null, so code that reads it before a Server is assigned must handle null.
        /// </summary>
        internal static Server Server = null;
        internal static GameModeManagerInfo Gmmi = new GameModeManagerInfo();
    }
}
