/*
 * Describes one document type from a lookup: its name, code and category, and whether an
 * expiration date, completion date, license or certification must be supplied.
 */
namespace StaffingDTO.DocAndCred
{
    public class DocumentLookupItemDto
    {
        public int? ClassId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public int TranslationCodeId { get; set; }
        public int CategoryId { get; set; }
        public int CategoryTypeId { get; set; }
        public string CategoryName { get; set; }
        public bool RequiresExpirationDate { get; set; }
        public bool RequiresCompletionDate { get; set; }
        public bool? RequiresLicense { get; set; }
        public bool? RequiresCertification { get; set; }
    }
}
