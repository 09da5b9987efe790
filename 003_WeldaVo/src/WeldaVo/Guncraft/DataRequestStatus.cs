/*
 * Progress of one DataRequest. Pending comes first because a new request carries no status and
 * must be picked up as pending; copy A's Node names the same steps.
 */
namespace WeldaVo.Guncraft
{
    enum DataRequestStatus
    {
        XYZ_Pending,
        XYZ_WaitingForTransfer,
        XYZ_Sending,
        XYZ_Complete
    }
}
