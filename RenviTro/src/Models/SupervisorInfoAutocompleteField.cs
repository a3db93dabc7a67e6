/*
 * Selects which supervisor field, first name, last name or title, autocompletes.
 */
namespace RenviTro.Models
{
    public enum SupervisorInfoAutocompleteField
    {
        FirstName = 0,
        LastName = 1,
        Title = 2
    }
}
