/*
 * First byte of an unconnected message to the master server: register 0, heartbeat 3, listing
 * update 4, deregister 5 (copy A GameServer writes 3, 4 and 5 as literals at the same places).
 */
namespace WeldaVo.Guncraft
{
    enum MasterServerMessageType : byte
    {
        XYZ_Register = 0,
        REPORTSTATUS = 3,
        SET_GAMEINFO = 4,
        XYZ_ServerRemove = 5
    }
}
