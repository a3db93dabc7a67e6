/*
 * Phone number for a profile, held as text with a type code string.
 */
namespace RenviTro.Models
{
    public class ProfilePhoneNumber
    {
        public int ProfileId { get; set; }
        
        public string Number { get; set; }

        public string TypeCode { get; set; }

    }
}
