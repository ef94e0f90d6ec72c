// Stands in for the Calralia servers (www/minecraft.calralia.com and the wiki's api.php), reached as the app's HTTP proxy.
// HTTPS goes through the proxy's CONNECT tunnel to a TLS endpoint of its own, with the certificate calralia.crt (for
// *.calralia.com) that the device trusts through SSL_CERT_FILE.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Wiki
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            var app = Start(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
            Console.WriteLine("Calralia servers replacement: proxy at http://127.0.0.1:" + args[0] + " (HTTP and HTTPS)");
            app.WaitForShutdown();
        }

        // Requests arrive in absolute form (GET http://minecraft.calralia.com/...): Path and Host are the target's
        public static WebApplication Start(int port, string dataDir)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int tlsPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(AppContext.BaseDirectory, "calralia.crt"), Path.Combine(AppContext.BaseDirectory, "calralia.key"));
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, port, l => l.Use(next => c => Connect(c, next, tlsPort)));
                k.Listen(IPAddress.Loopback, tlsPort, l => l.UseHttps(certificate));
            });
            var app = builder.Build();
            var types = new FileExtensionContentTypeProvider();
            app.MapGet("/api.php", (HttpRequest r) => Results.Json(Api(r.Query, r.Scheme + "://" + r.Host.Value, dataDir)));
            app.MapGet("/{**path}", (HttpRequest r) =>
            {
                var file = Path.Combine(dataDir, r.Path.Value.TrimStart('/'));
                return File.Exists(file) && types.TryGetContentType(file, out var type) ? Results.File(file, type) : Results.NotFound();
            });
            app.Start();
            return app;
        }

        // CONNECT host:443 opens a tunnel to the TLS endpoint; any other request is served as it is
        static async Task Connect(ConnectionContext c, ConnectionDelegate next, int tlsPort)
        {
            var head = await c.Transport.Input.ReadAsync();
            if (!Encoding.ASCII.GetString(head.Buffer.FirstSpan).StartsWith("CONNECT "))
            {
                c.Transport.Input.AdvanceTo(head.Buffer.Start);
                await next(c);
                return;
            }
            c.Transport.Input.AdvanceTo(head.Buffer.End);
            await c.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
            using (var tls = new TcpClient())
            {
                await tls.ConnectAsync(IPAddress.Loopback, tlsPort);
                var stream = tls.GetStream();
                await Task.WhenAny(c.Transport.Input.CopyToAsync(stream), stream.CopyToAsync(c.Transport.Output));
            }
        }

        static object Api(IQueryCollection q, string server, string dataDir)
        {
            // Unlike a real wiki host, this stub reads every page from one data folder on each
            // call and never looks at the Host, so every game subdomain answers with the same
            // pages.
            var pages = Directory.GetFiles(Path.Combine(dataDir, "pages"), "*.html").Order().ToDictionary(f => Path.GetFileNameWithoutExtension(f).Replace('_', ' '), File.ReadAllText);
            if (q["action"] == "parse")
            {
                var title = Normalize(q["page"]);
                if (!pages.TryGetValue(title, out var html))
                {
                    return Error("missingtitle", "The page you specified doesn't exist.");
                }
                // Only title, text and sections are returned, while a MediaWiki parse reply also
                // carries fields such as pageid by default; text keeps the "*" key of MediaWiki's
                // formatversion=1 output.
                return new { parse = new { title, text = new Dictionary<string, string> { ["*"] = html }, sections = Sections(html) } };
            }
            if (q["list"] == "search")
            {
                string s = q["srsearch"];
                var hits = pages.Where(p => p.Key.Contains(s, StringComparison.OrdinalIgnoreCase) || Text(p.Value).Contains(s, StringComparison.OrdinalIgnoreCase));
                // Search is a case-insensitive substring match on titles and tag-stripped HTML,
                // with titles first, and each hit carries only ns and title, whereas MediaWiki's
                // list=search ranks through its search index and by default also returns size,
                // wordcount, timestamp and snippet.
                return new { query = new { search = hits.OrderBy(p => !p.Key.Contains(s, StringComparison.OrdinalIgnoreCase)).Select(p => new { ns = 0, title = p.Key }) } };
            }
            if (q["prop"] == "imageinfo")
            {
                var title = Normalize(q["titles"]);
                var name = title.Substring(title.IndexOf(':') + 1).Replace(' ', '_');
                var images = Directory.GetFiles(Path.Combine(dataDir, "images")).Select(Path.GetFileName).Order().ToList();
                var id = images.IndexOf(name) + 1;
                var page = new Dictionary<string, object> { ["ns"] = 6, ["title"] = title };
                page[id == 0 ? "missing" : "imageinfo"] = id == 0 ? "" : new[] { new { url = server + "/images/" + name } };
                // The key is the file's 1-based place in the sorted images folder, where MediaWiki
                // keys each page by its page id.
                return new { query = new { pages = new Dictionary<string, object> { [id == 0 ? "-1" : id.ToString()] = page } } };
            }
            return Error("badvalue", "Unrecognized value for parameter \"action\".");
        }

        // MediaWiki's sections: "1", "1.1", "2"... from the page's h2/h3 headings
        static List<object> Sections(string html)
        {
            var sections = new List<object>();
            int h2 = 0, h3 = 0;
            foreach (Match m in Regex.Matches(html, "<h([23])[^>]*id=\"([^\"]+)\"[^>]*>(.*?)</h\\1>"))
            {
                var level = m.Groups[1].Value;
                h3 = level == "2" ? 0 : h3 + 1;
                h2 += level == "2" ? 1 : 0;
                var number = level == "2" ? h2.ToString() : h2 + "." + h3;
                sections.Add(new { toclevel = number.Count(c => c == '.') + 1, level, line = Text(m.Groups[3].Value), number, index = (sections.Count + 1).ToString(), anchor = m.Groups[2].Value });
            }
            return sections;
        }

        static string Normalize(string title)
        {
            title = title.Replace('_', ' ').Trim();
            return title.Length == 0 ? title : char.ToUpperInvariant(title[0]) + title.Substring(1);
        }

        static string Text(string html)
        {
            return Regex.Replace(html, "<[^>]+>", "");
        }

        static object Error(string code, string info)
        {
            return new { error = new { code, info } };
        }
    }
}
