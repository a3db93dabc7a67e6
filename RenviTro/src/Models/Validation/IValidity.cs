/*
 * Exposes a single settable IsValid flag for objects carrying validation state.
 */
namespace RenviTro.Models.Validation
{
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
