/*
 * Holds one payment election: account number, bank name, routing number and an integer type.
 */
namespace RenviTro.Dtos
{
    public class PaymentElectionResource
    {
        public string AccountNumber { get; set; }
        public string BankName { get; set; }
        public string RoutingNumber { get; set; }
        public int Type { get; set; }
    }
}
