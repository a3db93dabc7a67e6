/*
 * Request body for cancelling one availability, identified by AvailabilityId and sent with request
 * Metadata.
 */
using RenviTro.Dtos;
namespace RenviTro.Dtos
{
    public class AvailabilityCancelDto
    {
        public AvailabilityCancelDto() { }

        public AvailabilityCancelDto(int id)
        {
            AvailabilityId = id;
        }

        public Metadata Metadata { get; set; }
        public int AvailabilityId { get; set; }
    }
}
