/*
 * Splits an add response into converted added and failed availabilities. A null DTO yields two
 * empty lists, while the parameterless constructor leaves both lists null.
 */
using RenviTro.Dtos;
using System.Collections.Generic;

namespace RenviTro.Models
{
    public class AvailabilityAddResults
    {
        public AvailabilityAddResults() { }

        public AvailabilityAddResults(AvailabilityAddResultsDto results)
        {
            Availabilities_Added = new List<Availability>();
            Availabilities_Failed = new List<Availability>();

            if(results != null)
            {
                // For a non-null results object, both of its lists must be non-null, or the
                // foreach throws.
                foreach (var avail in results.Availabilities_Added)
                {
                    Availabilities_Added.Add(new Availability(avail));
                }

                foreach (var avail in results.Availabilities_Failed)
                {
                    Availabilities_Failed.Add(new Availability(avail));
                }
            }
        }

        public List<Availability> Availabilities_Added { get; set; }
        public List<Availability> Availabilities_Failed { get; set; }
    }
}
