/*
 * Holds the status and error message shared by repository calls, and a generic subclass adds the
 * typed payload.
 */
namespace RenviTro.Repositories
{
    public class RepositoryResult<T> : RepositoryResult
    {
        public T Data { get; set; }
    }

    public class RepositoryResult
    {
        public RepositoryResultStatus Status { get; set; }
        public string ErrorMsg { get; set; }
    }
}
