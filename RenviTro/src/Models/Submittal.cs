/*
 * Flattens an order proposal's per diem, contract and direct hire orders into one list of
 * SubmittalItem rows. Each order DTO is first wrapped in a Match. The SubmittalItem constructor
 * then copies that Match's fields and takes the order type name that Submittal passes in. The row
 * texts join only the non-blank parts with ", ", so a missing value drops out without leaving a
 * stray separator.
 */
using RenviTro.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// The orders the nurse has been proposed to, of all three order types, as one list.
    /// </summary>
    public class Submittal
    {
        public List<SubmittalItem> Submittals { get; set; } = new List<SubmittalItem>();

        public Submittal()
        {
        }

        public Submittal(OrderProposalDto orderProposalDto)
        {
            // A null list in the DTO counts as empty, so a proposal lacking one order type still
            // yields the others. Rows always come in the order per diem, then contract, then
            // direct hire.
            Submittals.AddRange((orderProposalDto.PerDiemMatchOrders ?? new List<PerDiemMatchResultItem>()).Select(o => new SubmittalItem(new Match(o), "Per Diem")));
            Submittals.AddRange((orderProposalDto.ContractOrders ?? new List<ContractMatchResultItem>()).Select(o => new SubmittalItem(new Match(o), "Contract")));
            Submittals.AddRange((orderProposalDto.DirectHireOrders ?? new List<DirectHireMatchResultItem>()).Select(o => new SubmittalItem(new Match(o), "Direct Hire")));
        }
    }

    /// <summary>
    /// One proposed order with the name of its order type.
    /// </summary>
    public class SubmittalItem
    {
        public int OrderId { get; set; }
        public int OrderTypeId { get; set; }
        public string OrderType { get; set; }
        public int? CurrentOrderStatus { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string WorksiteName { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string AreaName { get; set; }
        public string ClassName { get; set; }
        public string PositionType { get; set; }
        public string Comment { get; set; }
        public byte? Weeks { get; set; }
        public string Shifts { get; set; }

        // Row texts of the Submittals list templates (AssignmentsPage).
        public string StartDateTimeFormatted => StartDateTime.ToString("M/d/yyyy");
        public string Classes => ClassName;
        public string Areas => AreaName;
        public string CityState => JoinText(City, State);
        /// <summary>
        /// For example, Weeks 13 and Shifts "Nights" give "13 weeks, Nights". With Weeks null only
        /// "Nights" is left, and with both missing the result is an empty string.
        /// </summary>
        public string WeeksAndShifts => JoinText(Weeks.HasValue ? $"{Weeks} weeks" : null, Shifts);
        public string PositionTypeAndShifts => JoinText(PositionType, Shifts);

        public SubmittalItem()
        {
        }

        public SubmittalItem(Match match, string orderType)
        {
            OrderId = match.OrderId;
            OrderTypeId = match.OrderTypeId;
            OrderType = orderType;
            CurrentOrderStatus = match.CurrentOrderStatus;
            StartDateTime = match.StartDateTime;
            EndDateTime = match.EndDateTime;
            WorksiteName = match.WorksiteName;
            City = match.City;
            State = match.State;
            AreaName = match.AreaName;
            ClassName = match.ClassName;
            PositionType = match.PositionType;
            Comment = match.Comment;
            // The contract length from the Match is what fills Weeks.
            Weeks = match.ContractLength;
            Shifts = match.Shifts;
        }

        /// <summary>
        /// Null, empty and whitespace parts are skipped before joining, so JoinText("Austin", null)
        /// gives "Austin" rather than "Austin, ".
        /// </summary>
        static string JoinText(params string[] parts) => string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
    }
}
