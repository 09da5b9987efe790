/*
 * Admin chat commands carried as one byte after the sender index in an AdminCommand message.
 * Numbered by position in the order the server handles them.
 */
namespace WeldaVo.Guncraft
{
    enum AdminCommands : byte
    {
        XYZ_Ban,
        XYZ_Kick,
        XYZ_Promote,
        XYZ_VoteKick,
        XYZ_ListAdmins,
        XYZ_ListBans,
        XYZ_Demote,
        XYZ_Unban,
        XYZ_Status
    }
}
