using SkiaSharp;
using System.IO;

namespace RenviTro.Services
{
    /// <summary>
    /// The images drawn on a timecard: the heading logo and the placeholder used as the
    /// supervisor's signature when none was captured. Each call draws a fresh PNG into a
    /// seekable stream that the caller owns.
    /// </summary>
    public class TimecardLogoImageGetter : ITimecardLogoImageGetter
    {
        public Stream GetTimecardImageStream()
        {
            return DrawText("Timecard", 600, 120, 64, SKColors.White, new SKColor(0x1F, 0x4E, 0x79));
        }

        public Stream GetSignNotCapturedStream()
        {
            return DrawText("Signature not captured", 600, 200, 40, SKColors.Gray, SKColors.White);
        }

        private static Stream DrawText(string text, int width, int height, float textSize, SKColor textColor, SKColor background)
        {
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            using (var font = new SKFont(SKTypeface.Default, textSize))
            using (var paint = new SKPaint { Color = textColor, IsAntialias = true })
            {
                var canvas = surface.Canvas;
                canvas.Clear(background);
                var textWidth = font.MeasureText(text);
                canvas.DrawText(text, (width - textWidth) / 2, (height + textSize * 0.7f) / 2, SKTextAlign.Left, font, paint);
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    var stream = new MemoryStream();
                    data.SaveTo(stream);
                    stream.Position = 0;
                    return stream;
                }
            }
        }
    }
}
