/*
 * Public-field copy of an availability, built from any IAvailability together with its per-diem
 * matches.
 */
using System;
using System.Collections.Generic;
using RenviTro.Models;

namespace RenviTro.Dtos
{
    public class AvailabilityDto
    {
        public bool? AllDayInd;
        public int? AvailabilityId;
        public DateTime StartDateTime;
        public DateTime EndDateTime;
        /// <summary>
        /// NegativeInd defaults to false and Matches to an empty list, so even the parameterless
        /// constructor yields a non-null Matches.
        /// </summary>
        public bool NegativeInd = false;
        public string Note;
        public List<PerDiemMatchResultItem> Matches = new List<PerDiemMatchResultItem>();

        public AvailabilityDto()
        {
            
        }

        public AvailabilityDto(IAvailability availability)
        {
            AllDayInd = availability.IsAllDay;
            AvailabilityId = availability.Id;
            StartDateTime = availability.StartDateTime;
            EndDateTime = availability.EndDateTime;
            NegativeInd = availability.IsNegative;
            Note = availability.Note;

            // With no matches the early return keeps Matches empty; otherwise each match is
            // wrapped in a PerDiemMatchResultItem in order.
            if (availability.Matches == null)
            {
                return;
            }

            foreach (var match in availability.Matches)
            {
                Matches.Add(new PerDiemMatchResultItem(match));
            }
        }
    }
}
