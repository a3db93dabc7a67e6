/*
 * Wraps the nullable id of a saved search, fixed at construction.
 */
namespace RenviTro.Models
{
    public class SavedSearchResult
    {
        public SavedSearchResult(int? id)
        {
            Id = id;
        }

        public int? Id { get; }
    }
}
