// A stand-in for the catalog web site, which can't be had here. It listens at the URL on its command
// line (by default the WebsiteURL of the add-in's Settings.json) and answers two requests:
// GetProductHandler.ashx?id=ID with that product's JSON from products.json, {"valid": false} for an id
// it doesn't hold, and data/tiles/<file> with that file from tiles/. Anything else is 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CatalogServer
{
    public static class Program
    {
        private static string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);

        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : (string)JObject.Parse(File.ReadAllText(Path.Combine(folder, "Settings.json")))["WebsiteURL"];
            Start(url);
            Console.WriteLine("Catalog stand-in at {0}; Ctrl+C stops it.", url);
            Thread.Sleep(Timeout.Infinite);
        }

        // listens at the url and answers on a background thread
        public static void Start(string url)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            string base_path = new Uri(url).AbsolutePath;
            new Thread(() =>
            {
                while (true)
                {
                    Answer(listener.GetContext(), base_path);
                }
            }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context, string base_path)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Replace('\\', '/').Substring(base_path.Length);
            string tile = path.StartsWith("data/tiles/") ? path.Substring("data/tiles/".Length) : null;
            byte[] body = null;
            if (path == "GetProductHandler.ashx")
            {
                string id = context.Request.QueryString["id"];
                JToken product = JArray.Parse(File.ReadAllText(Path.Combine(folder, "products.json"))).FirstOrDefault(p => (string)p["id"] == id);
                body = Encoding.UTF8.GetBytes((product ?? JObject.Parse("{\"valid\": false}")).ToString());
            }
            else if (tile != null && tile == Path.GetFileName(tile) && File.Exists(Path.Combine(folder, "tiles", tile)))
            {
                body = File.ReadAllBytes(Path.Combine(folder, "tiles", tile));
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            context.Response.OutputStream.Write(body ?? new byte[0], 0, body == null ? 0 : body.Length);
            context.Response.Close();
        }
    }
}
