/*
 * Checks the auto-update flow against a local FileServer. Each test writes a local
 * AutoUpdateConfig.xml beside the test binaries, serves a remote one under /update, and asks a new
 * AutoUpdateHelper for CheckUpdateStatus. xUnit runs the constructor once per test. It points
 * ConfigFactory.selectSystemBak at the server and puts the same widget list, version 1.0.1, both
 * on the server and in the local www folder, so the widgets start out unchanged. Dispose stops the
 * server and deletes its folder. Tests that start another program clear the StandIns log first,
 * then read the program's recorded working directory and arguments through WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaltaVan.AutoUpdate;
using JaltaVan.WidgetManager;
using Xunit;

namespace JaltaVan.Tests
{
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Path of the widget list below both the server root and the local www folder; the local
        /// copy lives at Base + "www" + this path.
        /// </summary>
        private const string Widgets = "/node_modules/widgets/widgets.json";
        private readonly FileServer server = new FileServer();
        /// <summary>
        /// Reading StandIns.Base also runs the StandIns static constructor, so PATH, SystemRoot and
        /// the log variable are set before any helper starts a process.
        /// </summary>
        private readonly string Base = StandIns.Base;

        public UpdateTests()
        {
            // selectSystemBak is static, and the unsupported-version test overwrites its domain,
            // so every test sets it afresh here.
            ConfigFactory.selectSystemBak = new SystemBak { domain = server.Url, path = "/index.html", isinternet = false, internet = new List<IP>() };
            server.Put(Widgets, WidgetList("1.0.1"));
            server.Put("/node_modules/widgets/app.js", "app();");
            server.Put("/node_modules/widgets/app.css", "body{}");
            server.Put("/update/JaltaVan.dll", "new JaltaVan.dll");
            Directory.CreateDirectory(Path.Combine(Base, "www/node_modules/widgets"));
            // The local list matches the served 1.0.1 list, so a same-version check finds nothing
            // to do until a test changes the server copy.
            File.WriteAllText(Path.Combine(Base, "www" + Widgets), WidgetList("1.0.1"));
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Builds a one-entry JSON array with the widgets package, its version and its two files;
        /// only the version varies, e.g. WidgetList("1.0.2") makes the served list differ from the
        /// local 1.0.1 copy.
        /// </summary>
        internal static string WidgetList(string version)
        {
            return "[{\"name\":\"widgets\",\"version\":\"" + version + "\",\"files\":[\"/node_modules/widgets/app.js\",\"/node_modules/widgets/app.css\"]}]";
        }

        /// <summary>
        /// Each startUpAssemblies entry is "name:version", e.g. "log4net.dll:2.0.12" becomes an
        /// assemblyIdentity with name log4net.dll, version 2.0.12 and startUp true; an entry
        /// without a colon throws IndexOutOfRangeException at Split(':')[1]. supported is copied
        /// verbatim into the versions attribute, as a comma-separated list.
        /// </summary>
        private static string Config(string version, string supported, params string[] startUpAssemblies)
        {
            return "<configuration><autoUpdate><versionInfo incrementalVer=\"" + version + "\" />"
                + "<incrementalResourceFile uri=\"/update\" /><supportedVersions versions=\"" + supported + "\" /></autoUpdate>"
                + "<dependency><assemblies>"
                + string.Concat(startUpAssemblies.Select(a => "<assemblyIdentity name=\"" + a.Split(':')[0] + "\" version=\"" + a.Split(':')[1] + "\" startUp=\"true\" />"))
                + "</assemblies></dependency></configuration>";
        }

        /// <summary>
        /// Both files are written before the helper is created and checked, so each call sees
        /// exactly the pair given here; the helper is returned so the caller can read its flags.
        /// </summary>
        private AutoUpdateHelper Check(string local, string remote, CheckUpdateResult expected)
        {
            File.WriteAllText(Path.Combine(Base, "AutoUpdateConfig.xml"), local);
            server.Put("/update/AutoUpdateConfig.xml", remote);
            var helper = new AutoUpdateHelper();
            Assert.Equal(expected, helper.CheckUpdateStatus());
            return helper;
        }

        [Fact]
        public void NewerSupportedVersion_NeedsUpdate_WithTheChangedStartUpAssemblies()
        {
            string remote = Config("1.1.0.0", "1.0.0.0, 1.1.0.0", "JaltaVan.dll:1.1.0.0", "log4net.dll:2.0.12");
            var helper = Check(Config("1.0.0.0", "1.0.0.0", "JaltaVan.dll:1.0.0.0", "log4net.dll:2.0.12"), remote, CheckUpdateResult.Need);

            Assert.True(helper.IsSelfUpdateNeed);
            Assert.False(helper.IsOnlyWidgetUpdate);
            // After saving, the local config equals the remote text exactly.
            helper.SaveServerConfigToBaseDirectory();
            Assert.Equal(remote, File.ReadAllText(Path.Combine(Base, "AutoUpdateConfig.xml")));

            // The hand-off downloads the changed assemblies and starts the copy updater beside them.
            StandIns.Clear();
            helper.RunAutoupdateCopy();
            var call = StandIns.WaitFor("AutoUpdateCopy.exe");
            // The third logged field is the argument string: the base directory without a trailing
            // backslash, followed by "1 1".
            Assert.Equal(Base.Trim('\\') + " 1 1", call[2]);
            // The second field is the working directory. It holds the JaltaVan.dll served from
            // /update, and the test deletes it afterwards.
            Assert.Equal("new JaltaVan.dll", File.ReadAllText(Path.Combine(call[1], "JaltaVan.dll")));
            Directory.Delete(call[1], true);
        }

        [Fact]
        public void SameVersion_NeedsUpdateOnlyWhenTheWidgetListChanged()
        {
            string config = Config("1.0.0.0", "1.0.0.0", "JaltaVan.dll:1.0.0.0");
            // Identical configs and an identical widget list give NoNeed and no widget-only flag.
            Assert.False(Check(config, config, CheckUpdateResult.NoNeed).IsOnlyWidgetUpdate);

            // Only the served widget list moves to 1.0.2 while the configs stay equal, so the Need
            // that follows comes from the widgets alone.
            server.Put(Widgets, WidgetList("1.0.2"));
            var helper = Check(config, config, CheckUpdateResult.Need);
            Assert.True(helper.IsOnlyWidgetUpdate);
            Assert.False(helper.IsSelfUpdateNeed);

            // A widget list the server does not have gives nothing to update.
            File.Delete(server.Root + Widgets);
            // Once the file is removed, FileServer answers 404 for the list.
            Assert.False(Check(config, config, CheckUpdateResult.NoNeed).IsOnlyWidgetUpdate);
        }

        [Fact]
        public void UnsupportedLocalVersion_OrServerDown_AreReported()
        {
            Check(Config("0.9.0.0", "0.9.0.0"), Config("1.1.0.0", "1.0.0.0, 1.1.0.0"), CheckUpdateResult.Unsupport);

            File.WriteAllText(Path.Combine(Base, "AutoUpdateConfig.xml"), Config("1.0.0.0", "1.0.0.0"));
            // FreePort gives a port that was just released, so normally nothing listens there and
            // the check gives NetworkException; the next test's constructor restores the domain.
            ConfigFactory.selectSystemBak.domain = "http://127.0.0.1:" + FileServer.FreePort();
            Assert.Equal(CheckUpdateResult.NetworkException, new AutoUpdateHelper().CheckUpdateStatus());
        }

        [Fact]
        public void RunAutoUpdate_StartsTheUpdater_NotifiesShutdown_AndKillsTheShell()
        {
            // NofityShutdown is a static event, so the handler is removed in finally to keep it
            // from counting calls in later tests.
            int notified = 0;
            EventHandler onShutdown = (s, e) => notified++;
            AutoUpdateHelper.NofityShutdown += onShutdown;
            StandIns.Clear();
            try
            {
                new AutoUpdateHelper().RunAutoUpdate(new[] { "x" });
            }
            finally
            {
                AutoUpdateHelper.NofityShutdown -= onShutdown;
            }

            var updater = StandIns.WaitFor("AutoUpdate.exe");
            // The arguments are "0 1" followed by the array passed in, here "x"; the working
            // directory is Base, with trailing slashes trimmed from both sides before comparing.
            Assert.Equal("0 1 x", updater[2]);
            Assert.Equal(Base.TrimEnd('/'), updater[1].TrimEnd('/'));
            // The shutdown event fired exactly once, and taskkill was asked to force-end the
            // JaltaVan.exe image.
            Assert.Equal(1, notified);
            Assert.Equal("/f /im JaltaVan.exe", StandIns.WaitFor("taskkill.exe")[2]);
        }

        [Fact]
        public void DownloadManager_PutsTheFilesUnderWww_AndTheListUnderNodeModules()
        {
            // The list and app.js are deleted, and app.css was never written locally, so
            // DownloadManager has to fetch all three from the server.
            File.Delete(Path.Combine(Base, "www" + Widgets));
            File.Delete(Path.Combine(Base, "www/node_modules/widgets/app.js"));

            WidgetDownloader.DownloadManager();

            Assert.Equal("app();", File.ReadAllText(Path.Combine(Base, "www/node_modules/widgets/app.js")));
            Assert.Equal("body{}", File.ReadAllText(Path.Combine(Base, "www/node_modules/widgets/app.css")));
            Assert.Contains("\"1.0.1\"", File.ReadAllText(Path.Combine(Base, "www" + Widgets)));
            // No temp/www folder is left behind after the download.
            Assert.False(Directory.Exists(Path.Combine(Base, "temp/www")));

            // A folder that cannot be made in www fails the download.
            string widgets = Path.Combine(Base, "www/node_modules/widgets");
            Directory.Delete(widgets, true);
            // A plain file at the folder's path blocks creating the directory; finally removes it
            // so later tests can use the base directory again.
            File.WriteAllText(widgets, "");
            try
            {
                // Assert.Throws matches the exact type, so this passes only if the failure
                // surfaces as a plain Exception, not as a subclass.
                Assert.Throws<Exception>(() => WidgetDownloader.DownloadManager());
            }
            finally
            {
                File.Delete(widgets);
            }
        }
    }
}
