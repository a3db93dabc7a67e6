/*
 * Pairs search matches with availabilities; both lists start empty rather than null.
 */
using System.Collections.Generic;

namespace RenviTro.Models
{
    public class OrderSearchResult
    {
        public List<Match> Matches { get; set; } = new List<Match>();

        public List<Availability> Availabilities { get; set; } = new List<Availability>();
    }
}
