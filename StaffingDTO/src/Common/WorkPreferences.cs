namespace StaffingDTO.Common
{
    /// <summary>
    /// The work preference section of a profile, sent and returned whole as a JSON body.
    /// </summary>
    public class WorkPreferences
    {
    }
}
