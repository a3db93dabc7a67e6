using System;

namespace RenviTro.Dtos
{
    /// <summary>
    /// One contract shift to add on a chosen date.
    /// </summary>
    public class AddScheduleDto
    {
        public int WorksiteId { get; set; }
        public int? CostCenterId { get; set; }
        public int ClassId { get; set; }
        public int AreaId { get; set; }
        public DateTime StartDateTime { get; set; }
        public decimal Hours { get; set; }
    }

    /// <summary>
    /// A contract shift the server could not add, with the reason.
    /// </summary>
    public class AddScheduleResultDto
    {
        public int WorksiteId { get; set; }
        public int? CostCenterId { get; set; }
        public int ClassId { get; set; }
        public int AreaId { get; set; }
        public DateTime StartDateTime { get; set; }
        public decimal Hours { get; set; }
        public string ErrorMessage { get; set; }
    }
}
