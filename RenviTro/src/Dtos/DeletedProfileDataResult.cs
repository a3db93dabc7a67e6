namespace RenviTro.Dtos
{
    /// <summary>
    /// Reply to deleting a profile record; its content is not read.
    /// </summary>
    public class DeletedProfileDataResult
    {
    }
}
