/*
 * Converts the nurse information DTO into the profile model. The name becomes a NurseName, and
 * each area and class DTO becomes an Area or a Classification.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// The nurse's profile summary: name, e-mail, and the areas and classes they work in.
    /// </summary>
    public class NurseInformation
    {
        public int ProfileId { get; set; }
        public NurseName Name { get; set; }
        public string EmailAddress { get; set; }
        public List<Area> Areas { get; set; } = new List<Area>();
        public List<Classification> Classes { get; set; } = new List<Classification>();
        public bool IsSubcontractor { get; set; }

        public NurseInformation()
        {
        }

        public NurseInformation(NurseInformationDto nurseInformationDto)
        {
            ProfileId = nurseInformationDto.ProfileId;
            // A missing name stays null rather than becoming an empty NurseName, so readers of
            // Name must check for null.
            Name = nurseInformationDto.Name == null ? null : new NurseName(nurseInformationDto.Name);
            EmailAddress = nurseInformationDto.Email;
            // Null area or class lists become empty lists, unlike Name.
            Areas = nurseInformationDto.Areas?.Select(a => new Area(a)).ToList() ?? new List<Area>();
            Classes = nurseInformationDto.Classes?.Select(c => new Classification(c)).ToList() ?? new List<Classification>();
            IsSubcontractor = nurseInformationDto.IsSubcontractor;
        }
    }
}
