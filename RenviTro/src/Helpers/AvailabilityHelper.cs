/*
 * Async delegate returning availability entries, with unavailable ones requested by default.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Models;

namespace RenviTro.Helpers
{
	public delegate Task<List<Availability>> AvailabilityDelegate(bool IncludeUnavailable = true);
}
