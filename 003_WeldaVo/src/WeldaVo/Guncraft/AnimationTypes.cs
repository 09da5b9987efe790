/*
 * Player poses that ServerGame.AllPlayersDead does not count as a player still in play. Compared
 * with the animation byte a client reports; no file here fixes their values.
 */
namespace WeldaVo.Guncraft
{
    enum AnimationTypes : byte
    {
        Sit,
        Sit2,
        Dance_01,
        Clapping
    }
}
