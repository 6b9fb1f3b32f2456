/*
 * Runs the stubs/Server project as a child dotnet process on a port found free just before, shared
 * by all AppTests, and collects its standard output so tests can read which requests it logged.
 * The constructor blocks until the server prints "Now listening on", and Dispose kills the whole
 * process tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace CalvaLia.Tests
{
    // The server's stand-in, started as the README starts it, on a free port of 127.0.0.1.
    public sealed class Server : IDisposable
    {
        readonly Process process;
        readonly List<string> log = new List<string>();

        public Server()
        {
            // Port 0 lets the system choose a free port; the listener is stopped so the server can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Uri = address + "/v1/";
            // Five levels up from bin/<configuration>/<framework>/ of the test project is the
            // folder that holds stubs.
            var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
            var configuration = typeof(Server).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration;
            // --no-build needs the server already built in the same configuration as these tests.
            process = Process.Start(new ProcessStartInfo("dotnet", $"run --no-build -c {configuration} --project {root}/stubs/Server -- --urls {address}")
            {
                RedirectStandardOutput = true,
            });
            var listening = new ManualResetEventSlim();
            process.OutputDataReceived += (sender, e) =>
            {
                lock (log)
                {
                    log.Add(e.Data);
                }
                // Data is null once the output stream ends, hence the null-conditional check.
                if (e.Data?.Contains("Now listening on") == true)
                {
                    listening.Set();
                }
            };
            process.BeginOutputReadLine();
            if (!listening.Wait(TimeSpan.FromMinutes(1)))
            {
                throw new TimeoutException("the server's stand-in did not start");
            }
        }

        public string Uri { get; }

        // The lines that the server has logged since the last call, starting with prefix.
        public List<string> Received(string prefix)
        {
            // The pause lets lines the server printed for the latest requests arrive through the
            // asynchronous reader before the log is read and cleared.
            Thread.Sleep(200);
            lock (log)
            {
                var lines = log.Where(line => line?.StartsWith(prefix) == true).ToList();
                log.Clear();
                return lines;
            }
        }

        public void Dispose() => process.Kill(true);
    }
}
