/*
 * Keeps local copies of remote resource lists in step with a server and writes a bootstrap HTML
 * page. Init reads a comma-separated list of JSON paths from LocalResourceConfig.xml and fetches
 * each list from serverUrl plus the path. It compares each list with the same-named file in the
 * base directory by entry name and version. When anything differs it saves the remote list locally
 * and returns the changed entries keyed by file name. LoadJson reads either a local file or a URL.
 * RenderAndSave writes index.html into the directory named by the resource-root environment
 * variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using Newtonsoft.Json;

namespace JaltaVan.Utility
{
    public class RenderIndex
    {
        public static string RenderAndSave()
        {
            string target = Environment.GetEnvironmentVariable(EncryptedLocalFileResourceProvider.PARAM_RESOURCE_ROOT_NAME);
            // The URL list comes from deserialising this string; an empty string gives null, taken
            // as no entries, so the loop adds nothing and the page has only the head and body shell.
            List<string> urls = JsonConvert.DeserializeObject<List<string>>("") ?? new List<string>();
            StringBuilder strBuilder = new StringBuilder();

            // These strings contain no braces, so AppendFormat behaves like Append.
            strBuilder.AppendFormat("<!DOCTYPE html>");
            strBuilder.AppendFormat("<html lang = 'en' xmlns = 'http://www.w3.org/1999/xhtml'>");
            strBuilder.AppendFormat("<head>");
            strBuilder.AppendFormat("<meta charset = 'utf - 8' />");
            strBuilder.AppendFormat("<title ></title>");

            foreach (string item in urls)
            {
                Uri uri = new Uri(item);
                string realpath = uri.LocalPath.Replace(@"\", @"/");
                // Any path containing ".css" anywhere becomes a stylesheet link. Every other path,
                // whatever its extension, becomes a script tag.
                if (realpath.IndexOf(".css") == -1)
                {
                    strBuilder.AppendFormat("<script type='text/javascript' src='.{0}'> </script>", realpath);
                }
                else
                {
                    strBuilder.AppendFormat("<link href='.{0}'  rel='stylesheet'>", realpath);
                }
            }
            strBuilder.AppendFormat("</head>");
            strBuilder.AppendFormat("<body ></body>");
            strBuilder.AppendFormat("</html>");

            // FileMode.Create overwrites an existing index.html.
            FileStream fs = new FileStream(target + @"\index.html", FileMode.Create);
            byte[] data = System.Text.Encoding.UTF8.GetBytes(strBuilder.ToString());
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
            return target + @"\index.html";
        }

        /// <summary>
        /// A string that names an existing local file is read from disk; anything else is fetched
        /// as a URL. Both are read as UTF-8 and trimmed.
        /// </summary>
        public static string LoadJson(String url)
        {
            // Appends another validation callback on every call, before any HTTPS fetch.
            Util.SetCertificatePolicy();

            LogHelper.Info("Fetch remote file: " + url);

            string content = "";
            // Init relies on this branch to read its saved local copy, and on the other branch to
            // fetch the remote list.
            if (File.Exists(url))
            {
                var file = new StreamReader(url, Encoding.UTF8);

                content = file.ReadToEnd().Trim();
                file.Dispose();
                file.Close();
            }
            else
            {
                var webRequest = WebRequest.Create(url);
                webRequest.PreAuthenticate = true;
                using (var response = webRequest.GetResponse())
                using (var remoteFile = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    content = remoteFile.ReadToEnd().Trim();
                }
            }
            return content;
        }

        public static Dictionary<string, List<LocalResource>> Init(string serverUrl)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs in the config file are not fetched.
            doc.XmlResolver = null;

            using (Stream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"LocalResourceConfig.xml")))
            {
                doc.Load(stream);
            }

            // If the root or jsonPath element is missing, SelectSingleNode returns null and the
            // next member access throws, and nothing here catches it.
            XmlNode resourceManager = doc.SelectSingleNode("LocalResourceManager");
            XmlNode node = resourceManager.SelectSingleNode("jsonPath");

            // No trimming is done. "a/x.json,,b/y.json" gives three parts, the empty one is
            // skipped, and a part with a leading space keeps it.
            string[] jsonPaths = node.InnerText.Split(',');

            Dictionary<string, List<LocalResource>> changedLists = new Dictionary<string, List<LocalResource>>();
            foreach (string jsonpath in jsonPaths)
            {
                if (jsonpath == null || jsonpath.Length == 0)
                {
                    continue;
                }

                // "a/x.json" gives "x.json", and a path with no slash is kept whole. Two paths
                // with the same file name share one local file, and the second Add throws
                // ArgumentException.
                string filename = jsonpath.Substring(jsonpath.LastIndexOf("/") + 1);

                try
                {
                    List<LocalResource> remoteJson = JsonConvert.DeserializeObject<List<LocalResource>>(LoadJson(serverUrl + jsonpath));

                    string jsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory ,filename);
                    List<LocalResource> needToDownload = null;
                    if (File.Exists(jsonPath))
                    {
                        List<LocalResource> localJson = JsonConvert.DeserializeObject<List<LocalResource>>(LoadJson(jsonPath));
                        needToDownload = CompareDownLoadFiles(remoteJson, localJson);
                    }
                    else
                    {
                        needToDownload = remoteJson;
                    }

                    // The local list is overwritten with the full remote list, so the next run
                    // compares against every entry.
                    if (needToDownload != null && needToDownload.Count > 0)
                    {
                        SaveToLocal(remoteJson, filename);
                        changedLists.Add(filename, needToDownload);
                    }
                }
                catch (WebException ex)
                {
                    LogHelper.Error(ex);
                }
            }
            return changedLists;
        }

        /// <summary>
        /// FileMode.Create replaces the old file, and GetBytes writes UTF-8 without a byte-order
        /// mark.
        /// </summary>
        private static void SaveToLocal(List<LocalResource> jsonList, string filename)
        {
            string jsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename);
            FileStream fs = new FileStream(jsonPath, FileMode.Create);
            string jsonContent = JsonConvert.SerializeObject(jsonList);
            byte[] data = System.Text.Encoding.UTF8.GetBytes(jsonContent);

            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// Selects a remote entry when its name is absent locally or its version is strictly
        /// higher. Example: local "1.2" and remote "1.10" compare as 10 &gt; 2, so the entry is
        /// downloaded. Equal or lower versions and null entries are left out.
        /// </summary>
        private static List<LocalResource> CompareDownLoadFiles(List<LocalResource> remoteJsonList, List<LocalResource> localJsonList)
        {
            List<LocalResource> needToDownload = new List<LocalResource>();

            List<string> localnames = new List<string>();
            if (localJsonList != null)
            {
                foreach (LocalResource local in localJsonList)
                {
                    if (local != null)
                    {
                        localnames.Add(local.name);
                    }
                }
            }

            foreach (LocalResource remote in remoteJsonList)
            {
                if (remote == null)
                {
                    continue;
                }
                string name = remote.name;
                LocalResource contrast = null;
                if (localnames.Contains(name))
                {
                    // With duplicate local names, the first match decides.
                    foreach (LocalResource local in localJsonList)
                    {
                        if (local != null && local.name == name)
                        {
                            string tempLocal = GetVersionString(local.version);
                            string tempRemote = GetVersionString(remote.version);
                            // Version needs at least major.minor, so "v3" reduced to "3", or an
                            // empty string, throws ArgumentException.
                            Version localVer = new Version(tempLocal);

                            if (new Version(tempRemote) > localVer)
                            {
                                contrast = remote;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    contrast = remote;
                }
                if (contrast != null)
                {
                    needToDownload.Add(contrast);
                }
            }
            return needToDownload;
        }

        /// <summary>
        /// Keeps only digits and dots: "v1.2.3-beta" gives "1.2.3". A null input throws.
        /// </summary>
        private static string GetVersionString(string input)
        {
            string validChar = ".";
            var sb = new StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                if (Char.IsDigit(input[i]) || validChar.Contains(input[i]))
                {
                    sb.Append(input[i]);
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Field names match the JSON properties. files is carried through serialisation but is not
    /// used in the comparison.
    /// </summary>
    public class LocalResource
    {
        public string name;
        public string version;
        public List<string> files;
    }
}
