/*
 * Starts python3's http.server as a child process on a loopback port, exposes its base Url, and
 * waits until the port accepts connections; Dispose stops the process. As a class fixture, one
 * server serves every test of a class.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QuavaLor.Tests
{
    // Serves the update server's data files (stubs/update-server, copied to update-server\ beside the tests)
    // with python3 -m http.server on a free port of 127.0.0.1, for as long as the test class runs.
    public sealed class UpdateServer : IDisposable
    {
        readonly Process _server;

        public string Url { get; }

        public UpdateServer()
        {
            int port = FreePort();
            _server = Process.Start(new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 " + port)
            {
                WorkingDirectory = Path.Combine(Common.AssemblyDirectory, "update-server"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Output and error are redirected and drained by empty handlers so the child never
            // blocks on a full pipe.
            _server.OutputDataReceived += (s, e) => { };
            _server.ErrorDataReceived += (s, e) => { };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            Url = "http://127.0.0.1:" + port + "/";
            // Polls up to 100 times at 100 ms, about 10 s in all; if the port never opens, the
            // constructor still returns.
            for (int i = 0; i < 100 && !Listening(port); i++)
                Thread.Sleep(100);
        }

        // a port nothing listens on (until someone takes it)
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and then released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static bool Listening(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // Kills the process only if it is still running, then waits so it has fully exited
            // before the test class ends.
            if (!_server.HasExited)
                _server.Kill();
            _server.WaitForExit();
        }
    }
}
