namespace StaffingDTO.Common
{
    /// <summary>
    /// The person to call in an emergency, as held on the personal information profile.
    /// </summary>
    public class EmergencyContact
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string Relationship { get; set; }
    }
}
