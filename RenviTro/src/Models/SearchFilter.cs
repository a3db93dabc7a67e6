using RenviTro.Dtos;
using StaffingDTO;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// The criteria of an order search. It is sent whole as JSON in the search request, so its
    /// property names are the names the server reads.
    /// </summary>
    public class SearchFilter
    {
        public int? OrderTypeId { get; set; }
        public string OrderType { get; set; }
        public int? SavedSearchID { get; set; }
        public string Name { get; set; }
        public List<int> Areas { get; set; } = new List<int>();
        public List<int> Classes { get; set; } = new List<int>();
        public List<int> DaysOfTheWeek { get; set; } = new List<int>();
        public int? DistanceInMiles { get; set; }
        public List<int> Facilities { get; set; } = new List<int>();
        public List<int> WorkSites { get; set; } = new List<int>();
        public int? Frequency { get; set; }
        public List<int> Shifts { get; set; } = new List<int>();
        public string City { get; set; }
        public List<string> States { get; set; } = new List<string>();
        public bool AvailabilityRequired { get; set; }
        public List<int> AvailabilityIds { get; set; }
        public string[] OrderIds { get; set; }

        public SearchFilter()
        {
        }

        /// <summary>
        /// A search named only by its type and saved search; the server fills in the saved
        /// criteria.
        /// </summary>
        public SearchFilter(int orderTypeId, string orderType, int? savedSearchId, string name)
        {
            OrderTypeId = orderTypeId;
            OrderType = orderType;
            SavedSearchID = savedSearchId;
            Name = name;
        }

        public SearchFilter(int orderTypeId, string orderType, int? savedSearchId, string name,
            List<int> areas, List<int> classes, List<int> daysOfTheWeek, int? distanceInMiles,
            List<int> facilities, List<int> workSites, int? frequency, List<int> shifts,
            string city, List<string> states, bool availabilityRequired, List<int> availabilityIds)
            : this(orderTypeId, orderType, savedSearchId, name)
        {
            Areas = areas;
            Classes = classes;
            DaysOfTheWeek = daysOfTheWeek;
            DistanceInMiles = distanceInMiles;
            Facilities = facilities;
            WorkSites = workSites;
            Frequency = frequency;
            Shifts = shifts;
            City = city;
            States = states;
            AvailabilityRequired = availabilityRequired;
            AvailabilityIds = availabilityIds;
        }

        /// <summary>
        /// The selected items of a saved per diem search.
        /// </summary>
        public SearchFilter(PerDiemFilterDto filterDto) : this((BaseFilterDto)filterDto)
        {
            DaysOfTheWeek = SelectedIds(filterDto.DaysOfTheWeek);
            DistanceInMiles = SelectedIds(filterDto.DistanceInMiles).Cast<int?>().FirstOrDefault();
            Shifts = SelectedIds(filterDto.Shifts);
        }

        /// <summary>
        /// The selected items of a saved contract or direct hire search.
        /// </summary>
        public SearchFilter(ContractDirectHireFilterDto filterDto) : this((BaseFilterDto)filterDto)
        {
            City = filterDto.City ?? filterDto.CityName;
            States = filterDto.States?.Items?.Where(i => i.Selected == true).Select(i => i.Id).ToList() ?? new List<string>();
        }

        private SearchFilter(BaseFilterDto filterDto)
        {
            OrderTypeId = filterDto.OrderType?.Id;
            OrderType = filterDto.OrderType?.Name;
            SavedSearchID = filterDto.Id;
            Name = filterDto.Name;
            Areas = SelectedIds(filterDto.Areas);
            Classes = SelectedIds(filterDto.Classes);
            Facilities = SelectedIds(filterDto.Facilities);
            WorkSites = SelectedIds(filterDto.WorkSites);
            Frequency = SelectedIds(filterDto.Frequency).Cast<int?>().FirstOrDefault();
        }

        /// <summary>
        /// Ids of the items marked selected; ids that are not numbers are skipped.
        /// </summary>
        private static List<int> SelectedIds(LookupDto lookup)
        {
            var ids = new List<int>();
            foreach (var item in lookup?.Items ?? new LookupItemDto[0])
            {
                if (item.Selected == true && int.TryParse(item.Id, out var id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }
    }

    /// <summary>
    /// The default per diem search: every area and class within the given distance.
    /// </summary>
    public class PerdiemSearchFilter : SearchFilter
    {
        public PerdiemSearchFilter(int distanceInMiles)
            : base((int)OrderTypeEnum.PerDiem, "Per Diem", null, string.Empty)
        {
            DistanceInMiles = distanceInMiles;
        }
    }
}
