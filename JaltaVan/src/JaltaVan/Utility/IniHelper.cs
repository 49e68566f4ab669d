/*
 * Reads and writes INI values through the Win32 profile-string calls, always in files in the
 * application's base directory, and creates a missing file that holds only a comment line.
 * GetIniConfigValue caches the values of three known sections in static fields on their first
 * non-empty read. Other sections, and cached sections whose value is still empty, are read from
 * the file on every call. Every read also logs the resolved file path.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
namespace JaltaVan.Utility
{

    public static class IniHelper
    {
        
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retValue, int size, string filePath);

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
                   
        public const string INI_FILE_NAME = "config.ini";

        //MainApplication
        public const string INI_SECTION_MAIN_APPLICATION_NAME = "ApplicationName";
        public const string INI_KEY_MAIN_EXE = "JaltaVan";
       
        //UpdaterApplication
        public const string INI_SECTION_AUTOUPDATE_NAME = "AutoupdateName";

        public const string INI_KEY_UPDATE_EXE = "AutoUpdate";
       
        //UpdateApplication
        public const string INI_SECTION_AUTOUPDATECOPY_NAME = "AutoupdateCopyName";

        public const string INI_KEY_UPDATE_COPY_EXE = "AutoUpdateCopy";

        /// <summary>
        /// Cached section values: an empty string means not loaded, so a value that reads back
        /// empty is looked up again on each call.
        /// </summary>
        private static string ShellApplicationName = string.Empty;

        private static string AutoupdateName = string.Empty;

        private static string AutoupdateCopyName = string.Empty;

        /// <summary>
        /// The cache is keyed only by section. After "ApplicationName" has been read once, a call
        /// with that section and a different key still returns the first value.
        /// </summary>
        public static string GetIniConfigValue(string section, string key)
        {
            string result = string.Empty;
            switch (section)
            {
                case INI_SECTION_MAIN_APPLICATION_NAME:
                    if (ShellApplicationName == string.Empty)
                    {
                        ShellApplicationName = GetConfigValue(section, key, INI_FILE_NAME);
                    }
                    result = ShellApplicationName;
                    break;
                case INI_SECTION_AUTOUPDATE_NAME:
                    if (AutoupdateName == string.Empty)
                    {
                        AutoupdateName = GetConfigValue(section, key, INI_FILE_NAME);
                    }
                    result = AutoupdateName;
                    break;
                case INI_SECTION_AUTOUPDATECOPY_NAME:
                    if (AutoupdateCopyName == string.Empty)
                    {
                        AutoupdateCopyName = GetConfigValue(section, key, INI_FILE_NAME);
                    }
                    result = AutoupdateCopyName;
                    break;
            }

            // Reached for any section outside the three cases, and for a cached section whose read
            // came back empty, which then reads the file a second time.
            if (result == string.Empty)
            {
                result = GetConfigValue(section, key, INI_FILE_NAME);
            }

            return result; 
        }

        /// <summary>
        /// The 255-character buffer includes the terminating null, so the value can be at most 254
        /// characters. A missing section or key gives the empty default.
        /// </summary>
        public static string GetConfigValue(string section, string key, string iniFileName = INI_FILE_NAME)
        {
            string iniFilePath = GetOrCreateIniFile(iniFileName);
            LogHelper.Info("iniConfigPath : " + iniFilePath);
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", temp, 255, iniFilePath);
            return temp.ToString();
        }


        /// <summary>
        /// The Win32 call adds the section and key if they are absent. Its return value is ignored,
        /// so a failed write goes unreported.
        /// </summary>
        public static void WriteToIni(string section, string key, string value, string iniFileName = INI_FILE_NAME)
        {
            string iniFilePath = GetOrCreateIniFile(iniFileName);
            WritePrivateProfileString(section, key, value, iniFilePath);
        }


        /// <summary>
        /// Any exception while checking for or creating the file yields null, and callers pass that
        /// null straight to the Win32 calls.
        /// </summary>
        private static string GetOrCreateIniFile(string fileName, string message = "")
        {
            try
            {
                string iniFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                if (File.Exists(iniFilePath))
                {
                    return iniFilePath;
                }

                // The new file contains only a semicolon line, which INI readers treat as a
                // comment, so every key reads as empty until written.
                File.WriteAllText(iniFilePath, ";   Description : Application Global Localization Config file");
                return iniFilePath;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
