// Stands in for the Android platform (Android.Graphics, .Drawables, .Drawables.Shapes of
// Mono.Android), written from the app's calls: colours, paints and the drawables the renderers
// layer, and bitmaps that really decode, scale and encode images (through SkiaSharp).
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public override string ToString() => "#" + ToArgb().ToString("X8");
    }

    public class Paint : Java.Lang.Object
    {
        /// <summary>
        /// A new Paint's colour here is default(Color), all zero and so transparent, where
        /// Android's Paint starts as opaque black.
        /// </summary>
        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public Style PaintStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style) => PaintStyle = style;

        public sealed class Style : Java.Lang.Object
        {
            readonly string name;

            Style(string name) { this.name = name; }

            public static Style Fill { get; } = new Style("FILL");
            public static Style Stroke { get; } = new Style("STROKE");
            public static Style FillAndStroke { get; } = new Style("FILL_AND_STROKE");

            public override string ToString() => name;
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Pixels { get; private set; }

        internal Bitmap(SKBitmap pixels) { Pixels = pixels; }

        public int Width => Pixels.Width;
        public int Height => Pixels.Height;

        /// <summary>Throws for a width or height of zero or less, as Android does.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var scaled = new SKBitmap(new SKImageInfo(dstWidth, dstHeight, src.Pixels.ColorType, src.Pixels.AlphaType));
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
            if (!src.Pixels.ScalePixels(scaled, sampling))
                throw new Java.Lang.IllegalArgumentException("cannot scale the bitmap");
            return new Bitmap(scaled);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // A quality outside 0 to 100 is clamped here, where Android's compress throws
            // IllegalArgumentException.
            using (var image = SKImage.FromBitmap(Pixels))
            using (var data = image.Encode(format.Format, Math.Clamp(quality, 0, 100)))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.Run(() => Compress(format, quality, stream));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Pixels?.Dispose();
                Pixels = null;
            }
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format) { Format = format; }

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the bytes are not an image, as on Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            var pixels = SKBitmap.Decode(bytes);
            return pixels == null ? null : new Bitmap(pixels);
        }
    }
}

namespace Android.Graphics.Drawables
{
    using Android.Graphics.Drawables.Shapes;

    /// <summary>
    /// Drawables here only keep what was set on them; none draws, measures or has bounds, unlike
    /// Android's Drawable.
    /// </summary>
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shape shape) { Shape = shape; }

        public Shape Shape { get; set; }

        public Paint Paint { get; } = new Paint { Color = new Color(0, 0, 0, 255) };
    }

    /// <summary>An image from the app's drawable resources.</summary>
    public class BitmapDrawable : Drawable
    {
        internal BitmapDrawable(int resourceId, string name)
        {
            ResourceId = resourceId;
            Name = name;
        }

        public int ResourceId { get; }
        public string Name { get; }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;
        readonly int[][] insets;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = (Drawable[])layers.Clone();
            insets = new int[layers.Length][];
            for (int i = 0; i < insets.Length; i++)
                insets[i] = new int[4];
        }

        public int NumberOfLayers => layers.Length;

        public Drawable GetDrawable(int index) => layers[index];

        public void SetLayerInset(int index, int l, int t, int r, int b) => insets[index] = new[] { l, t, r, b };

        /// <summary>Left, top, right and bottom inset of a layer.</summary>
        public int[] GetLayerInsets(int index) => (int[])insets[index].Clone();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }

    public class RoundRectShape : Shape
    {
        public RoundRectShape(float[] outerRadii, RectF inset, float[] innerRadii)
        {
            OuterRadii = outerRadii;
            Inset = inset;
            InnerRadii = innerRadii;
        }

        public float[] OuterRadii { get; }
        public RectF Inset { get; }
        public float[] InnerRadii { get; }
    }
}
