// Stand-in for FFImageLoading's ImageService and CacheType (namespaces FFImageLoading and
// FFImageLoading.Cache), written from the app's one call: ImageService.Instance.InvalidateCacheAsync(CacheType.All),
// made so that a changed profile picture at the same address is fetched again. It holds the bytes
// CachedImage downloaded, by address.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    public class ImageService
    {
        readonly ConcurrentDictionary<string, byte[]> downloaded = new ConcurrentDictionary<string, byte[]>();

        public static ImageService Instance { get; } = new ImageService();

        ImageService()
        {
        }

        /// <summary>Forgets the downloaded images, so the next load of an address fetches it again.</summary>
        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            downloaded.Clear();
            return Task.CompletedTask;
        }

        internal bool TryGet(Uri uri, out byte[] data) => downloaded.TryGetValue(uri.AbsoluteUri, out data);

        internal void Add(Uri uri, byte[] data) => downloaded[uri.AbsoluteUri] = data;
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All
    }
}
