/*
 * Builds a calendar entry from an availability record. It copies the record's id, times and
 * all-day and negative flags, and places the entry on its start day with details shown. The
 * client-name slot is labeled "Unavailable" or "Available".
 */
using System;
using RenviTro.Models;

namespace RenviTro.ViewModels
{
    /// <summary>
    /// A calendar page entry for an availability or unavailability period.
    /// </summary>
    public class CalendarPageAvailableItemViewModel : CalendarPageItemViewModel
    {
        public bool NegativeAvailability { get; set; }

        public IAvailability Availability { get; private set; }

        public CalendarPageAvailableItemViewModel(IAvailability availability)
        {
            // Id is a nullable value, and .Value throws when it is empty, so the record must carry
            // an id.
            Id = availability.Id.Value;
            IsAllDay = availability.IsAllDay;
            IsNegative = availability.IsNegative;
            Id = availability.Id.Value;
            StartDateTime = availability.StartDateTime;
            EndDateTime = availability.EndDateTime;
            // A period crossing midnight is placed on the day it starts.
            Day = availability.StartDateTime.Date;
            ShowDetails = true;
            IsToday = DateTime.Now.Date.Equals(Day);
            NegativeAvailability = availability.IsNegative;
            ClientName = NegativeAvailability ? "Unavailable" : "Available";
            Availability = availability;
        }

        public int Id { get; set; }

        public bool IsAllDay { get; set; }

        public bool IsNegative { get; set; }
    }
}
