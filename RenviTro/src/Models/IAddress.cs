/*
 * Postal address with two street lines, city, state and ZIP, plus decimal latitude and longitude.
 */
namespace RenviTro.Models
{
    public interface IAddress
    {
        string Address1 { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        decimal GeoLatitude { get; set; }
        decimal GeoLongitude { get; set; }
        string State { get; set; }
        string Zip { get; set; }
    }
}
