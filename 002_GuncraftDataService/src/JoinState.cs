/*
 * How far a queued map transfer (IdentifiedRecord.Link) has come: Pending first, so a new record
 * starts there; Requested once the data was asked for; Transferring while chunks flow; Completed.
 */
internal enum JoinState
{
    Pending,
    Requested,
    Transferring,
    Completed
}
