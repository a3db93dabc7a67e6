using Favorite.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using GestureEffects = Favorite.Platform.Effects.GestureEffects;

// Favorite.Platform's GestureEffects is a RoutingEffect resolved as "Favorite.GestureEffects".
[assembly: ResolutionGroupName("Favorite")]
[assembly: ExportEffect(typeof(AndroidGestureEffects), "GestureEffects")]

namespace Favorite.Droid.Effects
{
    /// <summary>
    /// The Android side of GestureEffects: a long click on the view runs its LongPressCommand with
    /// LongPressCommandParameter. A tap is left to the recognizer that the shared effect adds.
    /// </summary>
    public class AndroidGestureEffects : PlatformEffect
    {
        private AView View => Control ?? Container;

        protected override void OnAttached()
        {
            View.LongClickable = true;
            View.LongClick += OnLongClick;
        }

        protected override void OnDetached()
        {
            View.LongClick -= OnLongClick;
        }

        private void OnLongClick(object sender, AView.LongClickEventArgs e)
        {
            var command = GestureEffects.GetLongPressCommand(Element);
            var parameter = GestureEffects.GetLongPressCommandParameter(Element);

            // Not handled when there is nothing to run, so the view's own long click goes on.
            e.Handled = command != null && command.CanExecute(parameter);
            if (e.Handled)
            {
                command.Execute(parameter);
            }
        }
    }
}
