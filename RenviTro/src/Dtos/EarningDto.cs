/*
 * One earnings line held entirely as strings: rate, units, amount, period dates and year-to-date
 * totals, plus a separate sort key.
 */
namespace RenviTro.Dtos
{
    public class EarningDto
    {
        public string YearToDate { get; set; }
        public string Rate { get; set; }
        public string EarningForSorting { get; set; }
        public string Amount { get; set; }
        public string UnitsValue { get; set; }
        public string EndDate { get; set; }
        public string GroupBoxName { get; set; }
        public string YearToDateUnitsValue { get; set; }
        public string StartDate { get; set; }
        public string PayComponent { get; set; }
    }
}
