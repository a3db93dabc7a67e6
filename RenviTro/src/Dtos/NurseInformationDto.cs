/*
 * Describes a nurse profile: ID, name, email, areas, classifications and whether the nurse is a
 * subcontractor.
 */
namespace RenviTro.Dtos
{
    using System.Collections.Generic;
    public class NurseInformationDto
    {
        public int ProfileId { get; set; }
        public NameDto Name { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Neither list is initialized, so both may be null.
        /// </summary>
        public List<AreaDto> Areas { get; set; }
        public List<ClassificationDto> Classes { get; set; }
        public bool IsSubcontractor { get; set; }
    }
}
