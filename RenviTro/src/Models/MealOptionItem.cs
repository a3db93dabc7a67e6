using System;

namespace RenviTro.Models
{
    /// <summary>
    /// A meal option chosen for a timecard, with the meal's times once they are resolved
    /// against the shift.
    /// </summary>
    public class MealOptionItem
    {
        public int DecodeValueId { get; set; }
        public int DecodeTypeId { get; set; }
        public int? DecodeId { get; set; }
        public string DecodeValueName { get; set; }
        public TimeSpan StartMealTime { get; set; }
        public TimeSpan EndMealTime { get; set; }
        public DateTime? StartMeal { get; set; }
        public DateTime? EndMeal { get; set; }

        /// <summary>
        /// Only the option with decode id 1 is a meal taken, which has a start and an end; the
        /// others are recorded at a single point.
        /// </summary>
        public bool HasMealTime => DecodeId == 1;

        public MealOptionItem()
        {
        }

        public MealOptionItem(int decodeValueId, int decodeTypeId, int? decodeId, string decodeValueName)
        {
            DecodeValueId = decodeValueId;
            DecodeTypeId = decodeTypeId;
            DecodeId = decodeId;
            DecodeValueName = decodeValueName;
        }
    }
}
