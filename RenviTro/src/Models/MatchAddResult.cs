/*
 * Converts the DTO returned after booking into lists of failed availability ids, worksites and
 * schedules. Each worksite and schedule DTO becomes its model.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// Outcome of booking matches: the availabilities that failed and the schedules created.
    /// </summary>
    public class MatchAddResult
    {
        public List<int> FailedAvailabilityIds { get; set; } = new List<int>();
        public List<Worksite> Worksites { get; set; } = new List<Worksite>();
        public List<Schedule> Schedules { get; set; } = new List<Schedule>();

        public MatchAddResult()
        {
        }

        public MatchAddResult(MatchAddResultDto matchAddResultDto)
        {
            // Null lists become empty ones. The failed id list is the DTO's own list object, not a
            // copy.
            FailedAvailabilityIds = matchAddResultDto.FailedAvailabilityIDs ?? new List<int>();
            Worksites = matchAddResultDto.Worksites?.Select(w => new Worksite(w)).ToList() ?? new List<Worksite>();
            Schedules = matchAddResultDto.Schedules?.Select(s => new Schedule(s)).ToList() ?? new List<Schedule>();
        }
    }
}
