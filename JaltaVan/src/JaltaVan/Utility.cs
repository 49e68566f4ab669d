/*
 * Holds the backend environment entries read from SystemBak.json next to the executable, tracks
 * which entry is active, and picks the server address to use from it. The static constructor loads
 * the file once. ChangeEnv and SetSystemBackObj rewrite the whole file and update the shared state
 * in memory. GetServerUrl reads the active entry, so an entry must be selected before it is
 * called. Plain JSON and message classes, a dictionary merge extension and a force-kill helper sit
 * alongside.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using Newtonsoft.Json;
using System.IO;
using Fenrozo.Coding.Json.Serialization;

namespace JaltaVan
{
    public static class ConfigFactory
    {

        /// <summary>
        /// Resolved against the application base directory rather than the working directory, so
        /// the same file is found however the process is started.
        /// </summary>
        private static readonly string systemBakJsonPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemBak.json");
        private static List<SystemBak> systemBakJsonList = null;
        /// <summary>
        /// Points at one of the list's own objects, so later changes to its selected flag are seen
        /// here; null while no entry is selected.
        /// </summary>
        public static SystemBak selectSystemBak = null;

        /// <summary>
        /// The first entry with selected set becomes active; if none is set, selectSystemBak stays
        /// null. A missing or empty file gives an empty list.
        /// </summary>
        static ConfigFactory()
        {
            systemBakJsonList = GetSystemBackObj() ?? new List<SystemBak>();
            foreach (SystemBak sb in systemBakJsonList)
            {
                if (sb.selected)
                {
                    selectSystemBak = sb;
                    break;
                }
            }
        }
        public static List<SystemBak> SystemBakList
        {
            get { return systemBakJsonList; }
        }

        /// <summary>
        /// Serializes before opening the file, so a serialization error leaves the file untouched,
        /// and the cached list is replaced only after the write succeeds; selectSystemBak is not
        /// recomputed and may still point into the old list.
        /// </summary>
        public static void SetSystemBackObj(List<SystemBak> list)
        {
            String jsonString = JsonConvert.SerializeObject(list);
            StreamWriter sw = null;
            try
            {

                sw = new StreamWriter(systemBakJsonPath);
                sw.Write(jsonString);

            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }

            systemBakJsonList = list;
        }
        /// <summary>
        /// Clears every selected flag, then marks each entry whose lower-cased key equals env, so
        /// env must already be lower case to match; with several matches the last becomes active,
        /// with none selectSystemBak stays null, and the file is rewritten either way.
        /// </summary>
        public static void ChangeEnv(string env)
        {
            selectSystemBak = null;
            foreach (SystemBak sb in systemBakJsonList)
            {
                sb.selected = false;
                if (sb.key.ToLower() == env)
                {
                    sb.selected = true;
                    selectSystemBak = sb;
                }
            }
            String jsonString = JsonConvert.SerializeObject(systemBakJsonList);
            StreamWriter sw = null;
            try
            {

                sw = new StreamWriter(systemBakJsonPath);
                sw.Write(jsonString);

            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }
        /// <summary>
        /// Requires selectSystemBak to be set, since it is dereferenced without a check.
        /// </summary>
        public static string GetServerUrl()
        {
            if (!selectSystemBak.isinternet)
            {
                return selectSystemBak.domain;
            }
            else
            {
                // An internet entry with no addresses yields an empty string.
                if (selectSystemBak.internet.Count > 0)
                {

                    IP ip = selectSystemBak.internet[0];
                    // An address explicitly marked selected wins over any speed; FindIndex takes
                    // the first such one.
                    int selectIndex = selectSystemBak.internet.FindIndex(i => i.selected);
                    if (selectIndex >= 0)
                    {
                        ip = selectSystemBak.internet[selectIndex];
                    }
                    else
                    {
                        foreach (IP i in selectSystemBak.internet)
                        {
                            // Otherwise the lowest non-negative speed wins and any negative speed
                            // loses to a non-negative one: speeds -1, 300, 120 move the choice
                            // from the first entry to 300, then to 120; if all are negative the
                            // first entry is kept.
                            if ((i.speed >= 0 && i.speed < ip.speed)
                                  || (i.speed >= 0 && ip.speed < 0))
                            {
                                ip = i;
                            }
                        }
                    }
                    return ip.ip;

                }
                else
                {
                    return "";
                }
            }
        }

        private static List<SystemBak> GetSystemBackObj()
        {
            String info = "";
            if (File.Exists(systemBakJsonPath))
            {
                StreamReader reader = new StreamReader(systemBakJsonPath);
                info = reader.ReadToEnd();
                reader.Close();
                return JsonConvert.DeserializeObject<List<SystemBak>>(info);
            }
            else
            {
                return null;
            }
        }

        public static String MakeServerURI(String url, string baseAddress)
        {
            UriBuilder builder = new UriBuilder(baseAddress);
            builder.Path = url;

            return builder.Uri.ToString();
        }

    }


    /// <summary>
    /// Public field names are the JSON property names Json.NET reads and writes, so renaming one
    /// changes the file format.
    /// </summary>
    public class SystemBak
    {
        public String key, name, domain, defaultdomain;
        public Boolean selected;
        public String path;
        public String loginPage;
        public String downloadpath;
        public bool isinternet;
        public List<IP> internet;
    }

    public class IP
    {
        public String name;
        public String ip;
        public bool selected;
        public long speed;
        /// <summary>
        /// Left out of the JSON, so it is false again after every reload.
        /// </summary>
        [JsonIgnore]
        public bool tested = false;
    }

    public class ExcelAddinParameteres
    {

        public const string MainWindowsTag = "===JaltaVan Excel Native Window===";

        public const string ExcelWindowsTag = "===Excel Addin Native Window===";


        public const string MessageActionParameterDelimiter = "|";


    }



    /// <summary>
    /// String-only message shapes; RequestOrder and ResponseOrder have the same members,
    /// ResponseMarket lacks result.
    /// </summary>
    public class RequestOrder
    {

        public String ccyPair { set; get; }
        public String vltltyTp { set; get; }
        public String period { set; get; }
        public String bid { set; get; }
        public String ask { set; get; }
        public String result { set; get; }

    }

    public class ResponseOrder
    {

        public String ccyPair { set; get; }
        public String vltltyTp { set; get; }
        public String period { set; get; }
        public String bid { set; get; }
        public String ask { set; get; }
        public String result { set; get; }

    }

    public class ResponseMarket
    {

        public String ccyPair { set; get; }
        public String vltltyTp { set; get; }
        public String period { set; get; }
        public String bid { set; get; }
        public String ask { set; get; }
    }

    public class ProcessEventArgs : EventArgs
    {
        public int process;
        public ProcessEventArgs(int process)
        {
            this.process = process;
        }
    }


    public static class Extensions
    {
        /// <summary>
        /// Merges the dictionary with another dictionary.
        /// </summary>
        /// <param name="origin">The origin dictionary.</param>
        /// <param name="references">The dictionary to merge with this dictionary.</param>
        public static void Merge(this Dictionary<string, object> origin, Dictionary<string, object> references)
        {
            if (origin == null)
            {
                throw new ArgumentNullException("origin");
            }

            if (references == null)
            {
                throw new ArgumentNullException("references");
            }

            // Entries from references overwrite origin entries with the same key, and origin is
            // changed in place; both null checks run before any change.
            foreach (var reference in references)
            {
                origin[reference.Key] = reference.Value;
            }
        }
    }


    public static class ProcessHelper
    {

        public static void ExecuteTaskKill()
        {
            string currProcessName = Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>
        /// Starts taskkill with /f /im on name plus .exe and does not wait for it; quotes are
        /// stripped so the name stays inside one quoted argument, and null becomes an empty name.
        /// </summary>
        public static void ExecuteTaskKill(string name)
        {
            ProcessStartInfo info = new ProcessStartInfo
            {
                Arguments = string.Format("/f /im \"{0}.exe\"", (name ?? string.Empty).Replace("\"", string.Empty)),
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                WorkingDirectory = System.Environment.ExpandEnvironmentVariables("%SystemRoot%\\system32"),
                FileName = "taskkill.exe"
            };

            Process.Start(info);

        }
    }
}
