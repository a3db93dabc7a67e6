/*
 * A contract for turning raw bytes and a path into a FileDataDto asynchronously, and for reading a
 * stream into a byte array.
 */
using System.IO;
using System.Threading.Tasks;
using Favorite.Platform.Dtos;

namespace Favorite.Platform.Services.Interfaces
{
    public interface IFileProcessor
    {
        Task<FileDataDto> ProcessFile(byte[] data, string filefullpath, string filename = null);

        byte[] StreamToBytes(Stream sourceStream);
    }
}
