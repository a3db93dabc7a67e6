namespace StaffingDTO.Common
{
    /// <summary>
    /// Up to three preferred work locations in order of preference, the choices ProfileProgress
    /// reports back.
    /// </summary>
    public class LocationPreferences
    {
        public string LocationFirstChoice { get; set; }
        public string LocationSecondChoice { get; set; }
        public string LocationThirdChoice { get; set; }
    }
}
