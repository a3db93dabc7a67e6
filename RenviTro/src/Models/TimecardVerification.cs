namespace RenviTro.Models
{
    /// <summary>
    /// The supervisor's approval of a timecard: who signed, where and when, and the images.
    /// </summary>
    public class TimecardVerification
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string SupervisorEmail { get; set; }
        public string TimeStamp { get; set; }
        public byte[] TimeCardImageBytes { get; set; }
        public byte[] SignatureImageBytes { get; set; }
    }
}
