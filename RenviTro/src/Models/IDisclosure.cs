/*
 * Disclosure record with a numeric id, a name and the disclosure text.
 */
namespace RenviTro.Models
{
	public interface IDisclosure
    {
		int DisclosureId { get; set; }
		string Name { get; set; }
		string DisclosureText { get; set; }
	}
}
