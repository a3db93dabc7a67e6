using System;

namespace RenviTro.Models
{
    /// <summary>
    /// One row of the matching results page: a match that was booked or proposed to, with the
    /// texts its cell shows. WasBookingError is set when the order could not be had.
    /// </summary>
    public class MatchResultItem
    {
        public MatchResultItem(Match match)
        {
            Match = match;
        }

        public Match Match { get; }

        public int OrderTypeId => Match.OrderTypeId;

        public string Month => Match.StartDateTime.ToString("MMM").ToUpper();

        public string Day => Match.StartDateTime.Day.ToString();

        public string DayOfWeek => Match.StartDateTime.ToString("ddd").ToUpper();

        public string Hours => $"{Match.StartDateTime:h:mm tt} - {Match.EndDateTime:h:mm tt}";

        public string Distance => Match.WorksiteDistance.HasValue ? $"{Match.WorksiteDistance:0.0} mi" : string.Empty;

        public string Facility => Match.WorksiteName;

        public string Position => string.Join(" / ", new[] { Match.AreaName, Match.ClassName });

        public DateTime? ExpectedPayDate => null;

        public bool ShowExpectedPayDate => ExpectedPayDate.HasValue;

        public bool WasBookingError => !Match.OrderSuccessful;

        public string WorksiteCityState => Match.WorksiteCityState;

        public string PositionType => Match.PositionType;

        public string ClassName => Match.ClassName;

        public string AreaName => Match.AreaName;

        public string ContractLength => Match.ContractLength.HasValue ? $"{Match.ContractLength} weeks" : string.Empty;
    }
}
