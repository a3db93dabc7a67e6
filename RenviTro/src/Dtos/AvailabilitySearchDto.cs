/*
 * Carries the availabilities returned by an availability search; the list stays null until
 * assigned.
 */
using System.Collections.Generic;
using RenviTro.Dtos;
using RenviTro.Models;

namespace RenviTro.Dtos
{
    public class AvailabilitySearchDto
    {
        public List<AvailabilityDto> Availabilities { get; set; }

        public AvailabilitySearchDto()
        {
        }
    }
}
