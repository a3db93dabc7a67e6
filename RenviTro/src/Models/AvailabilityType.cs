/*
 * Two availability states with fixed values: Available is zero and NotAvailable is one.
 */
namespace RenviTro.Models
{
	public enum AvailabilityType
    {
        Available = 0,
        NotAvailable = 1
    }
}
