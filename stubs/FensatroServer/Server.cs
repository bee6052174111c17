// Stands in for the firm's web service (FensatroWebService): every route of the app's
// Services/Constants.cs over an in-memory store loaded from seed.json, on loopback only.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace FensatroServer
{
    /// <summary>An error reply: the status code and a message sent as a JSON string.</summary>
    public class ApiError : Exception
    {
        public int Status { get; }
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    /// <summary>A reply that is sent as it is, not encrypted (the token replies).</summary>
    sealed class Plain { public JToken Json; public Plain(JToken json) { Json = json; } }

    /// <summary>A PDF file reply.</summary>
    sealed class Pdf { public byte[] Bytes; public Pdf(byte[] bytes) { Bytes = bytes; } }

    /// <summary>One request as the handlers see it.</summary>
    sealed class Call
    {
        public HttpRequest Request;
        public JToken Body;
        public Store Store;
        public Tokens Tokens;
        /// <summary>The user and dossier of the bearer token; null on the routes open before login.</summary>
        public JObject User;
        public string TokenDossier;

        /// <summary>A query value (keys are case-insensitive); null when absent or empty.</summary>
        public string Q(string key)
        {
            string value = Request.Query[key].FirstOrDefault();
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public string Need(string key) => Q(key) ?? throw new ApiError(400, $"Le paramètre {key} est manquant.");

        /// <summary>A body value; keys are matched case-insensitively.</summary>
        public JToken B(string key) => (Body as JObject)?.GetValue(key, StringComparison.OrdinalIgnoreCase);

        public string BodyText(string key) => B(key)?.Type == JTokenType.Null ? null : (string)B(key);

        /// <summary>The dossier asked for (query key or body value), else the token's; 409 when unknown.</summary>
        public string Dossier(string value = null)
        {
            string code = value ?? Q("Dossier") ?? TokenDossier;
            if (code == null)
                throw new ApiError(400, "Le paramètre Dossier est manquant.");
            JObject dossier = Store.Find("Dossiers", null, code) ?? throw new ApiError(409, $"Le dossier {code} n'existe pas sur ce serveur.");
            if (User != null && !(User["Dossiers"] ?? new JArray()).Any(d => Store.Same(d, (string)dossier["Code"])))
                throw new ApiError(403, $"Le dossier {dossier["Code"]} n'est pas ouvert à {User["Code"]}.");
            return (string)dossier["Code"];
        }
    }

    delegate object Handler(Call call);

    /// <summary>A started server; Dispose stops it.</summary>
    public sealed class RunningServer : IDisposable
    {
        readonly WebApplication app;
        internal RunningServer(WebApplication app, Store store, int port) { this.app = app; Store = store; Port = port; }

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port;
        /// <summary>What the server holds, to read or change (each call under the store's lock).</summary>
        public Store Store { get; }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }
    }

    sealed class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

    public static class Server
    {
        public const string Prefix = "/api/FensatroWebService";

        static readonly byte[] Key = Guid.Empty.ToByteArray(); // Constants.WelverexAPIKey

        /// <summary>
        /// Starts the service on 127.0.0.1 (port 0 = a free one) with a fresh store read from
        /// <paramref name="seedPath"/> (default: the seed.json built in).
        /// </summary>
        public static RunningServer Start(int port = 0, TimeSpan? tokenLifetime = null, string seedPath = null)
        {
            var store = Store.Load(seedPath);
            var tokens = new Tokens(tokenLifetime ?? TimeSpan.FromMinutes(60));
            var routes = Routes.All();

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, NoLifetime>(); // the caller decides when it stops (no console signal handlers)
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, port);
                k.Limits.MaxRequestBodySize = 64 * 1024 * 1024;
            });
            var app = builder.Build();
            app.Run(context => Handle(context, store, tokens, routes));
            app.StartAsync().GetAwaiter().GetResult();

            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningServer(app, store, new Uri(address).Port);
        }

        static async Task Handle(HttpContext context, Store store, Tokens tokens, Dictionary<string, (Handler handler, bool open)> routes)
        {
            HttpResponse response = context.Response;
            try
            {
                string path = context.Request.Path.Value ?? "";
                if (!path.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                    throw new ApiError(404, "Adresse inconnue : " + path);
                path = path.Substring(Prefix.Length).TrimEnd('/');
                if (!routes.TryGetValue(context.Request.Method + " " + path, out var route))
                    throw routes.Keys.Any(k => k.EndsWith(" " + path, StringComparison.OrdinalIgnoreCase))
                        ? new ApiError(405, $"Verbe {context.Request.Method} non accepté sur {path}.")
                        : new ApiError(404, "Adresse inconnue : " + path);

                var call = new Call { Request = context.Request, Store = store, Tokens = tokens };
                string text = await new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEndAsync();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try { call.Body = Store.Parse(text); }
                    catch (Exception) { throw new ApiError(400, "Le corps de la requête n'est pas du JSON."); }
                }
                if (!route.open)
                {
                    string bearer = context.Request.Headers.Authorization.FirstOrDefault();
                    var claims = tokens.Validate(bearer != null && bearer.StartsWith("Bearer ") ? bearer.Substring(7) : null, checkLifetime: true)
                        ?? throw new ApiError(401, "Session expirée ou jeton invalide : reconnectez-vous.");
                    lock (store)
                        call.User = store.Find("Utilisateurs", null, claims.User) ?? throw new ApiError(401, "Utilisateur inconnu.");
                    call.TokenDossier = claims.Dossier;
                }

                object result;
                lock (store)
                    result = route.handler(call);

                switch (result)
                {
                    case Pdf pdf:
                        response.ContentType = "application/pdf";
                        await response.Body.WriteAsync(pdf.Bytes);
                        break;
                    case Plain plain:
                        response.ContentType = "application/json; charset=utf-8";
                        await response.WriteAsync(plain.Json.ToString(Newtonsoft.Json.Formatting.None));
                        break;
                    default:
                        response.ContentType = "text/plain; charset=utf-8";
                        var json = result as JToken ?? JToken.FromObject(result);
                        await response.WriteAsync(Encrypt(json.ToString(Newtonsoft.Json.Formatting.None)));
                        break;
                }
            }
            catch (Exception e)
            {
                if (response.HasStarted)
                    throw;
                response.StatusCode = e is ApiError error ? error.Status : 500;
                // The app reads an error body as a JSON string, except a 409's, which it keeps as it is.
                response.ContentType = response.StatusCode == 409 ? "text/plain; charset=utf-8" : "application/json; charset=utf-8";
                await response.WriteAsync(response.StatusCode == 409 ? e.Message : new JValue(e.Message).ToString(Newtonsoft.Json.Formatting.None));
            }
        }

        /// <summary>The protocol: base64 of a 16-byte IV followed by the AES-CBC/PKCS7 ciphertext of the UTF-8 JSON.</summary>
        public static string Encrypt(string json)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV, PaddingMode.PKCS7);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }
    }
}
