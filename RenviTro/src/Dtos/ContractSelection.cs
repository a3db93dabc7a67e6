/*
 * Tracks a chosen contract (order, worksite, class, area and cost center IDs) and turns the IDs
 * into display text by looking them up in an attached ContractSearchDto. The name and date
 * properties are computed on every read, so they follow the current IDs and search data without
 * caching. Each falls back to a fixed label or empty text when ContractSearch or a needed ID is
 * null, or when the lookup finds nothing.
 */
using RenviTro.Dtos;
using System;
using System.Collections.Generic;

using System.Linq;

namespace RenviTro.Dtos
{
    public class ContractSelection
    {
        public ContractSelection() { }

        public ContractSelection(ContractSearchDto contractSearch)
        {
            ContractSearch = contractSearch;
        }

        /// <summary>
        /// OrderId
        /// </summary>
        public int? OrderId { get; set; }
        /// <summary>
        /// An order counts as selected whenever OrderId has a value, even one absent from
        /// ContractSearch.
        /// </summary>
        public bool OrderSelected { get { return OrderId.HasValue; } }

        public string OrderClientName
        {
            get
            {
                string toReturn = "Contract";
                if (ContractSearch != null)
                {
                    if (this.OrderId != null)
                    {
                        // Finds the one contract with this OrderId; SingleOrDefault throws if two
                        // contracts share it, and no match or a blank client name falls back to
                        // "Contract".
                        toReturn = ContractSearch.Contracts.Where(o => o.OrderId.HasValue && o.OrderId.Value == this.OrderId.Value).Select(o => o.ClientName).SingleOrDefault();
                        if (string.IsNullOrWhiteSpace(toReturn))
                        {
                            toReturn = "Contract";
                        }
                    }
                }
                return toReturn;
            }
        }

        public string OrderDates
        {
            get
            {
                string toReturn = "";
                if (ContractSearch != null)
                {
                    if (this.OrderId != null)
                    {
                        Tuple<DateTime?, DateTime?> start_end_tuple = ContractSearch.Contracts
                                        .Where(c => c.OrderId.HasValue && c.OrderId.Value == this.OrderId.Value)
                                        .Select(c => new Tuple<DateTime?, DateTime?>(c.OrderStartDate, c.OrderEndDate))
                                        .SingleOrDefault();
                        if (start_end_tuple != null)
                        {
                            // Formats both dates as MM/dd/yyyy joined by " - "; a null date adds
                            // nothing, so a missing end date leaves a trailing " - ".
                            toReturn = start_end_tuple.Item1?.ToString("MM/dd/yyyy") + " - " + start_end_tuple.Item2?.ToString("MM/dd/yyyy");
                        }
                    }
                }
                return toReturn;
            }
        }

        /// <summary>
        /// Worksite ID
        /// </summary>
        public int? WorksiteId { get; set; }
        /// <summary>
        /// A worksite counts only when an order is also chosen, matching WorksiteName, which
        /// ignores WorksiteId without an OrderId.
        /// </summary>
        public bool WorksiteSelected { get { return OrderId.HasValue && WorksiteId.HasValue; } }

        public string WorksiteName
        {
            get
            {
                string toReturn = "Worksite";
                if (ContractSearch != null)
                {
                    if (this.OrderId != null)
                    {
                        if (this.WorksiteId != null)
                        {
                            // Two-step lookup: the chosen contract supplies its ClientId, then
                            // that client's Worksites are searched for WorksiteId; a missing
                            // contract, client or worksite, or a blank name, leaves "Worksite",
                            // and duplicate matches at either step throw.
                            int? clientId = ContractSearch.Contracts.Where(o => o.OrderId.HasValue && o.OrderId.Value == this.OrderId.Value).Select(o => o.ClientId).SingleOrDefault();
                            if (clientId != null)
                            {
                                List<WorksiteDto> worksites = ContractSearch.Clients.Where(c => c.ClientId == clientId.Value).Select(c => c.Worksites).SingleOrDefault();
                                if (worksites != null && worksites.Count > 0)
                                {
                                    toReturn = worksites.Where(w => w.WorksiteId == this.WorksiteId.Value).Select(w => w.WorksiteName).SingleOrDefault();
                                    if (string.IsNullOrWhiteSpace(toReturn))
                                    {
                                        toReturn = "Worksite";
                                    }
                                }
                            }
                        }
                    }
                }
                return toReturn;
            }
        }
        /// <summary>
        /// ClassId
        /// </summary>
        public int? ClassId { get; set; }
        /// <summary>
        /// AreaId 
        /// </summary>
        public int? AreaId { get; set; }

        public int? CostCenterId { get; set; }

        /// <summary>
        /// Source data for every lookup above; when null, each computed property returns its
        /// default text.
        /// </summary>
        public ContractSearchDto ContractSearch { get; set; }
    }
}
