using JaltaVan.WidgetManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using JaltaVan.Utility;

namespace JaltaVan.WidgetManager
{
    public static class WidgetDownloader
    {
        private static readonly string systemBakJsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemBak.json");
        /// <summary>
        /// Guards SaveToLocal's delete-and-write of manifest files.
        /// </summary>
        private static object ThreadLock = new object();

        /// <summary>
        /// Download Software packages from the remote Server
        /// </summary>
        /// <param name="serverUrl">Server host</param>
        public static void DownloadManager(string serverUrl = null)
        {
            try
            {
                var m_strServerUri = serverUrl ?? ConfigFactory.GetServerUrl();
                LogHelper.Info("DownloadManager(): serverUrl " + m_strServerUri);
                var tempFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp\\www\\");
                if (Directory.Exists(tempFolderPath))
                {
                    Directory.Delete(tempFolderPath, true);
                }

                // Init returns null on any failure; iterating its Keys then throws, so the failure
                // reaches the catch below and is rethrown as the generic autoupdate exception.
                Dictionary<string, List<ResourceMetadata>> dictionaryJsonList = Init(m_strServerUri);
                List<string> downloadUrl = new List<string>();
                //To store all the files need to be updated
                foreach (var key in dictionaryJsonList.Keys)
                {
                    foreach (var resource in dictionaryJsonList[key])
                    {
                        foreach (var file in resource.files)
                        {
                            // Each files entry is appended to the server URL unchanged, so entries
                            // must already be relative to that URL.
                            downloadUrl.Add(m_strServerUri + file);
                        }
                    }
                }
                if (dictionaryJsonList != null && dictionaryJsonList.Count > 0)
                {
                    DownloadFiles myDownLoadFile = new DownloadFiles(tempFolderPath, downloadUrl, 50);
                    myDownLoadFile.MutliDown();
                }
                MoveFiles(tempFolderPath, dictionaryJsonList);
            }
            catch (Exception ex)
            {
                LogHelper.Info("Exception in DownloadManager Method \n " + ex.StackTrace);
                // The original exception is kept as the inner exception for diagnosis.
                throw new Exception("Autoupdate Failed - Please contact your system administrator !",ex);
            }
        }

        /// <summary>
        /// Move files from temp to WWW folder
        /// </summary>
        /// <param name="tempfolderPath"></param>
        /// <param name="jsonList"></param>
        private static void MoveFiles(string tempfolderPath, Dictionary<string, List<ResourceMetadata>> jsonList)
        {
            try
            {
                foreach (var jsonName in jsonList.Keys)
                {
                    // Only manifests with changed entries are keys here. Those are moved to
                    // node_modules\<text before the first dot>\<name>; for example, "clock.json"
                    // goes to node_modules\clock\clock.json. Unchanged manifests stay at the temp
                    // root and are copied to the www root.
                    string innerJsonPath = tempfolderPath + jsonName;
                    if (File.Exists(innerJsonPath))
                    {
                        string tempFolderNodePath = tempfolderPath + "node_modules\\" + jsonName.Split('.')[0] + "\\" + jsonName;
                        // File.Move does not create the target folder, so it must already exist
                        // from the downloaded files, or this throws and the update fails.
                        File.Move(innerJsonPath, tempFolderNodePath);
                    }
                }

                string sourcePath = tempfolderPath;
                string destPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www\\");
                foreach (string dirPath in Directory.GetDirectories(sourcePath, "*",
                    SearchOption.AllDirectories))
                    Directory.CreateDirectory(dirPath.Replace(sourcePath, destPath));

                //Copy all files.
                foreach (string newPath in Directory.GetFiles(sourcePath, "*.*",
                    SearchOption.AllDirectories))
                    File.Copy(newPath, newPath.Replace(sourcePath, destPath), true);

                // A failure to remove the temp folder is only logged, so it cannot fail an update
                // whose files were already copied.
                try
                {
                    LogHelper.Info("MoveFiles() : Deleting - " + sourcePath);
                    if (Directory.Exists(sourcePath))
                    {
                        Directory.Delete(sourcePath, true);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Info("MoveFiles() : Error in deleting www folder inside temp folder - " + ex.ToString() + "\n" + ex.StackTrace);
                }
            }
            catch (Exception exceptionMF)
            {
                LogHelper.Info("MoveFiles() : Error in Moving files from temp to www folder - " + exceptionMF.ToString() + "\n" + exceptionMF.StackTrace);
                // Rethrown so DownloadManager reports the move failure as a failed update.
                throw;
            }
        }

        /// <summary>
        /// The argument is read as a local file when such a file exists, and is otherwise fetched
        /// as a URL. Content is decoded as UTF-8 and trimmed, and any failure is logged and returns
        /// null instead of throwing.
        /// </summary>
        public static string LoadJson(string url)
        {
            try
            {
                LogHelper.Info("Fetch remote file: " + url);
                string jsonData = "";
                if (File.Exists(url))
                {
                    StreamReader sr = new StreamReader(url, System.Text.Encoding.UTF8);
                    jsonData = sr.ReadToEnd().Trim();
                    sr.Dispose();
                    sr.Close();
                }
                else
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.KeepAlive = false;
                    request.PreAuthenticate = true;
                    using (WebResponse response = request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        jsonData = reader.ReadToEnd().Trim();
                    }
                }

                return jsonData;
            }
            catch (Exception ex)
            {
                LogHelper.Info("LoadJson(string url) Method throw Exception: " + ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Read config json with ResourceMetadata struct 
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static Dictionary<string, List<ResourceMetadata>> Init(string serverUrl, bool IsOnlyWidgetUpdateChecking = false)
        {
            try
            {
                string localResourceConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalResourceConfig.xml");
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading the XML does not fetch external resources such as
                // DTDs.
                doc.XmlResolver = null;
                using (Stream stream = File.OpenRead(localResourceConfigPath))
                {
                    doc.Load(stream);
                }

                //Get all JSon configs 
                string[] jsonpath = doc.SelectSingleNode("LocalResourceManager").SelectSingleNode("jsonPath").InnerText.Split(',');

                Dictionary<string, List<ResourceMetadata>> downChangedList = new Dictionary<string, List<ResourceMetadata>>(); //group

                foreach (var strJsonpath in jsonpath)
                {
                    if (strJsonpath == null || strJsonpath.Length == 0)
                    {
                        continue;
                    }
                    var url = serverUrl + strJsonpath;
                    // The key is the text after the last slash; for example, "apps/clock.json"
                    // gives "clock.json".
                    var jsonName = strJsonpath.Substring(strJsonpath.LastIndexOf("/") + 1);
                    var jsonList = JsonConvert.DeserializeObject<List<ResourceMetadata>>(LoadJson(url));

                    //Path to save server json list to local root 
                    var root = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www\\");
                    if (!Directory.Exists(root))
                    {
                        Directory.CreateDirectory(root);
                    }

                    // The local manifest is looked up under www with the full relative path, while
                    // the temp copy is saved under temp\www with only the file name.
                    var localJsonPath = root + strJsonpath;

                    List<ResourceMetadata> localJsonList = null;
                    List<ResourceMetadata> changedList = null;
                    //Read local file
                    if (System.IO.File.Exists(localJsonPath))
                    {
                        localJsonList = JsonConvert.DeserializeObject<List<ResourceMetadata>>(LoadJson(localJsonPath));
                        changedList = CompareDownLoadFiles(jsonList, localJsonList);
                    }
                    else
                    {
                        // Without a local manifest, every server entry counts as changed.
                        changedList = jsonList;
                    }

                    // A check-only call writes nothing, so IsWidgetUpdateRequired leaves temp\www
                    // untouched.
                    if(false == IsOnlyWidgetUpdateChecking)
                    {
                        var tempPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp\\www\\");
                        //Save server list to temp root
                        SaveToLocal(jsonList, jsonName, tempPath);
                    }

                    //Creating the dictionary with only the required files to be downloaded
                    if (changedList != null && changedList.Count > 0)
                    {
                        downChangedList.Add(jsonName, changedList);
                    }
                }
                return downChangedList;
            }
            catch (Exception ex)
            {
                LogHelper.Info("Init(string serverUrl) Method thows exception !" + ex.StackTrace + ex.ToString());
                return null;
            }
        }

        public static bool IsWidgetUpdateRequired()
        {
            string serverUrl = ConfigFactory.GetServerUrl();
            Dictionary<string, List<ResourceMetadata>> dictionaryJsonList = Init(serverUrl, true);
            if (dictionaryJsonList == null)
            {
                return false;
            }
            // Only file entries are counted, so a changed resource whose files list is empty does
            // not by itself require an update.
            List<string> downloadUrl = new List<string>();
            //To store all the files need to be updated
            foreach (var key in dictionaryJsonList.Keys)
            {
                foreach (var resource in dictionaryJsonList[key])
                {
                    foreach (var file in resource.files)
                    {
                        downloadUrl.Add(serverUrl + file);
                        LogHelper.Info("Widget need to update name:" + file);
                    }
                }
            }
            LogHelper.Info("Widget need to update number:" + downloadUrl.Count);
            if (downloadUrl.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Save Resource to local 
        /// </summary>
        private static void SaveToLocal(List<ResourceMetadata> jsonList, string filename, string path = null)
        {
            //Lock the thread used by the download process
            lock (ThreadLock)
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (File.Exists(Path.Combine(path, filename)))
                {
                    File.Delete(Path.Combine(path, filename));
                }

                // The list is reserialized as JSON and written as UTF-8 bytes, replacing any file
                // of the same name deleted above.
                FileStream fs = new FileStream(Path.Combine(path, filename), FileMode.Create);
                string output = JsonConvert.SerializeObject(jsonList);
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(output);
                fs.Write(buffer, 0, buffer.Length);
                fs.Flush();
                fs.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Compare the remote Json list with the local Json list
        /// </summary>
        /// <param name="remoteJsonList"></param>
        /// <param name="localJsonList"></param>
        /// <returns></returns>
        private static List<ResourceMetadata> CompareDownLoadFiles(List<ResourceMetadata> remoteJsonList, List<ResourceMetadata> localJsonList)
        {
            var finalFilesToDownload = new List<ResourceMetadata>();
            var localFileNames = new List<string>();
            try
            {
                if (localJsonList != null)
                {
                    foreach (var file in localJsonList)
                    {
                        if (file != null)
                        {
                            localFileNames.Add(file.name);
                        }
                    }
                }

                foreach (var remoteFile in remoteJsonList)
                {
                    if (remoteFile != null)
                    {
                        var remoteFileName = remoteFile.name;
                        ResourceMetadata downloadFile = null;
                        if (localFileNames.Contains(remoteFileName))
                        {
                            //If already available in localList. Then check Version
                            foreach (var localFile in localJsonList)
                            {
                                if (localFile != null && localFile.name == remoteFileName)
                                {
                                    var localVersion = GetVersionString(localFile.version);
                                    var remoteVersion = GetVersionString(remoteFile.version);
                                    if (localVersion == remoteVersion)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        downloadFile = remoteFile;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //If files are not available in local
                            downloadFile = remoteFile;
                        }
                        if (downloadFile != null)
                        {
                            finalFilesToDownload.Add(downloadFile);
                        }
                    }
                }
                return finalFilesToDownload;
            }
            catch (Exception ex)
            {
                // Returns null instead of a partial list; Init treats that as no changes.
                LogHelper.Info("Exception thrown by CompareDownLoadFiles() method : " + ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Keeps only digits and dots, and null becomes empty. For example, "1.0-beta2" becomes
        /// "1.02", so versions compare as filtered strings rather than numerically.
        /// </summary>
        private static string GetVersionString(string input)
        {
            string include = ".";
            input = input ?? "";
            StringBuilder sb = new StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                if (char.IsDigit(input[i]) || include.Contains(input[i]))
                    sb.Append(input[i]);
            }
            return sb.ToString();
        }
    }
}
