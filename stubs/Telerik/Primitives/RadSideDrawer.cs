// Stand-in for Telerik's RadSideDrawer (Telerik.XamarinForms.Primitives and .Primitives.SideDrawer),
// written from the app's calls (MessagingPage, MatchingResultsPage): a Xamarin.Forms view showing
// MainContent, with DrawerContent laid over its left edge, DrawerLength wide, while IsOpen.
using Telerik.XamarinForms.Primitives.SideDrawer;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum SideDrawerOpenGestureMode
    {
        None
    }

    public class RadSideDrawer : ContentView
    {
        public static readonly BindableProperty MainContentProperty =
            BindableProperty.Create(nameof(MainContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty DrawerContentProperty =
            BindableProperty.Create(nameof(DrawerContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty DrawerLocationProperty =
            BindableProperty.Create(nameof(DrawerLocation), typeof(SideDrawerLocation), typeof(RadSideDrawer), SideDrawerLocation.Left, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty DrawerLengthProperty =
            BindableProperty.Create(nameof(DrawerLength), typeof(double), typeof(RadSideDrawer), -1d, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty DrawerTransitionTypeProperty =
            BindableProperty.Create(nameof(DrawerTransitionType), typeof(SideDrawerTransitionType), typeof(RadSideDrawer), SideDrawerTransitionType.Push);

        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty OpenGestureModeProperty =
            BindableProperty.Create(nameof(OpenGestureMode), typeof(SideDrawerOpenGestureMode), typeof(RadSideDrawer), SideDrawerOpenGestureMode.None);

        public View MainContent
        {
            get => (View)GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        public View DrawerContent
        {
            get => (View)GetValue(DrawerContentProperty);
            set => SetValue(DrawerContentProperty, value);
        }

        public SideDrawerLocation DrawerLocation
        {
            get => (SideDrawerLocation)GetValue(DrawerLocationProperty);
            set => SetValue(DrawerLocationProperty, value);
        }

        /// <summary>Width of the open drawer.</summary>
        public double DrawerLength
        {
            get => (double)GetValue(DrawerLengthProperty);
            set => SetValue(DrawerLengthProperty, value);
        }

        public SideDrawerTransitionType DrawerTransitionType
        {
            get => (SideDrawerTransitionType)GetValue(DrawerTransitionTypeProperty);
            set => SetValue(DrawerTransitionTypeProperty, value);
        }

        /// <summary>Whether the drawer is shown over the main content.</summary>
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>Which gesture opens the drawer; None: only IsOpen does.</summary>
        public SideDrawerOpenGestureMode OpenGestureMode
        {
            get => (SideDrawerOpenGestureMode)GetValue(OpenGestureModeProperty);
            set => SetValue(OpenGestureModeProperty, value);
        }

        static void OnLayoutChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RadSideDrawer)bindable).Arrange();
        }

        /// <summary>
        /// DrawerTransitionType, DrawerLocation and OpenGestureMode never reach this layout: the
        /// drawer always lies over the left edge of the main content and is shown or hidden at once
        /// through IsVisible, whereas Telerik's control animates it in with the chosen transition.
        /// </summary>
        void Arrange()
        {
            var grid = Content as Grid;
            if (grid == null)
                Content = grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            grid.Children.Clear();
            if (MainContent != null)
                grid.Children.Add(MainContent);
            if (DrawerContent != null)
            {
                DrawerContent.WidthRequest = DrawerLength;
                DrawerContent.HorizontalOptions = LayoutOptions.Start; // SideDrawerLocation.Left, the one location
                DrawerContent.IsVisible = IsOpen;
                grid.Children.Add(DrawerContent);
            }
        }
    }
}

namespace Telerik.XamarinForms.Primitives.SideDrawer
{
    public enum SideDrawerLocation
    {
        Left
    }

    public enum SideDrawerTransitionType
    {
        Reveal,
        Push
    }
}
