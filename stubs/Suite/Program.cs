// Stand-in for the Suite, the PC server the app synchronises with: a small HTTP server on 127.0.0.1.
using System.Net;
using System.Text;
using SQLite;

string port = "8080", data = ".", version = "1.0";
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = args[i + 1]; break;
        case "--data": data = args[i + 1]; break;
        case "--version": version = args[i + 1]; break;
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
    }
}
data = Path.GetFullPath(data);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Suite {version} listening on http://127.0.0.1:{port}/ serving {data}");
while (true)
{
    var ctx = await listener.GetContextAsync();
    _ = Task.Run(() => Handle(ctx));
}

void Handle(HttpListenerContext ctx)
{
    var req = ctx.Request;
    string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
    int status;
    try { status = Route(req, ctx.Response, path); }
    catch (Exception e) { Console.Error.WriteLine(e); status = 500; }
    try { ctx.Response.StatusCode = status; ctx.Response.Close(); } catch { }
    Console.WriteLine($"{req.HttpMethod} {path} {status}");
}

int Route(HttpListenerRequest req, HttpListenerResponse res, string path)
{
    string[] seg = path.Trim('/').Split('/');
    if (req.HttpMethod == "GET" && path == "/")
        return Send(res, Encoding.UTF8.GetBytes(version), "text/plain; charset=utf-8");
    if (req.HttpMethod == "POST" && path == "/upload.aspx")
    {
        var form = ReadMultipart(req);
        if (!form.TryGetValue("gid", out var gid) || !form.TryGetValue("file", out var file) || file.FileName == null)
            return 400;
        string released = Path.Combine(data, Encoding.UTF8.GetString(gid.Content));
        if (!Directory.Exists(released)) return 404; // a device not released
        string dir = Path.Combine(released, "uploads");
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(file.FileName)), file.Content);
        return 200;
    }
    if (req.HttpMethod == "POST" && path == "/reset.aspx")
    {
        req.InputStream.CopyTo(Stream.Null);
        return 200;
    }
    if (req.HttpMethod != "GET" || seg.Length != 2) return 404;
    string device = Path.Combine(data, seg[0]);
    if (!Directory.Exists(device)) return 404;
    if (seg[1] == "landaren.download")
        return Send(res, Encoding.UTF8.GetBytes(DownloadList(device)), "text/plain; charset=utf-8");
    string target = Path.Combine(device, seg[1]);
    return File.Exists(target) ? Send(res, File.ReadAllBytes(target), "application/octet-stream") : 404;
}

// One line "Name:Type:Id" per "<Id>_E.sqlite" in the device folder, from the file's betriebe row.
string DownloadList(string device)
{
    var sb = new StringBuilder();
    foreach (var f in Directory.GetFiles(device, "*_E.sqlite").OrderBy(f => f, StringComparer.Ordinal))
    {
        Betrieb b;
        using (var db = new SQLiteConnection(f, SQLiteOpenFlags.ReadOnly))
            b = db.Query<Betrieb>("select art, name from betriebe limit 1").FirstOrDefault();
        if (b == null) continue;
        string type = b.art switch { "A" => "Agrar", "O" => "Oeko", "W" => "Wein", _ => "Unknown" };
        string id = Path.GetFileName(f)[..^"_E.sqlite".Length];
        sb.Append($"{b.name}:{type}:{id}\n");
    }
    return sb.ToString();
}

int Send(HttpListenerResponse res, byte[] body, string type)
{
    res.StatusCode = 200;
    res.ContentType = type;
    res.ContentLength64 = body.Length;
    res.OutputStream.Write(body);
    return 200;
}

// Parses a multipart/form-data body into its parts by name, splitting on the boundary.
Dictionary<string, Part> ReadMultipart(HttpListenerRequest req)
{
    var parts = new Dictionary<string, Part>();
    string ct = req.ContentType ?? "";
    int bi = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
    if (bi < 0) return parts;
    string boundary = ct[(bi + 9)..].Split(';')[0].Trim().Trim('"');
    var ms = new MemoryStream();
    req.InputStream.CopyTo(ms);
    byte[] body = ms.ToArray();
    byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
    int pos = IndexOf(body, delim, 0);
    while (pos >= 0)
    {
        int start = pos + delim.Length;
        if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break; // closing delimiter
        int headEnd = IndexOf(body, "\r\n\r\n"u8.ToArray(), start);
        int next = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), headEnd < 0 ? start : headEnd);
        if (headEnd < 0 || next < 0) break;
        string headers = Encoding.UTF8.GetString(body, start, headEnd - start);
        string disp = headers.Split("\r\n").FirstOrDefault(h => h.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) ?? "";
        string name = Param(disp, "name");
        if (name != null)
            parts[name] = new Part(Param(disp, "filename"), body[(headEnd + 4)..next]);
        pos = next + 2;
    }
    return parts;
}

static string Param(string header, string key)
{
    foreach (var p in header.Split(';').Skip(1))
    {
        var kv = p.Split('=', 2);
        if (kv.Length == 2 && kv[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
            return kv[1].Trim().Trim('"');
    }
    return null;
}

static int IndexOf(byte[] hay, byte[] needle, int from)
{
    int i = from < 0 ? -1 : hay.AsSpan(from).IndexOf(needle);
    return i < 0 ? -1 : from + i;
}

record Part(string FileName, byte[] Content);

class Betrieb { public string art { get; set; } public string name { get; set; } }
