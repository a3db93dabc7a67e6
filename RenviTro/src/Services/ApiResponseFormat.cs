/*
 * Two API response format values; neither has an explicit number, so the first is 0 and the second
 * 1.
 */
namespace RenviTro.Services
{
    public enum ApiResponseFormat
    {
        FavoriteServices,
        Current
    }
}
