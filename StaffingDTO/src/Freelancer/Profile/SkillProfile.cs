/*
 * A profile's specialty exams and age-specific exams, each built from questions and answers, with
 * a completion ratio.
 */
using StaffingDTO.Common;
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.Profile
{
    public class SkillProfile
    {
        public int ProfileId { get; set; }
        public IEnumerable<SkillExam> SpecialtyExams { get; set; }
        public IEnumerable<SkillExam> AgeSpecificExams { get; set; }
        public decimal RatioCompleted { get; set; }
    }
}
