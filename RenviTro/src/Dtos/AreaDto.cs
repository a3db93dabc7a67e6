namespace RenviTro.Dtos
{
    /// <summary>
    /// Lookup entry for a work area, referenced by AreaId from contracts and selections.
    /// </summary>
    public class AreaDto
    {
        /// <summary>
        /// Area Name
        /// </summary>
        public string AreaName { get; set; }
        /// <summary>
        /// Area ID
        /// </summary>
        public int AreaId { get; set; }
        /// <summary>
        /// Area Code
        /// </summary>
        public string AreaCode { get; set; }
    }
}
