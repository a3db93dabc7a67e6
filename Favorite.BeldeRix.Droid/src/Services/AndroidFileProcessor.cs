using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;

namespace Favorite.BeldeRix.Droid.Services
{
    /// <summary>
    /// Turns a picked file into a FileDataDto; photos too large to upload are shrunk by the image
    /// service first.
    /// </summary>
    public class AndroidFileProcessor : IFileProcessor
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png" };

        private readonly IImage imageService;

        public AndroidFileProcessor(IImage imageService)
        {
            this.imageService = imageService;
        }

        public async Task<FileDataDto> ProcessFile(byte[] data, string filefullpath, string filename = null)
        {
            var fileData = new FileDataDto
            {
                DataBytes = data,
                FileName = filename ?? Path.GetFileName(filefullpath),
                Extenstion = Path.GetExtension(filename ?? filefullpath)
            };

            if (ImageExtensions.Contains(fileData.Extenstion.ToLowerInvariant()) && !fileData.IsReducedAsRequired)
            {
                await imageService.Resizer(fileData);
                // The resizer may change the format (".jpg"), so the name follows it.
                fileData.FileName = Path.ChangeExtension(fileData.FileName, fileData.Extenstion);
            }

            return fileData;
        }

        public byte[] StreamToBytes(Stream sourceStream)
        {
            using (var memoryStream = new MemoryStream())
            {
                sourceStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
