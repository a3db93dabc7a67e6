/*
 * Request to propose a profile for an order with a given order status.
 */
namespace StaffingDTO.Freelancer.Orders
{
    public class ProposeFreelancerToOrderRequest
    {
        public int ProfileId { get; set; }
        public int OrderStatusId { get; set; }
    }
}
