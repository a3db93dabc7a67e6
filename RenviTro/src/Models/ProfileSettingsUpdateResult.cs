/*
 * Holds the application and user settings lists returned by a profile settings update.
 */
using System.Collections.Generic;

namespace RenviTro.Models
{
    public class ProfileSettingsUpdateResult
    {
        public List<ApplicationSettings> ApplicationSettings { get; set; }
        public List<UserSettings> UserSettings { get; set; }
    }
}
