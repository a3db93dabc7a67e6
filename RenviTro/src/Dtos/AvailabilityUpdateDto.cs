/*
 * Wraps one availability for an update request.
 */
using RenviTro.Models;

namespace RenviTro.Dtos
{
    public class AvailabilityUpdateDto
    {
        public AvailabilityUpdateDto()
        {

        }

        public AvailabilityUpdateDto(Availability availability)
        {
            // On null input Availability keeps its initializer, an empty AvailabilityDto, so it is
            // never null; otherwise a converted copy replaces it.
            if (availability == null)
            {
                return;
            }
            Availability = new AvailabilityDto(availability);
        }

        public AvailabilityDto Availability { get; } = new AvailabilityDto();
    }
}
