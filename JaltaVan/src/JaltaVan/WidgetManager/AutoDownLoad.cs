/*
 * Downloads lists of remote files into a local folder tree that mirrors each URL's path, and
 * rewrites a local index page so its stylesheet and script tags match the files listed in JSON
 * manifests. DownloadFiles fetches in parallel, at most two at a time, retrying each file once and
 * turning a second failure into an exception for the caller. IndexHelper reads
 * LocalResourceConfig.xml and uses ConfigFactory.selectSystemBak to locate the index page, so an
 * environment must be active first; its errors are logged, not thrown.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using JaltaVan;
using JaltaVan.Utility;
using log4net;
using JaltaVan.WidgetManager;
using System.Threading.Tasks;
using System.Threading;
using System.Text.RegularExpressions;

namespace JaltaVan.WidgetManager
{
    /// <summary>
    /// One manifest entry; only files is read here, filtered by .css and .js endings.
    /// </summary>
    public class ResourceMetadata
    {
        public string name;
        public string version;
        public List<string> files;
    }


    public class DownloadFiles
    {
        private string _downloadPath;
        private List<string> _downloadFiles;
        private int _filesNum = 5;
        private int _maxThreadNum;
        private static object _SyncLockObject = new object();
        public DownloadFiles(string downloadPath, List<string> downloadFiles, int filesNums = 50)
        {
            this._downloadPath = downloadPath;
            this._downloadFiles = downloadFiles;
            _filesNum = filesNums;
        }


        public void MutliDown()
        {
            ParallelOptions po = new ParallelOptions();
            CancellationTokenSource cts = new CancellationTokenSource();
            po.CancellationToken = cts.Token;
            po.MaxDegreeOfParallelism = 2;
            try
            {
                Parallel.For(0, this._downloadFiles.Count, po, (i, loopState) =>
                {
                    // Skips work once another iteration has failed and the loop is winding down.
                    if (loopState.ShouldExitCurrentIteration)
                    {
                        return;
                    }
                    using (WebClient client = new WebClient())
                    {
                        String fileName = this._downloadFiles[i].Substring(this._downloadFiles[i].LastIndexOf("/") + 1);
                        Uri uri = new Uri(this._downloadFiles[i]);
                        String[] splitString = uri.AbsolutePath.Replace("//", "\\").Replace("/", "\\").Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                        String currentFilePath = "";
                        for (int index = 0; index < splitString.Length; index++)
                        {
                            if (index + 1 != splitString.Length)
                            {
                                currentFilePath += "\\" + splitString[index];
                            }
                        }
                        if (!System.IO.File.Exists(this._downloadPath + currentFilePath))
                        {
                            try
                            {
                                // Creating a folder that already exists does nothing; a failure
                                // here is ignored and would surface as a download error instead.
                                Directory.CreateDirectory(this._downloadPath + currentFilePath);
                            }
                            catch
                            {

                            }

                        }
                        string localFilePath = this._downloadPath + currentFilePath + "\\" + fileName;
                        LogHelper.Info("Download " + this._downloadFiles[i] + " start ...");
                        try
                        {
                            // One retry follows a failed download; a second failure throws with
                            // the URL, which ends the parallel loop.
                            client.DownloadFile(uri, localFilePath);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex.Message);
                            LogHelper.Info("Retry to download " + this._downloadFiles[i] + " start ...");
                            try
                            {
                                client.DownloadFile(uri, localFilePath);
                            }
                            catch (Exception ex2)
                            {
                                LogHelper.Error(ex2.Message);
                                throw new Exception("Widget download fail :" + this._downloadFiles[i]);
                            }
                        }


                        LogHelper.Info("Download resource " + this._downloadFiles[i] + " OK!");
                    }
                });
            }
            catch (AggregateException ae)
            {
                // Parallel.For wraps iteration failures in an AggregateException; only the first
                // inner exception is logged and passed on, so callers see the URL message
                // directly.
                LogHelper.Error(ae.InnerException.Message);
                throw ae.InnerException;
            }
        }
    }

    public class IndexHelper
    {
        /// <summary>
        /// Folder of the entry executable, used as the root for the resource path from the XML
        /// config.
        /// </summary>
        public static string appPath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
        public static readonly string systemBakJsonPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemBak.json");

        /// <summary>
        /// With CheckModifed true the page is rewritten only if it still carries &lt;meta
        /// modify="true"&gt;, and returning early leaves it untouched; otherwise it is always
        /// regenerated.
        /// </summary>
        public static void modifyIndexWithLocalResource(bool CheckModifed = false)
        {

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                using (Stream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalResourceConfig.xml")))
                {
                    xmlDoc.Load(stream);
                }
                // The XML needs a LocalResourceManager root with path and a comma-separated
                // jsonPath; a missing node throws and ends in the log below.
                string resourcePath = xmlDoc.SelectSingleNode("LocalResourceManager").SelectSingleNode("path").InnerText;
                string[] jsonPath = xmlDoc.SelectSingleNode("LocalResourceManager").SelectSingleNode("jsonPath").InnerText.Split(new char[] { ','}, StringSplitOptions.RemoveEmptyEntries);
                SystemBak sb = ConfigFactory.selectSystemBak;
                string indexPath = string.Format("{0}\\{1}{2}", appPath, resourcePath, sb.path.Replace("/", "\\"));
                string index = "";
                using (StreamReader reader = new StreamReader(indexPath))
                {
                    index = reader.ReadToEnd();
                    if (CheckModifed == true && index.IndexOf("<meta modify=\"true\">") < 0)
                    {
                        return;
                    }
                    else
                    {
                        // Flipping the marker means a later call with CheckModifed true leaves the
                        // page alone until the marker is set back.
                        index = index.Replace("<meta modify=\"true\">", "<meta modify=\"false\">");
                        string cssHtml = "";
                        string jsHtml = "";
                        foreach (string path in jsonPath)
                        {
                            string jsonFilePath = string.Format("{0}\\{1}{2}", appPath, resourcePath, path.Replace("/", "\\"));
                            string cssStr = "";
                            string jsStr = "";
                            using (StreamReader jsonReader = new StreamReader(jsonFilePath))
                            {
                                List<ResourceMetadata> jsonList = JsonConvert.DeserializeObject<List<ResourceMetadata>>(jsonReader.ReadToEnd().Trim());
                                foreach (ResourceMetadata metadata in jsonList)
                                {
                                    // Manifest file order is kept; anything not ending in .css or
                                    // .js, such as a .txt entry, produces no tag.
                                    List<string> css = metadata.files.FindAll(f => f.EndsWith(".css"));
                                    List<string> js = metadata.files.FindAll(f => f.EndsWith(".js"));

                                    foreach (string fcss in css)
                                    {
                                        cssStr += string.Format("<link href=\"{0}\" rel=\"stylesheet\">\n", fcss);

                                    }
                                    foreach (string fjs in js)
                                    {
                                        jsStr += string.Format("<script src=\"{0}\"></script>\n", fjs);
                                    }
                                }
                            }
                            
                            // Each manifest's tags are wrapped in markers that include its path,
                            // which do not match the outer patterns below, so a rerun replaces the
                            // whole generated block.
                            cssHtml += string.Format("<!-- {0} css start-->\n{1}\n<!-- {0} css end-->\n", path, cssStr);
                            jsHtml += string.Format("<!-- {0} js start-->\n{1}\n<!-- {0} js end-->\n", path, jsStr);
                        }

                        // The lazy match spans from each css start marker to the nearest css end
                        // marker; if the page has no such pair nothing is inserted.
                        index = Regex.Replace(index, @"<!-- css start-->[\s\S]*?<!-- css end-->", string.Format("<!-- css start-->\n{0}\n<!-- css end-->", cssHtml));
                        index = Regex.Replace(index, @"<!-- js start-->[\s\S]*?<!-- js end-->", string.Format("<!-- js start-->\n{0}\n<!-- js end-->", jsHtml));
                    }

                }
                // Written only after the reader is disposed, since the file is still open for
                // reading inside the using block; WriteLine adds a trailing newline on each run.
                using (StreamWriter writer = new StreamWriter(indexPath, false))
                {
                    writer.WriteLine(index);
                }
            }
            catch (Exception err)
            {
                JaltaVan.Utility.LogHelper.Error("Modify Index Error: " + err.Message);
            }
        }


    }
}
