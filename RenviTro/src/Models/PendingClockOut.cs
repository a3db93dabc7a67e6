/*
 * Clock-out data for one availability: its time plus decimal latitude and longitude, with no local
 * time or distance.
 */
using System;
using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class PendingClockOut
    {
        public Int32 AvailabilityId { get; set; }

        public DateTime ClockOut { get; set; }

        public decimal ClockOutLatitude { get; set; }

        public decimal ClockOutLongitude { get; set; }
    }
}
