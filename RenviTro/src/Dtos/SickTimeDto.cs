namespace RenviTro.Dtos
{
    /// <summary>
    /// One sick time plan on a payslip; amounts kept as text like the rest of the payslip.
    /// </summary>
    public class SickTimeDto
    {
        public string PlanName { get; set; }
        public string Accrued { get; set; }
        public string Reduced { get; set; }
        public string Balance { get; set; }
    }

    /// <summary>
    /// One taxable wage line of a payslip; its content is not read.
    /// </summary>
    public class TaxableWageDto
    {
    }
}
