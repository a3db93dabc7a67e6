/*
 * A span of availability, optionally all day, with an optional Id, a note, a negative flag and the
 * matches linked to it.
 */
using System;
using System.Collections.Generic;

namespace RenviTro.Models
{
	public interface IAvailability
    {
        bool IsAllDay { get; set; }
        int? Id { get; set; }
        DateTime StartDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        bool IsNegative { get; set; }
        string Note { get; set; }
        List<Match> Matches { get; set; }
    }
}
