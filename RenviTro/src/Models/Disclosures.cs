/*
 * Turns the disclosure DTOs into Disclosure models held in one list.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// All disclosures, cached as one list.
    /// </summary>
    public class Disclosures
    {
        public List<Disclosure> Items { get; set; } = new List<Disclosure>();

        public Disclosures()
        {
        }

        public Disclosures(List<DisclosureDto> disclosures)
        {
            // A null DTO list leaves Items empty rather than null.
            Items = disclosures?.Select(d => new Disclosure(d)).ToList() ?? new List<Disclosure>();
        }
    }
}
