using System.Net.Http;
using RenviTro.Services;

namespace Favorite.BeldeRix.Droid.Services
{
    /// <summary>
    /// HTTP goes through the platform's own network stack.
    /// </summary>
    public class AndroidHttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
        public HttpMessageHandler GetHttpMessageHandler()
        {
            return new Xamarin.Android.Net.AndroidClientHandler();
        }
    }
}
