/*
 * Chooses Put (0) or Post (1) for UploadFile, where Post is the default.
 */
namespace RenviTro.Services
{
    public enum VerbAction : int
    {
        Put = 0,
        Post = 1
    }
}
