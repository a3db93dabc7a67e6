/*
 * Holds one gross or net line, with current and year-to-date amounts kept as strings.
 */
namespace RenviTro.Dtos
{
    public class GrossAndNetDto
    {
        public string Amount { get; set; }
	      public string YearToDate { get; set; }
	      public string Type { get; set; }
    }
}
