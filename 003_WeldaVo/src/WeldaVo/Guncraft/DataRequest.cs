/*
 * Records one numbered data request with its status and length, optionally tied to a player.
 */
namespace WeldaVo.Guncraft
{
    internal class DataRequest
    {
        internal readonly uint Id;
        /// <summary>
        /// 0xFF marks a request with no player, and the id-only constructor keeps that value.
        /// </summary>
        internal readonly byte PlayerIndex = 0xFF;
        internal DataRequestStatus Status;
        internal ulong Length;

        internal DataRequest(byte playerIndex, uint requestId)
        {
            PlayerIndex = playerIndex;
            Id = requestId;
        }

        internal DataRequest(uint requestId)
        {
            Id = requestId;
        }
    }
}
