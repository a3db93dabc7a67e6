namespace Favorite.Platform.Dtos
{
    /// <summary>
    /// One city found by a search: PrimaryText is the city, SecondaryText the region and country
    /// it lies in.
    /// </summary>
    public class CityPredictionDto
    {
        public string PrimaryText { get; set; }
        public string SecondaryText { get; set; }
    }
}
