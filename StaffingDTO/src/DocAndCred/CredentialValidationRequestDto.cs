/*
 * Request to check a client worksite's credential requirements as of a given date.
 */
using System;

namespace StaffingDTO.DocAndCred
{
    public class CredentialValidationRequestDto
    {
        public int ClientId { get; set; }
        public int WorksiteId { get; set; }
        public DateTime DateToValidate { get; set; }
    }
}
