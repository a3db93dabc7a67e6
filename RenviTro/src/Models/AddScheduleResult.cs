/*
 * Carries the outcome of adding a schedule: the worksite, cost center, class, area, start time,
 * hours and an error message. One constructor copies each of these values from the DTO, and the
 * other leaves them all at their defaults.
 */
using RenviTro.Dtos;
using System;

namespace RenviTro.Models
{
    public class AddScheduleResult
    {
        public AddScheduleResult() { }

        public AddScheduleResult(AddScheduleResultDto schedule)
        {
            WorksiteId = schedule.WorksiteId;
            CostCenterId = schedule.CostCenterId;
            ClassId = schedule.ClassId;
            AreaId = schedule.AreaId;
            StartDateTime = schedule.StartDateTime;
            Hours = schedule.Hours;
            ErrorMessage = schedule.ErrorMessage;
        }

        public int WorksiteId { get; set; }
        public int? CostCenterId { get; set; }
        public int ClassId { get; set; }
        public int AreaId { get; set; }
        public DateTime StartDateTime { get; set; }
        public decimal Hours { get; set; }
        public string ErrorMessage { get; set; }
    }
}
