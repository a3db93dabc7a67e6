using StaffingDTO.DocAndCred;

namespace RenviTro.Models
{
    /// <summary>
    /// A document type of a category: the document lookup entry plus whether it needs a class.
    /// </summary>
    public class LookupItemDocument : DocumentLookupItemDto
    {
        public bool RequiresClass { get; set; }
    }
}
