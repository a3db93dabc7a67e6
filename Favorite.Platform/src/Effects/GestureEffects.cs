using System.Windows.Input;
using Xamarin.Forms;

namespace Favorite.Platform.Effects
{
    /// <summary>
    /// Tap and long-press commands for any view, set through the attached properties below; the
    /// view also carries a GestureEffects instance in its Effects. A tap runs TapCommand with
    /// TapCommandParameter through a tap recognizer added to the view. Long press and the ripple
    /// are left to a platform effect resolved as "Favorite.GestureEffects".
    /// </summary>
    public class GestureEffects : RoutingEffect
    {
        public GestureEffects() : base("Favorite.GestureEffects")
        {
        }

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.CreateAttached("TapCommand", typeof(ICommand), typeof(GestureEffects), null, propertyChanged: OnTapCommandChanged);

        public static readonly BindableProperty TapCommandParameterProperty =
            BindableProperty.CreateAttached("TapCommandParameter", typeof(object), typeof(GestureEffects), null);

        public static readonly BindableProperty LongPressCommandProperty =
            BindableProperty.CreateAttached("LongPressCommand", typeof(ICommand), typeof(GestureEffects), null);

        public static readonly BindableProperty LongPressCommandParameterProperty =
            BindableProperty.CreateAttached("LongPressCommandParameter", typeof(object), typeof(GestureEffects), null);

        public static readonly BindableProperty RippleOnTapProperty =
            BindableProperty.CreateAttached("RippleOnTap", typeof(bool), typeof(GestureEffects), false);

        public static readonly BindableProperty RippleColorProperty =
            BindableProperty.CreateAttached("RippleColor", typeof(Color), typeof(GestureEffects), Color.Default);

        public static ICommand GetTapCommand(BindableObject view) => (ICommand)view.GetValue(TapCommandProperty);
        public static void SetTapCommand(BindableObject view, ICommand value) => view.SetValue(TapCommandProperty, value);

        public static object GetTapCommandParameter(BindableObject view) => view.GetValue(TapCommandParameterProperty);
        public static void SetTapCommandParameter(BindableObject view, object value) => view.SetValue(TapCommandParameterProperty, value);

        public static ICommand GetLongPressCommand(BindableObject view) => (ICommand)view.GetValue(LongPressCommandProperty);
        public static void SetLongPressCommand(BindableObject view, ICommand value) => view.SetValue(LongPressCommandProperty, value);

        public static object GetLongPressCommandParameter(BindableObject view) => view.GetValue(LongPressCommandParameterProperty);
        public static void SetLongPressCommandParameter(BindableObject view, object value) => view.SetValue(LongPressCommandParameterProperty, value);

        public static bool GetRippleOnTap(BindableObject view) => (bool)view.GetValue(RippleOnTapProperty);
        public static void SetRippleOnTap(BindableObject view, bool value) => view.SetValue(RippleOnTapProperty, value);

        public static Color GetRippleColor(BindableObject view) => (Color)view.GetValue(RippleColorProperty);
        public static void SetRippleColor(BindableObject view, Color value) => view.SetValue(RippleColorProperty, value);

        /// <summary>
        /// One recognizer per view, added the first time a command is set; it reads the command
        /// and parameter at tap time, so later binding changes need no new recognizer.
        /// </summary>
        private static void OnTapCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null || !(bindable is View view) || view.GetValue(TapRecognizerProperty) != null)
            {
                return;
            }

            var recognizer = new TapGestureRecognizer();
            recognizer.Tapped += (sender, e) =>
            {
                var command = GetTapCommand(view);
                var parameter = GetTapCommandParameter(view);

                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            };
            view.GestureRecognizers.Add(recognizer);
            view.SetValue(TapRecognizerProperty, recognizer);
        }

        /// <summary>
        /// The recognizer added to a view, so it is added only once.
        /// </summary>
        private static readonly BindableProperty TapRecognizerProperty =
            BindableProperty.CreateAttached("TapRecognizer", typeof(TapGestureRecognizer), typeof(GestureEffects), null);
    }
}
