using System;

namespace Favorite.Platform.Dtos
{
    /// <summary>
    /// A picked or captured file held in memory. Extenstion (sic) keeps its leading dot, e.g.
    /// ".jpg".
    /// </summary>
    public class FileDataDto : IDisposable
    {
        /// <summary>
        /// The size IImage.Resizer works towards; it resizes files of 5 MB or more first.
        /// </summary>
        private const int ReducedSizeLimit = 5 * 1024 * 1024;

        public byte[] DataBytes { get; set; }
        public string FileName { get; set; }
        public string Extenstion { get; set; }

        /// <summary>
        /// True once the bytes are under 5 MB, so the image needs no further reduction.
        /// </summary>
        public bool IsReducedAsRequired => DataBytes != null && DataBytes.Length < ReducedSizeLimit;

        /// <summary>
        /// Drops the bytes, so a large file is not kept alive by whatever still holds the object.
        /// </summary>
        public void Dispose()
        {
            DataBytes = null;
        }
    }
}
