namespace Favorite.Platform.Dtos.Enums
{
    /// <summary>
    /// The values CityResultDto.Status takes, by name: "OK" or "Error".
    /// </summary>
    public enum CityResultStatus
    {
        OK,
        Error,
    }
}
