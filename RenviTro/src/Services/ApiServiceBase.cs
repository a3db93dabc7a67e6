using Newtonsoft.Json;
using Prism.Events;
using RenviTro.Dtos;
using RenviTro.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    /// <summary>
    /// HTTP base of the API services. Every call returns an ApiReturnData and never throws: a
    /// failure is reported through ErrorMsg, and StatusCode carries the HTTP status. Bodies are
    /// JSON through Newtonsoft.Json. A reply comes in one of two formats: FavoriteServices, an
    /// envelope whose Data holds the result and whose ErrorMsg and ErrorReferenceNumber report a
    /// failure; or Current, where the body is the result itself and a non-2xx status carries an
    /// ErrorResult. A 401 means the stored token is no longer accepted, so LoginExpiredEvent is
    /// published for the app to send the user back to the login page.
    /// </summary>
    public abstract class ApiServiceBase
    {
        /// <summary>
        /// Applied when a call names no timeout of its own.
        /// </summary>
        protected static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(100);

        private readonly IHttpMessageHandlerFactory messageHandlerFactory;
        private HttpClient httpClient;

        protected ILocalProfileService LocalProfileService { get; }
        protected IErrorService ErrorService { get; }
        protected IMetadataBuilderService MetadataBuilderService { get; }
        protected IEventAggregator EventAggregator { get; }

        protected ApiServiceBase(
            IHttpMessageHandlerFactory messageHandlerFactory,
            ILocalProfileService localProfileService,
            IErrorService errorService,
            IMetadataBuilderService metadataBuilderService,
            IEventAggregator eventAggregator)
        {
            this.messageHandlerFactory = messageHandlerFactory;
            LocalProfileService = localProfileService;
            ErrorService = errorService;
            MetadataBuilderService = metadataBuilderService;
            EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Built on first use over the platform's handler, which the client does not own.
        /// </summary>
        protected HttpClient HttpClient => httpClient ??= new HttpClient(messageHandlerFactory.GetHttpMessageHandler(), false)
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        /// <summary>
        /// The last segment of the endpoint's path, e.g. "ClockIn" for ".../favoriteservices/ClockIn".
        /// </summary>
        protected string GetCallName(Uri endpoint)
        {
            return endpoint.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// GET; a non-empty query is appended to the endpoint's own query.
        /// </summary>
        protected Task<ApiReturnData<T>> GetApiData<T>(Uri endpoint, string query, bool useAuthToken, ApiResponseFormat responseFormat = ApiResponseFormat.Current)
        {
            if (!string.IsNullOrEmpty(query))
            {
                var builder = new UriBuilder(endpoint);
                builder.Query = string.IsNullOrEmpty(builder.Query) ? query : builder.Query.TrimStart('?') + "&" + query;
                endpoint = builder.Uri;
            }
            return SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Get, endpoint), endpoint, useAuthToken, responseFormat, null);
        }

        /// <summary>
        /// POST of the body as JSON; a null body is sent as an empty request.
        /// </summary>
        protected Task<ApiReturnData<T>> PostApiData<T>(Uri endpoint, object body, bool useAuthToken, ApiResponseFormat responseFormat = ApiResponseFormat.Current)
        {
            return SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Post, endpoint) { Content = JsonContent(body) }, endpoint, useAuthToken, responseFormat, null);
        }

        protected Task<ApiReturnData<T>> PutApiData<T>(Uri endpoint, object body, bool useAuthToken)
        {
            return SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Put, endpoint) { Content = JsonContent(body) }, endpoint, useAuthToken, ApiResponseFormat.Current, null);
        }

        protected Task<ApiReturnData<T>> DeleteApiData<T>(Uri endpoint, bool useAuthToken)
        {
            return SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Delete, endpoint), endpoint, useAuthToken, ApiResponseFormat.Current, null);
        }

        /// <summary>
        /// Multipart upload: each stream becomes a file part named by its file name, and each
        /// entry of objects a text field.
        /// </summary>
        protected Task<ApiReturnData<T>> UploadFile<T>(Uri endpoint, Dictionary<string, Stream> streams, Dictionary<string, string> objects, VerbAction verbAction, bool useAuthToken, TimeSpan? timeoutSpan)
        {
            return SendAsync<T>(() =>
            {
                var content = new MultipartFormDataContent();
                foreach (var file in streams ?? new Dictionary<string, Stream>())
                {
                    if (file.Value.CanSeek)
                    {
                        file.Value.Position = 0;
                    }
                    content.Add(new StreamContent(file.Value), file.Key, file.Key);
                }
                AddFields(content, objects);
                return new HttpRequestMessage(Verb(verbAction), endpoint) { Content = content };
            }, endpoint, useAuthToken, ApiResponseFormat.Current, timeoutSpan);
        }

        /// <summary>
        /// Multipart upload: each byte array becomes a file part named by its file name, and each
        /// entry of objects a text field.
        /// </summary>
        protected Task<ApiReturnData<T>> UploadFile<T>(Uri endpoint, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects, VerbAction verbAction, bool useAuthToken, TimeSpan? timeoutSpan)
        {
            return SendAsync<T>(() =>
            {
                var content = new MultipartFormDataContent();
                foreach (var file in byteData ?? new Dictionary<string, byte[]>())
                {
                    content.Add(new ByteArrayContent(file.Value ?? new byte[0]), file.Key, file.Key);
                }
                AddFields(content, objects);
                return new HttpRequestMessage(Verb(verbAction), endpoint) { Content = content };
            }, endpoint, useAuthToken, ApiResponseFormat.Current, timeoutSpan);
        }

        /// <summary>
        /// Sends the request and reads the reply in the given format. Exceptions (no connection,
        /// timeout, unreadable reply) are logged and returned as ErrorMsg.
        /// </summary>
        protected async Task<ApiReturnData<T>> SendAsync<T>(Func<HttpRequestMessage> createRequest, Uri endpoint, bool useAuthToken, ApiResponseFormat responseFormat, TimeSpan? timeoutSpan)
        {
            var result = new ApiReturnData<T>();
            try
            {
                using (var request = createRequest())
                using (var cancellation = new CancellationTokenSource(timeoutSpan ?? DefaultTimeout))
                {
                    if (useAuthToken)
                    {
                        var token = LocalProfileService.GetAuthToken();
                        if (!string.IsNullOrWhiteSpace(token))
                        {
                            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                        }
                    }

                    using (var response = await HttpClient.SendAsync(request, cancellation.Token).ConfigureAwait(false))
                    {
                        var body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && useAuthToken)
                        {
                            result.StatusCode = response.StatusCode;
                            result.ErrorMsg = ErrorService.BuildStatusError(HttpStatusCode.Unauthorized);
                            EventAggregator?.GetEvent<LoginExpiredEvent>().Publish();
                            return result;
                        }

                        result = responseFormat == ApiResponseFormat.FavoriteServices
                            ? ReadEnvelope<T>(response, body)
                            : ReadBody<T>(response, body);
                        result.StatusCode = response.StatusCode;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                result.ErrorMsg = ErrorService.BuildAndLogError(Constants.APIErrorMessage.TaskCanceled, $"{GetType().Name}:{GetCallName(endpoint)}");
            }
            catch (HttpRequestException e)
            {
                ErrorService.BuildAndLogError(e, $"{GetType().Name}:{GetCallName(endpoint)}", endpoint.ToString());
                result.ErrorMsg = Constants.APIErrorMessage.ServerNotFound;
            }
            catch (Exception e)
            {
                result.ErrorMsg = ErrorService.BuildAndLogError(e, $"{GetType().Name}:{GetCallName(endpoint)}", endpoint.ToString());
            }
            return result;
        }

        /// <summary>
        /// FavoriteServices: the envelope's own fields are taken as they are; a failed status
        /// without an envelope message gets the status's message.
        /// </summary>
        private ApiReturnData<T> ReadEnvelope<T>(HttpResponseMessage response, string body)
        {
            ApiReturnData<T> result = null;
            if (!string.IsNullOrWhiteSpace(body))
            {
                result = TryDeserialize<ApiReturnData<T>>(body);
                if (result == null && response.IsSuccessStatusCode)
                {
                    // A success reply that is not an envelope is unreadable; let the parser say why.
                    result = JsonConvert.DeserializeObject<ApiReturnData<T>>(body);
                }
            }
            result ??= new ApiReturnData<T>();
            if (!response.IsSuccessStatusCode && string.IsNullOrWhiteSpace(result.ErrorMsg))
            {
                var errorResult = TryDeserialize<ErrorResult>(body);
                result.ErrorMsg = HasMessage(errorResult) ? ErrorService.BuildStatusError(errorResult) : ErrorService.BuildStatusError(response.StatusCode);
            }
            return result;
        }

        /// <summary>
        /// Current: a 2xx body is the result itself; otherwise the ErrorResult body gives the
        /// message and reference number, or the status gives the message.
        /// </summary>
        private ApiReturnData<T> ReadBody<T>(HttpResponseMessage response, string body)
        {
            var result = new ApiReturnData<T>();
            if (response.IsSuccessStatusCode)
            {
                if (!string.IsNullOrWhiteSpace(body))
                {
                    result.Data = typeof(T) == typeof(string) && !LooksLikeJson(body)
                        ? (T)(object)body
                        : JsonConvert.DeserializeObject<T>(body);
                }
                return result;
            }

            var errorResult = TryDeserialize<ErrorResult>(body);
            if (HasMessage(errorResult))
            {
                result.ErrorMsg = ErrorService.BuildStatusError(errorResult);
                result.ErrorReferenceNumber = errorResult.ErrorCode;
            }
            else
            {
                result.ErrorMsg = ErrorService.BuildStatusError(response.StatusCode);
            }
            return result;
        }

        private static bool HasMessage(ErrorResult errorResult)
        {
            return errorResult != null && (!string.IsNullOrWhiteSpace(errorResult.UserMessage) || !string.IsNullOrWhiteSpace(errorResult.DeveloperMessage));
        }

        private static bool LooksLikeJson(string body)
        {
            var start = body.TrimStart();
            return start.StartsWith("\"") || start.StartsWith("{") || start.StartsWith("[") || start == "null";
        }

        private static TResult TryDeserialize<TResult>(string body) where TResult : class
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<TResult>(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static HttpContent JsonContent(object body)
        {
            var json = body == null ? string.Empty : JsonConvert.SerializeObject(body);
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        private static void AddFields(MultipartFormDataContent content, Dictionary<string, string> objects)
        {
            foreach (var field in objects ?? new Dictionary<string, string>())
            {
                content.Add(new StringContent(field.Value ?? string.Empty, Encoding.UTF8), field.Key);
            }
        }

        private static HttpMethod Verb(VerbAction verbAction)
        {
            return verbAction == VerbAction.Put ? HttpMethod.Put : HttpMethod.Post;
        }
    }
}
