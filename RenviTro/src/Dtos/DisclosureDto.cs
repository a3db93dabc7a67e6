/*
 * A disclosure with its ID, name and full text.
 */
namespace RenviTro.Dtos
{
    public class DisclosureDto
    {
        public int DisclosureId { get; set; }
        public string Name { get; set; }
        public string DisclosureText { get; set; }
    }
}
