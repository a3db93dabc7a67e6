/*
 * Declares an empty timecard model type that has no members beyond its parameterless constructor.
 */
namespace RenviTro.Models
{
    public class CompletedTimecard
    {
        public CompletedTimecard()
        {
        }
    }
}
