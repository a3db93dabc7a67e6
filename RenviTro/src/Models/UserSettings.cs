using System;

namespace RenviTro.Models
{
    /// <summary>
    /// What the signed-in nurse may do in the app, and the defaults for new availability.
    /// </summary>
    public class UserSettings
    {
        public bool CanMobileCredUpload { get; set; }
        public bool CanPerDiemSavedSearch { get; set; }
        public bool CanReceiveClientMessage { get; set; }
        public bool CanMatch { get; set; }
        public TimeSpan DefaultAvailabilityStartTime { get; set; }
        public TimeSpan DefaultAvailabilityEndTime { get; set; }
        public string LastWorkedBranchName { get; set; }
        public string LastWorkedBranchPhone { get; set; }
    }
}
