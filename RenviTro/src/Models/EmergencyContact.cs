/*
 * Plain emergency contact record with name, phone number and relationship strings, all null until
 * set.
 */
namespace RenviTro.Models
{
    public class EmergencyContact
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string Relationship { get; set; }
        public EmergencyContact()
        {
        }
    }
}
