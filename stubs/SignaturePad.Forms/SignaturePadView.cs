// Stand-in for SignaturePad.Forms' SignaturePadView and its image types (SignatureImageFormat,
// ImageConstructionSettings, SizeOrScale, SizeOrScaleType), written from the app's SignatureView: the
// XAML sets the prompt, clear, caption, line and stroke properties (StrokeColor and CaptionText bound),
// hooks StrokeCompleted and Cleared by name, and the code reads IsBlank, sets the background image and
// asks GetImageStreamAsync(SignatureImageFormat.Png, settings with a desired size) for the signature.
// Strokes are point lists in view units; a device adds one with AddStroke. The image is drawn with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// Only Png is defined in this stub, while the library's SignatureImageFormat also offers Jpeg,
    /// so any other format the library takes cannot be asked for here.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png
    }

    /// <summary>
    /// Only Size is defined here, while the library's SizeOrScaleType also has Scale, where width
    /// and height are factors applied to the signature's own size rather than pixel dimensions.
    /// </summary>
    public enum SizeOrScaleType
    {
        /// <summary>Width and height are the image size in pixels.</summary>
        Size
    }

    public struct SizeOrScale
    {
        public SizeOrScale(float width, float height, SizeOrScaleType type)
        {
            Width = width;
            Height = height;
            Type = type;
        }

        public float Width { get; }
        public float Height { get; }
        public SizeOrScaleType Type { get; }
    }

    /// <summary>
    /// Only DesiredSizeOrScale is kept in this stub, while the library's ImageConstructionSettings
    /// also carries options such as ShouldCrop, StrokeColor, BackgroundColor, StrokeWidth and
    /// Padding. Here the image always takes the pad's own stroke and background settings and is
    /// always cropped to the strokes.
    /// </summary>
    public class ImageConstructionSettings
    {
        /// <summary>Size of the image; without it the image is as large as the signature.</summary>
        public SizeOrScale? DesiredSizeOrScale { get; set; }
    }

    /// <summary>
    /// A pad the user signs on with strokes. Shows the prompt, the signature line with its caption, the
    /// background image and, once signed, a clear button.
    /// </summary>
    public class SignaturePadView : ContentView
    {
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        public static readonly BindableProperty PromptTextProperty =
            BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), null);

        public static readonly BindableProperty PromptTextColorProperty =
            BindableProperty.Create(nameof(PromptTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);

        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), null);

        public static readonly BindableProperty ClearTextColorProperty =
            BindableProperty.Create(nameof(ClearTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);

        public static readonly BindableProperty CaptionTextProperty =
            BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), null);

        public static readonly BindableProperty CaptionTextColorProperty =
            BindableProperty.Create(nameof(CaptionTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);

        public static readonly BindableProperty SignatureLineColorProperty =
            BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Default);

        public static readonly BindableProperty BackgroundImageProperty =
            BindableProperty.Create(nameof(BackgroundImage), typeof(ImageSource), typeof(SignaturePadView), null);

        public static readonly BindableProperty BackgroundImageAspectProperty =
            BindableProperty.Create(nameof(BackgroundImageAspect), typeof(Aspect), typeof(SignaturePadView), Aspect.AspectFit);

        public static readonly BindableProperty BackgroundImageOpacityProperty =
            BindableProperty.Create(nameof(BackgroundImageOpacity), typeof(double), typeof(SignaturePadView), 1d);

        readonly List<Point[]> strokes = new List<Point[]>();
        readonly Button clearButton;

        public SignaturePadView()
        {
            var background = new Image();
            background.SetBinding(Image.SourceProperty, new Binding(nameof(BackgroundImage), source: this));
            background.SetBinding(Image.AspectProperty, new Binding(nameof(BackgroundImageAspect), source: this));
            background.SetBinding(OpacityProperty, new Binding(nameof(BackgroundImageOpacity), source: this));

            var prompt = new Label { VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(10, 0, 0, 22) };
            prompt.SetBinding(Label.TextProperty, new Binding(nameof(PromptText), source: this));
            prompt.SetBinding(Label.TextColorProperty, new Binding(nameof(PromptTextColor), source: this));

            var line = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End, Margin = new Thickness(10, 0, 10, 20) };
            line.SetBinding(BoxView.ColorProperty, new Binding(nameof(SignatureLineColor), source: this));

            var caption = new Label { VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Center };
            caption.SetBinding(Label.TextProperty, new Binding(nameof(CaptionText), source: this));
            caption.SetBinding(Label.TextColorProperty, new Binding(nameof(CaptionTextColor), source: this));

            clearButton = new Button { IsVisible = false, BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            clearButton.SetBinding(Button.TextProperty, new Binding(nameof(ClearText), source: this));
            clearButton.SetBinding(Button.TextColorProperty, new Binding(nameof(ClearTextColor), source: this));
            clearButton.Clicked += (s, e) => Clear();

            // The grid holds no drawing surface, so strokes passed to AddStroke are only stored in
            // the list and reach the screen nowhere. The library's pad paints the ink as it is
            // drawn; in this stub the strokes appear only in the image from GetImageStreamAsync.
            Content = new Grid { Children = { background, prompt, line, caption, clearButton } };
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public string PromptText
        {
            get => (string)GetValue(PromptTextProperty);
            set => SetValue(PromptTextProperty, value);
        }

        public Color PromptTextColor
        {
            get => (Color)GetValue(PromptTextColorProperty);
            set => SetValue(PromptTextColorProperty, value);
        }

        public string ClearText
        {
            get => (string)GetValue(ClearTextProperty);
            set => SetValue(ClearTextProperty, value);
        }

        public Color ClearTextColor
        {
            get => (Color)GetValue(ClearTextColorProperty);
            set => SetValue(ClearTextColorProperty, value);
        }

        public string CaptionText
        {
            get => (string)GetValue(CaptionTextProperty);
            set => SetValue(CaptionTextProperty, value);
        }

        public Color CaptionTextColor
        {
            get => (Color)GetValue(CaptionTextColorProperty);
            set => SetValue(CaptionTextColorProperty, value);
        }

        public Color SignatureLineColor
        {
            get => (Color)GetValue(SignatureLineColorProperty);
            set => SetValue(SignatureLineColorProperty, value);
        }

        public ImageSource BackgroundImage
        {
            get => (ImageSource)GetValue(BackgroundImageProperty);
            set => SetValue(BackgroundImageProperty, value);
        }

        public Aspect BackgroundImageAspect
        {
            get => (Aspect)GetValue(BackgroundImageAspectProperty);
            set => SetValue(BackgroundImageAspectProperty, value);
        }

        public double BackgroundImageOpacity
        {
            get => (double)GetValue(BackgroundImageOpacityProperty);
            set => SetValue(BackgroundImageOpacityProperty, value);
        }

        /// <summary>Raised after each stroke is finished.</summary>
        public event EventHandler StrokeCompleted;

        /// <summary>Raised after the pad is cleared.</summary>
        public event EventHandler Cleared;

        /// <summary>The strokes drawn, each a list of points in view units.</summary>
        public IEnumerable<IEnumerable<Point>> Strokes => strokes.Select(s => (IEnumerable<Point>)s.ToArray()).ToList();

        /// <summary>The points of all strokes, in drawing order.</summary>
        public IEnumerable<Point> Points => strokes.SelectMany(s => s).ToList();

        /// <summary>True until a stroke is drawn, and again after Clear.</summary>
        public bool IsBlank => strokes.Count == 0;

        /// <summary>Draws a stroke through the points (as a finger does) and raises StrokeCompleted.</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points?.ToArray() ?? new Point[0];
            if (stroke.Length == 0)
                return;
            strokes.Add(stroke);
            if (strokes.Count == 1)
                OnSignedChanged();
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Removes all strokes and raises Cleared.</summary>
        public void Clear()
        {
            bool hadStrokes = strokes.Count > 0;
            strokes.Clear();
            if (hadStrokes)
                OnSignedChanged();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        void OnSignedChanged()
        {
            clearButton.IsVisible = !IsBlank;
            OnPropertyChanged(nameof(IsBlank));
        }

        /// <summary>
        /// The signature as an image in a seekable stream at position 0: the strokes' bounds (with a
        /// margin of the stroke width) scaled to fit the desired size and centred, on the pad's
        /// background colour (transparent when it has none).
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings = null)
        {
            var snapshot = strokes.ToList();
            float strokeWidth = Math.Max(StrokeWidth, 1f);
            var strokeColor = ToSkColor(StrokeColor, SKColors.Black);
            var backgroundColor = ToSkColor(BackgroundColor, SKColors.Transparent);
            var desired = settings?.DesiredSizeOrScale;
            double viewWidth = Width > 0 ? Width : WidthRequest;
            double viewHeight = Height > 0 ? Height : HeightRequest;
            return Task.Run(() => Draw(snapshot, strokeWidth, strokeColor, backgroundColor, desired, viewWidth, viewHeight));
        }

        static Stream Draw(List<Point[]> strokes, float strokeWidth, SKColor strokeColor, SKColor backgroundColor,
            SizeOrScale? desired, double viewWidth, double viewHeight)
        {
            var all = strokes.SelectMany(s => s).ToList();
            SKRect bounds;
            if (all.Count == 0)
                bounds = new SKRect(0, 0, (float)Math.Max(1, viewWidth), (float)Math.Max(1, viewHeight));
            else
            {
                bounds = new SKRect((float)all.Min(p => p.X), (float)all.Min(p => p.Y), (float)all.Max(p => p.X), (float)all.Max(p => p.Y));
                bounds.Inflate(strokeWidth, strokeWidth);
            }

            int width = (int)Math.Ceiling(desired?.Width ?? bounds.Width);
            int height = (int)Math.Ceiling(desired?.Height ?? bounds.Height);
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            float scale = Math.Min(width / bounds.Width, height / bounds.Height);

            using (var surface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul)))
            {
                var canvas = surface.Canvas;
                canvas.Clear(backgroundColor);
                canvas.Translate((width - bounds.Width * scale) / 2, (height - bounds.Height * scale) / 2);
                canvas.Scale(scale);
                canvas.Translate(-bounds.Left, -bounds.Top);

                using (var pen = new SKPaint { Color = strokeColor, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = strokeWidth, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round })
                using (var dot = new SKPaint { Color = strokeColor, IsAntialias = true, Style = SKPaintStyle.Fill })
                {
                    foreach (var stroke in strokes)
                    {
                        if (stroke.Length == 1)
                        {
                            canvas.DrawCircle((float)stroke[0].X, (float)stroke[0].Y, strokeWidth / 2, dot);
                            continue;
                        }
                        using (var path = new SKPath())
                        {
                            path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
                            for (int i = 1; i < stroke.Length; i++)
                                path.LineTo((float)stroke[i].X, (float)stroke[i].Y);
                            canvas.DrawPath(path, pen);
                        }
                    }
                }

                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    return new MemoryStream(data.ToArray());
            }
        }

        static SKColor ToSkColor(Color color, SKColor fallback)
        {
            if (color.IsDefault)
                return fallback;
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
