/*
 * One order match with ids, worksite name and location, area and class, shift times, a selection
 * flag and a comment.
 */
using System;

namespace RenviTro.Models
{
	public interface IMatch
    {
		int OrderId { get; set; }
		int BranchId { get; set; }

		int WorksiteId { get; set; }
		string WorksiteName { get; set; }
		/// <summary>
		/// Distance and coordinates are nullable, as is HourlyRate.
		/// </summary>
		double? WorksiteDistance { get; set; }
		double? WorksiteLatitude { get; set; }
		double? WorksiteLongitude { get; set; }
		string AreaName { get; set; }
		string ClassName { get; set; }
		DateTime StartDateTime { get; set; }
		DateTime EndDateTime { get; set; }

		bool SelectedMatch { get; set; }
		decimal?  HourlyRate { get; set; }
		string Comment { get; set; }

	}
}
