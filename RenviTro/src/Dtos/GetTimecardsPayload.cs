/*
 * Groups request metadata with timecard search criteria in one payload for a timecard query.
 */
namespace RenviTro.Dtos
{
    public class GetTimecardsPayload
    {
        /// <summary>
        /// Creates both parts up front so callers can set nested fields without a null check;
        /// Metadata starts with its own defaults.
        /// </summary>
        public GetTimecardsPayload()
        {
            Metadata = new Metadata();
            TimecardSearch = new TimecardSearch();
        }
        public Metadata Metadata { get; set; }
        public TimecardSearch TimecardSearch { get; set; }
    }
}
