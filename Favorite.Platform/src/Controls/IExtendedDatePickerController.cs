/*
 * A contract with a single method that raises a date-selected notification.
 */
namespace Favorite.Platform.Controls
{
    public interface IExtendedDatePickerController
    {
        void SendDateSelected();
    }
}
