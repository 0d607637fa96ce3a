using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalvatoHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalvato.Tests
{
    /// <summary>
    /// One test's world: the stand-in server on 127.0.0.1 with a fresh copy of its data, and the
    /// host with its own data folder. The server keeps one port for the whole run, since the app
    /// reads DALVATO_URL once.
    /// </summary>
    public sealed class Stand : IDisposable
    {
        static readonly int port = FreePort();
        public static readonly string Url = "http://127.0.0.1:" + port;

        readonly string root = Path.Combine(Path.GetTempPath(), "dalvato-test-" + Guid.NewGuid().ToString("N"));
        Process api;

        public string ApiData => Path.Combine(root, "api");
        public string HostData => Path.Combine(root, "host");
        public Host Host { get; private set; }

        /// <summary>
        /// The app reads the server from DALVATO_URL; the device's culture has no region, whatever the machine's.
        /// </summary>
        static Stand()
        {
            Environment.SetEnvironmentVariable("DALVATO_URL", Url);
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        public Stand()
        {
            CopyFolder(Path.Combine(RepoRoot(), "stubs", "DalvatoApi", "data"), ApiData);
            StartApi();
        }

        public void StartApi()
        {
            api = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "DalvatoApi.dll")}\" {port} \"{ApiData}\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            string line;
            while ((line = api.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            var output = api.StandardOutput;
            System.Threading.Tasks.Task.Run(() => output.ReadToEnd());
        }

        public void StopApi()
        {
            if (api == null) return;
            api.Kill();
            api.WaitForExit();
            api = null;
        }

        /// <summary>
        /// Holds the server (or lets it go): its connections wait unanswered, as on a stalled network.
        /// </summary>
        public void HoldApi(bool hold) => Process.Start("kill", (hold ? "-STOP " : "-CONT ") + api.Id).WaitForExit();

        /// <summary>
        /// Starts the app (again, on the same data folder after a quit) and waits for its first
        /// screen to settle.
        /// </summary>
        public Host Start()
        {
            Host?.Dispose();
            Host = new Host(HostData).Start();
            Host.Ui.Settle(500, 30000);
            return Host;
        }

        /// <summary>
        /// The first start, past the tour, to the tab bar.
        /// </summary>
        public Screen FirstStart()
        {
            Start();
            WaitFor("[Skip]");
            Host.Screen.Tap("Skip");
            WaitFor("tabs:");
            return Host.Screen;
        }

        /// <summary>
        /// Logs in as the stand-in's seeded user on the login form on screen.
        /// </summary>
        public void LogIn(string password = "secret1")
        {
            WaitFor("entry \"Password\"");
            Host.Screen.Type("E-mail", "jane@example.com");
            Host.Screen.Type("Password", password);
            Host.Screen.Tap("[Log in]");
        }

        /// <summary>
        /// Polls the screen until it shows the text; fails with the screen read last.
        /// </summary>
        public string WaitFor(string text, int timeoutMs = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            string screen;
            while (!(screen = Host.Screen.Read()).Contains(text))
            {
                if (DateTime.UtcNow > end) Assert.Fail("the screen never showed \"" + text + "\":\n" + screen);
                Thread.Sleep(100);
            }
            return screen;
        }

        public void Dispose()
        {
            Host?.Dispose();
            StopApi();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "DalvatoApi"))) dir = dir.Parent;
            return dir.FullName;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) System.IO.File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
