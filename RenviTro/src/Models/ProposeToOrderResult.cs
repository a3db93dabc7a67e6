/*
 * Carries the nullable integer results of proposing an availability to an order, with every field,
 * comment included, typed as int?.
 */
using System;

namespace RenviTro.Models
{
    public class ProposeToOrderResult
    {
        public Nullable<int> availabilityId { get; set; }
        public Nullable<int> orderId { get; set; }
        public Nullable<int> employeeId { get; set; }
        public Nullable<int> comment { get; set; }
        public Nullable<int> currentOrderStatus { get; set; }
        public Nullable<int> order_ProfileID { get; set; }

    }
}
