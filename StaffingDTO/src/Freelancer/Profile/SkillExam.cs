/*
 * A named skill exam and its questions.
 */
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.Profile
{
    public class SkillExam
    {
        public string Name { get; set; }
        public IEnumerable<SkillQuestion> Questions { get; set; }
    }
}
