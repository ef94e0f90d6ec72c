// Test helper: the Minecraft app on the stand-in device, as its runner starts it. Each start loads the app in a load
// context of its own (a new app process); its HTTP and HTTPS go to the Calralia server replacement on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the app for tests through a runner type loaded from the Device assembly, with a local
    /// wiki server to answer its web requests. Each instance points the process-wide HttpClient
    /// default proxy at that server, loads the runner in a fresh load context and keeps the command
    /// function that the runner's Start method returns. Do passes each command to that function and
    /// stores the returned screen text in Screen. Servers are started once per data directory and
    /// shared by all instances through a static port cache. The proxy and stderr are process-wide,
    /// so the assembly attribute turns off parallel tests.
    /// </summary>
    public sealed class Phone
    {
        static readonly string Bin = AppContext.BaseDirectory;
        /// <summary>
        /// Maps a server data directory to the port of its running server; it is static and has no
        /// lock, so it relies on tests running one at a time.
        /// </summary>
        static readonly Dictionary<string, int> Servers = new Dictionary<string, int>();
        readonly Func<string, string> _run;

        public Phone(string dataDir = null, string serverData = null, bool online = true)
        {
            // The proxy is set before the app is loaded, so the app's requests through the default
            // proxy reach the local server.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Server(serverData ?? Path.Combine(Bin, "data")));
            // With no directory given, each phone starts on a new empty temporary directory.
            DataDir = dataDir ?? Directory.CreateTempSubdirectory().FullName;
            // Process-wide stderr now goes to this phone's Log, replacing any earlier phone's
            // writer.
            Console.SetError(TextWriter.Synchronized(Log));
            // A new load context per phone gives the app fresh copies of its assemblies and their
            // static state.
            var runner = new Process().LoadFromAssemblyName(new AssemblyName("Device")).GetType("StandIn.Runner");
            _run = (Func<string, string>)runner.GetMethod("Start").Invoke(null, new object[] { Path.Combine(Bin, "MinecraftWiki.dll"), DataDir, online });
            Do("screen");
        }

        public string DataDir { get; }
        public StringWriter Log { get; } = new StringWriter();
        public string Screen { get; private set; }

        public string Do(string command)
        {
            return Screen = _run(command);
        }

        public static int Server(string data)
        {
            if (!Servers.TryGetValue(data, out int port))
            {
                // Port 0 makes the OS choose a free loopback port, and the probe is then stopped
                // so the server can bind that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Wiki.Server.Start(port, data);
                Servers[data] = port;
            }
            return port;
        }

        class Process : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(Bin, name.Name + ".dll");
                // Returning null leaves the default context to resolve the assembly, so xunit
                // types stay shared with the tests.
                return File.Exists(path) && !name.Name.StartsWith("xunit") ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
