/*
 * Wraps a pending clock-in or clock-out with request metadata, one body object each; both classes
 * have the same shape, the pending record under Options and the metadata beside it.
 */
using RenviTro.Models;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Request body of a clock-in.
    /// </summary>
    public class AddClockInDto
    {
        public PendingClockIn Options { get; set; }
        public Metadata Metadata { get; set; }

        /// <summary>
        /// Both references are stored as given, without checks, so null arguments give null
        /// members.
        /// </summary>
        public AddClockInDto(PendingClockIn clockIn, Metadata metadata)
        {
            Options = clockIn;
            Metadata = metadata;
        }
    }

    /// <summary>
    /// Request body of a clock-out.
    /// </summary>
    public class AddClockOutDto
    {
        public PendingClockOut Options { get; set; }
        public Metadata Metadata { get; set; }

        public AddClockOutDto(PendingClockOut clockOut, Metadata metadata)
        {
            Options = clockOut;
            Metadata = metadata;
        }
    }
}
