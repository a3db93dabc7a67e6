/*
 * A reusable Xamarin.Forms content view built from compiled XAML that exposes a bindable boolean,
 * defaulting to true, for showing or hiding its header.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecialtyAreaView : ContentView
    {
        /// <summary>
        /// Defaults to true, so the header shows unless a binding or markup sets false.
        /// </summary>
        public static readonly BindableProperty IsHeaderVisibleProperty =
            BindableProperty.Create(propertyName: "IsHeaderVisible",
                returnType: typeof(bool),
                declaringType: typeof(SpecialtyAreaView),
                defaultValue: true,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Bindings call SetValue directly and bypass this wrapper, so logic added to these
        /// accessors will not always run.
        /// </summary>
        public bool IsHeaderVisible

        {
            get { return (bool)GetValue(IsHeaderVisibleProperty); }
            set { SetValue(IsHeaderVisibleProperty, value); }
        }

        public SpecialtyAreaView()
        {
            // Builds the XAML-defined child views.
            InitializeComponent();
        }
    }
}
