namespace RenviTro.Models
{
    /// <summary>
    /// Values start at 1, so the default 0 matches no named member.
    /// </summary>
    public enum OrderTypeEnum
    {
        PerDiem = 1,
        Contract = 2,
        DirectHire = 3,
        /// <summary>
        /// Not order types of their own: these two name the per diem searches that show open
        /// shifts and the matches of a newly added availability.
        /// </summary>
        OPENSHIFTS = 4,
        AvailabilityStartTime = 5
    }
}
