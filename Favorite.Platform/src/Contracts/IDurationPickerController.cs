using System;

namespace Favorite.Platform.Contracts
{
    /// <summary>
    /// Lets shared code open a duration picker's dialog: ShowPicker raises OnShowPicker, which the
    /// platform renderer answers by showing its dialog.
    /// </summary>
    public interface IDurationPickerController
    {
        event EventHandler OnShowPicker;

        void ShowPicker();
    }
}
