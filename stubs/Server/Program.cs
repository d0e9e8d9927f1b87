// Stands in for the app's backend servers: the main API (Configuration.BaseUrl), the tenant API (session.RedirectUrl),
// client-bound messages (Constants.CBMBaseUrl), check scanning (Configuration.FTNIBaseUrl) and the hosted card-payment page,
// all on one 127.0.0.1 port. Usage: dotnet run --project stubs/Server -- <port> [seed.json]
using System.Text.Json;
using System.Text.Json.Nodes;
using Veltenex.StubServer;

if (args.Length < 1 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("usage: Veltenex.StubServer <port> [seed.json]");
    return 2;
}
var app = ServerHost.Start(port, args.Length > 1 ? args[1] : null);
Console.WriteLine($"Stand-in backend listening on http://127.0.0.1:{port}/");
app.WaitForShutdown();
return 0;

namespace Veltenex.StubServer
{
    public static class ServerHost
    {
        // Starts the server on 127.0.0.1:port with data seeded from dataFile (default: seed.json beside the server); its Store is a service.
        public static WebApplication Start(int port, string dataFile = null)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var store = new Store(dataFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            new Api(app, store).MapAll();
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }

    // One request as the handlers see it: body (JSON or form), route values, the signed-in employee and this server's base URL.
    public sealed class Call
    {
        public HttpContext Http;
        public JsonNode Body;
        public Dictionary<string, string> Form = new(StringComparer.OrdinalIgnoreCase);
        public byte[] File;
        public string FileName;
        public JsonObject User;
        public string TokenId;
        public string Base;
        public string this[string key] => Http.Request.RouteValues.TryGetValue(key, out var v) ? v?.ToString() : Http.Request.Query[key].FirstOrDefault();
        public string Emp => Store.S(User, "EmpId");
    }

    public sealed class Fail(int code, string message = "") : Exception(message)
    {
        public int Code { get; } = code;
    }

    public sealed record Raw(byte[] Bytes, string Type, int Code = 200);

    public enum Auth { Token, Optional, None }

    public sealed partial class Api(WebApplication app, Store store)
    {
        // Maps one endpoint: reads the body, checks the bearer token, runs the handler under the store's lock and writes
        // its result, inside the {meta, data} envelope when wrap is set.
        void Map(string method, string pattern, Func<Call, object> handler, Auth auth = Auth.Token, bool wrap = true)
        {
            app.MapMethods(pattern, [method], async (HttpContext ctx) =>
            {
                var call = new Call { Http = ctx, Base = $"{ctx.Request.Scheme}://{ctx.Request.Host}/" };
                if (store.Unavailable) { ctx.Response.StatusCode = 503; return; }
                ctx.Response.Headers["veltenex_back_office"] = "stand-in 1.0";
                if (ctx.Request.HasFormContentType)
                {
                    var form = await ctx.Request.ReadFormAsync();
                    foreach (var field in form) call.Form[field.Key.Trim('"')] = field.Value.ToString();
                    if (form.Files.FirstOrDefault() is { } file)
                    {
                        using var bytes = new MemoryStream();
                        await file.CopyToAsync(bytes);
                        (call.File, call.FileName) = (bytes.ToArray(), file.FileName.Trim('"'));
                    }
                }
                else
                {
                    var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                    try { call.Body = text.Length > 0 ? JsonNode.Parse(text, Store.NodeOptions) : null; }
                    catch (JsonException) { ctx.Response.StatusCode = 400; await ctx.Response.WriteAsync("Malformed JSON"); return; }
                }
                object result;
                try
                {
                    lock (store)
                    {
                        call.User = store.Authenticate(ctx.Request.Headers.Authorization, out call.TokenId);
                        if (call.User == null && auth == Auth.Token) throw new Fail(401, "Unauthorized");
                        result = handler(call);
                    }
                }
                catch (Fail fail)
                {
                    ctx.Response.StatusCode = fail.Code;
                    await ctx.Response.WriteAsync(fail.Message);
                    return;
                }
                catch (Exception ex) when (ex is InvalidOperationException or FormatException or NullReferenceException or KeyNotFoundException)
                {
                    ctx.Response.StatusCode = 400;
                    await ctx.Response.WriteAsync("Bad request: " + ex.Message);
                    return;
                }
                if (result is Raw raw)
                {
                    ctx.Response.StatusCode = raw.Code;
                    ctx.Response.ContentType = raw.Type;
                    await ctx.Response.Body.WriteAsync(raw.Bytes);
                    return;
                }
                var data = result is JsonNode node ? node.DeepClone() : result == null ? null : JsonSerializer.SerializeToNode(result);
                var reply = wrap ? new JsonObject { ["meta"] = new JsonObject { ["code"] = 200, ["message"] = "OK" }, ["data"] = data } : data;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                await ctx.Response.WriteAsync(reply?.ToJsonString() ?? "null");
            });
        }
    }
}
