/*
 * Wraps the single availability returned by an update. Both the DTO and its Availability must be
 * non-null, because the conversion reads them.
 */
using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class AvailabilityUpdateResults
    {
        public AvailabilityUpdateResults() { }

        public AvailabilityUpdateResults(AvailabilityUpdateResultsDto results)
        {
            Availability = new Availability(results.Availability);
        }

        public Availability Availability { get; set; }
    }
}
