using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QRMobile.Tests
{
    /// <summary>
    /// The start, run as a user runs it: the replacement server on a free loopback port, and the app
    /// (002's host program) pointed at it by QR_SERVER_URL, driven through the console host's commands.
    /// </summary>
    public class AppStartTests : IDisposable
    {
        static readonly string Root = FindRoot();
        static readonly string Config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar))); // bin/<Config>/net10.0/
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "qr-start-" + Guid.NewGuid().ToString("N"));
        readonly Process server;
        readonly string url;

        public AppStartTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            url = $"http://127.0.0.1:{port}/";
            server = Start("stubs/QRServer/bin/" + Config + "/net10.0/QRServer.dll", "--urls " + url.TrimEnd('/'));
            var ready = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) => { if (e.Data?.Contains("listening on") == true) ready.Set(); };
            server.BeginOutputReadLine();
            Assert.True(ready.Wait(TimeSpan.FromSeconds(60)), "the server did not start");
        }

        public void Dispose()
        {
            try { server.Kill(true); } catch (InvalidOperationException) { }
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "QRMobile.sln"))) dir = dir.Parent;
            return dir.FullName;
        }

        Process Start(string dll, string args)
        {
            var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(Root, dll)}\" {args}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            psi.Environment["QR_SERVER_URL"] = url;
            psi.Environment["QR_APP_DATA"] = dataDir;
            return Process.Start(psi);
        }

        /// <summary>Runs the app once with these typed commands and returns its screen output.</summary>
        string RunApp(params string[] commands)
        {
            using var app = Start("002_QRMobileAndroid/bin/" + Config + "/net10.0/QRMobile.Android.dll", "");
            foreach (var c in commands) app.StandardInput.WriteLine(c);
            app.StandardInput.Close();
            var output = app.StandardOutput.ReadToEndAsync();
            app.StandardError.ReadToEndAsync();
            Assert.True(app.WaitForExit(120_000), "the app did not stop at the end of its input");
            return output.Result;
        }

        [Fact]
        public void Start_asks_for_sign_in_then_shows_the_servers_counts_and_restores_the_session_next_time()
        {
            var first = RunApp("show");
            Assert.Contains("== Sign In (LoginPage) ==", first);

            var signedIn = RunApp(
                "tap SIGN UP", "type Title Mr.", "type Name Ravi Kumar", "type EmailAddress ravi@example.com",
                "type Password secret123", "type ConfirmPassword secret123", "tap TermsAccepted", "tap Send Confirmation Email",
                "answer OK", "type txtLogin ravi@example.com", "type txtPwd secret123", "tap LOG IN", "tap btnCancel", "show");
            Assert.Contains("Thank you for signing up", signedIn);
            Assert.Contains("(HomePage) ==", signedIn);
            Assert.Contains("| 5 | Office Memorandums", signedIn); // the seed's five OMs, counted by the server

            var next = RunApp("tap btnCancel", "show", "go OM", "tap btnFilter");
            Assert.DoesNotContain("(LoginPage)", next);
            Assert.Contains("| 3 | Case Laws", next);
            Assert.Contains("| FR & SR", next); // a subject of seed.json, as QR.Initialize's subject search loaded it
        }
    }
}
