/*
 * Carries an error report with separate developer and user messages, a numeric code and extra
 * detail.
 */
namespace RenviTro.Dtos
{
    public class ErrorResult
    {
        public string DeveloperMessage { get; set; }
        public string UserMessage { get; set; }
        public int ErrorCode { get; set; }
        public string MoreInfo { get; set; }
    }
}
