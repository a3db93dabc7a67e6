/*
 * One skill exam question with an optional order and its answer options.
 */
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.Profile
{
    public class SkillQuestion
    {
        public int? Order { get; set; }
        public string Text { get; set; }
        public IEnumerable<SkillAnswer> Answers { get; set; }
    }
}
