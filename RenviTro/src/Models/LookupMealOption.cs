namespace RenviTro.Models
{
    /// <summary>
    /// One meal option of the agency's lookup list.
    /// </summary>
    public class LookupMealOption
    {
        public int DecodeValueId { get; set; }
        public int DecodeTypeId { get; set; }
        public int? DecodeId { get; set; }
        public string DecodeValueName { get; set; }
    }
}
