/*
 * Builds one order result model from per diem, contract and direct hire result DTOs. Each of those
 * three constructors stamps the matching OrderTypeEnum value and fills only the fields its source
 * carries. Nullable ids and dates from contract and direct hire sources fall back to 0 and
 * default. IsSelected, IsDisabled, DisabledReason and OrderSuccessful go through SetField, which
 * raises PropertyChanged only on a real change; no other property raises anything. SetDisable
 * groups the three state changes a blocked match needs.
 */
using RenviTro.Dtos;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RenviTro.Models
{
    /// <summary>
    /// One order offered to the nurse by a search, of any order type. Selection and the outcome
    /// of booking it raise PropertyChanged, since the result lists bind to them.
    /// </summary>
    public class Match : IMatch, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing fields for the four notifying properties; they are written only through
        /// SetField, except isSelected in the copy constructor.
        /// </summary>
        private bool isSelected;
        private bool isDisabled;
        private string disabledReason;
        private bool orderSuccessful;

        public int OrderId { get; set; }
        public int OrderTypeId { get; set; }
        public int BranchId { get; set; }
        public int ClientId { get; set; }
        public int? AvailabilityId { get; set; }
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
        public string PositionType { get; set; }
        public byte? ContractLength { get; set; }
        public string Shifts { get; set; }

        /// <summary>
        /// StartDateTime with the time of day set to midnight; its DateTime Kind is kept.
        /// </summary>
        public DateTime StartDate => StartDateTime.Date;
        /// <summary>
        /// Joins only the non-blank parts: City "Austin" with a blank State gives "Austin", both
        /// present give "Austin, TX", and both blank give an empty string.
        /// </summary>
        public string WorksiteCityState => string.Join(", ", new[] { City, State }.Where(s => !string.IsNullOrWhiteSpace(s)));
        /// <summary>
        /// These flags let a row hide a blank address, a missing rate or a blank comment.
        /// </summary>
        public bool ShowWorksiteAddress => !string.IsNullOrWhiteSpace(WorksiteAddress);
        public bool ShowHourlyRate => HourlyRate.HasValue;
        public bool ShowComment => !string.IsNullOrWhiteSpace(Comment);

        public bool IsSelected
        {
            get => isSelected;
            set => SetField(ref isSelected, value);
        }

        public bool IsDisabled
        {
            get => isDisabled;
            set => SetField(ref isDisabled, value);
        }

        public string DisabledReason
        {
            get => disabledReason;
            set => SetField(ref disabledReason, value);
        }

        public bool OrderSuccessful
        {
            get => orderSuccessful;
            set => SetField(ref orderSuccessful, value);
        }

        public Match()
        {
        }

        public Match(PerDiemMatchResultItem item) : this(item, null)
        {
        }

        /// <summary>
        /// Per diem matches arrive grouped under an availability, whose id is handed in.
        /// </summary>
        public Match(PerDiemMatchResultItem item, int? availabilityId)
        {
            // Per diem ids and dates are not nullable, so they are copied as they are;
            // PositionType, ContractLength and Shifts stay unset.
            OrderTypeId = (int)OrderTypeEnum.PerDiem;
            AvailabilityId = availabilityId;
            OrderId = item.OrderId;
            BranchId = item.BranchId;
            ClientId = item.ClientId;
            WorksiteId = item.WorksiteId;
            WorksiteName = item.WorksiteName;
            WorksiteAddress = item.WorksiteAddress;
            City = item.City;
            State = item.State;
            WorksiteDistance = item.WorksiteDistance;
            WorksiteLatitude = item.WorksiteLatitude;
            WorksiteLongitude = item.WorksiteLongitude;
            AreaName = item.AreaName;
            ClassName = item.ClassName;
            StartDateTime = item.StartDateTime;
            EndDateTime = item.EndDateTime;
            SelectedMatch = item.SelectedMatch;
            HourlyRate = item.HourlyRate;
            Comment = item.Comment;
            CurrentOrderStatus = item.CurrentOrderStatus;
            LastWorkedDate = item.LastWorkedDate;
            IsMatchPreference = item.IsMatchPreference;
            IsBestMatchingOrder = item.IsBestMatchingOrder;
        }

        public Match(ContractMatchResultItem item)
        {
            OrderTypeId = (int)OrderTypeEnum.Contract;
            // Contract ids are nullable; a missing one becomes 0 rather than throwing.
            OrderId = item.OrderId ?? 0;
            ClientId = item.ClientId ?? 0;
            WorksiteId = item.WorksiteId ?? 0;
            WorksiteName = item.WorksiteName;
            City = item.City;
            State = item.State;
            // The list is joined into one comma-separated string, so two names "ICU" and "ER" give
            // "ICU, ER"; a null list stays null and an empty one gives an empty string.
            AreaName = item.Areas == null ? null : string.Join(", ", item.Areas);
            ClassName = item.Classes == null ? null : string.Join(", ", item.Classes);
            // A missing start becomes DateTime.MinValue, which the end date below then repeats.
            StartDateTime = item.StartDateTime ?? default;
            // The end is the start plus seven days per contract week: 13 weeks ends 91 days later
            // at the same time of day. Without a start or weeks, the end equals the start.
            EndDateTime = item.StartDateTime.HasValue && item.Weeks.HasValue ? item.StartDateTime.Value.AddDays(7 * item.Weeks.Value) : StartDateTime;
            ContractLength = item.Weeks;
            Shifts = item.Shifts;
            Comment = item.Comment;
            CurrentOrderStatus = item.CurrentOrderStatus;
            SelectedMatch = item.SelectedMatch ?? false;
        }

        public Match(DirectHireMatchResultItem item)
        {
            OrderTypeId = (int)OrderTypeEnum.DirectHire;
            OrderId = item.OrderId ?? 0;
            ClientId = item.ClientId ?? 0;
            WorksiteId = item.WorksiteId ?? 0;
            PositionType = item.PositionType;
            City = item.City;
            State = item.State;
            AreaName = item.Areas == null ? null : string.Join(", ", item.Areas);
            ClassName = item.Classes == null ? null : string.Join(", ", item.Classes);
            StartDateTime = item.StartDateTime ?? default;
            // Direct hire has no length, so the end equals the start; worksite name, address,
            // branch and rate stay unset.
            EndDateTime = StartDateTime;
            Shifts = item.Shifts;
            Comment = item.Comment;
            CurrentOrderStatus = item.CurrentOrderStatus;
            SelectedMatch = item.SelectedMatch ?? false;
        }

        /// <summary>
        /// Copies the order and its selection, but not the outcome of an earlier booking.
        /// </summary>
        public Match(Match match)
        {
            OrderId = match.OrderId;
            OrderTypeId = match.OrderTypeId;
            BranchId = match.BranchId;
            ClientId = match.ClientId;
            AvailabilityId = match.AvailabilityId;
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
            PositionType = match.PositionType;
            ContractLength = match.ContractLength;
            Shifts = match.Shifts;
            // Writing the field directly raises no PropertyChanged, which is harmless on a new
            // object. IsDisabled and DisabledReason keep their defaults.
            isSelected = match.IsSelected;
        }

        /// <summary>
        /// Marks the match as not bookable, with the reason shown in its row; a disabled match is
        /// not selected.
        /// </summary>
        public void SetDisable(string reason)
        {
            // The reason is set before IsDisabled, so a handler reacting to IsDisabled already
            // finds the text. Clearing IsSelected last also unselects a match chosen before it was
            // blocked.
            DisabledReason = reason;
            IsDisabled = true;
            IsSelected = false;
        }

        private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals handles null and compares bools and strings by value. Setting
            // IsSelected to true twice therefore notifies only once.
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            // CallerMemberName supplies the calling property's name, so the IsDisabled setter
            // raises the event for "IsDisabled" without a hand-written name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
