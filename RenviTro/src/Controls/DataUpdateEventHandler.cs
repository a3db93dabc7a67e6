/*
 * Delegate type for events that pass a sender and EventArgs, with no extra data.
 */
using System;

namespace RenviTro.Controls
{
	public delegate void DataUpdateEventHandler(object sender, EventArgs e);
}
