/*
 * Represents one availability window, with all-day and negative flags, a note and its matches. It
 * can be built empty, from a DTO whose matches are each converted, or from explicit values.
 */
using RenviTro.Dtos;
using System;
using System.Collections.Generic;

namespace RenviTro.Models
{
    public class Availability : IAvailability
    {
        public bool IsAllDay { get; set; }
        public int? Id { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public bool IsNegative { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Starts as an empty list so that the DTO constructor can Add to it. The full constructor
        /// replaces it with the list passed in, which may be null.
        /// </summary>
        public List<Match> Matches { get; set; } = new List<Match>();

        public Availability()
        {
        }

        public Availability(AvailabilityDto availability)
        {
            // An AllDayInd of null counts as not all day.
            IsAllDay = availability.AllDayInd.GetValueOrDefault();
            Id = availability.AvailabilityId;
            StartDateTime = availability.StartDateTime;
            EndDateTime = availability.EndDateTime;
            IsNegative = availability.NegativeInd;
            Note = availability.Note;

            // With no matches in the DTO, the list stays empty rather than null.
            if (availability.Matches != null)
            {
                foreach (var match in availability.Matches)
                {
                    Matches.Add(new Match(match));
                }
            }
        }

        public Availability(bool isAllDay, int? id, DateTime startDateTime, DateTime endDateTime, bool isNegative, string note, List<Match> matches)
        {
            IsAllDay = isAllDay;
            Id = id;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            IsNegative = isNegative;
            Note = note;
            Matches = matches;
        }
    }
}
