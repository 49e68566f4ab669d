/*
 * Tests the configuration helpers: route choice in ConfigFactory, switching and saving
 * environments in SystemBak.json, INI reads and writes, language fallback and switching, and the
 * localized message box. Several tests change static state or shared files under StandIns.Base and
 * restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JaltaVan.Utility;
using Newtonsoft.Json;
using Xunit;
using MessageBoxButtons = JaltaVan.Utility.MessageBoxButtons;
using MessageBoxIcon = JaltaVan.Utility.MessageBoxIcon;

namespace JaltaVan.Tests
{
    public class SettingsTests
    {
        private readonly string Base = StandIns.Base;

        [Fact]
        public void GetServerUrl_PrefersTheSelectedRoute_ThenTheFastest_ElseTheDomain()
        {
            // While isinternet is false, the domain wins regardless of the routes. Once it is
            // true, a lower speed counts as faster, so c at 80 beats b at 120, and a at -1 is
            // passed over.
            var env = new SystemBak { domain = "http://domain", isinternet = false, internet = new List<IP>
            {
                new IP { ip = "http://a", speed = -1 },
                new IP { ip = "http://b", speed = 120 },
                new IP { ip = "http://c", speed = 80 },
            } };
            ConfigFactory.selectSystemBak = env;
            Assert.Equal("http://domain", ConfigFactory.GetServerUrl());

            env.isinternet = true;
            Assert.Equal("http://c", ConfigFactory.GetServerUrl());

            // A selected route wins even though c is faster.
            env.internet[1].selected = true;
            Assert.Equal("http://b", ConfigFactory.GetServerUrl());
        }

        [Fact]
        public void ChangeEnv_SelectsTheEnvironment_AndSavesTheChoice()
        {
            string file = Path.Combine(Base, "SystemBak.json");
            string shipped = File.ReadAllText(file);
            try
            {
                ConfigFactory.SetSystemBackObj(new List<SystemBak>
                {
                    new SystemBak { key = "Test", domain = "http://test", selected = true },
                    new SystemBak { key = "Prod", domain = "http://prod" },
                });

                // The key matches without regard to case, so "prod" selects the entry keyed Prod.
                ConfigFactory.ChangeEnv("prod");

                Assert.Equal("http://prod", ConfigFactory.selectSystemBak.domain);
                var saved = JsonConvert.DeserializeObject<List<SystemBak>>(File.ReadAllText(file));
                // The choice is written back to the file: Test loses its selected flag and Prod
                // gains it.
                Assert.Equal(new[] { false, true }, saved.Select(s => s.selected));

                // Without the file there are no environments, and none is active.
                File.Delete(file);
                // Invoking the static constructor again reloads the state from the now missing
                // file.
                typeof(ConfigFactory).TypeInitializer.Invoke(null, null);
                Assert.Empty(ConfigFactory.SystemBakList);
                Assert.Null(ConfigFactory.selectSystemBak);
            }
            finally
            {
                File.WriteAllText(file, shipped);
                typeof(ConfigFactory).TypeInitializer.Invoke(null, null);
            }
        }

        [Fact]
        public void IniHelper_WritesAndReadsValues_AndReadsTheShippedNames()
        {
            string name = "test" + Guid.NewGuid().ToString("N") + ".ini";
            try
            {
                IniHelper.WriteToIni("Window", "Width", "800", name);
                IniHelper.WriteToIni("Window", "Height", "600", name);
                // Writing Width a second time checks that the new value replaces the old one
                // rather than adding a duplicate.
                IniHelper.WriteToIni("Window", "Width", "1024", name);

                Assert.Equal("1024", IniHelper.GetConfigValue("Window", "Width", name));
                Assert.Equal("600", IniHelper.GetConfigValue("Window", "Height", name));
                // A missing key reads as an empty string, not null.
                Assert.Equal("", IniHelper.GetConfigValue("Window", "Depth", name));
                // This reads the shipped configuration through the class's section and key
                // constants, with no file name passed.
                Assert.Equal("AutoUpdateCopy", IniHelper.GetIniConfigValue(IniHelper.INI_SECTION_AUTOUPDATECOPY_NAME, IniHelper.INI_KEY_UPDATE_COPY_EXE));
            }
            finally
            {
                File.Delete(Path.Combine(Base, name));
            }
        }

        [Fact]
        public void MultiLang_FallsBackFromAnIllegalLanguage_AndSwitchesTheTexts()
        {
            try
            {
                IniHelper.WriteToIni("UserSettings", "Language", "xx-XX", "UserSettings.ini");
                // Even with the UI culture set to en-GB, the illegal code falls back to en-US, and
                // that value is written back to UserSettings.ini.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-GB");

                MultiLangUtil.Initliaze();
                Assert.Equal("en-US", MultiLangUtil.GetCurrentLanguage());
                Assert.Equal("en-US", IniHelper.GetConfigValue("UserSettings", "Language", "UserSettings.ini"));
                Assert.Equal("Yes", MultiLangUtil.GetContent("MessageBoxButton_Yes"));

                MultiLangUtil.SwitchLanguage("zh-CN");
                Assert.Equal("是", MultiLangUtil.GetContent("MessageBoxButton_Yes"));

                // A bare "zh" resolves to zh-CN, and an unknown text key yields an empty string.
                MultiLangUtil.SwitchLanguage("zh");
                Assert.Equal("zh-CN", MultiLangUtil.GetCurrentLanguage());
                Assert.Equal("", MultiLangUtil.GetContent("NoSuchKey"));
            }
            finally
            {
                MultiLangUtil.SwitchLanguage("en-US");
            }
        }

        [Fact]
        public void MessageBox_YesNo_ClosedByYes_RecordsYes()
        {
            string text = null;
            // The callback receives the VALROVEXMessageBox form. It records the title and the
            // label texts, then clicks the one button in the panel whose DialogResult is Yes.
            Ui.WhenShown<VALROVEXMessageBox>(f =>
            {
                text = f.Text + "|" + string.Join(",", f.Controls.OfType<Label>().Select(l => l.Text));
                f.Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.Yes).PerformClick();
            });

            MultiLangUtil.SwitchLanguage("en-US");
            MultiLangUtil.ShowMessageBox("Message_Install_New_Version", "MessageBox_Header_Title_Autoupdate", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            // The result is read from a static property, and the texts are the en-US entries for
            // the two keys.
            Assert.Equal(DialogResult.Yes, VALROVEXMessageBox.MessageBoxDialogResult);
            Assert.Equal("Update|A new version is available. Install it now?", text);
        }
    }
}
