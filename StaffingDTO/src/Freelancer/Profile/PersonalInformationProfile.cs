/*
 * Holds a freelancer profile's personal details, addresses, professions, specialties and phone
 * numbers, with helpers that render name, address and phone as display strings.
 */
using StaffingDTO.Common;
using System;
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.Profile
{
    public class PersonalInformationProfile
    {
        public int? ProfileId { get; set; }
        public DateTime? BirthDate { get; set; }
        public string EmailAddress { get; set; }
        public EmergencyContact EmergencyContact { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Address MailingAddress { get; set; }
        public string Ssn { get; set; }
        public string SsnLastFour { get; set; }
        public string Gender { get; set; }
        public string EthnicityCode { get; set; }
        public string PrimaryPhoneNumber { get; set; }
        public Address PhysicalAddress { get; set; }
        public IEnumerable<PersonalProfileProfessionDto> Professions { get; set; }
        public IEnumerable<int> SpecialtyIds { get; set; }
        public IEnumerable<ProfilePhoneNumberDto> AlternatePhoneNumbers { get; set; }


        /// <summary>
        /// String concatenation turns a null part into empty text, so a null LastName leaves a
        /// trailing space after FirstName.
        /// </summary>
        public string FullName()
        {
            return FirstName + " " + LastName;
        }

        /// <summary>
        /// Renders two lines, street then city, state and postal code; a null PhysicalAddress
        /// yields only the spaces, newline and comma instead of throwing.
        /// </summary>
        public string Address()
        {
            return PhysicalAddress?.Address1 + " " + PhysicalAddress?.Address2 + Environment.NewLine + PhysicalAddress?.City + ", " + PhysicalAddress?.StateCode + " " + PhysicalAddress?.PostalCode;
        }

        /// <summary>
        /// Returns empty text instead of null when no primary number is set.
        /// </summary>
        public string PhoneNumber()
        {
            return PrimaryPhoneNumber ?? "";
        }

    }
}
