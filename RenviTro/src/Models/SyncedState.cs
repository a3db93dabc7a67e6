/*
 * Marks an item Synced, Modified or New; Synced is the default.
 */
namespace RenviTro.Models
{
    public enum SyncedState
    {
        Synced,
        Modified,
        New
    }
}
