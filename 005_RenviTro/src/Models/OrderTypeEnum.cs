namespace RenviTro.Models
{
    /// <summary>
    /// Values start at 1, so the default 0 matches no named member.
    /// </summary>
    public enum OrderTypeEnum
    {
        PerDiem = 1,
        Contract = 2,
        DirectHire = 3
    }
}
