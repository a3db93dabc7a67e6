/*
 * Reports an add request's outcome as two lists, the availabilities added and those that failed;
 * both stay null until set.
 */
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    public class AvailabilityAddResultsDto
    {
        public List<AvailabilityDto> Availabilities_Added { get; set; }
        public List<AvailabilityDto> Availabilities_Failed { get; set; }

        public AvailabilityAddResultsDto() { }
    }
}
