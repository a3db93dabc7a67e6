/*
 * Top-level update request pairing request Metadata with update options built from a model
 * Availability.
 */
using RenviTro;
using RenviTro.Dtos;
using RenviTro.Models;

namespace RenviTro.Dtos
{
    public class AvailabilityUpdateParentDto
    {
        public AvailabilityUpdateParentDto()
        {

        }

        public AvailabilityUpdateParentDto(Availability availability)
        {
            // Unlike AvailabilityUpdateDto, a null availability leaves Options null here, so
            // callers must check Options before reading Options.Availability.
            if (availability == null)
            {
                return;
            }

            Options = new AvailabilityUpdateDto(availability);

        }
        
        public Metadata Metadata { get; set; }
        public AvailabilityUpdateDto Options { get; set; }
    }
}
