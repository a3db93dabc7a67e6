/*
 * Per diem search filter that adds day, distance and shift lookup lists to BaseFilter, each mapped
 * from the DTO.
 */
using System.Collections.Generic;
using System.Linq;

using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class PerDiemFilter : BaseFilter
    {
        public PerDiemFilter() { }

        public PerDiemFilter(PerDiemFilterDto perDiemFilterDto) : base(perDiemFilterDto)
        {
            // Each list is replaced only when its DTO Items array has entries; an empty array
            // keeps the empty default list. A null DaysOfTheWeek, DistanceInMiles, Shifts or Items
            // throws NullReferenceException.
            if(perDiemFilterDto.DaysOfTheWeek.Items.Length != 0) DaysOfTheWeek = perDiemFilterDto.DaysOfTheWeek.Items.Select(c => new LookupItem(c)).ToList();
            if(perDiemFilterDto.DistanceInMiles.Items.Length != 0) DistanceInMiles = perDiemFilterDto.DistanceInMiles.Items.Select(c => new LookupItem(c)).ToList();
            if(perDiemFilterDto.Shifts.Items.Length != 0) Shifts = perDiemFilterDto.Shifts.Items.Select(c => new LookupItem(c)).ToList();
        }

        public List<LookupItem> DaysOfTheWeek { get; set; } = new List<LookupItem>();

        public List<LookupItem> DistanceInMiles { get; set; } = new List<LookupItem>();

        public List<LookupItem> Shifts { get; set; } = new List<LookupItem>();
    }
}
