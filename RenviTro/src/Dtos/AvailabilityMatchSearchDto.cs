/*
 * Carries the availabilities returned by a match search; the list stays null until assigned.
 */
using System.Collections.Generic;
using RenviTro.Models;

namespace RenviTro.Dtos
{
    public class AvailabilityMatchSearchDto
    {
        public List<AvailabilityDto> AvailabilitiesMatched { get; set; }

        public AvailabilityMatchSearchDto()
        {
        }
    }
}
