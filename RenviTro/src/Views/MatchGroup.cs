using System;

namespace RenviTro.Models
{
    /// <summary>
    /// The key of one group of search results: the day the matches start on and, for searches
    /// made from availability, the availability they were matched to (shown in the group header).
    /// </summary>
    public class MatchGroup
    {
        public MatchGroup(DateTime startDate, Availability availability, bool showAvailabilityText)
        {
            StartDate = startDate;
            Availability = availability;
            ShowAvailabilityText = showAvailabilityText && availability != null;
        }

        public DateTime StartDate { get; }

        public Availability Availability { get; }

        public string StartDateText => StartDate.ToString("dddd, MMMM d").ToUpper();

        /// <summary>
        /// The availability's hours, "All Day" for an all-day one.
        /// </summary>
        public string AvailabilityText => Availability == null ? string.Empty
            : Availability.IsAllDay ? "Available All Day"
            : $"Available {Availability.StartDateTime:h:mm tt} - {Availability.EndDateTime:h:mm tt}";

        public bool ShowAvailabilityText { get; }

        public override string ToString() => StartDateText;
    }
}
