/*
 * Copies one MatchToAdd model's area, class, availability, order, branch and worksite values into
 * a flat DTO.
 */
namespace RenviTro.Dtos
{
    using RenviTro.Models;
    public class MatchToAddDto
    {
        public string AreaName { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// Stays nullable because the source value may be absent; the other IDs are plain ints.
        /// </summary>
        public int? AvailabilityId { get; set; }
        public int OrderId { get; set; }
        public int BranchId { get; set; }
        public int WorksiteId { get; set; }

        /// <summary>
        /// A null match throws on the first property read.
        /// </summary>
        public MatchToAddDto(MatchToAdd match)
        {
            AreaName = match.AreaName;
            ClassName = match.ClassName;
            AvailabilityId = match.AvailabilityId;
            OrderId = match.OrderId;
            BranchId = match.BranchId;
            WorksiteId = match.WorksiteId;
        }
    }
}
