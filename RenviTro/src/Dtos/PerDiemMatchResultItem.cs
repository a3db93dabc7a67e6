/*
 * Holds one per diem order that matched an availability, as flat properties for the match list. An
 * instance can be created empty, so a deserializer or other code can set the properties, or copied
 * from a Match model. The copy takes each value over as it is, with no conversion or filtering.
 */
using RenviTro.Models;
using System;

namespace RenviTro.Dtos
{
    /// <summary>
    /// One per diem order matching an availability.
    /// </summary>
    public class PerDiemMatchResultItem
    {
        public int OrderId { get; set; }
        public int BranchId { get; set; }
        public int ClientId { get; set; }
        public int WorksiteId { get; set; }
        public string WorksiteName { get; set; }
        public string WorksiteAddress { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public double? WorksiteDistance { get; set; }
        public double? WorksiteLatitude { get; set; }
        public double? WorksiteLongitude { get; set; }
        public string AreaName { get; set; }
        public string ClassName { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public bool SelectedMatch { get; set; }
        public decimal? HourlyRate { get; set; }
        public string Comment { get; set; }
        public int? CurrentOrderStatus { get; set; }
        public DateTime? LastWorkedDate { get; set; }
        public bool IsMatchPreference { get; set; }
        public bool IsBestMatchingOrder { get; set; }

        /// <summary>
        /// Leaves every property at its default: ids are zero, strings and nullable values are
        /// null, and flags are false.
        /// </summary>
        public PerDiemMatchResultItem()
        {
        }

        /// <summary>
        /// Copies all 22 properties from the Match property of the same name. A null match throws
        /// NullReferenceException at the first read. Reference values such as strings are assigned,
        /// so they are shared with the match.
        /// </summary>
        public PerDiemMatchResultItem(Match match)
        {
            OrderId = match.OrderId;
            BranchId = match.BranchId;
            ClientId = match.ClientId;
            WorksiteId = match.WorksiteId;
            WorksiteName = match.WorksiteName;
            WorksiteAddress = match.WorksiteAddress;
            City = match.City;
            State = match.State;
            WorksiteDistance = match.WorksiteDistance;
            WorksiteLatitude = match.WorksiteLatitude;
            WorksiteLongitude = match.WorksiteLongitude;
            AreaName = match.AreaName;
            ClassName = match.ClassName;
            StartDateTime = match.StartDateTime;
            EndDateTime = match.EndDateTime;
            SelectedMatch = match.SelectedMatch;
            HourlyRate = match.HourlyRate;
            Comment = match.Comment;
            CurrentOrderStatus = match.CurrentOrderStatus;
            LastWorkedDate = match.LastWorkedDate;
            IsMatchPreference = match.IsMatchPreference;
            IsBestMatchingOrder = match.IsBestMatchingOrder;
        }
    }
}
