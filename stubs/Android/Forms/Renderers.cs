// Stands in for the Android platform (the renderers of Xamarin.Forms.Platform.Android), written
// from the app's calls. A renderer is made with the activity as its context; SetElement creates
// the native Control inside OnElementChanged, before a subclass's override goes on. The text
// renderers keep the native text and the element's Text, IsFocused and placeholder in step; the
// time and picker renderers open the Android dialogs on a tap. A renderer hands its views to the
// element's platform effects (Container, and Control where it has one); a view with effects and no
// renderer of its own gets the default one.
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AEditText = Android.Widget.EditText;
using AListView = Android.Widget.ListView;
using AAlertDialog = Android.App.AlertDialog;
using ATimePickerDialog = Android.App.TimePickerDialog;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(Xamarin.Forms.Platform.Android.EntryRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Editor), typeof(Xamarin.Forms.Platform.Android.EditorRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(Xamarin.Forms.Platform.Android.ListViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TimePicker), typeof(Xamarin.Forms.Platform.Android.TimePickerRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>
    /// The interface holds only the members used here; the Xamarin.Forms interface also declares
    /// others, such as GetDesiredSize and an ElementChanged event.
    /// </summary>
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        /// <summary>The renderer's own view.</summary>
        AView View { get; }

        /// <summary>The native control it shows (stand-in: for the device to tap and type).</summary>
        AView NativeView { get; }

        void SetElement(VisualElement element);
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            int Channel(double value) => (int)Math.Round(Math.Clamp(value, 0, 1) * 255);
            return new AColor(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
        }
    }

    public static class Platform
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        /// <summary>Creates the registered renderer for the element with the given context and
        /// sets its element; null when no renderer is registered for the element's type.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            // When no renderer is registered for the element's type, this stub gives null unless
            // the element is a View with at least one effect, so callers must check the result.
            // Xamarin.Forms instead falls back to a DefaultRenderer for any element. A null result
            // is never given an element and never set as the element's renderer.
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context)
                ?? (element is View && element.Effects.Count > 0 ? new DefaultRenderer(context) : null);
            renderer?.SetElement(element);
            return renderer;
        }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public class DefaultRenderer : VisualElementRenderer<View>
    {
        public DefaultRenderer(AContext context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        AView IVisualElementRenderer.NativeView => NativeView;

        internal virtual AView NativeView => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
                Platform.SetRenderer(old, null);
                ((IElementController)old).EffectControlProvider = null;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                Platform.SetRenderer(element, this);
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            if (element != null)
                ((IElementController)element).EffectControlProvider = this;
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(NativeView == this ? null : NativeView);
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Platform.SetRenderer(Element, null);
                ((IElementController)Element).EffectControlProvider = null;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context) { }

        public TNativeView Control { get; private set; }

        internal override AView NativeView => Control;

        protected virtual TNativeView CreateNativeControl() => default;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            LayOut();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.OldElement != null)
                e.OldElement.SizeChanged -= OnElementSizeChanged;
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                e.NewElement.SizeChanged += OnElementSizeChanged;
            }
            base.OnElementChanged(e);
        }

        void OnElementSizeChanged(object sender, EventArgs e) => LayOut();

        /// <summary>The native control takes the element's size in pixels.</summary>
        void LayOut()
        {
            if (Control == null || Element == null || Element.Width < 0 || Element.Height < 0)
                return;
            double density = Device.Info?.ScalingFactor ?? 1;
            Control.Layout(0, 0, (int)(Element.Width * density), (int)(Element.Height * density));
        }
    }

    public class FormsEditText : AEditText
    {
        public FormsEditText(AContext context) : base(context) { }
    }

    /// <summary>Text typed into the native field goes to the element's Text; focus goes both
    /// ways.</summary>
    public abstract class TextRendererBase<TView> : ViewRenderer<TView, FormsEditText> where TView : InputView
    {
        protected TextRendererBase(AContext context) : base(context) { }

        protected abstract BindableProperty PlaceholderProperty { get; }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.FocusChangeRequested -= OnFocusChangeRequested;
                Control.TextChanged -= OnNativeTextChanged;
                Control.FocusChange -= OnNativeFocusChange;
            }
            if (e.NewElement != null)
            {
                Control.Text = e.NewElement.Text;
                Control.Hint = (string)e.NewElement.GetValue(PlaceholderProperty);
                Control.Enabled = e.NewElement.IsEnabled;
                if (e.NewElement.TextColor != Color.Default)
                    Control.SetTextColor(e.NewElement.TextColor.ToAndroid());
                e.NewElement.FocusChangeRequested += OnFocusChangeRequested;
                Control.TextChanged += OnNativeTextChanged;
                Control.FocusChange += OnNativeFocusChange;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null || Element == null)
                return;
            if (e.PropertyName == InputView.TextProperty.PropertyName && Control.Text != (Element.Text ?? ""))
                Control.Text = Element.Text;
            else if (e.PropertyName == PlaceholderProperty.PropertyName)
                Control.Hint = (string)Element.GetValue(PlaceholderProperty);
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                Control.Enabled = Element.IsEnabled;
            else if (e.PropertyName == InputView.TextColorProperty.PropertyName)
                Control.SetTextColor(Element.TextColor.ToAndroid());
        }

        void OnNativeTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            if (Element != null && (Element.Text ?? "") != e.Text)
                ((IElementController)Element).SetValueFromRenderer(InputView.TextProperty, e.Text);
        }

        void OnNativeFocusChange(object sender, AView.FocusChangeEventArgs e)
        {
            if (Element != null)
                ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.HasFocus);
        }

        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (e.Focus)
                e.Result = Control.RequestFocus();
            else
            {
                Control.ClearFocus();
                e.Result = true;
            }
        }
    }

    public class EntryRenderer : TextRendererBase<Entry>
    {
        public EntryRenderer(AContext context) : base(context) { }

        protected override BindableProperty PlaceholderProperty => Entry.PlaceholderProperty;
    }

    public class EditorRenderer : TextRendererBase<Editor>
    {
        public EditorRenderer(AContext context) : base(context) { }

        protected override BindableProperty PlaceholderProperty => Editor.PlaceholderProperty;
    }

    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        public ListViewRenderer(AContext context) : base(context) { }

        /// <summary>
        /// The native list gets no adapter here, so it shows none of the element's items or cells.
        /// The Xamarin.Forms renderer instead fills the list from the element through an adapter.
        /// </summary>
        protected override AListView CreateNativeControl() => new AListView(Context);
    }

    /// <summary>A read-only field showing the time in the element's format; a tap opens the time
    /// dialog (24-hour when the format uses H).</summary>
    public class TimePickerRenderer : ViewRenderer<TimePicker, AEditText>
    {
        public TimePickerRenderer(AContext context) : base(context) { }

        protected override AEditText CreateNativeControl() => new AEditText(Context) { Focusable = false };

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null && e.NewElement != null)
            {
                Control.Click += OnClick;
                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName || e.PropertyName == TimePicker.FormatProperty.PropertyName)
                UpdateText();
        }

        void UpdateText()
        {
            if (Control != null && Element != null)
                Control.Text = DateTime.Today.Add(Element.Time).ToString(Element.Format);
        }

        void OnClick(object sender, EventArgs e)
        {
            if (Element == null)
                return;
            var dialog = new ATimePickerDialog(Context, (s, args) =>
                ((IElementController)Element).SetValueFromRenderer(TimePicker.TimeProperty, new TimeSpan(args.HourOfDay, args.Minute, 0)),
                Element.Time.Hours, Element.Time.Minutes, (Element.Format ?? "").Contains("H"));
            dialog.Show();
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>A read-only field showing the selected item; a tap opens the list of items.</summary>
    public class PickerRenderer : ViewRenderer<Picker, AEditText>
    {
        public PickerRenderer(AContext context) : base(context) { }

        protected override AEditText CreateNativeControl() => new AEditText(Context) { Focusable = false };

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null && e.NewElement != null)
            {
                Control.Click += OnClick;
                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName || e.PropertyName == Picker.TitleProperty.PropertyName)
                UpdateText();
        }

        void UpdateText()
        {
            if (Control == null || Element == null)
                return;
            Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : "";
            Control.Hint = Element.Title;
        }

        void OnClick(object sender, EventArgs e)
        {
            if (Element == null)
                return;
            var dialog = new AAlertDialog(Context) { Title = Element.Title };
            dialog.SetItems(Element.Items.ToArray(), index => ((IElementController)Element).SetValueFromRenderer(Picker.SelectedIndexProperty, index));
            dialog.Show();
        }
    }
}
