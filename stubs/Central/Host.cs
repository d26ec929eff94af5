// Stands in for the web server that hosts the central web service: an ASP.NET application host
// (System.Web.Hosting) fed by an HttpListener on 127.0.0.1, serving this folder at /CentralV18.
// Usage: mono bin/GARLAVEX.Stubs.Central.exe --port 8090 --data <folder> --ftp-root <folder>
//        [--ftp-host 127.0.0.1] [--ftp-port 2121] [--ftp-user user] [--ftp-password pass] [--throttles 10,60,15]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace GARLAVEX.Stubs.Central
{
    /// <summary>
    /// Runs a local HTTP front end for an ASP.NET application. Main reads --name value pairs over
    /// built-in defaults, requires port, data and ftp-root, and takes the folder above the
    /// executable's directory as the application root. It creates the ASP.NET host in its own
    /// application domain and passes the options there as a flat name/value array, because Settings
    /// has to be filled in that domain. Run then takes HttpListener requests and queues each one to
    /// the thread pool. Serve answers 404 for paths outside /CentralV18/ and otherwise hands the
    /// rest of the path, with query and preloaded body, to HttpRuntime through Request.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        const string AppPath = "/CentralV18";

        static int Main(string[] args)
        {
            var o = new Dictionary<string, string> { { "ftp-host", "127.0.0.1" }, { "ftp-port", "2121" },
                { "ftp-user", "user" }, { "ftp-password", "pass" }, { "throttles", "10,60,15" } };
            for (int i = 0; i + 1 < args.Length; i += 2) o[args[i].TrimStart('-')] = args[i + 1];
            if (!o.ContainsKey("port") || !o.ContainsKey("data") || !o.ContainsKey("ftp-root"))
            {
                Console.Error.WriteLine("usage: GARLAVEX.Stubs.Central.exe --port N --data DIR --ftp-root DIR [--ftp-host H] [--ftp-port N] [--ftp-user U] [--ftp-password P] [--throttles active,normal,control]");
                return 2;
            }
            string root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location));
            var list = new List<string>();
            foreach (var kv in o) { list.Add(kv.Key); list.Add(kv.Value); }
            while (true)
            {
                // ASP.NET unloads the application when a file in bin/ changes (a rebuild); start it again.
                try
                {
                    var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), AppPath, root);
                    host.Run(list.ToArray());
                    return 0;
                }
                catch (AppDomainUnloadedException)
                {
                    Console.WriteLine("application unloaded; starting it again");
                }
            }
        }

        public void Run(string[] options)
        {
            Settings.Apply(options);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Settings.Port + "/");
            listener.Start();
            Console.WriteLine("central stand-in listening on http://127.0.0.1:{0}{1}/Central.asmx, data {2}", Settings.Port, AppPath, Settings.Data);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (!path.StartsWith(AppPath + "/", StringComparison.OrdinalIgnoreCase))
            {
                ctx.Response.StatusCode = 404;
                ctx.Response.Close();
                return;
            }
            HttpRuntime.ProcessRequest(new Request(ctx, path.Substring(AppPath.Length + 1)));
        }

        public override object InitializeLifetimeService() { return null; }
    }

    /// <summary>One HttpListener request handed to ASP.NET.</summary>
    class Request : SimpleWorkerRequest
    {
        readonly HttpListenerContext c;
        readonly byte[] body;

        public Request(HttpListenerContext c, string page) : base(page, c.Request.Url.Query.TrimStart('?'), null)
        {
            this.c = c;
            var ms = new MemoryStream();
            c.Request.InputStream.CopyTo(ms);
            body = ms.ToArray();
        }

        public override string GetHttpVerbName() { return c.Request.HttpMethod; }
        public override string GetKnownRequestHeader(int i) { return c.Request.Headers[GetKnownRequestHeaderName(i)]; }
        public override string GetUnknownRequestHeader(string n) { return c.Request.Headers[n]; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override void SendStatus(int s, string d) { c.Response.StatusCode = s; }
        public override void SendKnownResponseHeader(int i, string v) { if (i != HeaderContentLength) c.Response.Headers[GetKnownResponseHeaderName(i)] = v; }
        public override void SendUnknownResponseHeader(string n, string v) { c.Response.Headers[n] = v; }
        public override void SendResponseFromMemory(byte[] d, int n) { c.Response.OutputStream.Write(d, 0, n); }
        public override void FlushResponse(bool f) { }
        public override void EndOfRequest() { c.Response.Close(); }
    }

    /// <summary>The command line's settings, in the ASP.NET application's domain.</summary>
    static class Settings
    {
        public static string Port, Data, FtpRoot, FtpHost, FtpUser, FtpPassword;
        public static int FtpPort;
        public static int[] Throttles;

        public static void Apply(string[] o)
        {
            var d = new Dictionary<string, string>();
            for (int i = 0; i + 1 < o.Length; i += 2) d[o[i]] = o[i + 1];
            Port = d["port"];
            Data = Path.GetFullPath(d["data"]);
            FtpRoot = Path.GetFullPath(d["ftp-root"]);
            FtpHost = d["ftp-host"];
            FtpPort = int.Parse(d["ftp-port"]);
            FtpUser = d["ftp-user"];
            FtpPassword = d["ftp-password"];
            Throttles = Array.ConvertAll(d["throttles"].Split(','), int.Parse);
            foreach (string sub in new[] { "", "requests", "outbox", "outbox/sent", "calls", "entities" })
                Directory.CreateDirectory(Path.Combine(Data, sub));
            Directory.CreateDirectory(FtpRoot);
        }
    }
}
