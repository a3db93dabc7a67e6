/*
 * One answer option of a skill question and whether it was chosen.
 */
namespace StaffingDTO.Freelancer.Profile
{
    public class SkillAnswer
    {
        public int? Order { get; set; }
        public string Text { get; set; }
        public bool IsSelected { get; set; }
    }
}
