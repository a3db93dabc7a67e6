namespace RenviTro.Dtos
{
    /// <summary>
    /// The employee's federal W-4 withholding information.
    /// </summary>
    public class ProfileW4InformationResource
    {
        public string FilingStatusCode { get; set; }
        public bool HasMultipleJobsOrSpouseWorks { get; set; }
        public decimal AmountOfClaimedDependents { get; set; }
        public decimal AmountOfOtherIncome { get; set; }
        public decimal AmountOfDeductions { get; set; }
        public decimal AmountOfAdditionalWithholding { get; set; }
        public bool IsExemptFromWithholding { get; set; }

        /// <summary>
        /// A copy to edit, so the shown values stay until the edit is saved.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
