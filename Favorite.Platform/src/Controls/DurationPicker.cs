using System;
using Favorite.Platform.Contracts;
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    /// <summary>
    /// A time picker whose Time is a duration (e.g. 1h 30m) rather than a time of day; the
    /// platform renderer shows and edits it as such.
    /// </summary>
    public class DurationPicker : TimePicker, IDurationPickerController
    {
        public event EventHandler OnShowPicker;

        /// <summary>
        /// Opens the dialog as a tap would; nothing happens until a renderer listens.
        /// </summary>
        public void ShowPicker()
        {
            OnShowPicker?.Invoke(this, EventArgs.Empty);
        }
    }
}
