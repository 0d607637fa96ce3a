// Stand-in for the vendor's API server (stubs/DalvatoApi), written for this app: the host part.
// It binds http://127.0.0.1:<port>/ only and serves WebEnvironment.MAIN_URI (/app2.php?action=...,
// answered by Api.cs) and /files/<name> from the data folder's files/. The contract is
// shared/API.md; the data set and its ids are described in README.md.
//   dotnet run --project stubs/DalvatoApi -- <port> [dataFolder]
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvatoApi;

/// <summary>A refused request: answered as {"success":false,"message":...}.</summary>
class ApiError(string message) : Exception(message);

/// <summary>The request's parameters: the query, then the form-urlencoded body (the body wins).</summary>
class Params(NameValueCollection values)
{
    public string this[string key] => string.IsNullOrWhiteSpace(values[key]) ? null : values[key].Trim();

    public string Need(string key) => this[key] ?? throw new ApiError("Missing parameter: " + key);
}

static class Program
{
    const string MainUri = "/app2.php";

    static int Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out var port) || port < 1 || port > 65535)
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/DalvatoApi -- <port> [dataFolder]");
            return 2;
        }
        var dir = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
        if (!File.Exists(Path.Combine(dir, "site.json")))
        {
            Console.Error.WriteLine("no data set (site.json) in " + dir);
            return 2;
        }
        var api = new Api(dir, $"http://127.0.0.1:{port}");
        var listener = new HttpListener();
        listener.Prefixes.Add(api.Base + "/");
        listener.Start();
        Console.WriteLine($"DalvatoApi listening on {api.Base}/ (data: {dir})");
        while (true)
        {
            var ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Handle(api, ctx));
        }
    }

    static void Handle(Api api, HttpListenerContext ctx)
    {
        var req = ctx.Request;
        int status;
        try
        {
            var path = req.Url!.AbsolutePath;
            if (path == MainUri)
                status = Send(ctx, 200, "application/json; charset=utf-8",
                    Encoding.UTF8.GetBytes(api.Answer(ReadParams(req)).ToString(Formatting.None)));
            else if (path.StartsWith("/files/"))
                status = SendFile(ctx, Path.Combine(api.Dir, "files"), Uri.UnescapeDataString(path["/files/".Length..]));
            else
                status = SendJson(ctx, 404, Api.Fail("Not found: " + path));
        }
        catch (Exception e)
        {
            status = 500;
            try { SendJson(ctx, 500, Api.Fail("Server error: " + e.Message)); } catch { }
        }
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {req.HttpMethod} {req.Url!.PathAndQuery} -> {status}");
    }

    static Params ReadParams(HttpListenerRequest req)
    {
        var values = HttpUtility.ParseQueryString(req.Url!.Query);
        if (req.HasEntityBody)
        {
            using var reader = new StreamReader(req.InputStream, Encoding.UTF8);
            var form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            foreach (string key in form)
                if (key != null && !(key == "action" && values["action"] != null))
                    values[key] = form[key];
        }
        return new Params(values);
    }

    static int SendFile(HttpListenerContext ctx, string root, string relative)
    {
        var full = Path.GetFullPath(Path.Combine(root, relative));
        if (!full.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(full))
            return SendJson(ctx, 404, Api.Fail("No such file: " + relative));
        var type = Path.GetExtension(full).ToLowerInvariant() switch
        {
            ".pdf" => "application/pdf",
            ".png" => "image/png",
            ".zip" => "application/zip",
            ".mp4" => "video/mp4",
            ".htm" or ".html" => "text/html; charset=utf-8",
            ".json" => "application/json; charset=utf-8",
            _ => "application/octet-stream",
        };
        return Send(ctx, 200, type, File.ReadAllBytes(full));
    }

    static int SendJson(HttpListenerContext ctx, int status, JToken body) =>
        Send(ctx, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));

    static int Send(HttpListenerContext ctx, int status, string type, byte[] body)
    {
        var res = ctx.Response;
        res.StatusCode = status;
        res.ContentType = type;
        res.ContentLength64 = body.Length;
        if (ctx.Request.HttpMethod != "HEAD")
            res.OutputStream.Write(body);
        res.Close();
        return status;
    }
}
