/*
 * Decides whether the application needs an update and starts the external updater process that
 * applies it. CheckUpdateStatus must run first: it loads the local config and the downloaded
 * server AutoUpdateConfig XML, compares their incremental versions, and fills selfUpdateAssemblies
 * with server start-up assemblies that differ locally. When the versions match, it asks
 * WidgetDownloader whether only widget resources changed. RunAutoUpdate then uses that state to
 * choose its path. Either it downloads the changed assemblies to a fresh temp folder and starts
 * the copy executable, or it starts the normal update executable. In both cases it raises
 * NofityShutdown and kills the main process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using JaltaVan.AutoUpdate.XmlModel;
using JaltaVan.Utility;
using JaltaVan.WidgetManager;
using log4net;

namespace JaltaVan.AutoUpdate
{
    public class AutoUpdateHelper
    {
        /// <summary>
        /// Both executable names are read from the INI configuration once, when the class is first
        /// used, with ".exe" appended to the configured value.
        /// </summary>
        private static string AUTO_UPDATE_EXE_NAME = IniHelper.GetIniConfigValue(IniHelper.INI_SECTION_AUTOUPDATE_NAME, IniHelper.INI_KEY_UPDATE_EXE) + ".exe";
        private static string AUTO_UPDATE_COPY_EXE_NAME = IniHelper.GetIniConfigValue(IniHelper.INI_SECTION_AUTOUPDATECOPY_NAME, IniHelper.INI_KEY_UPDATE_COPY_EXE) + ".exe";

        private const string AUTO_UPDATE_CONFIG_NAME = "AutoUpdateConfig.xml";

        private AutoUpdateConfig localConfig;
        private AutoUpdateConfig serverConfig;
        /// <summary>
        /// Raw bytes of the downloaded server config, kept beside the parsed serverConfig so
        /// SaveServerConfigToBaseDirectory writes exactly what the server sent; it is only set by
        /// CheckUpdateStatus.
        /// </summary>
        private byte[] serverConfigData;

        /// <summary>
        /// Set by CheckUpdateStatus when versions match but widget resources differ; it is only
        /// reported through IsOnlyWidgetUpdate and does not change which executable StartAutoUpdate
        /// launches.
        /// </summary>
        private bool onlyWidgetUpdate = false;

        /// <summary>
        /// Start-up assemblies to replace; a non-empty list selects the self-update path. It starts
        /// empty, so before CheckUpdateStatus has run, StartAutoUpdate takes the normal update
        /// path.
        /// </summary>
        private List<DependencyFile> selfUpdateAssemblies = new List<DependencyFile>();
        private ILog logger = LogManager.GetLogger(typeof(AutoUpdateHelper));

        /// <summary>
        /// Raised with null sender and arguments just before the main process is killed, giving
        /// subscribers a chance to shut down first.
        /// </summary>
        public static event EventHandler NofityShutdown;

        public void RunAutoUpdate(string[] args)
        {
            try
            {
                StartAutoUpdate(args);
            }
            finally
            {
                // Runs even when starting the updater throws; the exception still propagates after
                // the shell process is killed.
                KillShellProcess();
            }
        }

        /// <summary>
        /// Check local system vs server
        /// </summary>
        /// <returns></returns>
        public CheckUpdateResult CheckUpdateStatus()
        {
            LogHelper.Info("Check update start");
            CheckUpdateResult result = CheckUpdateResult.NoNeed;
            try
            {
                localConfig = LoadLocalConfig();
                serverConfig = LoadServerConfig();

                // Unsupport matches neither branch below, so it is returned as-is with
                // selfUpdateAssemblies unchanged.
                result = CheckVersionSupported();
                if (result == CheckUpdateResult.Need)
                {
                    //Exclude the assemblies whoes version not changed
                    var serverStartUpAssemblies = serverConfig.Dependency.assemblies.Where<DependencyFile>(a => a.IsStartUp).ToList();
                    var localStartUpAssemblies = localConfig.Dependency.assemblies.Where<DependencyFile>(a => a.IsStartUp).ToList();
                    // Keeps server start-up entries with no local start-up entry of the same name
                    // and version (both compared case-insensitively). For example, server A.dll
                    // 2.0 and B.dll 1.0 against local A.dll 1.0 and B.dll 1.0 leaves only A.dll.
                    selfUpdateAssemblies = serverStartUpAssemblies.Where<DependencyFile>(s =>
                    {
                        return !localStartUpAssemblies.Any<DependencyFile>(
                            l => s.FileName.Equals(l.FileName, StringComparison.OrdinalIgnoreCase) &&
                            s.Version.Equals(l.Version, StringComparison.OrdinalIgnoreCase));
                    }).ToList();
                }
                else if (result == CheckUpdateResult.NoNeed)
                {
                   
                    LogHelper.Info("Shell no need update, check widgetUpdate");
                    // A widget change turns the result into Need while selfUpdateAssemblies stays
                    // empty, so StartAutoUpdate will run the normal updater.
                    onlyWidgetUpdate = WidgetDownloader.IsWidgetUpdateRequired();
                    if (onlyWidgetUpdate)
                        result = CheckUpdateResult.Need;
                }
            }
            catch (WebException webEx)
            {
                logger.Error(String.Format("AutoUpdate checking failed(web exception) \r\n{0}\r\n{1}", webEx.Message, webEx.StackTrace));
                result = CheckUpdateResult.NetworkException;
            }
            catch (Exception ex)
            {
                result = CheckUpdateResult.Exception;
                logger.Error(String.Format("AutoUpdate checking failed \r\n{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
            LogHelper.Info("Check update result:" + result);
            return result;
        }

        private void StartAutoUpdate(string[] args)
        {
            if (selfUpdateAssemblies.Count > 0)
            {
                RunAutoupdateCopy();
            }
            else
            {
                // The fixed arguments "0 1" are followed by args[0]. An empty args array throws
                // here before the process starts, but RunAutoUpdate's finally still kills the
                // shell.
                var autoUpdateExePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AUTO_UPDATE_EXE_NAME);
                Process myProcess = new Process();
                myProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                myProcess.StartInfo.FileName = autoUpdateExePath;
                myProcess.StartInfo.Arguments = "0 1 " + args[0];
                logger.Info("Start nomal update:" + myProcess.StartInfo.FileName);
                logger.Info("Arguments is " + myProcess.StartInfo.Arguments);
                logger.Info("WorkingDirectory is " + myProcess.StartInfo.WorkingDirectory);
                myProcess.Start();
            }
        }

        /// <summary>
        /// Load XML config
        /// </summary>
        /// <returns></returns>
        private AutoUpdateConfig LoadLocalConfig()
        {
            return XMLConverter.Deserialize<AutoUpdateConfig>(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AUTO_UPDATE_CONFIG_NAME));
        }

        private AutoUpdateConfig LoadServerConfig()
        {
            var serverConfigUrl = GetServerConfigUrl();
            serverConfigData = PRIRIRIOWebClient.WebClientDownloadDataWithRetry(serverConfigUrl);

            return XMLConverter.Deserialize<AutoUpdateConfig>(serverConfigData);
        }

        public void SaveServerConfigToBaseDirectory()
        {
            var targetXml = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AUTO_UPDATE_CONFIG_NAME);
            LogHelper.Info("Save server config file:" + targetXml);
            // Call only after a successful CheckUpdateStatus, because serverConfigData is only
            // filled there.
            if (File.Exists(targetXml))
            {
                File.Delete(targetXml);
            }
            File.WriteAllBytes(targetXml, serverConfigData);
        }

        private string GetServerConfigUrl()
        {
            // The server URL is built by MakeServerURI from the local config's resource Uri, and
            // the config file name is appended after a slash.
            var serverUrl = PRIRIRIOWebClient.MakeServerURI(localConfig.AutoUpdateInfo.IncrementalResourceFile.Uri, ConfigFactory.GetServerUrl());
            return  serverUrl+ "/" + AUTO_UPDATE_CONFIG_NAME;
        }

        public bool IsSelfUpdateNeed
        {
            get { return selfUpdateAssemblies.Count > 0; }
        }

        public bool IsOnlyWidgetUpdate
        {
            get { return onlyWidgetUpdate; }
        }

        public AutoUpdateConfig LocalAutoUpdateConfig
        {
            get { return localConfig; }
        }

        public AutoUpdateConfig ServerAutoUpdateConfig
        {
            get { return serverConfig; }
        }

        private void DownloadStartUpAssemblies(string tempDirectory)
        {
            // Unlike GetServerConfigUrl, this joins the server URL and the local resource Uri by
            // plain concatenation.
            var downloadBaseUrl = ConfigFactory.GetServerUrl() + localConfig.AutoUpdateInfo.IncrementalResourceFile.Uri;
            downloadBaseUrl = downloadBaseUrl + "/";

            Directory.CreateDirectory(tempDirectory);
            foreach (var dependency in selfUpdateAssemblies)
            {
                var downloadUrl = downloadBaseUrl + dependency.FileName;
                // Each manifest-supplied file name is resolved inside tempDirectory, and any name
                // that would land outside it aborts the download with an exception.
                var targetFile = GetPathInsideDirectory(tempDirectory, dependency.FileName);
                logger.Info("Download " + targetFile + " from " + downloadUrl);
                PRIRIRIOWebClient.WebClientDownloadWithRetry(downloadUrl, targetFile);
            }
            LogHelper.Info("StartUpAssemblies count:" + selfUpdateAssemblies.Count);
        }

        private static string GetPathInsideDirectory(string baseDirectory, string fileName)
        {
            // The trailing separator matters. With base C:\Temp\X, the name "..\X2\a.dll" resolves
            // to C:\Temp\X2\a.dll. That path would pass a prefix check against C:\Temp\X, but it
            // fails against C:\Temp\X\.
            var basePath = System.IO.Path.GetFullPath(baseDirectory).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("File name points outside the update folder: " + fileName);
            }
            return fullPath;
        }

        private CheckUpdateResult CheckVersionSupported()
        {
            // VersionSupported is a comma-separated list matched as exact trimmed strings. For
            // example, "1.0, 1.1" yields ["1.0", "1.1"], so a local "1.1" is supported but "1.1.0"
            // is not.
            var supportedVersions = serverConfig.AutoUpdateInfo.Versions.VersionSupported
                .Split(',').Select(p => p.Trim()).ToList();
            var localVersion = localConfig.AutoUpdateInfo.VersionInfo.IncrementalVersion;
            var isSupportedVersion = supportedVersions.Contains(localVersion);
            logger.Info(String.Format("CheckVersionSupported localVersion:{0}, support: {1}",
                localVersion, serverConfig.AutoUpdateInfo.Versions.VersionSupported));

            // System.Version parsing throws on non-numeric text; CheckUpdateStatus turns that into
            // Exception. The unsupported test below is checked first, so an unlisted local version
            // is reported as Unsupport even when it equals the server version.
            bool notNeedUpdate = new Version(localConfig.AutoUpdateInfo.VersionInfo.IncrementalVersion) == new Version(serverConfig.AutoUpdateInfo.VersionInfo.IncrementalVersion);
            if (!isSupportedVersion)
                return CheckUpdateResult.Unsupport;
            else if (notNeedUpdate)
            {
                return CheckUpdateResult.NoNeed;
            }
            else
            {
                return CheckUpdateResult.Need;
            }
        }

        public void RunAutoupdateCopy(bool startByCron = false)
        {
            // A new GUID-named folder per run keeps downloads from earlier runs from mixing with
            // this one.
            var tempDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "JaltaVan_Update_" + Guid.NewGuid().ToString());
            DownloadStartUpAssemblies(tempDirectory);

            var autoUpdateExePath = System.IO.Path.Combine(tempDirectory, AUTO_UPDATE_COPY_EXE_NAME);
            // A copy executable that arrived among the downloaded assemblies is preferred;
            // otherwise the one in the base directory is run.
            if (!File.Exists(autoUpdateExePath))
            {
                autoUpdateExePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AUTO_UPDATE_COPY_EXE_NAME);
            }
            Process myProcess = new Process();
            myProcess.StartInfo.WorkingDirectory = tempDirectory;
            myProcess.StartInfo.CreateNoWindow = true;
            myProcess.StartInfo.FileName = autoUpdateExePath;
            // Trimming backslashes keeps a trailing one from escaping the closing quote when
            // Windows parses the command line. The quoted directory is followed by "1 0" when
            // started by cron, or "1 1" otherwise.
            myProcess.StartInfo.Arguments = "\"" + AppDomain.CurrentDomain.BaseDirectory.Trim('\\') + "\" " + (startByCron ? "1 0" : "1 1");
            logger.Info("Start self update:" + myProcess.StartInfo.FileName);
            logger.Info("Arguments is " + myProcess.StartInfo.Arguments);
            logger.Info("WorkingDirectory is " + myProcess.StartInfo.WorkingDirectory);
            myProcess.Start();
        }

        private static void KillShellProcess()
        {
            if (NofityShutdown != null)
                NofityShutdown(null, null);
            // Gives NofityShutdown handlers a short moment before the main executable named in the
            // INI is killed.
            System.Threading.Thread.Sleep(200);
            var processName = IniHelper.GetIniConfigValue(IniHelper.INI_SECTION_MAIN_APPLICATION_NAME, IniHelper.INI_KEY_MAIN_EXE);
            ProcessHelper.ExecuteTaskKill(processName);
        }
    }

}
