namespace RenviTro.Dtos
{
    /// <summary>
    /// Lookup entry for a professional classification.
    /// </summary>
    public class ClassificationDto
    {
        /// <summary>
        /// Class Name
        /// </summary>
        public string ProfessionalClassificationName { get; set; }
        /// <summary>
        /// Class ID
        /// </summary>
        public int ProfessionalClassificationId { get; set; }
        /// <summary>
        /// Class Code
        /// </summary>
        public string ProfessionalClassificationCode { get; set; }
    }
}
