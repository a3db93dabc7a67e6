/*
 * Builds a time entry activity from a PendingTimecard, returning a PendingTimecard.
 */
using RenviTro.Models;

namespace RenviTro.Services.Interfaces
{
    public interface IActivitiesService
    {
        PendingTimecard CreateTimeEntryActivity(PendingTimecard timecard);
    }
}
