/*
 * Tests the start-page rebuild and the widget list sync against files under StandIns.Base. The
 * first test runs ShellEntry with "true" twice, first on a page marked modify=false and then on
 * one marked modify=true. It checks that only the marked page gets its css and js blocks rebuilt
 * from widgets.json and its mark reset. The second test serves a widget list from a local
 * FileServer and compares its versions with the saved list. The third test redirects the resource
 * folder to a fresh temp directory through an environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaltaVan.Utility;
using JaltaVan.WidgetManager;
using Newtonsoft.Json;
using Xunit;

namespace JaltaVan.Tests
{
    public class PageTests
    {
        private readonly string Base = StandIns.Base;

        [Fact]
        public void ModifyIndex_RebuildsTheCssAndJsBlocks_OnlyForAMarkedPageWhenChecking()
        {
            Directory.CreateDirectory(Path.Combine(Base, "www/node_modules/widgets"));
            File.WriteAllText(Path.Combine(Base, "www/node_modules/widgets/widgets.json"), UpdateTests.WidgetList("1.0.1"));
            string index = Path.Combine(Base, "www/index.html");
            string page = "<head><meta modify=\"true\">\n<!-- css start--><link href=\"old.css\"><!-- css end-->\n<!-- js start--><!-- js end--></head>";

            File.WriteAllText(index, page.Replace("modify=\"true\"", "modify=\"false\""));
            ShellEntry.Run("true");
            // The unmarked page must come back unchanged character for character.
            Assert.Equal(page.Replace("modify=\"true\"", "modify=\"false\""), File.ReadAllText(index));

            File.WriteAllText(index, page);
            ShellEntry.Run("true");
            string rebuilt = File.ReadAllText(index);
            Assert.Contains("<meta modify=\"false\">", rebuilt);
            Assert.DoesNotContain("old.css", rebuilt);
            // The rebuilt css block starts with a marker naming the widget list and then links the
            // stylesheet under the widgets folder; the old link is gone.
            Assert.Contains("<!-- css start-->\n<!-- /node_modules/widgets/widgets.json css start-->\n<link href=\"/node_modules/widgets/app.css\" rel=\"stylesheet\">\n", rebuilt);
            Assert.Contains("<script src=\"/node_modules/widgets/app.js\"></script>\n", rebuilt);
        }

        [Fact]
        public void RenderIndexInit_ReturnsOnlyNewOrNewerResources_AndSavesTheWholeList()
        {
            using (var server = new FileServer())
            {
                // Remote versions carry a v prefix and the local ones do not. The comparison must
                // ignore that prefix: v1.0 matches 1.0, and v1.2 counts as newer than 1.1.
                server.Put("/node_modules/widgets/widgets.json", JsonConvert.SerializeObject(new[]
                {
                    new LocalResource { name = "same", version = "v1.0", files = new List<string>() },
                    new LocalResource { name = "newer", version = "v1.2", files = new List<string>() },
                    new LocalResource { name = "added", version = "v1.0", files = new List<string>() },
                }));
                File.WriteAllText(Path.Combine(Base, "widgets.json"), JsonConvert.SerializeObject(new[]
                {
                    new LocalResource { name = "same", version = "1.0", files = new List<string>() },
                    new LocalResource { name = "newer", version = "1.1", files = new List<string>() },
                }));

                var changed = RenderIndex.Init(server.Url);

                // Only new or newer entries come back, keyed by the list's file name and in the
                // remote order.
                Assert.Equal(new[] { "newer", "added" }, changed["widgets.json"].ConvertAll(r => r.name));
                var saved = JsonConvert.DeserializeObject<List<LocalResource>>(File.ReadAllText(Path.Combine(Base, "widgets.json")));
                // The saved list holds every remote entry, including the unchanged one.
                Assert.Equal(new[] { "same", "newer", "added" }, saved.ConvertAll(r => r.name));
            }
        }

        [Fact]
        public void RenderAndSave_WritesTheShellPageIntoTheResourceFolder()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "page" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("JaltaVan.LocalFileResourceProvider.dir", dir);
            try
            {
                string page = RenderIndex.RenderAndSave();

                Assert.Equal(Path.Combine(dir, "index.html"), page.Replace('\\', '/'));
                Assert.Equal("<!DOCTYPE html><html lang = 'en' xmlns = 'http://www.w3.org/1999/xhtml'><head><meta charset = 'utf - 8' /><title ></title></head><body ></body></html>",
                    File.ReadAllText(Path.Combine(dir, "index.html")));
            }
            finally
            {
                // The variable is cleared in finally so that it cannot leak into later tests.
                Environment.SetEnvironmentVariable("JaltaVan.LocalFileResourceProvider.dir", null);
                Directory.Delete(dir, true);
            }
        }
    }
}
