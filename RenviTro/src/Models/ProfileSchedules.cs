/*
 * Builds a profile's schedules and worksites from a ScheduleSearchDto, wrapping each DTO entry in
 * a model object.
 */
using System.Collections.Generic;
using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class ProfileSchedules
    {
        public List <Schedule> Schedules { get; set; } = new List<Schedule>();

        public List<Worksite> Worksites { get; set; } = new List<Worksite>();

        public ProfileSchedules(ScheduleSearchDto search)
        {
            // A null search or null Schedules leaves an empty list, so Schedules is not null after
            // this constructor.
            if (search?.Schedules == null)
            {
                Schedules = new List<Schedule>();
            }
            else
            {
                foreach (var schedule in search.Schedules)
                {
                    Schedules.Add(new Schedule(schedule));
                }
            }

            // With no else branch, the initializer's empty Worksites list remains when search or
            // Worksites is null.
            if (search?.Worksites != null)
            {
                foreach (var worksite in search.Worksites)
                {
                    Worksites.Add(new Worksite(worksite));
                }
            }
        }
    }
}
