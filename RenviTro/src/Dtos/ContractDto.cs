/*
 * Describes one contract order with its client, dates, branch, worksite, cost center and the
 * classes and areas it covers.
 */
using System;
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    public class ContractDto
    {
        /// <summary>
        /// ContractSelection matches contracts by OrderId, so an entry with a null OrderId is never
        /// found by it.
        /// </summary>
        public int? OrderId { get; set; }
        public string ClientName { get; set; }
        public DateTime? OrderStartDate { get; set; }
        public DateTime? OrderEndDate { get; set; }
        public int? ClientId { get; set; }
        public int BranchId { get; set; }
        public int WorksiteId { get; set; }
        public int? CostCenterId { get; set; }
        public List<ClassificationDto> Classes { get; set; }
        public List<AreaDto> Areas { get; set; }
    }
}
