// A plain stand-in for the game's servers (global coin counter and cross-promo), for local runs.
// Usage: Server [port (default 8090)] [starting coin total (default 0)]
// The engine stand-in's WWW swaps scheme and host of every URL for GAME_WEB_BASE, so requests
// arrive here with their original path and query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

static class Server
{
    /// <summary>
    /// Seconds over which recent coins are spread. Coins older than this count only in the settled
    /// part of the total.
    /// </summary>
    const double Period = 60.0;
    static ulong total;
    /// <summary>
    /// Accepted reports, oldest first, so trimming the expired ones only ever takes from the front.
    /// </summary>
    static readonly Queue<(DateTime at, ulong coins)> recent = new Queue<(DateTime, ulong)>();
    static readonly string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
    /// <summary>
    /// After the leading slash, the name can hold no slash or dot before the suffix, so the file
    /// looked up always sits directly in dataDir.
    /// </summary>
    static readonly Regex picture = new Regex(@"^/[A-Za-z0-9_]+-(ios|android)-fullscreen(-half)?\.jpg$");

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        total = args.Length > 1 ? ulong.Parse(args[1]) : 0;
        var listener = new HttpListener();
        // Bound to loopback only.
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"listening on http://127.0.0.1:{port}/");
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            // A failing request is logged and the loop goes on. The finally closes the response
            // even when Handle threw.
            try { Handle(ctx); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            finally { try { ctx.Response.Close(); } catch { } }
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        string path = req.Url.AbsolutePath;
        var q = req.QueryString;
        if (req.HttpMethod != "GET" && req.HttpMethod != "HEAD")
            Reply(ctx, 404, "text/plain", "not found");
        else if (path.EndsWith("/counter.php"))
            Counter(ctx, q["coins"], q["checksum"], q["id"]);
        else if (path == "/games/x.php")
        {
            string game = q["game"] ?? "";
            Console.WriteLine($"promo list: platform={q["platform"]} game={game}" + (q["track_install"] != null ? " track_install=" + q["track_install"] : ""));
            // Read on every request, so edits show without a restart. A missing or malformed file
            // throws and is logged by Main.
            var list = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "promos.json"))).AsArray();
            var kept = new JsonArray(list.Where(g => (string)g["id"] != game && (string)g["link_id"] != game)
                                         .Select(g => g.DeepClone()).ToArray());
            Reply(ctx, 200, "application/json", kept.ToJsonString());
        }
        else if (picture.IsMatch(path) && File.Exists(Path.Combine(dataDir, path.Substring(1))))
        {
            Console.WriteLine("picture: " + path.Substring(1));
            Reply(ctx, 200, "image/jpeg", File.ReadAllBytes(Path.Combine(dataDir, path.Substring(1))));
        }
        else
        {
            Console.WriteLine("404: " + req.Url.PathAndQuery);
            Reply(ctx, 404, "text/plain", "not found");
        }
    }

    static void Counter(HttpListenerContext ctx, string coinsText, string checksumText, string id)
    {
        DateTime now = DateTime.UtcNow;
        if (coinsText != null)
        {
            string why = null;
            // Zero and negative counts are refused, so the total never falls.
            if (!int.TryParse(coinsText, out int coins) || coins <= 0) why = "coin count not positive";
            else if (id == null || id.Length != 16) why = "bad or missing id";
            else if (!uint.TryParse(checksumText, out uint checksum)) why = "bad or missing checksum";
            else
            {
                // The low bytes of id chars 8, 6, 4 and 2 are packed from high to low. For
                // "0123456789abcdef" this gives 0x38363432.
                uint mask2 = (uint)(id[8] & 0xFF) << 24 | (uint)(id[6] & 0xFF) << 16 | (uint)(id[4] & 0xFF) << 8 | (uint)(id[2] & 0xFF);
                if (checksum != ((uint)coins ^ 0xD739A175u ^ mask2)) why = "checksum mismatch";
            }
            if (why != null)
            {
                Console.WriteLine($"counter: refused coins={coinsText} id={id}: {why}");
                Reply(ctx, 400, "text/plain", why);
                return;
            }
            ulong n = (ulong)coins;
            total += n;
            recent.Enqueue((now, n));
            Console.WriteLine($"counter: accepted {n} coins from id={id}, total {total}");
        }
        while (recent.Count > 0 && (now - recent.Peek().at).TotalSeconds > Period) recent.Dequeue();
        ulong delta = 0;
        // Every entry in recent was also added to total, so total - delta cannot go below zero.
        // Example: total 100, with 30 coins 20 s ago, replies "70 30 60 0".
        foreach (var r in recent) delta += r.coins;
        // The game shows low + delta * elapsed / period, reaching the total after one period.
        Reply(ctx, 200, "text/plain", $"{total - delta} {delta} {Period} 0");
    }

    static void Reply(HttpListenerContext ctx, int status, string type, string body) =>
        Reply(ctx, status, type, Encoding.UTF8.GetBytes(body));

    static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        // Set for HEAD too, so HEAD reports the size a GET would send, with no body.
        ctx.Response.ContentLength64 = body.Length;
        if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(body, 0, body.Length);
    }
}
