/*
 * Carries only the last profile creation step that was completed.
 */
using RenviTro.Enums;

namespace RenviTro.Models
{
    public class ProfileCreationStepStatus
    {
        public ProfileCreationStepType LastCompletedProfileStep { get; set; }
    }
}
