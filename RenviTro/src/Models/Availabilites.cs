using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// The nurse's availabilities as one cached list (the name is spelled so throughout).
    /// </summary>
    public class Availabilites
    {
        public List<Availability> Items { get; set; } = new List<Availability>();

        public Availabilites()
        {
        }

        public Availabilites(List<AvailabilityDto> availabilities)
        {
            Items = availabilities?.Select(a => new Availability(a)).ToList() ?? new List<Availability>();
        }
    }
}
