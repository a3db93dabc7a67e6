/*
 * Holds one classification entry as plain data: its ids, code and category, plus flags for
 * certification, license, completion date and expiration date requirements. It has no constructor
 * from a DTO, so callers set each property themselves.
 */
namespace RenviTro.Models
{
    /// <summary>
    /// A professional classification and what its documents require.
    /// </summary>
    public class LookupItemClass
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool RequiresCertification { get; set; }
        public bool RequiresLicense { get; set; }
        public int TranslationCodeId { get; set; }
        public int CategoryId { get; set; }
        public int CategoryTypeId { get; set; }
        public string CategoryName { get; set; }
        public bool RequiresCompletionDate { get; set; }
        public bool RequiresExpirationDate { get; set; }
    }
}
