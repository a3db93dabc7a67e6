/*
 * Builds a saved order search record from a SearchFilter by copying its filter lists and settings.
 * City and CityName read and write one backing field, as do States and StateProvinceCds, so either
 * name in a pair sees the value set through the other.
 */
namespace RenviTro.Dtos
{
    using RenviTro.Models;
    using System.Collections.Generic;

    public class ModifyOrderSavedSearchDto
    {
        /// <summary>
        /// Each field backs two properties; setting CityName to "X" makes City return "X" too.
        /// </summary>
        private string _City;
        private List<string> _States;

        public ModifyOrderSavedSearchDto()
        {

        }

        /// <summary>
        /// Marks the search active, leaves Name unset, clears both coordinates and maps OrderTypeId
        /// onto DVSavedOrderSearchTypeID. Every other value comes from the filter's property of the
        /// same name. A null filter throws on the first read.
        /// </summary>
        public ModifyOrderSavedSearchDto(SearchFilter SavedSearch)
        {
            ActiveInd = true;
            Areas = SavedSearch.Areas;
            City = SavedSearch.City;
            Classes = SavedSearch.Classes;
            DaysOfTheWeek = SavedSearch.DaysOfTheWeek;
            DistanceInMiles = SavedSearch.DistanceInMiles;
            DVSavedOrderSearchTypeID = SavedSearch.OrderTypeId;
            Facilities = SavedSearch.Facilities;
            WorkSites = SavedSearch.WorkSites;
            Frequency = SavedSearch.Frequency;
            LocationLatitude = null;
            LocationLongitude = null;
            Shifts = SavedSearch.Shifts;
            States = SavedSearch.States;
        }


        public string Name { get; set; }


        public int? DVSavedOrderSearchTypeID { get; set; }
        public int? Frequency { get; set; }

        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        public List<string> States
        {
            get { return _States; }
            set { _States = value; }
        }

        /// <summary>
        /// Alias of City.
        /// </summary>
        public string CityName
        {
            get { return _City; }
            set { _City = value; }
        }

        /// <summary>
        /// Alias of States.
        /// </summary>
        public List<string> StateProvinceCds
        {
            get { return _States; }
            set { _States = value; }
        }

        public decimal? LocationLatitude { get; set; }
        public decimal? LocationLongitude { get; set; }
        public List<int> Classes { get; set; }
        public List<int> Areas { get; set; }
        public List<int> Facilities { get; set; }
        public List<int> WorkSites { get; set; }
        public int? DistanceInMiles { get; set; }

        public List<int> Shifts { get; set; }
        public List<int> DaysOfTheWeek { get; set; }

        public bool? ActiveInd { get; set; }
    }
}
