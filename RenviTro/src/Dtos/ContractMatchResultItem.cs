/*
 * One contract match: order, client and worksite IDs, location, class and area names, start,
 * length in weeks and shift details.
 */
using System;

namespace RenviTro.Dtos
{
    public class ContractMatchResultItem
    {
        public int? OrderId { get; set; }
        public int? CurrentOrderStatus { get; set; }
        public int? ClientId { get; set; }
        public int? WorksiteId { get; set; }
        /// <summary>
        /// WorksiteName and Comment start empty and SelectedMatch null, so a new item has non-null
        /// text and no recorded selection.
        /// </summary>
        public string WorksiteName { get; set; } = string.Empty;
        public string City { get; set; }
        public string State { get; set; }
        public string[] Classes { get; set; }
        public string[] Areas { get; set; }
        public DateTime? StartDateTime { get; set; }
        public byte? Weeks { get; set; }
        public string Shifts { get; set; }
        public string ShiftLength { get; set; }
        public string Comment { get; set; } = string.Empty;
        public bool? SelectedMatch { get; set; } = null;
    }
}
