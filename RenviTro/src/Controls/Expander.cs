/*
 * A collapsible card: a Frame wraps a vertical StackLayout holding a header Grid (the caller's
 * header plus a toggle button) followed by the caller's details layout. Each bindable property has
 * a static changed callback that casts the bindable to Expander and forwards to an instance
 * method, which mutates the private views built in the constructor. Tapping the header grid or
 * clicking the button flips IsDetailVisible, whose callback swaps the button image and shows or
 * hides Details unless AlwaysExpand is set. AlwaysExpand true forces the details open and detaches
 * both toggle handlers; false reattaches them.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
namespace RenviTro.Controls
{
    public class Expander : ContentView
    {

        /// <summary>
        /// One recognizer instance is reused, so the Remove calls in AlwaysExpandChanged and
        /// UpdateHeader find the same object that was added.
        /// </summary>
        TapGestureRecognizer toggleGestureRecognizer { get; set; }
        Frame mainFrame { get; set; }
        Grid headerGrid { get; set; }
        Button toggleBtn { get; set; }
        StackLayout mainFrameLayout { get; set; }

        /// <summary>
        /// Applied to the inner frame rather than this view; the default Transparent matches the
        /// frame's initial colour.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(Expander), Color.Transparent,propertyChanged:OnBackgroundColorChanged);
        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }
        private static void OnBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {

            var expander = bindable as Expander;

            if (expander == null)
            { return; }

            // Values that are not Colors, or that equal the old colour, leave the frame untouched.
            if (!(oldValue is Color oldColor))
            {
                return;
            }

            if (!(newValue is Color newColor))
            {
                return;
            }

            if (oldColor == newColor)
            {
                return;
            }

            expander.UpdateBackgroundColor();

        }


        /// <summary>
        /// The default of 5 matches the frame padding set in the constructor, so the frame and the
        /// property agree before any value is assigned.
        /// </summary>
        public static readonly BindableProperty FramePaddingProperty = BindableProperty.Create(nameof(FramePadding), typeof(Thickness), typeof(Expander), new Thickness(5),
            propertyChanged:FramePaddingChanged);

        public Thickness FramePadding
        {
            get => (Thickness)GetValue(FramePaddingProperty);
            set => SetValue(FramePaddingProperty, value);
        }

        private static void FramePaddingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = bindable as Expander;

            if (expander == null)
            { return; }

            // Non-Thickness values are ignored and the frame keeps its current padding.
            if (!(newValue is Thickness newFramePaddingValue))
            {
                return;
            }


            expander.FramePaddingChanged(newFramePaddingValue);


        }


        /// <summary>
        /// Defaults to false, matching the constructor, which attaches both the tap recognizer and
        /// the button handler.
        /// </summary>
        public static readonly BindableProperty AlwaysExpandProperty = BindableProperty.Create(nameof(AlwaysExpand), typeof(bool), typeof(Expander), false,
            propertyChanged:AlwaysExpandChanged);
        public bool AlwaysExpand
        {
            get => (bool)GetValue(AlwaysExpandProperty);
            set => SetValue(AlwaysExpandProperty, value);
        }
        private static void AlwaysExpandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = bindable as Expander;

            if (expander == null)
            { return; }

            if (!(newValue is bool boolNewValue))
            {
                return;
            }


            expander.AlwaysExpandChanged(boolNewValue);


        }


        /// <summary>
        /// Defaults to true, matching the constructor's expand_less button image and the visible
        /// state UpdateDetails gives new details.
        /// </summary>
        public static readonly BindableProperty IsDetailVisibleProperty = BindableProperty.Create(nameof(IsDetailVisible), typeof(bool), typeof(Expander), true,
            propertyChanged:DetailVisibleChanged);

        public bool IsDetailVisible
        {
            get => (bool)GetValue(IsDetailVisibleProperty);
            set => SetValue(IsDetailVisibleProperty, value);
        }
        private static void DetailVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = bindable as Expander;

            if (expander == null)
            { return; }



            if (!(newValue is bool boolNewValue))
            {
                return;
            }

            expander.DetailVisibleChanged(boolNewValue);

        }

        /// <summary>
        /// Setting Header to null leaves the previous header on screen, because UpdateHeader only
        /// rebuilds when the new value is non-null.
        /// </summary>
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(StackLayout), typeof(Expander),
             null,propertyChanged:HeaderChanged);
        public StackLayout Header
        {
            get => (StackLayout)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        private static void HeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = bindable as Expander;

            if (expander == null)
            { return; }


            // The as casts yield null for null or non-StackLayout values, which UpdateHeader
            // treats as no header.
            var oldHeader = oldValue as StackLayout;
            var newHeader = newValue as StackLayout;

            expander.UpdateHeader(newHeader, oldHeader);

        }

        public static readonly BindableProperty DetailsProperty = BindableProperty.Create(nameof(Details), typeof(StackLayout), typeof(Expander), null,
            propertyChanged:DetailsChanged);
        public StackLayout Details
        {
            get => (StackLayout)GetValue(DetailsProperty);
            set => SetValue(DetailsProperty, value);
        }




        private static void DetailsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = bindable as Expander;

            if (expander == null)
            { return; }


            var oldDetails = oldValue as StackLayout;
            var newDetails = newValue as StackLayout;

            expander.UpdateDetails(newDetails, oldDetails);
        }
        /// <summary>
        /// Reads the property's current value rather than the callback's newValue; both are the
        /// same once the callback runs.
        /// </summary>
        private void UpdateBackgroundColor()
        {
            mainFrame.BackgroundColor = BackgroundColor;


        }
        private void FramePaddingChanged(Thickness newFramePaddingValue)
        {
           
            mainFrame.Padding = newFramePaddingValue;
            

        }
        /// <summary>
        /// Switches between a fixed open card and a toggleable one by attaching or detaching the
        /// toggle inputs.
        /// </summary>
        private void AlwaysExpandChanged(bool newAlwaysExpandbool)
        {
            if (newAlwaysExpandbool == true)
            {
                // AlwaysExpand is already stored as true here, so the DetailVisibleChanged this
                // may trigger only updates the image and skips Details; the next lines set Details
                // visible directly for that reason.
                IsDetailVisible = true;
                if (Details != null)
                {
                    Details.IsVisible = true;
                }
                // With the recognizer and click handler detached, taps and clicks can no longer
                // collapse the details, and the hidden button stops showing a toggle image.
                headerGrid.GestureRecognizers.Remove(toggleGestureRecognizer);
                toggleBtn.Clicked -= Btn_Clicked;
                toggleBtn.IsVisible = false;
                
                
            }
            else
            {
                // Reattaching after an earlier true value restores exactly one recognizer and one
                // Clicked subscription.
                headerGrid.GestureRecognizers.Add(toggleGestureRecognizer);
                toggleBtn.Clicked += Btn_Clicked;
                toggleBtn.IsVisible = true;


            }

        }
        private void DetailVisibleChanged(bool newValuebool)
        {

            // An open card shows expand_less and a closed one expand_more.
            toggleBtn.ImageSource = newValuebool ? "expand_less.png" : "expand_more.png";

            // While AlwaysExpand is true, Details stays visible whatever IsDetailVisible says.
            if (Details != null && !AlwaysExpand)
            {
                Details.IsVisible = newValuebool;
            }



        }

        private void UpdateDetails(StackLayout newDetailsView, StackLayout oldDetailsView)
        {
            if (newDetailsView != null)
            {
                // New details start visible when AlwaysExpand is set, otherwise they follow
                // IsDetailVisible; for example AlwaysExpand false and IsDetailVisible false gives
                // a hidden view.
                newDetailsView.IsVisible = AlwaysExpand ? true : IsDetailVisible;


                // The layout is rebuilt from scratch: header grid first, then the details,
                // replacing any earlier details or the empty placeholder from UpdateHeader. The
                // header grid is added even when no Header has been assigned.
                mainFrameLayout.Children.Clear();
                mainFrameLayout.Children.Add(headerGrid);
                mainFrameLayout.Children.Add(newDetailsView);
            }

        }

        private void UpdateHeader(StackLayout newHeaderView, StackLayout oldHeaderView)
        {
            oldHeaderView?.GestureRecognizers.Remove(toggleGestureRecognizer);

            if (newHeaderView != null)
            {

                

                // Header and button share the grid's single cell; the button's End alignment
                // places it over the header's right edge.
                headerGrid.Children.Clear();
                headerGrid.Children.Add(newHeaderView);
                headerGrid.Children.Add(toggleBtn);
              

                // Rebuilding keeps the header grid above whatever Details is set at this moment.
                mainFrameLayout.Children.Clear();
                mainFrameLayout.Children.Add(headerGrid);

                if (Details != null)
                {
                    mainFrameLayout.Children.Add(Details);
                }
                else
                {
                    // With no Details yet, an empty StackLayout fills the second slot until
                    // UpdateDetails replaces the children.
                    mainFrameLayout.Children.Add(new StackLayout());
                }
            }
        }

        /// <summary>
        /// Builds the view tree Frame &gt; StackLayout &gt; Grid and wires both toggle inputs; the
        /// property callbacks later dereference these fields without null checks.
        /// </summary>
        public Expander()
        {
            headerGrid = new Grid();
            mainFrameLayout = new StackLayout();

            toggleBtn = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                WidthRequest = 30,
                ImageSource = "expand_less.png"
            };
            mainFrame = new Frame
            {
                Padding = 5,
                CornerRadius = 5,
                HasShadow = false,
                Margin = 0,

                BackgroundColor = Color.Transparent
            };
            mainFrame.Content = mainFrameLayout;
            this.Content = mainFrame;
            this.Padding = 0;
            this.Margin = 0;

            toggleGestureRecognizer = new TapGestureRecognizer();
            toggleGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            toggleGestureRecognizer.CommandParameter = "";

            // The recognizer sits on the whole header grid, so a tap anywhere in the header
            // toggles.
            headerGrid.GestureRecognizers.Add(toggleGestureRecognizer);

            toggleBtn.Clicked += Btn_Clicked;
        }

        /// <summary>
        /// Clicks do nothing without Details; otherwise flipping IsDetailVisible lets its callback
        /// update the image and visibility.
        /// </summary>
        private void Btn_Clicked(object sender, EventArgs e)
        {
            if (Details == null)
            {
                return;
            }

            IsDetailVisible = !IsDetailVisible;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            // Same guard as the button: with no Details there is nothing to toggle, so
            // IsDetailVisible is left unchanged.
            if (Details == null)
            {
                return;
            }

            IsDetailVisible = !IsDetailVisible;
        }


    }

}
