/*
 * An alternate phone number and its type code.
 */
using System;

namespace StaffingDTO.Freelancer.Profile
{
    public class ProfilePhoneNumberDto
    {
        public string Number { get; set; }
        public string TypeCode { get; set; }
    }
}
