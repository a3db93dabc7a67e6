/*
 * A rule whose Check tests a value, with a settable message alongside.
 */
namespace RenviTro.Models.Validation
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
