/*
 * Run state of the local server; the constructor sets Running once the peer is started.
 */
namespace WeldaVo.Guncraft
{
    enum LocalServerState
    {
        XYZ_Running
    }
}
