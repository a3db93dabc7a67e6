/*
 * Per-section completion figures for one profile, each an int; nothing here bounds them or sums
 * them.
 */
namespace RenviTro.Models
{
    public class ProfilePercentCompleteDTO
    {
        public int ProfileId { get; set; }

        public int Education { get; set; }

        public int Employment { get; set; }

        public int PersonalInfo { get; set; }

        public int References { get; set; }

        public int DocumentsAndCredentials { get; set; }
        
        public int WorkPreferences { get; set; }
    }
}
