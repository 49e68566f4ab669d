/*
 * FileServer serves files from a new temporary folder over HttpListener on a free loopback port
 * and logs every requested path; tests Put files, make requests, and Dispose it. StandIns prepends
 * Base/system32 to PATH, sets SystemRoot to Base, and exports the log path in JALTAVAN_STUB_LOG.
 * Its static constructor runs on first use, so simply reading StandIns.Base sets up the
 * environment. Clear and WaitFor bracket a call: the log is cleared, the code under test starts a
 * program, and WaitFor polls for that program's line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace JaltaVan.Tests
{
    /// <summary>
    /// A file server on 127.0.0.1 for the update and resource files, started and stopped by a test.
    /// </summary>
    internal sealed class FileServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Each server gets its own GUID-named folder, created when the field is initialized, so
        /// servers do not share files.
        /// </summary>
        public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "server" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Filled by the serving thread under a lock on the list itself.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        public readonly string Url = "http://127.0.0.1:" + FreePort();

        public FileServer()
        {
            // HttpListener prefixes must end with a slash.
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // A background thread, so a server that was not disposed does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Binding port 0 lets the OS choose a free loopback port, which is read and released
            // at once.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// path begins with a slash and is appended to Root as text, e.g.
        /// "/update/AutoUpdateConfig.xml"; any missing folders are created first.
        /// </summary>
        public void Put(string path, string text)
        {
            string file = Root + path;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends the loop and the
                // thread.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath;
                lock (Requests) Requests.Add(path);
                // Request paths map straight onto Root, so a file Put at a path is served at the
                // same URL path; anything else gets a 404 with an empty body.
                string file = Root + path;
                if (File.Exists(file))
                {
                    byte[] data = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // The listener is closed first, so the serving thread stops before its folder is
            // deleted.
            listener.Close();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// What a run sets for the stand-ins: taskkill.exe and Explorer.exe on the PATH, SystemRoot with
    /// its system32 folder, and the file where the stand-ins record what they were asked.
    /// </summary>
    internal static class StandIns
    {
        public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// One log per test process, named with a GUID.
        /// </summary>
        public static readonly string Log = Path.Combine(Path.GetTempPath(), "stubs" + Guid.NewGuid().ToString("N") + ".log");

        static StandIns()
        {
            // Base/system32 is searched before the rest of PATH, so programs placed there start
            // instead of the system ones.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Base, "system32") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("SystemRoot", Base);
            Environment.SetEnvironmentVariable("JALTAVAN_STUB_LOG", Log);
        }

        public static void Clear()
        {
            // Deleting the log drops earlier records, so WaitFor cannot match a previous call.
            File.Delete(Log);
        }

        /// <summary>
        /// Waits for the stand-in's record of its call: "name|working directory|arguments".
        /// </summary>
        public static string[] WaitFor(string program)
        {
            // Polls up to 100 times, 100 ms apart, about ten seconds in all, and returns null on
            // timeout. The latest matching line wins, split at each pipe into name, working
            // directory, arguments and any further fields.
            for (int i = 0; i < 100; i++)
            {
                var line = File.Exists(Log) ? File.ReadAllLines(Log).LastOrDefault(l => l.StartsWith(program + "|")) : null;
                if (line != null)
                    return line.Split('|');
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
