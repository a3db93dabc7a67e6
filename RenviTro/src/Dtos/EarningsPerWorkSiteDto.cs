/*
 * An earnings line broken out by worksite, with every value held as text: payroll input and
 * coverage dates, pay range and component, standard and mobilize rates, units, amount, and
 * year-to-date amount and hours. Nothing is parsed here, so callers must convert dates and numbers
 * themselves.
 */
namespace RenviTro.Dtos
{
    public class EarningsPerWorkSiteDto
    {
        public string Amount { get; set; }
        public string PayrollInput { get; set; }
        public string InputStartDate { get; set; }
        public string InputEndDate { get; set; }
        public string GroupBoxName { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string PayRange { get; set; }
        public string PayComponent { get; set; }
        public string Worksite { get; set; }
        public string Rate { get; set; }
        public string MobilizeRate { get; set; }
        public string UnitsValue { get; set; }
        public string YearToDate { get; set; }
        public string YearToDateHours { get; set; }
        public string CoverageOrSubPeriodEndDate { get; set; }
    }
}
