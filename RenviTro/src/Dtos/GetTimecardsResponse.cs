/*
 * Returns timecards found by a query together with two counts.
 */
using RenviTro.Models;
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    public class GetTimecardsResponse
    {
        /// <summary>
        /// Both counts are plain settable values, not computed from Timecards, which stays null
        /// until assigned.
        /// </summary>
        public int TimecardsCount { get; set; }
        public int ActivityCount { get; set; }
        public List<Timecard> Timecards { get; set; }
    }
}
