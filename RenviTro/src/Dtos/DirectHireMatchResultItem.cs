/*
 * One direct-hire match: order, client and worksite IDs, position type, location, class and area
 * names, start and shifts.
 */
using System;

namespace RenviTro.Dtos
{
    public class DirectHireMatchResultItem
    {
        public int? OrderId { get; set; }
        public int? CurrentOrderStatus { get; set; }
        public int? ClientId { get; set; }
        public int? WorksiteId { get; set; }
        public string PositionType { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string[] Classes { get; set; }
        public string[] Areas { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string Shifts { get; set; }
        /// <summary>
        /// Comment starts empty and SelectedMatch null, so a new item has non-null text and no
        /// recorded selection.
        /// </summary>
        public string Comment { get; set; } = string.Empty;
        public bool? SelectedMatch { get; set; } = null;
    }
}
