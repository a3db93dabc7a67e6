/*
 * Holds the single availability returned after an update; null until assigned.
 */
namespace RenviTro.Dtos
{
    public class AvailabilityUpdateResultsDto
    {
        public AvailabilityUpdateResultsDto() { }
        public RenviTro.Dtos.AvailabilityDto Availability { get; set; }
    }
}
