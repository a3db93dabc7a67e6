/*
 * An asynchronous contract for resizing a FileDataDto and for saving a resulting one.
 */
using System.Threading.Tasks;
using Favorite.Platform.Dtos;

namespace Favorite.Platform.Services.Interfaces
{
    public interface IImage
    {
        Task Resizer(FileDataDto packet);

        Task Save(FileDataDto newPacket);
    }
}
