using StaffingDTO;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Fields shared by the saved search filters of all order types; each lookup carries its
    /// items with the saved selection.
    /// </summary>
    public class BaseFilterDto
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public OrderTypeDto OrderType { get; set; }
        public LookupDto Areas { get; set; }
        public LookupDto Classes { get; set; }
        public LookupDto Frequency { get; set; }
        public LookupDto Facilities { get; set; }
        public LookupDto WorkSites { get; set; }
    }

    /// <summary>
    /// An order type by id and name.
    /// </summary>
    public class OrderTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
