/*
 * Order model built either empty or from a ContractDto. The contract's ids and dates are copied
 * over, and each DTO classification and area becomes a model object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class Order : IOrder
    {
        public Order() { }

        public Order(ContractDto contractDto)
        {
            OrderId = contractDto.OrderId;
            BranchId = contractDto.BranchId;
            WorksiteId = contractDto.WorksiteId;
            OrderStartDate = contractDto.OrderStartDate;
            OrderEndDate = contractDto.OrderEndDate;
            CostCenterId = contractDto.CostCenterId;
            // Classes and Areas become new lists holding one Classification or Area per DTO entry,
            // in the same order; a null DTO list makes Select throw ArgumentNullException.
            Classes = contractDto.Classes.Select(x => new Classification(x)).ToList();
            Areas = contractDto.Areas.Select(x => new Area(x)).ToList();
        }

        /// <summary>
        /// OrderId, both dates and CostCenterId are nullable, so a contract lacking them leaves
        /// null here too.
        /// </summary>
        public int? OrderId { get; set; }
        public int BranchId { get; set; }
        public int WorksiteId { get; set; }
        public DateTime? OrderStartDate { get; set; }
        public DateTime? OrderEndDate { get; set; }
        public int? CostCenterId { get; set; }

        public List<Classification> Classes { get; set; }

        public List<Area> Areas { get; set; }
    }
}
