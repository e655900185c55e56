using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace QRMobile.Tests
{
    /// <summary>
    /// Runs the program as a user runs it: the replacement server on a free loopback port, and the app
    /// (002's host program) pointed at it by QR_SERVER_URL, driven through the console host's commands.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        static readonly string Root = FindRoot();
        /// <summary>
        /// The output folder is bin/&lt;Config&gt;/net10.0/, so two levels up from the base
        /// directory gives the configuration name, e.g. "Debug".
        /// </summary>
        static readonly string Config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar))); // bin/<Config>/net10.0/
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "qr-host-" + Guid.NewGuid().ToString("N"));
        readonly List<string> serverOutput = new List<string>();
        readonly Process server;
        readonly string url;

        protected HostTest()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped so that the server can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            url = $"http://127.0.0.1:{port}/";
            server = Start("stubs/QRServer/bin/" + Config + "/net10.0/QRServer.dll", "--urls " + url.TrimEnd('/'));
            var ready = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) =>
            {
                lock (serverOutput) serverOutput.Add(e.Data ?? string.Empty);
                // The server is taken as ready at its first line containing "listening on".
                if (e.Data?.Contains("listening on") == true) ready.Set();
            };
            server.BeginOutputReadLine();
            Assert.True(ready.Wait(TimeSpan.FromSeconds(60)), "the server did not start");
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree; it throws InvalidOperationException if the
            // process has already exited.
            try { server.Kill(true); } catch (InvalidOperationException) { }
            // The data folder may never have been created, or may still be in use.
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
            // Both processes get the same URL and data folder, so every app run of one test shares
            // saved state.
            psi.Environment["QR_SERVER_URL"] = url;
            psi.Environment["QR_APP_DATA"] = dataDir;
            return Process.Start(psi);
        }

        Process StartApp(string args = "") => Start("002_QRMobileAndroid/bin/" + Config + "/net10.0/QRMobile.Android.dll", args);

        /// <summary>Runs the app once with these typed commands and returns its screen output.</summary>
        protected string RunApp(params string[] commands)
        {
            using var app = StartApp();
            foreach (var c in commands) app.StandardInput.WriteLine(c);
            // Closing input ends the app once it has read every command.
            app.StandardInput.Close();
            // Both streams are read at once, so that neither pipe fills up and stalls the app.
            var output = app.StandardOutput.ReadToEndAsync();
            app.StandardError.ReadToEndAsync();
            Assert.True(app.WaitForExit(120_000), "the app did not stop at the end of its input");
            return output.Result;
        }

        /// <summary>Starts the app for commands typed one at a time, each answered before the next.</summary>
        protected AppRun OpenApp(string args = "") => new AppRun(StartApp(args));

        /// <summary>The last code the server printed on its console after this text (a reset code, an OTP).</summary>
        protected string ServerCode(string text)
        {
            lock (serverOutput)
                return serverOutput.Select(l => Regex.Match(l, Regex.Escape(text) + @" (\d+)")).Last(m => m.Success).Groups[1].Value;
        }

        /// <summary>A client of the server signed in as the test's user, doing what the server's other clients do (a store's receipt, the publisher's answer).</summary>
        protected System.Net.Http.HttpClient ServerClient()
        {
            var http = new System.Net.Http.HttpClient { BaseAddress = new Uri(url) };
            var login = http.PostAsync("api/enews/account/Validate", Json(new { UserEmail = Email, Password = "secret123" })).Result.Content.ReadAsStringAsync().Result;
            // The token is the AuthData field of the Validate reply.
            http.DefaultRequestHeaders.Add("X-Auth-Token", Regex.Match(login, "\"AuthData\":\"([^\"]+)\"").Groups[1].Value);
            http.DefaultRequestHeaders.Add("X-User-Email", Email);
            return http;
        }

        protected static System.Net.Http.StringContent Json(object o) => new System.Net.Http.StringContent(System.Text.Json.JsonSerializer.Serialize(o), Encoding.UTF8, "application/json");

        /// <summary>The test's own purchase of a plan, posted to the server as the store's receipt would be (the app's billing stays unpaid);
        /// the app reads it as it signs in again.</summary>
        protected void BuyOnServer(AppRun app, string productID)
        {
            using (var http = ServerClient())
                Assert.True(http.PostAsync("api/enews/Subscription/InAppPurchase", Json(new { TransactionID = "test-" + productID, ProductID = productID })).Result.IsSuccessStatusCode);
            // Signing out and in again makes the app read the new purchase.
            app.Do("tap btnAccount");
            app.Do("tap Sign Out");
            app.Do("tap btnAccount");
            LogIn(app, "secret123");
            app.Do("tap btnCancel");
            app.Do("answer No");
        }

        protected int ServerLines(string text) { lock (serverOutput) return serverOutput.Count(l => l.Contains(text)); }

        protected const string Email = "ravi@example.com";

        protected static string Register(AppRun app, string name = "Ravi Kumar")
        {
            app.Do("tap SIGN UP");
            app.Do("type Title Mr.");
            if (name != null) app.Do("type Name " + name);
            app.Do("type EmailAddress " + Email);
            app.Do("type Password secret123");
            app.Do("type ConfirmPassword secret123");
            app.Do("tap TermsAccepted");
            return app.Do("tap Send Confirmation Email");
        }

        /// <summary>Registers, signs in and leaves the mobile check for later: the home page.</summary>
        protected static AppRun SignedIn(AppRun app, string password = "secret123")
        {
            Register(app);
            app.Do("answer OK");
            LogIn(app, password);
            var home = app.Do("tap btnCancel");
            Assert.Contains("(HomePage) ==", home);
            if (home.Contains("ALERT Update Available")) app.Do("answer No"); // the server offers a newer version
            return app;
        }

        protected static string LogIn(AppRun app, string password)
        {
            app.Do("type txtLogin " + Email);
            app.Do("type txtPwd " + password);
            return app.Do("tap LOG IN");
        }

        protected sealed class AppRun : IDisposable
        {
            readonly Process app;
            readonly StringBuilder output = new StringBuilder();

            internal AppRun(Process app)
            {
                this.app = app;
                // At end of stream e.Data is null, and an empty line is appended.
                app.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                app.BeginOutputReadLine();
                app.BeginErrorReadLine();
            }

            /// <summary>Types a command and returns what the screen showed for it.</summary>
            public string Do(string command)
            {
                // A "show" after the command: its echo marks the end of the command's screen.
                int from;
                // Searching only after this point keeps an earlier echo of the same command from
                // matching.
                lock (output) from = output.Length;
                app.StandardInput.WriteLine(command);
                app.StandardInput.WriteLine("show");
                var deadline = DateTime.UtcNow.AddSeconds(90);
                while (DateTime.UtcNow < deadline)
                {
                    lock (output)
                    {
                        var text = output.ToString();
                        var start = text.IndexOf("> " + command + Environment.NewLine, from, StringComparison.Ordinal);
                        // The search starts past "> " plus the command, so a command that is
                        // itself "show" does not match its own echo.
                        var end = start < 0 ? -1 : text.IndexOf("> show" + Environment.NewLine, start + command.Length + 2, StringComparison.Ordinal);
                        // Returns the command's echo and its screen, up to the echo of the added
                        // "show".
                        if (end >= 0) return text.Substring(start, end - start);
                    }
                    Thread.Sleep(50);
                }
                throw new TimeoutException("no screen after: " + command);
            }

            /// <summary>Shows the screen again until it holds this text (a page that loads after a delay).</summary>
            public string WaitFor(string text)
            {
                var screen = string.Empty;
                // Up to 60 tries, at least 30 seconds in all.
                for (var tries = 0; tries < 60; tries++)
                {
                    screen = Do("show");
                    if (screen.Contains(text)) return screen;
                    Thread.Sleep(500);
                }
                throw new TimeoutException("never shown: " + text + "\n" + screen);
            }

            public void Dispose()
            {
                app.StandardInput.Close();
                // If input closing does not stop the app within 60 seconds, it is killed.
                if (!app.WaitForExit(60_000)) app.Kill(true);
                app.Dispose();
            }
        }
    }
}
