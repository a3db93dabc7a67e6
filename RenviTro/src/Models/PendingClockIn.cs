/*
 * Clock-in data for one availability: a DateTime plus a local-time copy, and latitude, longitude
 * and distance as decimals.
 */
using System;

namespace RenviTro.Models
{
    public class PendingClockIn
    {
        public Int32 AvailabilityId { get; set; }

        public DateTime ClockIn { get; set; }

        public DateTime ClockInLocal { get; set; }

        public decimal ClockInLatitude { get; set; }

        public decimal ClockInLongitude { get; set; }

        public decimal ClockInDistance { get; set; }
    }
}
