using System.Collections.Generic;

namespace Favorite.Platform.Dtos
{
    /// <summary>
    /// The answer of a city search. Status is "OK" on success; any other value is a failure
    /// described by Error_message.
    /// </summary>
    public class CityResultDto
    {
        public string Status { get; set; }
        public string Error_message { get; set; }
        public IEnumerable<CityPredictionDto> Predictions { get; set; }
    }
}
