/*
 * Converts the result of adding contract schedules into model lists of created schedules and of
 * failed add attempts.
 */
using System.Collections.Generic;
using RenviTro.Dtos;
using RenviTro.Extensions;
using StaffingDTO;

namespace RenviTro.Models
{
    public class ContractSchedulesAddResult
    {
        public List<Schedule> Schedules { get; set; }
        public List<AddScheduleResult> FailedAddSchedules { get; set; }

        public ContractSchedulesAddResult()
        {
        }

        /// <summary>
        /// A null result, or a null list inside it, leaves the matching list empty rather than
        /// null; only the parameterless constructor leaves both lists null.
        /// </summary>
        public ContractSchedulesAddResult(ContractSchedulesAddResultDto result)
        {
            Schedules = new List<Schedule>();
            FailedAddSchedules = new List<AddScheduleResult>();

            if (result?.Schedules != null)
            {
                // Each DTO becomes its own Schedule model, in the DTO's order.
                foreach (var scheduleDto in result.Schedules)
                {
                    Schedules.Add(new Schedule(scheduleDto));
                }
            }
          
            if (result?.FailedAddSchedules != null)
            {
                foreach (var failedAddSchedulesDto in result.FailedAddSchedules)
                {
                    FailedAddSchedules.Add(new AddScheduleResult(failedAddSchedulesDto));
                }
            }
        }
    }    
}
