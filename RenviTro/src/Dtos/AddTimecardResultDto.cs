/*
 * Holds the IDs returned after a timecard is added: one time entry ID and the IDs of its
 * activities.
 */
using System;

namespace RenviTro.Dtos
{
    public class AddTimecardResultDto
    {
        public Int32 ProfileTimeEntryID { get; set; }
        public Int32[] ProfileTimeEntryActivityIDS { get; set; }
    }
}
