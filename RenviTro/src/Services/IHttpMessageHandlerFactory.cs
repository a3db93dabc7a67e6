/*
 * Contract that hands out an HttpMessageHandler, the stage an HttpClient sends its requests
 * through.
 */
using System.Net.Http;

namespace RenviTro.Services
{
    public interface IHttpMessageHandlerFactory
    {
        HttpMessageHandler GetHttpMessageHandler();
    }
}
