using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// The nurse's profile settings as the service sends them.
    /// </summary>
    public class ProfileSettingsDto
    {
        public List<ProfileSettingDto> Settings { get; set; }
    }

    /// <summary>
    /// One setting: its allowed and current values as text, and the type they are read as.
    /// </summary>
    public class ProfileSettingDto
    {
        public int SettingId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
        public List<string> AllowedValues { get; set; }
        public List<string> Values { get; set; }
        public string Validations { get; set; }
        public bool Required { get; set; }
        public bool? MultipleValuesAllowed { get; set; }
        public string DataType { get; set; }
    }

    /// <summary>
    /// The values chosen for one setting.
    /// </summary>
    public class ProfileSettingUpdateDto
    {
        public int SettingId { get; set; }
        public List<string> SelectedValues { get; set; }
    }
}
