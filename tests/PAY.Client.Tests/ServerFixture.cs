/*
 * Runs the server process for one test class. It picks a free loopback port, creates a temp folder
 * for the database, starts dotnet with the server dll, the port, the database path and the admin
 * password, and sets Constant.BaseUrl. It then blocks until a TCP connect succeeds. Both output
 * streams are collected in _log so a failed start can report them, and Dispose stops the process
 * and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PAY.Client.Utils;

namespace PAY.Client.Tests
{
    /// <summary>
    /// Starts the server stand-in (build output of stubs/server) on a free loopback port with a
    /// fresh database in a temp folder, points Constant.BaseUrl at it, and stops it at the end.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly Process _server;
        private readonly StringBuilder _log = new StringBuilder();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pay-server-" + Guid.NewGuid().ToString("N"));

        public ServerFixture()
        {
            // <repo>/tests/PAY.Client.Tests/bin/<Configuration>/net48
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            // Five levels up from bin/Debug/net48 is the repo root: net48, then Debug, bin,
            // PAY.Client.Tests and tests. Reusing bin.Parent.Name makes a Debug test run use the
            // Debug server build.
            var dll = Path.GetFullPath(Path.Combine(bin.FullName, "../../../../../stubs/server/bin", bin.Parent.Name, "net10.0/PAY.Server.dll"));
            var port = FreePort();
            Directory.CreateDirectory(_folder);
            // The dll and database paths are quoted so spaces survive. The last argument matches
            // the password LoginTests signs in with.
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port} \"{Path.Combine(_folder, "pay.db")}\" admin123")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // The handlers are attached before BeginOutputReadLine/BeginErrorReadLine so that no
            // early lines are lost.
            _server.OutputDataReceived += (sender, e) => _log.AppendLine(e.Data);
            _server.ErrorDataReceived += (sender, e) => _log.AppendLine(e.Data);
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            Constant.BaseUrl = "http://127.0.0.1:" + port;
            // The filter catches tries 0 to 299, each followed by a 100 ms sleep, so about 30 s in
            // all. The failure on try 300 propagates.
            for (var i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException) when (i < 300)
                {
                    if (_server.HasExited)
                    {
                        throw new InvalidOperationException("The server stand-in did not start: " + _log);
                    }
                    Thread.Sleep(100);
                }
            }
        }

        public static int FreePort()
        {
            // Binding port 0 lets the OS choose an unused port, which is read back and released
            // for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // WaitForExit makes sure the process has ended before its database folder is deleted.
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }
}
