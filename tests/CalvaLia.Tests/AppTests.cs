using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using CalvaLia.Droid;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Xunit;

namespace CalvaLia.Tests
{
    // Each test starts the app as stubs/Android's Main does, with the screen's commands on standard input.
    public class AppTests : IClassFixture<Server>
    {
        readonly Server server;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own empty folder and no
        /// downloaded file or saved property reaches another test.
        /// </summary>
        readonly string data = Directory.CreateTempSubdirectory().FullName;

        public AppTests(Server server)
        {
            this.server = server;
            // Received clears the log, so lines the server logged for earlier tests are not
            // counted here.
            server.Received("");
            // On Linux, .NET takes LocalApplicationData from XDG_DATA_HOME, so ContentListPage's
            // downloads and properties.json both land in data.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            // App.ApiUri reads this variable on each use, so a test can still change it before
            // Run, as LoginAnsweredWithoutOk does.
            Environment.SetEnvironmentVariable("CALVALIA_API_URI", server.Uri);
        }

        // The screen's text: the pages printed, each from its "== " line.
        static string[] Run(params string[] commands)
        {
            var output = new StringWriter();
            // Main reads these lines until the reader ends, printing the screen after each one.
            Console.SetIn(new StringReader(string.Join("\n", commands)));
            Console.SetOut(output);
            Exception crash = null;
            // Main sets the Looper as its thread's SynchronizationContext, so it runs on a new
            // thread, and an exception it throws is caught and asserted null rather than lost with
            // the thread.
            var main = new Thread(() =>
            {
                try
                {
                    ActivityThread.Main(new string[0]);
                }
                catch (Exception e)
                {
                    crash = e;
                }
            });
            main.Start();
            main.Join();
            Assert.Null(crash);
            // For example, "== LoginPage\n...== LoginPage\n..." splits into an empty head and two
            // pages; Skip(1) drops the head.
            return output.ToString().Split("== ").Skip(1).ToArray();
        }

        // Behind the licence check: the LicenseID that a login would have saved.
        void SaveLicenseId() => File.WriteAllText(Path.Combine(data, "properties.json"), "{\"LicenseID\":\"L-1\"}");

        /// <summary>
        /// Unlike ActivityThread's Top, this stops at the container page, so MyNavigationPage
        /// itself can be checked.
        /// </summary>
        static Page Top => Application.Current.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current.MainPage;

        /// <summary>
        /// Fetches the list straight from the server and filters it as ContentListPage does, giving
        /// the rows the screen is expected to show.
        /// </summary>
        List<JToken> Published() => JArray.Parse(new HttpClient().GetStringAsync(server.Uri + "contents?id=L-1").Result)
            .Where(content => (bool)content["isPublished"]).ToList();

        [Fact]
        public void StartShowsTheLoginPageInsideMyNavigationPage()
        {
            var screen = Run();

            Assert.StartsWith("LoginPage\nZENRERIX-ECDIS E-Manual\n[License Key: ]\n(Login)\n", screen.Single());
            Assert.IsType<LoginPage>(Assert.IsType<MyNavigationPage>(Top).CurrentPage);
        }

        [Fact]
        public void LoginWithAnEmptyKeyToastsAndSendsNothing()
        {
            var screen = Run("tap Login");

            Assert.Contains("toast: Please Input Account ID & License ID\n", screen[0]);
            // Empty means no login request reached the server; Received waits 200 ms first so late
            // log lines are not missed.
            Assert.Empty(server.Received("auth:"));
        }

        [Fact]
        public void LoginWithAKeyIsRefusedByTheServer()
        {
            var screen = Run("type KEY-3", "tap Login");

            Assert.Equal($"auth: licenseKey=KEY-3 deviceType=Android deviceID={CrossDeviceInfo.Current.Id} x-api-key=YOUR_API_KEY", server.Received("auth:").Single());
            // The toast is printed while "tap Login" runs, so it ends screen[1], the page printed
            // after "type KEY-3".
            Assert.Matches("toast: .*KEY-3", screen[1]);
            Assert.Null(Application.Current.Properties["LicenseID"]);
            Assert.StartsWith("LoginPage", screen.Last());
        }

        [Fact]
        public void LoginAnsweredWithoutOkClearsTheLicenseIdSilently()
        {
            // No route matches under missing/, so the login gets a 404 and never an OK.
            Environment.SetEnvironmentVariable("CALVALIA_API_URI", server.Uri + "missing/");

            var screen = Run("type KEY-4", "tap Login");

            Assert.Null(Application.Current.Properties["LicenseID"]);
            Assert.DoesNotContain("toast:", screen[1]);
            Assert.StartsWith("LoginPage", screen.Last());
        }

        [Fact]
        public void StartWithASavedLicenseIdOpensTheContentListModally()
        {
            SaveLicenseId();

            var screen = Run();

            // The content list is pushed as a modal page over the navigation page, not inside it.
            Assert.IsType<ContentListPage>(Application.Current.NavigationProxy.ModalStack.Single());
            Assert.StartsWith("ContentListPage", screen.Single());
        }

        [Fact]
        public void ContentListShowsThePublishedContents()
        {
            SaveLicenseId();

            var screen = Run();

            // For example, row 1 reads "1. image <logo>  <title> <size>MB  <subTitle>
            // (Download)", its views joined by two spaces.
            var rows = Published().Select((content, i) => $"{i + 1}. image {content["logo"]}  {content["title"]} {content["fileSize"]}MB  {content["subTitle"]}  (Download)\n");
            Assert.Equal("ContentListPage\n" + string.Concat(rows) + "progress 0%\n", screen.Single());
            Assert.Contains("contents: id=L-1", server.Received("contents:"));
        }

        [Fact]
        public async Task DownloadSavesTheFileWithProgressAndTheRowOpensIt()
        {
            SaveLicenseId();
            var fileName = (string)Published()[0]["fileName"];

            var screen = Run("tap Download 1");

            Assert.Equal(await new HttpClient().GetByteArrayAsync(server.Uri + "contents/" + fileName), File.ReadAllBytes(Path.Combine(data, fileName)));
            Assert.Matches(@"\n1\. .*\(Open\)\n2\. .*\(Download\)\nprogress 100%", screen[1]);
            // A second Run starts the app anew in the same data folder, so the file saved by the
            // first run alone turns row 1 to Open.
            Assert.Matches(@"\n1\. .*\(Open\)\n", Run().Single());
        }

        [Fact]
        public void OpenShowsTheFileInTheCustomWebViewRenderer()
        {
            SaveLicenseId();
            var address = "file://" + Path.Combine(data, (string)Published()[0]["fileName"]);

            var screen = Run("tap Download 1", "tap Open 1");

            var view = Assert.IsType<CustomWebView>(((ContentPage)Top).Content);
            Assert.Equal(address, view.Uri);
            var web = Assert.IsType<CustomWebViewRenderer>(ActivityThread.Renderers[view]).Control;
            Assert.False(web.Settings.AllowUniversalAccessFromFileURLs);
            Assert.Equal(address, web.Url);
            // MyControl is the name under which the renderer adds the handler that the page's
            // script calls, and which the js command looks up.
            Assert.Contains("MyControl", web.Interfaces.Keys);
            Assert.Equal("ContentPage\nweb " + address + "\n", screen[2]);
        }

        [Fact]
        public void OnPopViewClosesTheViewerAndAnswersThePage()
        {
            SaveLicenseId();

            var screen = Run("tap Download 1", "tap Open 1", "js MyControl.onPopView");

            // The stub WebView prints a loaded javascript: address as a "js" line while the js
            // command runs, so it ends screen[2].
            Assert.EndsWith("js onResult('OK');\n", screen[2]);
            Assert.StartsWith("ContentListPage", screen[3]);
            Assert.IsType<ContentListPage>(Top);
        }

        [Fact]
        public void BackGoesThroughTheNavigationPageAndClosesTheViewer()
        {
            // With no modal page, back goes to MainPage, and the login page stays on top; this Run
            // has no saved LicenseID yet.
            Assert.StartsWith("LoginPage", Run("back").Last());

            SaveLicenseId();
            // With the viewer as the modal page, back pops it unless the viewer itself handles the
            // button.
            var screen = Run("tap Download 1", "tap Open 1", "back");

            Assert.StartsWith("ContentListPage", screen.Last());
            Assert.IsType<ContentListPage>(Top);
        }
    }
}
