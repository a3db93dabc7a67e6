/*
 * Builds the request body for adding a timecard from a PendingTimecard: a public timecard view,
 * its verification data and caller-supplied metadata.
 */
using RenviTro;
using RenviTro.Dtos;
using RenviTro.Models;

namespace RenviTro.Dtos
{
    public class AddTimecardDto
    {
        public TimecardDto TimecardPublic { get; set; }
        public TimecardVerificationDto TimecardVerification { get; set; }
        public Metadata Metadata { get; set; }

        public AddTimecardDto(PendingTimecard timecard, Metadata metadata)
        {
            // Reads timecard.Supervisor.FullName, so a null timecard or supervisor throws here;
            // the source label and identifier string are fixed.
            TimecardPublic = new TimecardDto(timecard, "MobileApp", "{00000000-0000-0000-0000-000000000000}", timecard.Supervisor.FullName);
            // Break policy and break count are assigned after the TimecardDto is constructed.
            TimecardPublic.TimeEntryMealBreakPolicyID = timecard.TimeEntryMealBreakPolicyID;
            TimecardPublic.NumberOfBreaks = timecard.NumberOfBreaks;
            TimecardVerification = new TimecardVerificationDto(timecard.Verification);

            Metadata = metadata;
        }
    }
}
