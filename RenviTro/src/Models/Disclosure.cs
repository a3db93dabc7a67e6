using RenviTro.Dtos;

namespace RenviTro.Models
{
    /// <summary>
    /// A disclosure text a worksite shows before a timecard is signed.
    /// </summary>
    public class Disclosure : IDisclosure
    {
        public int DisclosureId { get; set; }
        public string Name { get; set; }
        public string DisclosureText { get; set; }

        public Disclosure()
        {
        }

        public Disclosure(DisclosureDto disclosureDto)
        {
            DisclosureId = disclosureDto.DisclosureId;
            Name = disclosureDto.Name;
            DisclosureText = disclosureDto.DisclosureText;
        }
    }
}
