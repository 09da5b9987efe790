/*
 * Network message kinds as single bytes numbered by position from XYZ_Build = 0. Both sides must
 * hold the same list in the same order, since a member inserted mid-list shifts every later value
 * and messages would be taken for the wrong kind.
 */
namespace WeldaVo.Guncraft.Networking
{
    /// <summary>
    /// Byte backing limits the list to 256 values, 0 through 255.
    /// </summary>
    enum PacketTypes : byte
    {
        XYZ_Build,
        XYZ_Color,
        XYZ_Chat,
        XYZ_Death,
        XYZ_Explode,
        XYZ_Fire,
        XYZ_GameSettings,
        XYZ_Ghost,
        XYZ_Index,
        XYZ_JoinGameInProgress,
        XYZ_Kill,
        XYZ_Map,
        XYZ_Names,
        XYZ_Join,
        XYZ_Ready,
        XYZ_StartGame,
        XYZ_Team,
        XYZ_Hit,
        XYZ_ServerDied,
        XYZ_Clock,
        XYZ_ActivatePerk,
        XYZ_DeactivatePerk,
        XYZ_ChooseInitialClass,
        XYZ_GameOver,
        XYZ_Score,
        XYZ_Flags,
        XYZ_ItemAdd,
        XYZ_ItemRemove,
        XYZ_ItemUpdate,
        XYZ_Locked,
        XYZ_Kicked,
        XYZ_Enter,
        XYZ_Exit,
        XYZ_DataSyncEnd,
        XYZ_DataSyncStart,
        XYZ_DataSyncRequest,
        XYZ_DataSyncSend,
        XYZ_HostRequestsStart,
        XYZ_FlagCapture,
        XYZ_PlayerState,
        XYZ_FlagMessage,
        XYZ_Retry,
        XYZ_GameItemUsed,
        XYZ_Ping,
        XYZ_Resources,
        XYZ_ControllingPlayerIndex,
        XYZ_Frozen,
        XYZ_KillHookshot,
        XYZ_SpawnEnemy,
        XYZ_NextWave,
        XYZ_SkinChange,
        XYZ_AdminCommand,
        XYZ_TrebuchetSection,
        XYZ_StartSpleefRound,
        XYZ_ReturnToLobby,
        XYZ_SkipMap,
        XYZ_PlayerAdmin,
        XYZ_EmptyMap,
        XYZ_ForceStart,
        XYZ_Sound,
        XYZ_Checkpoint,
        XYZ_PlayerSpawned,
        XYZ_CustomGunList,
        XYZ_ConfirmGunDownload,
        XYZ_Ranks,
        XYZ_CustomSkinList,
        XYZ_TrapsActivated,
        XYZ_SpawnMeteors,
        XYZ_RandomTerrain,
        XYZ_Respawn,
        XYZ_ClassOverride,
        XYZ_PlayerClass,
        XYZ_PlayerStats,
        /// <summary>
        /// XYZ_xCount follows XYZ_PlayerStats (72), so its value, 73, is the number of kinds; new
        /// kinds go above it to keep it a count.
        /// </summary>
        XYZ_xCount
    }
}
