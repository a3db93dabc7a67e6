// Stands in for the staffing agency's servers: one ASP.NET Core host on 127.0.0.1 serving the
// staffing, employee and agency-function API paths the app calls (they share one host and are told
// apart by path), the OAuth token and the bearer check, and the two reply formats: the
// FavoriteServices envelope and the plain body with an ErrorResult on errors.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace StaffingApiServer
{
    /// <summary>A running server: its base URL (with a trailing slash), its state, and Stop.</summary>
    public sealed class ServerHandle : IAsyncDisposable
    {
        readonly WebApplication app;
        internal ServerHandle(WebApplication app, string baseUrl, Store store) { this.app = app; BaseUrl = baseUrl; Store = store; }
        public string BaseUrl { get; }
        public Store Store { get; }
        public Task WaitForShutdownAsync() => Microsoft.Extensions.Hosting.HostingAbstractionsHostExtensions.WaitForShutdownAsync(app);
        public async Task StopAsync() { await app.StopAsync(); await app.DisposeAsync(); }
        public ValueTask DisposeAsync() => new(StopAsync());
    }

    public static class Program
    {
        public static async Task Main(string[] args)
        {
            int port = 5080;
            var portArg = Array.IndexOf(args, "--port");
            var envPort = Environment.GetEnvironmentVariable("FAVORITE_SERVER_PORT");
            if (portArg >= 0 && portArg + 1 < args.Length) port = int.Parse(args[portArg + 1]);
            else if (!string.IsNullOrEmpty(envPort)) port = int.Parse(envPort);
            var seedArg = Array.IndexOf(args, "--seed");
            var server = await StartAsync(port, seedArg >= 0 && seedArg + 1 < args.Length ? args[seedArg + 1] : null, log: true);
            Console.WriteLine($"Staffing API stand-in listening on {server.BaseUrl}");
            await server.WaitForShutdownAsync();
        }

        /// <summary>Starts a server on 127.0.0.1:port (0 picks a free port) with fresh state from
        /// the seed file (default: seed.json beside the program).</summary>
        public static async Task<ServerHandle> StartAsync(int port = 0, string seedPath = null, bool log = false)
        {
            var store = new Store(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o =>
            {
                o.Listen(IPAddress.Loopback, port);
                o.Limits.MaxRequestBodySize = 64 * 1024 * 1024;
            });
            var app = builder.Build();

            app.Use(async (ctx, next) =>
            {
                try
                {
                    await store.Gate.WaitAsync();
                    try
                    {
                        if (Authorize(ctx, store)) await next();
                        else await Write(ctx, Reply.Error(401, "Session has expired."));
                    }
                    finally { store.Gate.Release(); }
                }
                catch (Exception ex) when (!ctx.Response.HasStarted)
                {
                    await Write(ctx, Reply.Error(ex is JsonException ? 400 : 500, ex is JsonException ? "The request body is not valid JSON." : "Server error has occurred.", developer: ex.ToString()));
                }
                if (log) Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
            });
            // Unknown paths and verbs get a JSON error body, never HTML.
            app.UseStatusCodePages(ctx => Write(ctx.HttpContext, Reply.Error(ctx.HttpContext.Response.StatusCode,
                ctx.HttpContext.Response.StatusCode == 404 ? "Request was not found." : "Server error has occurred.")));
            app.UseRouting();

            AccountApi.Map(app, store);
            ScheduleApi.Map(app, store);
            OrderApi.Map(app, store);
            MessagingApi.Map(app, store);
            DocumentApi.Map(app, store);

            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new ServerHandle(app, address.Replace("localhost", "127.0.0.1").TrimEnd('/') + "/", store);
        }

        static Task Write(HttpContext ctx, IResult result) => result.ExecuteAsync(ctx);

        /// <summary>No token is needed for the token itself, a password reset, photos (image
        /// sources) and document file links (opened outside the app).</summary>
        static readonly Regex Anonymous = new(@"^/(oauth/token|api/userlogins/password/reset|api/users/\d+/photo|files/.*)/?$", RegexOptions.IgnoreCase);

        static bool Authorize(HttpContext ctx, Store store)
        {
            if (Anonymous.IsMatch(ctx.Request.Path.Value ?? "")) return true;
            var header = ctx.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return false;
            var claims = Token.Read(store, header.Substring(7).Trim());
            if (claims == null) return false;
            ctx.Items["pid"] = claims.Int("nameid");
            ctx.Items["user"] = claims.Str("unique_name");
            return true;
        }

        public static int Pid(this HttpContext ctx) => ctx.Items["pid"] as int? ?? 0;

        /// <summary>The request body as JSON (a form post becomes an object of its fields); null
        /// when empty. Uploads are read by DocumentApi.ReadMultipart instead.</summary>
        public static async Task<JsonNode> Body(this HttpContext ctx)
        {
            if (ctx.Request.HasFormContentType)
            {
                var form = await ctx.Request.ReadFormAsync();
                var o = new JsonObject();
                foreach (var f in form) o[f.Key] = f.Value.ToString();
                return o;
            }
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
        }
    }

    /// <summary>The two reply formats the app reads.</summary>
    public static class Reply
    {
        static readonly JsonSerializerOptions Options = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static IResult Json(JsonNode body, int status = 200) =>
            Results.Text(body?.ToJsonString(Options) ?? "null", "application/json", Encoding.UTF8, status);

        /// <summary>FavoriteServices envelope around the data.</summary>
        public static IResult Fs(JsonNode data) => Json(Envelope(null, 0, data));

        /// <summary>A FavoriteServices business failure: status 200, ErrorMsg set.</summary>
        public static IResult FsFail(string message, int reference, JsonNode data = null) => Json(Envelope(message, reference, data));

        public static JsonObject Envelope(string message, int reference, JsonNode data) => new()
        {
            ["ErrorMsg"] = message, ["ErrorReferenceNumber"] = reference,
            ["ErrorList"] = message == null ? new JsonArray() : new JsonArray(message), ["Data"] = data, ["DataType"] = 0
        };

        /// <summary>An error status whose body reads both as an ErrorResult (plain-body calls) and
        /// as an envelope (FavoriteServices calls).</summary>
        public static IResult Error(int status, string message, int code = 0, string developer = null)
        {
            var body = Envelope(message, code == 0 ? status : code, null);
            body["UserMessage"] = message;
            body["DeveloperMessage"] = developer ?? message;
            body["ErrorCode"] = code == 0 ? status : code;
            body["MoreInfo"] = null;
            body["Message"] = message;
            return Json(body, status);
        }

        public static IResult Ok() => Json(JsonValue.Create("OK"));
    }

    /// <summary>Bearer tokens: JWT-shaped, HS256-signed with the seed's secret; the app decodes the
    /// payload for nameid (the profile id) and LoginType.</summary>
    public static class Token
    {
        static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        static byte[] Unb64(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        static byte[] Key(Store s) => SHA256.HashData(Encoding.UTF8.GetBytes(s.O("Server").Str("TokenSecret") ?? "staffing"));

        public static string Issue(Store store, JsonObject user, int lifetimeSeconds)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var payload = new JsonObject
            {
                ["nameid"] = user.Int("ProfileId").ToString(), ["unique_name"] = user.Str("Username"), ["LoginType"] = user.Str("LoginType"),
                ["role"] = user.Str("Role"), ["iat"] = now, ["nbf"] = now, ["exp"] = now + lifetimeSeconds,
                ["iss"] = store.O("Server").Str("Issuer"), ["aud"] = store.O("Server").Str("ApplicationToken")
            };
            var head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + B64(Encoding.UTF8.GetBytes(payload.ToJsonString()));
            return head + "." + B64(HMACSHA256.HashData(Key(store), Encoding.ASCII.GetBytes(head)));
        }

        /// <summary>The payload of a valid, unexpired token, else null.</summary>
        public static JsonNode Read(Store store, string token)
        {
            var parts = token.Split('.');
            if (parts.Length != 3) return null;
            try
            {
                var sig = HMACSHA256.HashData(Key(store), Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
                if (!CryptographicOperations.FixedTimeEquals(sig, Unb64(parts[2]))) return null;
                var payload = JsonNode.Parse(Unb64(parts[1]));
                return payload.Dec("exp") > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? payload : null;
            }
            catch (Exception) { return null; }
        }
    }
}
