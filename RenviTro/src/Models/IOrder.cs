/*
 * Order with area and class lists; its id, cost center id and start and end dates are all
 * nullable.
 */
using System;
using System.Collections.Generic;

namespace RenviTro.Models
{
    public interface IOrder
    {
        List<Area> Areas { get; set; }
        List<Classification> Classes { get; set; }
        int? CostCenterId { get; set; }
        DateTime? OrderEndDate { get; set; }
        int? OrderId { get; set; }
        DateTime? OrderStartDate { get; set; }
    }
}
