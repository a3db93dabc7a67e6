namespace RenviTro.Dtos
{
    /// <summary>
    /// Lookup entry for a cost center by name and code.
    /// </summary>
    public class CostCenterDto
    {
        /// <summary>
        /// Cost center Name
        /// </summary>
        public string CostCenterName { get; set; }
        /// <summary>
        /// Cost center ID
        /// </summary>
        public int CostCenterId { get; set; }
        /// <summary>
        /// Cost center  Code
        /// </summary>
        public string CostCenterCode { get; set; }
    }
}
