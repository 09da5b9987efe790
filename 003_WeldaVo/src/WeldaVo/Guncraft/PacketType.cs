/*
 * First byte of an unconnected message from a client: 1 asks whether a password is right.
 */
namespace WeldaVo.Guncraft
{
    enum PacketType : byte
    {
        Password = 1
    }
}
