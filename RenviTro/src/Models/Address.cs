/*
 * Builds an address from either a worksite DTO or a common address. The worksite path sets the
 * lines, city, state, zip and coordinates but leaves Id null. The common-address path sets Id but
 * leaves both coordinates at 0.
 */
using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class Address : IAddress
    {
        public Address() { }
        public Address(WorksiteDto worksiteDto)
        {
            Address1 = worksiteDto.AddressLine1;
            Address2 = worksiteDto.AddressLine2;
            City = worksiteDto.City;
            State = worksiteDto.State;
            Zip = worksiteDto.Zip;
            GeoLongitude = worksiteDto.GeoLongitude;
            GeoLatitude = worksiteDto.GeoLatitude;
        }

        /// <summary>
        /// Every read is null-conditional, so a null address yields an Address whose fields are all
        /// null instead of throwing. Zip comes from PostalCode and State from StateCode.
        /// </summary>
        public Address(StaffingDTO.Common.Address address)
        {
            Id = address?.Id;
            Address1 = address?.Address1;
            Address2 = address?.Address2;
            City = address?.City;
            Zip = address?.PostalCode;
            State = address?.StateCode;
        }

        public int? Id { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public decimal GeoLongitude { get; set; }
        public decimal GeoLatitude { get; set; }
    }
}
