/*
 * Exercises the utility layer one piece at a time. It covers the two local resource providers that
 * store and load files under a root, AssetManager loading plain files and embedded resources from
 * an extensions folder, text encryption, download retries against a FileServer, and round trips of
 * the update config through XML. Small helpers follow: the certificate callback, struct
 * marshalling, dictionary merge and the evaluator. Helpers that start programs are checked through
 * the StandIns log. Each test makes GUID-named temporary paths and deletes them afterwards, most
 * of them in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Text;
using Fenrozo.API;
using Fenrozo.API.Windows;
using Fenrozo.Automatization;
using JaltaVan.AutoUpdate;
using JaltaVan.Utility;
using Xunit;

namespace JaltaVan.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// Reading StandIns here runs its static constructor, so PATH and SystemRoot are already
        /// set when WindowsHelper starts Explorer.exe.
        /// </summary>
        private readonly string Base = StandIns.Base;

        [Fact]
        public void UnencryptProvider_CreatesItsRoot_AndStoresAndLoadsFiles()
        {
            // A new GUID-named folder that does not exist yet, so Init has to create it.
            string root = Path.Combine(Path.GetTempPath(), "res" + Guid.NewGuid().ToString("N"));
            var provider = new UnencryptLocalFileResourceProvider(root);
            try
            {
                Assert.True(provider.Init());
                Assert.True(Directory.Exists(root));
                Assert.False(provider.Exists("/a.txt"));

                using (var writer = new StreamWriter(provider.Store("/a.txt")))
                    writer.Write("stored text, the longer one");
                // A shorter text over a longer one shows that Store replaces the file rather than
                // overwriting its start: the load gives only "stored text".
                using (var writer = new StreamWriter(provider.Store("/a.txt")))
                    writer.Write("stored text");

                Assert.True(provider.Exists("/a.txt"));
                using (var reader = new StreamReader(provider.Load("/a.txt")))
                    Assert.Equal("stored text", reader.ReadToEnd());
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void EncryptedProvider_TakesItsRootFromTheEnvironment_AndStoresWithItsPlaceholderKeyInOneCipherBlock()
        {
            string root = Path.Combine(Path.GetTempPath(), "enc" + Guid.NewGuid().ToString("N"));
            // The provider reads its root from this environment variable; the Root assertion shows
            // the trailing slash given here is dropped.
            Environment.SetEnvironmentVariable(EncryptedLocalFileResourceProvider.PARAM_RESOURCE_ROOT_NAME, root + "/");
            var provider = new EncryptedLocalFileResourceProvider();
            try
            {
                Assert.True(provider.Init());
                Assert.Equal(root, provider.Root);
                Assert.True(Directory.Exists(root));
                // Loading a path that was never stored gives null rather than throwing.
                Assert.Null(provider.Load("/missing.js"));

                // Store encrypts with the placeholder key and IV into whole cipher blocks, replacing
                // what was there; Load decrypts it again.
                using (var writer = new StreamWriter(provider.Store("/sub/a.js")))
                    writer.Write("app(); app(); app(); app(); app(); app();");
                using (var writer = new StreamWriter(provider.Store("/sub/a.js")))
                    writer.Write("app();");
                Assert.True(provider.Exists("/sub/a.js"));
                // The 6 bytes of "app();" pad to one 16-byte block, and the earlier longer text
                // leaves nothing behind, so the file is exactly 16 bytes.
                Assert.Equal(16, File.ReadAllBytes(Path.Combine(root, "sub/a.js")).Length);
                // The raw file must not show the plain text.
                Assert.DoesNotContain("app();", File.ReadAllText(Path.Combine(root, "sub/a.js")));
                using (var reader = new StreamReader(provider.Load("/sub/a.js")))
                    Assert.Equal("app();", reader.ReadToEnd());
            }
            finally
            {
                // The variable is process-wide, so it is cleared before the folder is removed.
                Environment.SetEnvironmentVariable(EncryptedLocalFileResourceProvider.PARAM_RESOURCE_ROOT_NAME, null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AssetManager_KeysFilesAndExtensionResourcesBySlashPath()
        {
            // Before any load there is no "web" entry, and GetStreams gives null rather than an
            // empty map.
            Assert.Null(AssetManager.Instance.GetStreams("web"));

            // Files under extensions/web are keyed under "web" by their path inside that folder
            // with forward slashes, e.g. web/scripts/app.js becomes "/scripts/app.js".
            string extensions = Path.Combine(Base, "extensions");
            Directory.CreateDirectory(Path.Combine(extensions, "web/scripts"));
            File.WriteAllText(Path.Combine(extensions, "web/scripts/app.js"), "app();");
            // LoadAllAssets keys each copied assembly's embedded resources under its lower-cased
            // file name without the extension, e.g. Pages.dll becomes "pages". Chromium.dll
            // contributes none.
            File.Copy(typeof(Chromium.Remote.CfrV8Value).Assembly.Location, Path.Combine(extensions, "Chromium.dll"), true);
            File.Copy(typeof(IniHelper).Assembly.Location, Path.Combine(extensions, "Pages.dll"), true);
            try
            {
                AssetManager.Instance.LoadAllAssetsFromPath();
                using (var reader = new StreamReader(AssetManager.Instance.GetStreams("web")["/scripts/app.js"]))
                    Assert.Equal("app();", reader.ReadToEnd());

                AssetManager.Instance.LoadAllAssets();
                Assert.Empty(AssetManager.Instance.GetStreams("chromium"));
                Assert.Equal(new[] { "/Utility/Properties/UIResourceLanguage.resources", "/Utility/VALROVEXMessageBox.resources" },
                    AssetManager.Instance.GetStreams("pages").Keys.OrderBy(k => k));
            }
            finally
            {
                // The loaded entries hold open streams; disposing them releases the files so the
                // extensions folder can be deleted.
                foreach (var streams in AssetManager.Instance.assets.Values.SelectMany(s => s.Values))
                    streams.Dispose();
                Directory.Delete(extensions, true);
            }
        }

        [Fact]
        public void Cryptographer_RoundTripsText()
        {
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdefghijklmn");
            // The text mixes CJK and ASCII characters, so the round trip covers multi-byte
            // characters.
            string encrypted = Cryptographer.Encrypt("密码 text", key);

            // The cipher text comes back as upper-case hexadecimal digits only.
            Assert.Matches("^[0-9A-F]+$", encrypted);
            Assert.Equal("密码 text", Cryptographer.Decrypt(encrypted, key));
        }

        [Fact]
        public void WebClient_DownloadsOrRetriesOnceThenRethrows()
        {
            using (var server = new FileServer())
            {
                server.Put("/files/a.txt", "remote");
                string target = Path.Combine(Path.GetTempPath(), "dl" + Guid.NewGuid().ToString("N"));

                // The first call saves the served file to the target path.
                PRIRIRIOWebClient.WebClientDownloadWithRetry(server.Url + "/files/a.txt", target);
                Assert.Equal("remote", File.ReadAllText(target));
                File.Delete(target);

                // The missing file gets a 404 each time; the server logs two requests for it, the
                // first try and one retry, before the WebException reaches the caller.
                Assert.Throws<WebException>(() => PRIRIRIOWebClient.WebClientDownloadDataWithRetry(server.Url + "/files/missing.txt"));
                Assert.Equal(2, server.Requests.Count(r => r == "/files/missing.txt"));
            }
        }

        [Fact]
        public void XmlHelpers_RoundTripTheUpdateConfig()
        {
            // Only a few nested members are set; the loop below checks that they survive both the
            // file-based XMLConverter and the string-based SerializeUtils.
            var config = new AutoUpdateConfig
            {
                AutoUpdateInfo = new AutoUpdateInfo { VersionInfo = new VersionInfo { IncrementalVersion = "1.2.3.4" }, IsMandatory = new FlagIdentity { Flag = true } },
                Dependency = new Dependency { assemblies = new[] { new DependencyFile { FileName = "a.dll", IsStartUp = true } } },
            };
            string file = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N") + ".xml");

            XMLConverter.Serialize(config, file);
            var fromFile = XMLConverter.Deserialize<AutoUpdateConfig>(file);
            var fromText = SerializeUtils.Deserialize<AutoUpdateConfig>(SerializeUtils.Serialize(config));
            File.Delete(file);

            foreach (var copy in new[] { fromFile, fromText })
            {
                Assert.Equal("1.2.3.4", copy.AutoUpdateInfo.VersionInfo.IncrementalVersion);
                Assert.True(copy.AutoUpdateInfo.IsMandatory.Flag);
                Assert.Equal("a.dll", copy.Dependency.assemblies.Single().FileName);
            }
            // After the file is deleted, Deserialize gives null instead of throwing.
            Assert.Null(XMLConverter.Deserialize<AutoUpdateConfig>(file));
            // Line breaks are turned into CRLF before the check, so the expected declaration and
            // configuration root match on any platform.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>", SerializeUtils.Serialize(config).Replace(Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void SmallHelpers_StructBytes_Merge_Evaluate_CertificatePolicy()
        {
            // SetCertificatePolicy installs a process-wide callback. The test reads it, resets the
            // global to null for later connections, and calls the callback directly: no policy
            // errors returns true, a name mismatch returns false.
            Util.SetCertificatePolicy();
            var validate = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = null;
            Assert.True(validate(null, null, null, SslPolicyErrors.None));
            Assert.False(validate(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));

            // POINT {1, -2} comes out as two little-endian 32-bit ints: 1 is 01 00 00 00 and -2 is
            // FE FF FF FF.
            using (var wrapper = new StructWrapper<POINT>(new POINT { x = 1, y = -2 }))
            {
                Assert.Equal(new byte[] { 1, 0, 0, 0, 0xFE, 0xFF, 0xFF, 0xFF }, wrapper.GetBytes());
                // A second wrapper built on the first one's Pointer reads back y = -2.
                Assert.Equal(-2, new StructWrapper<POINT>(wrapper.Pointer).ToManagerStruct().y);
            }

            var origin = new Dictionary<string, object> { { "a", 1 }, { "b", 2 } };
            // Merge writes the other dictionary into origin: "b" is overwritten with 3 and "c" is
            // added, giving a=1, b=3, c=4. A null argument throws ArgumentNullException.
            origin.Merge(new Dictionary<string, object> { { "b", 3 }, { "c", 4 } });
            Assert.Equal(new object[] { 1, 3, 4 }, new[] { "a", "b", "c" }.Select(k => origin[k]));
            Assert.Throws<ArgumentNullException>(() => origin.Merge(null));

            // ExecuteFunc returns the delegate's result.
            Assert.Equal(42, Evaluator.ExecuteFunc(() => 42));
        }

        [Fact]
        public void WindowsHelper_OpensExplorerWithThePathAsOneArgument()
        {
            StandIns.Clear();
            // A path with a space must reach Explorer.exe as one "/select,<path>" argument; after
            // the name and the directory, the logged fields are that argument and "1".
            WindowsHelper.OpenFolderSelectFile("/tmp/my report.pdf");
            Assert.Equal(new[] { "/select,/tmp/my report.pdf", "1" }, StandIns.WaitFor("Explorer.exe").Skip(2));

            StandIns.Clear();
            // OpenFile passes the path on its own, again as one argument.
            WindowsHelper.OpenFile("/tmp/my report.pdf");
            Assert.Equal(new[] { "/tmp/my report.pdf", "1" }, StandIns.WaitFor("Explorer.exe").Skip(2));
        }
    }
}
