/*
 * A page that tracks its requested orientation and broadcasts changes through MessagingCenter. The
 * shared OrientationMessage instance is the sender, and the orientation string is the message. The
 * set methods send only when the value actually changes, while leaving the page always sends
 * Portrait.
 */
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class OrientationPage : ContentPage
    {
        public string CurrentOrientation { get; private set; }

        public OrientationPage()
        {
            CurrentOrientation = OrientationMessage.Portrait;
        }

        protected override void OnDisappearing()
        {
            // Unlike the setters, this sends without checking, so Portrait goes out on every exit
            // even when CurrentOrientation was already Portrait.
            MessagingCenter.Send(OrientationMessage.Instance, OrientationMessage.Portrait);
            CurrentOrientation = OrientationMessage.Portrait;
            base.OnDisappearing();
        }

        public void SetPortraitOrientation()
        {
            if (CurrentOrientation != OrientationMessage.Portrait)
            {
                MessagingCenter.Send(OrientationMessage.Instance, OrientationMessage.Portrait);
                CurrentOrientation = OrientationMessage.Portrait;
            }
        }

        public void SetLandscapeOrientation()
        {
            if (CurrentOrientation != OrientationMessage.Landscape)
            {
                MessagingCenter.Send(OrientationMessage.Instance, OrientationMessage.Landscape);
                CurrentOrientation = OrientationMessage.Landscape;
            }
        }
    }
}
