/*
 * One employee tax line as text: group name, amount, year-to-date value and pay component with a
 * separate sort key.
 */
namespace RenviTro.Dtos
{
    public class EmployeeTaxDto
    {
        public string GroupBoxName { get; set; }
        public string YearToDate { get; set; }
        public string Amount { get; set; }
        public string PayComponentForSorting { get; set; }
        public string PayComponent { get; set; }
    }
}
