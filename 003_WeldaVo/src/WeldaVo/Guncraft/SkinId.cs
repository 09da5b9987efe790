/*
 * A built-in player skin as one byte on the wire. None is 7, the value past the client's seven
 * skins that its settings use for "no skin forced".
 */
namespace WeldaVo.Guncraft
{
    enum SkinId : byte
    {
        None = 7
    }
}
