/*
 * Builds the list of typed settings from a settings DTO, picking the generic type from each
 * entry's DataType string.
 */
using RenviTro.Dtos;
using System;
using System.Collections.Generic;

namespace RenviTro.Models
{
    public class ProfileSettings
    {
        public List<IProfileSetting> Settings { get; set; } = new List<IProfileSetting>();
        public ProfileSettings()
        {

        }
        public ProfileSettings(ProfileSettingsDto settingsDto)
        {
            foreach (var setting in settingsDto.Settings)
            {
                // Matching ignores case: "Boolean" maps to bool and "Time" maps to TimeSpan. Any
                // other data type is left out of Settings, and a null DataType throws.
                if (setting.DataType.Equals("Boolean", StringComparison.CurrentCultureIgnoreCase))
                {
                    Settings.Add(new ProfileSetting<bool>(setting));
                }
                else if (setting.DataType.Equals("Time", StringComparison.CurrentCultureIgnoreCase))
                {
                    Settings.Add(new ProfileSetting<TimeSpan>(setting));
                }
            }
        }
    }
}
