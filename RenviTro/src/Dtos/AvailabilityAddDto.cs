/*
 * Wraps a batch of availabilities for an add request, converting each model Availability into an
 * AvailabilityDto in list order.
 */
using System.Collections.Generic;
using RenviTro.Models;

namespace RenviTro.Dtos
{
    public class AvailabilityAddDto
    {
        public List<AvailabilityDto> Availabilities { get; } = new List<AvailabilityDto>();

        public AvailabilityAddDto()
        {
        }

        public AvailabilityAddDto(List<RenviTro.Models.Availability> availabilities)
        {
            // A null list leaves Availabilities as an empty list, so Availabilities is never null.
            if (availabilities == null)
            {
                Availabilities = new List<AvailabilityDto>();
                return;
            }

            foreach (var availability in availabilities)
            {
                Availabilities.Add(new AvailabilityDto(availability));
            }
        }
    }
}
