/*
 * Shrinks the image bytes held in a FileDataDto in place and can save them to disk. Resizer tries,
 * in order, an optional early downscale, a re-encode at quality 85, and up to five more
 * downscales. It stops as soon as packet.IsReducedAsRequired is true. Every step decodes the
 * current DataBytes and replaces both DataBytes and Extenstion with the new encoding, so each step
 * builds on the previous one. Save writes the bytes to a per-day folder under MyDocuments.
 */
using Android.Graphics;
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Favorite.Droid.Services
{
    public class ImageService : IImage
    {
        public async Task Resizer(FileDataDto packet)
        {
            const int MAX_ATTEMPT = 5;
            int quality = 85;

            // Whole megabytes by integer division: 5,242,880 bytes gives 5 and takes this branch,
            // while 5,000,000 bytes gives 4 and skips it.
            if ((packet.DataBytes.Length / (1024 * 1024)) >= 5)
            {
                await ReduceSize(packet, quality);

                if (packet.IsReducedAsRequired)
                    return;
            }

            // Re-encodes at quality 85 without changing the dimensions.
            await ReduceQuality(packet, quality);

            if (packet.IsReducedAsRequired)
                return;

            // Each pass shrinks the previous result again, so dimensions fall cumulatively;
            // together with the early branch there are at most six downscales.
            for (int attempt = 0; attempt < MAX_ATTEMPT; attempt++)
            {
                await ReduceSize(packet, quality);

                if (packet.IsReducedAsRequired)
                    break;
            }
        }

        async Task ReduceQuality(FileDataDto packet, int newQuality)
        {
            using (MemoryStream newImage = new MemoryStream())
            {
                Bitmap originalImage = BitmapFactory.DecodeByteArray(packet.DataBytes, 0, packet.DataBytes.Length);

                await BitmapCompress(packet, originalImage, newImage, newQuality);

                originalImage.Dispose();
                originalImage = null;

                newImage.Close();
                newImage.Dispose();
            }
        }

        /// <summary>
        /// Width and height pair returned by MaintainRatio.
        /// </summary>
        public class Size
        {
            public int Width { get; private set; }
            public int Height { get; private set; }

            public Size(int width, int height) { Width = width; Height = height; }
        }

        async Task ReduceSize(FileDataDto packet, int newQuality)
        {
            using (MemoryStream newImage = new MemoryStream())
            {
                Bitmap originalImage = BitmapFactory.DecodeByteArray(packet.DataBytes, 0, packet.DataBytes.Length);

                // The shorter side decides how much to cut.
                int currentDimensionValue = originalImage.Height > originalImage.Width ? originalImage.Width : originalImage.Height;

                int ReduceBy = CalcReducedBy(currentDimensionValue);

                Size newSize = MaintainRatio(originalImage.Width, originalImage.Height, ReduceBy);

                // Passing false turns off filtering while scaling; the original bitmap is disposed
                // before encoding.
                Bitmap resizedImage = Bitmap.CreateScaledBitmap(originalImage, newSize.Width, newSize.Height, false);

                originalImage.Dispose();
                originalImage = null;
                await BitmapCompress(packet, resizedImage, newImage, newQuality);

                resizedImage.Dispose();
                resizedImage = null;

                newImage.Close();
                newImage.Dispose();
            }
        }

        /// <summary>
        /// PNG is kept when the extension mentions png, and Android ignores quality for PNG.
        /// Everything else becomes JPEG, and the extension is rewritten to match.
        /// </summary>
        async Task BitmapCompress(FileDataDto packet, Bitmap originalImage, MemoryStream stream, int quality)
        {
            if (packet.Extenstion.ToLower().Contains("png"))
            {
                await originalImage.CompressAsync(Bitmap.CompressFormat.Png, quality, stream);
                packet.Extenstion = ".png";
            }
            else
            {
                await originalImage.CompressAsync(Bitmap.CompressFormat.Jpeg, quality, stream);
                packet.Extenstion = ".jpg";
            }

            // The packet's bytes are replaced by the new encoding.
            packet.DataBytes = stream.ToArray();
        }

        /// <summary>
        /// The shorter side loses ReduceBy and the other side follows the ratio. For example,
        /// 3000x4000 with ReduceBy 2000 gives 1000x1333, and 1200x800 with ReduceBy 250 gives
        /// 825x550. Square images take the else branch.
        /// </summary>
        Size MaintainRatio(int orginalWidth, int orginalHeight, int ReduceBy)
        {
            int newHeight, newWidth;
            double originalRatio = (double)orginalWidth / (double)orginalHeight;

            if (orginalWidth > orginalHeight)
            {
                newHeight = orginalHeight - ReduceBy;
                newWidth = (int)(newHeight * originalRatio);
            }

            else
            {
                newWidth = orginalWidth - ReduceBy;
                newHeight = (int)(newWidth / originalRatio);
            }

            return new Size(newWidth, newHeight);
        }

        /// <summary>
        /// A shorter side of 2000 or more is cut to 1000 pixels (3000 gives 2000); anything smaller
        /// loses a fixed 250 pixels.
        /// </summary>
        int CalcReducedBy(int currentLength)
        {
            if (currentLength >= 2000)
                return (currentLength - 1000);

            return 250;
        }
        public async Task Save(FileDataDto newPacket)
        {
            // A timestamp down to milliseconds keeps names distinct; the extension comes from the
            // last encoding.
            string imageName = "MOON_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + newPacket.Extenstion;

            // One subfolder per day, named by the date.
            string directory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "FreeLancer", DateTime.Now.ToString("yyyyMMdd"));
            string absolutePath = Path.Combine(directory, imageName);

            FileInfo file = new FileInfo(absolutePath);

            // Creates the day folder on first use; FileMode.Create overwrites any file already at
            // that path.
            if (!file.Directory.Exists)
                file.Directory.Create();

            using (FileStream fs = new FileStream(absolutePath, FileMode.Create))
            {
                await fs.WriteAsync(newPacket.DataBytes, 0, newPacket.DataBytes.Length);
                fs.Close();
            }
        }
    }

}
