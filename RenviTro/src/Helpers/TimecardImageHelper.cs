/*
 * Renders timecard images in memory with SkiaSharp. CreateWatermarkImage calls
 * CreateSignatureImage with a fixed gray color, the pad size and a fixed text size, so both follow
 * the same fitting rules. CreateTimecardImage first collects the text lines and decodes the logo
 * and both signatures. It then computes the whole sheet height from the same spacing constants
 * that the drawing steps use, and only after that draws from top to bottom. The height formula and
 * the drawing steps must change together, or content is clipped.
 */
using RenviTro.Models;
using RenviTro.Services;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenviTro.Helpers
{
    /// <summary>
    /// Draws the images of a timecard with SkiaSharp: a typed name as a signature, the faint name
    /// behind the signature pad, and the timecard sheet the supervisor approves (logo, shift,
    /// activities, breaks, signatures), which is sent to the server as a PNG.
    /// </summary>
    public static class TimecardImageHelper
    {
        /// <summary>
        /// Size in pixels of a drawn signature taken from the pad.
        /// </summary>
        public const int SignatureWidth = 600;
        public const int SignatureHeight = 200;

        /// <summary>
        /// The 40-pixel margin on each side of the 1000-pixel sheet leaves 920 pixels for text, the
        /// logo and signatures.
        /// </summary>
        private const int SheetWidth = 1000;
        private const int Margin = 40;

        /// <summary>
        /// PNG of a typed name in the given signature font. Without a width and height the image
        /// is as large as the text plus a small border.
        /// </summary>
        public static byte[] CreateSignatureImage(string signatureName, SKColor penColor, int? width, int? height, float textSize, FontAssembly.SignatureFont signatureFont)
        {
            // LoadTypeface can return null, and then the default face is used.
            using (var typeface = LoadTypeface(signatureFont))
            using (var font = new SKFont(typeface ?? SKTypeface.Default, textSize))
            using (var paint = new SKPaint { Color = penColor, IsAntialias = true })
            {
                var text = signatureName ?? string.Empty;
                var textWidth = font.MeasureText(text);
                // A requested size scales the text down to fit it.
                if (width.HasValue && textWidth > width.Value - 10)
                {
                    // Scales the size by the ratio of the room to the measured width. For example,
                    // a width of 600 leaves 590, so text measuring 1180 at size 80 gets size 80 *
                    // 590 / 1180 = 40.
                    font.Size = textSize * (width.Value - 10) / Math.Max(textWidth, 1);
                    textWidth = font.MeasureText(text);
                }
                // The text also must not exceed 80% of a requested height: a height of 200 caps
                // the size at 160. The width is then measured again so the centering stays
                // correct.
                if (height.HasValue && font.Size > height.Value * 0.8f)
                {
                    font.Size = height.Value * 0.8f;
                    textWidth = font.MeasureText(text);
                }

                // Without a requested size, the image is the text width plus 20 pixels wide and
                // 1.4 font sizes tall. Max(…, 1) keeps the surface at least one pixel, because
                // empty text measures zero.
                var imageWidth = width ?? (int)Math.Ceiling(textWidth) + 20;
                var imageHeight = height ?? (int)Math.Ceiling(font.Size * 1.4f);
                using (var surface = SKSurface.Create(new SKImageInfo(Math.Max(imageWidth, 1), Math.Max(imageHeight, 1))))
                {
                    var canvas = surface.Canvas;
                    canvas.Clear(SKColors.Transparent);
                    // Centers the text horizontally, and sets the baseline 0.35 font sizes below
                    // the middle so the letters appear vertically centered.
                    canvas.DrawText(text, (imageWidth - textWidth) / 2, imageHeight / 2f + font.Size * 0.35f, SKTextAlign.Left, font, paint);
                    return Encode(surface);
                }
            }
        }

        /// <summary>
        /// PNG of the name that the pad shows faintly behind the strokes.
        /// </summary>
        public static byte[] CreateWatermarkImage(string watermarkText)
        {
            // Because the pad width is passed, a long name shrinks to fit 590 pixels.
            return CreateSignatureImage(watermarkText, SKColors.Gray, SignatureWidth, SignatureHeight, 80, FontAssembly.SignatureFont.Watermark);
        }

        /// <summary>
        /// The timecard sheet: the logo, who worked where and when, each activity with its meal,
        /// charge and extra hours, the breaks, the attestation with the employee's signature, and
        /// the supervisor with the supervisor's signature.
        /// </summary>
        public static SKImage CreateTimecardImage(PendingTimecard timecard, ITimecardLogoImageGetter logoImageGetter)
        {
            var lines = new List<(string Text, bool Bold)>();
            var first = timecard.Activity?.FirstOrDefault();
            // The employee id is added in parentheses only when it is not blank.
            lines.Add((timecard.EmployeeName + (string.IsNullOrWhiteSpace(timecard.EmployeeId) ? "" : " (" + timecard.EmployeeId + ")"), true));
            // Falls back to the first activity's customer name when there is no worksite. A
            // missing address adds no line.
            lines.Add((timecard.Worksite?.WorksiteName ?? first?.CustomerName, false));
            if (timecard.Worksite?.Address != null)
                lines.Add((timecard.Worksite.Address.Address1 + ", " + timecard.Worksite.Address.City + ", " + timecard.Worksite.Address.State, false));
            lines.Add(((timecard.ScheduledStartDateTimeDisplay ?? first?.StartDateTimeDisplay)?.ToString("dddd, MMMM d, yyyy") + "   " + timecard.Classification, false));
            lines.Add((string.Empty, false));

            double total = 0;
            foreach (var activity in timecard.Activity ?? new List<Activity>())
            {
                var start = activity.StartDateTimeDisplay;
                var end = activity.EndDateTimeDisplay;
                // Hours are the end minus the start minus the meal. For example, 7:00 AM to 3:30
                // PM with a 30-minute meal gives 8.00 hrs. An activity that lacks either time
                // counts as 0 but is still listed.
                var hours = start.HasValue && end.HasValue ? ((end.Value - start.Value) - TimeSpan.FromMinutes(activity.MealLength)).TotalHours : 0;
                total += hours;
                lines.Add(($"{start:h:mm tt} - {end:h:mm tt}   {hours:0.00} hrs   Area {activity.Area}   Cost center {activity.CostCenter}", true));
                if (activity.MealStartDateTime.HasValue)
                    lines.Add(($"   Meal {activity.MealStartDateTime:h:mm tt} - {activity.MealEndDateTime:h:mm tt} ({activity.MealLength}m) {activity.MealOptionValueName}", false));
                else if (activity.MealLength > 0)
                    lines.Add(($"   Meal {activity.MealLength}m", false));
                if (activity.WorkedCharge)
                    lines.Add(($"   Charge, approved by {activity.ChargeAuthorization}", false));
                // The overtime and holiday lines appear only when their hours or minutes are
                // nonzero.
                if (activity.OvertimeHours != 0 || activity.OvertimeMinutes != 0)
                    lines.Add(($"   Overtime {activity.OvertimeHours}h {activity.OvertimeMinutes}m", false));
                if (activity.HolidayHours != 0 || activity.HolidayMinutes != 0)
                    lines.Add(($"   Holiday {activity.HolidayHours}h {activity.HolidayMinutes}m", false));
                if (activity.IsPriorityPay)
                    lines.Add(("   Priority pay", false));
            }
            lines.Add(($"Total {total:0.00} hrs", true));

            // The break summary appears when a break count is set or at least one meal option is
            // chosen. A null count prints as 0.
            if (timecard.NumberOfBreaks.HasValue || timecard.SelectedMealOptions?.Count > 0)
            {
                lines.Add(($"{timecard.NumberOfBreaks ?? 0} rest breaks, {timecard.SelectedMealOptions?.Count ?? 0} meal(s)", false));
                foreach (var meal in timecard.SelectedMealOptions ?? new List<MealOptionItem>())
                {
                    lines.Add((meal.HasMealTime
                        ? $"   {meal.DecodeValueName} ({meal.StartMeal:h:mm tt} - {meal.EndMeal:h:mm tt})"
                        : $"   {meal.DecodeValueName} ({meal.StartMeal:h:mm tt})", false));
                }
            }

            // Each image is null when its source is missing or empty, and the drawing steps then
            // skip it. All of them are disposed once the sheet is drawn.
            using (var logo = Decode(logoImageGetter?.GetTimecardImageStream()))
            using (var profileSignature = Decode(timecard.Attestation?.GetProfileSignature()))
            using (var supervisorSignature = Decode(timecard.SupervisorSignatureImageBytes))
            using (var font = new SKFont(SKTypeface.Default, 26))
            using (var boldFont = new SKFont(SKTypeface.FromFamilyName(null, SKFontStyle.Bold) ?? SKTypeface.Default, 26))
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            {
                const float lineHeight = 36;
                var textWidth = SheetWidth - 2 * Margin;
                var attestation = Wrap(timecard.Attestation?.AttestationStatement, font, textWidth);
                // Fits the logo to the 920-pixel text width but caps it at 150 pixels tall. For
                // example, a 400×100 logo would be 230 tall, so it gets 150.
                var logoHeight = logo == null ? 0 : Math.Min(150f, logo.Height * (float)textWidth / logo.Width);
                var signatureHeight = 150f;
                // Mirrors the drawing below: the top margin, the logo plus a 20-pixel gap, one
                // line height per text line, another gap, the attestation block only when there is
                // an attestation, two supervisor lines, a signature and the bottom margin.
                var height = Margin + logoHeight + 20
                    + lines.Count * lineHeight + 20
                    + (timecard.Attestation != null ? attestation.Count * lineHeight + lineHeight + signatureHeight + 20 : 0)
                    + 2 * lineHeight + signatureHeight + Margin;

                var info = new SKImageInfo(SheetWidth, (int)Math.Ceiling(height));
                using (var surface = SKSurface.Create(info))
                {
                    var canvas = surface.Canvas;
                    canvas.Clear(SKColors.White);
                    float y = Margin;

                    if (logo != null)
                    {
                        // Keeps the logo's proportions and centers it. Continuing the example, 150
                        // tall gives 600 wide, placed at x = 200.
                        var logoWidth = logo.Width * logoHeight / logo.Height;
                        canvas.DrawImage(logo, SKRect.Create((SheetWidth - logoWidth) / 2, y, logoWidth, logoHeight));
                        y += logoHeight + 20;
                    }

                    foreach (var line in lines)
                    {
                        // Moves down one line height before drawing and sets the baseline 8 pixels
                        // above the new y, so each line sits inside its 36-pixel band.
                        y += lineHeight;
                        canvas.DrawText(line.Text ?? string.Empty, Margin, y - 8, SKTextAlign.Left, line.Bold ? boldFont : font, paint);
                    }
                    y += 20;

                    if (timecard.Attestation != null)
                    {
                        foreach (var line in attestation)
                        {
                            y += lineHeight;
                            canvas.DrawText(line, Margin, y - 8, SKTextAlign.Left, font, paint);
                        }
                        y += lineHeight;
                        canvas.DrawText($"Employee: {timecard.EmployeeName}   {timecard.Attestation.ProfileSignedTimestamp:g}", Margin, y - 8, SKTextAlign.Left, boldFont, paint);
                        // The employee's signature fills the block just below the employee line.
                        DrawSignature(canvas, profileSignature, Margin, y, signatureHeight);
                        y += signatureHeight + 20;
                    }

                    y += lineHeight;
                    // The title is added after a bar only when it is not blank.
                    canvas.DrawText($"Supervisor: {timecard.Supervisor?.FullName} {(string.IsNullOrWhiteSpace(timecard.Supervisor?.Title) ? "" : "| " + timecard.Supervisor.Title)}", Margin, y - 8, SKTextAlign.Left, boldFont, paint);
                    y += lineHeight;
                    canvas.DrawText($"Signed {timecard.SignedTimestamp:g}", Margin, y - 8, SKTextAlign.Left, font, paint);
                    DrawSignature(canvas, supervisorSignature, Margin, y, signatureHeight);

                    // The snapshot outlives the surface, which is disposed on return. The caller
                    // owns the returned image and must dispose it.
                    return surface.Snapshot();
                }
            }
        }

        private static void DrawSignature(SKCanvas canvas, SKImage signature, float x, float y, float height)
        {
            using (var linePaint = new SKPaint { Color = SKColors.Gray, StrokeWidth = 1, IsAntialias = true })
            {
                // The rule is drawn 10 pixels above the bottom of the block, even when there is no
                // signature image.
                canvas.DrawLine(x, y + height - 10, SheetWidth - Margin, y + height - 10, linePaint);
            }
            if (signature == null)
            {
                return;
            }
            // Scales the signature to the block height while keeping its proportions, with the
            // width capped at 920. For example, a 600×200 pad image at height 150 is drawn 450
            // wide.
            var width = Math.Min(SheetWidth - 2 * Margin, signature.Width * height / signature.Height);
            canvas.DrawImage(signature, SKRect.Create(x, y, width, height));
        }

        private static List<string> Wrap(string text, SKFont font, float width)
        {
            var lines = new List<string>();
            var line = string.Empty;
            // Greedy wrap on spaces: words are added while the line still fits the width. A single
            // word wider than the width gets its own line and is not broken. Null or empty text
            // gives no lines.
            foreach (var word in (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && font.MeasureText(candidate) > width)
                {
                    lines.Add(line);
                    candidate = word;
                }
                line = candidate;
            }
            if (line.Length > 0)
            {
                lines.Add(line);
            }
            return lines;
        }

        private static SKImage Decode(byte[] bytes)
        {
            // Null or empty bytes give null, so SkiaSharp is never asked to decode nothing.
            return bytes == null || bytes.Length == 0 ? null : SKImage.FromEncodedData(bytes);
        }

        private static SKImage Decode(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            // The stream is read to the end and disposed here, so callers must not use it again.
            using (stream)
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return Decode(memory.ToArray());
            }
        }

        /// <summary>
        /// The signature font embedded in this assembly; null (the default face) for the
        /// watermark or when the font is not embedded.
        /// </summary>
        private static SKTypeface LoadTypeface(FontAssembly.SignatureFont signatureFont)
        {
            try
            {
                var stream = new FontAssembly().GetFontStream(signatureFont);
                return stream == null ? null : SKTypeface.FromStream(stream);
            }
            catch (InvalidOperationException)
            {
                // Only InvalidOperationException becomes null; other exceptions reach the caller.
                return null;
            }
        }

        private static byte[] Encode(SKSurface surface)
        {
            // The snapshot and the encoded data are disposed after the PNG bytes are copied out.
            using (var image = surface.Snapshot())
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                return data.ToArray();
            }
        }
    }
}
