/*
 * Captures a signature either as freehand strokes on the pad named SigPad or as a typed name drawn
 * in a script font into imgText. Bindable properties drive the control: a new SignatureName
 * redraws the typed preview, a new WatermarkText paints a faint image behind the pad, and a new
 * PenColor updates a cached SkiaSharp color that later renders use. IsSigned is recomputed by
 * ValidateSignaturePad when the mode toggles, after the preview is redrawn, and when
 * SignatureChangedCommand runs. Callers get the result from GetImageData, which returns bytes from
 * whichever mode is active, or null.
 */
using SignaturePad.Forms;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureView : ContentView
    {
        #region Properties

        /// <summary>
        /// The change callback keeps SkPenColor in step with this value, because rendering uses
        /// SkPenColor and never reads this Forms Color directly.
        /// </summary>
        public static readonly BindableProperty PenColorProperty =
            BindableProperty.Create(propertyName: "PenColor",
                returnType: typeof(Color),
                declaringType: typeof(SignatureView),
                defaultValue: Color.Black,
                propertyChanged: OnPenColorChanged);

        /// <summary>
        /// Starts black to match PenColor's default. OnPenColorChanged is the only place that
        /// updates it.
        /// </summary>
        private SKColor SkPenColor = SKColors.Black;

        public Color PenColor
        {
            get => (Color)GetValue(PenColorProperty);
            set => SetValue(PenColorProperty, value);
        }
        
        public bool ShowToggleMode
        {
            get => (bool)GetValue(ShowToggleModeProperty);
            set => SetValue(ShowToggleModeProperty, value);
        }

        public static readonly BindableProperty ShowToggleModeProperty =
            BindableProperty.Create(propertyName: "ShowToggleMode",
                returnType: typeof(bool),
                declaringType: typeof(SignatureView),
                defaultValue: true,
                defaultBindingMode: BindingMode.TwoWay);
        
        public bool IsTextToSignatureMode
        {
            get => (bool)GetValue(IsTextToSignatureModeProperty);
            set => SetValue(IsTextToSignatureModeProperty, value);
        }

        /// <summary>
        /// Chooses which source GetImageData and ValidateSignaturePad read. It is TwoWay, so the
        /// flip done in ToggleMode also reaches a bound source.
        /// </summary>
        public static readonly BindableProperty IsTextToSignatureModeProperty =
            BindableProperty.Create(propertyName: "IsTextToSignatureMode",
                returnType: typeof(bool),
                declaringType: typeof(SignatureView),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);
        
        public string SignatureName
        {
            get => (string)GetValue(SignatureNameProperty);
            set => SetValue(SignatureNameProperty, value);
        }

        /// <summary>
        /// Only string values reach DisplayTextImage. A change to null fails the type check in
        /// OnSignatureNameChanged, so the preview keeps the last name it drew.
        /// </summary>
        public static readonly BindableProperty SignatureNameProperty =
            BindableProperty.Create(propertyName: "SignatureName",
                returnType: typeof(string),
                declaringType: typeof(SignatureView),
                defaultValue: default(string),
                propertyChanged: OnSignatureNameChanged,
                defaultBindingMode: BindingMode.TwoWay);

        public string SignaturePlaceholder
        {
            get => (string)GetValue(SignaturePlaceholderProperty);
            set => SetValue(SignaturePlaceholderProperty, value);
        }

        public static readonly BindableProperty SignaturePlaceholderProperty =
            BindableProperty.Create(propertyName: "SignaturePlaceholder",
                returnType: typeof(string),
                declaringType: typeof(SignatureView),
                defaultValue: "Sign Here",
                defaultBindingMode: BindingMode.OneWay);
        
        public string TypePlaceholder
        {
            get => (string)GetValue(TypePlaceholderProperty);
            set => SetValue(TypePlaceholderProperty, value);
        }

        public static readonly BindableProperty TypePlaceholderProperty =
            BindableProperty.Create(propertyName: "TypePlaceholder",
                returnType: typeof(string),
                declaringType: typeof(SignatureView),
                defaultValue: "Name Here",
                defaultBindingMode: BindingMode.OneWay);

        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }

        /// <summary>
        /// The handler ignores null or empty text, so clearing this property leaves the earlier
        /// watermark on the pad.
        /// </summary>
        public static readonly BindableProperty WatermarkTextProperty =
            BindableProperty.Create(propertyName: "WatermarkText",
                returnType: typeof(string),
                declaringType: typeof(SignatureView),
                defaultValue: default(string),
                propertyChanged: OnWatermarkTextChanged,
                defaultBindingMode: BindingMode.OneWay);

        public bool IsSigned
        {
            get => (bool)GetValue(IsSignedProperty);
            set => SetValue(IsSignedProperty, value);
        }

        /// <summary>
        /// Set by ValidateSignaturePad rather than by user input. It is TwoWay so a bound source
        /// sees each recomputation.
        /// </summary>
        public static readonly BindableProperty IsSignedProperty =
            BindableProperty.Create(propertyName: "IsSigned",
                returnType: typeof(bool),
                declaringType: typeof(SignatureView),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Each read creates a new Command around ValidateSignaturePad, so no CanExecute state is
        /// shared between reads.
        /// </summary>
        public ICommand SignatureChangedCommand
        {
            get
            {
                return new Command(ValidateSignaturePad);
            }
        }

        public ICommand ToggleModeCommand
        {
            get
            {
                return new Command(ToggleMode);
            }
        }

        #endregion

        #region Constructor

        public SignatureView()
        {
            InitializeComponent();
            // Shows gray placeholder text before any name is set. IsSigned is first computed only
            // when this queued render runs.
            DisplayTextImage("Your Signature Displays Here.", ColorVersion(Color.Gray));
        }

        #endregion        

        #region Methods

        /// <summary>
        /// In typed mode it renders SignatureName with SkPenColor and passes null for the two size
        /// arguments, where the preview passes 400 and 115. In drawn mode a blank pad gives null;
        /// otherwise the strokes are exported as PNG scaled to the helper's signature size.
        /// Exceptions are caught and not rethrown, so callers must test the returned value rather
        /// than expect an error.
        /// </summary>
        public async Task<byte[]> GetImageData()
        {
            byte[] imageData = null;

            try
            {
                if (IsTextToSignatureMode)
                {
                    imageData =
                        Helpers.TimecardImageHelper.CreateSignatureImage(SignatureName,
                            SkPenColor, null, null, 120,
                            FontAssembly.SignatureFont.ParisienneRegular);
                }
                else
                {
                    // check that there is an image in the SignaturePad
                    if (!SigPad.IsBlank)
                    {
                        // get the image from the SignaturePad control
                        var strm = await SigPad.GetImageStreamAsync(SignatureImageFormat.Png,
                            new ImageConstructionSettings
                            {
                                DesiredSizeOrScale =
                                    new SizeOrScale(Helpers.TimecardImageHelper.SignatureWidth,
                                        Helpers.TimecardImageHelper.SignatureHeight, SizeOrScaleType.Size)
                            });

                        // create a new buffer and read the bytes from the output stream
                        imageData = new byte[strm.Length];
                        // Rewinds the stream so the read starts at the first byte, whatever
                        // position the export left it at.
                        strm.Position = 0;
                        await strm.ReadAsync(imageData, 0, imageData.Length);
                    }
                    else
                    {
                        imageData = null;
                    }
                }
            }
            catch (Exception)
            {
            }

            return imageData;
        }

        private void ToggleMode()
        {
            // Mode must change before validation, since IsSigned depends on the active source. For
            // example, with a blank pad and SignatureName "Ann", switching to typed mode moves
            // IsSigned from false to true.
            IsTextToSignatureMode = !IsTextToSignatureMode;
            ValidateSignaturePad();
        }

        private void ValidateSignaturePad()
        {
            // Typed mode counts any non-empty name as signed. Drawn mode counts any stroke on the
            // pad.
            IsSigned = IsTextToSignatureMode
                ? !string.IsNullOrEmpty(SignatureName)
                : !SigPad.IsBlank;
        }

        private void DisplayTextImage(string signatureName, SKColor penColor)
        {
            // The render and the Source update are queued on the main thread, so this method
            // returns before the preview changes. IsSigned updates only after the new image is
            // assigned.
            this.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var fullSignatureImage =
                        Helpers.TimecardImageHelper.CreateSignatureImage(signatureName, penColor, 400, 115,
                            120,
                            FontAssembly.SignatureFont.ParisienneRegular);

                    // The factory makes a new MemoryStream over the same bytes on each call, so
                    // the image source can reopen them as often as it needs.
                    imgText.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(fullSignatureImage));
                    ValidateSignaturePad();
                }
                catch (Exception)
                {
                }
            });
        }

        private void SetWatermark(string newWatermarkText)
        {
            // Leaves the current background untouched for null or empty text.
            if (string.IsNullOrEmpty(newWatermarkText))
            {
                return;
            }

            this.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var watermarkImage = Helpers.TimecardImageHelper.CreateWatermarkImage(newWatermarkText);
                    // AspectFit keeps the whole watermark visible inside the pad without cropping
                    // it.
                    SigPad.BackgroundImageAspect = Aspect.AspectFit;
                    SigPad.BackgroundImage =
                        ImageSource.FromStream(() => new System.IO.MemoryStream(watermarkImage));
                    // The low opacity keeps the watermark faint behind the strokes.
                    SigPad.BackgroundImageOpacity = 0.13;
                }
                catch (Exception)
                {
                }
            });
        }

        #endregion

        #region Event Handlers and Support Methods

        private static void OnPenColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Each static callback checks the sender type and the value type, and returns quietly
            // on a mismatch.
            if (!(bindable is SignatureView control))
            {
                return;
            }

            if (!(newValue is Color newValuebool))
            {
                return;
            }

            // Only the cached color changes here; the typed preview is not redrawn until
            // SignatureName changes again.
            control.UpdateSkColor(newValuebool);
        }

        private static void OnSignatureNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is SignatureView control))
            {
                return;
            }

            if (!(newValue is string signatureName))
            {
                return;
            }

            control.DisplayTextImage(signatureName, control.SkPenColor);
        }

        private static void OnWatermarkTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is SignatureView control))
            {
                return;
            }

            if (!(newValue is string newWatermarkText))
            {
                return;
            }

            control.SetWatermark(newWatermarkText);
        }

        private void UpdateSkColor(Color xColor)
        {
            SkPenColor = ColorVersion(xColor);
        }

        /// <summary>
        /// Maps exactly five Forms colors by equality, and every other color becomes black. For
        /// example, Color.Red gives SKColors.Red, but Color.Orange or a custom blue shade gives
        /// SKColors.Black.
        /// </summary>
        private SKColor ColorVersion(Color xColor)
        {
            if (xColor == Color.Blue)
            {
                return SKColors.Blue;
            }

            return xColor == Color.Gray
                ? SKColors.Gray
                : (xColor == Color.Red ? SKColors.Red : (xColor == Color.Green ? SKColors.Green : SKColors.Black));
        }
        #endregion
    }
}
