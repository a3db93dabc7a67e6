using System;

namespace RenviTro.Extensions
{
	/// <summary>
	/// Contact names on the messaging screens.
	/// </summary>
	public static class MessageTextExtensions
	{
		/// <summary>
		/// The text with its first letter in upper case ("anna" gives "Anna"); null and empty stay
		/// as they are.
		/// </summary>
		public static string FirstCharToUpper(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			return char.ToUpper(value[0]) + value.Substring(1);
		}
	}
}

namespace RenviTro.Helpers
{
	/// <summary>
	/// Message dates on the messaging screens.
	/// </summary>
	public static class MessageDateExtensions
	{
		/// <summary>
		/// Date of a conversation's last message in the conversation list: the time for today,
		/// "Yesterday", the week day within the last week, else the date ("3/5/24").
		/// </summary>
		public static string FormatDateTextForMessageGroup(this DateTime date)
		{
			var days = (DateTime.Today - date.Date).Days;
			if (days <= 0)
			{
				return date.ToString("h:mm tt");
			}

			if (days == 1)
			{
				return "Yesterday";
			}

			return days < 7 ? date.ToString("dddd") : date.ToString("M/d/yy");
		}

		/// <summary>
		/// Date of one message in a conversation: the time for today, "Yesterday" and the time, else
		/// the day and the time ("Mar 5, 2:30 PM").
		/// </summary>
		public static string FormatDateTextForMessage(this DateTime date)
		{
			var days = (DateTime.Today - date.Date).Days;
			if (days <= 0)
			{
				return date.ToString("h:mm tt");
			}

			return days == 1 ? "Yesterday " + date.ToString("h:mm tt") : date.ToString("MMM d, h:mm tt");
		}
	}
}
