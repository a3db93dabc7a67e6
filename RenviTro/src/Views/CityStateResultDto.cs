using Favorite.Platform.Dtos;

namespace RenviTro.Models
{
    /// <summary>
    /// The city chosen on the city search page, returned to its caller under "CityStateKey":
    /// the prediction's city and the state code its region text starts with ("IL, USA").
    /// </summary>
    public class CityStateResultDto
    {
        public CityStateResultDto(CityPredictionDto city)
        {
            City = city?.PrimaryText;
            State = city?.SecondaryText?.Split(',')[0].Trim();
        }

        public string City { get; }

        public string State { get; }

        /// <summary>"Springfield, IL".</summary>
        public string CityState => string.IsNullOrWhiteSpace(State) ? City : $"{City}, {State}";
    }
}
