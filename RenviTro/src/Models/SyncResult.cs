/*
 * Outcomes of a sync attempt; Offline is zero, so it is the default.
 */
namespace RenviTro.Models
{
    public enum SyncResult
    {
        Offline,
        Success,
        Failure,
        AlreadySyncing
    }
}
