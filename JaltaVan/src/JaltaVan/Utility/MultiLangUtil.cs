/*
 * Keeps the UI language for the process. It reads the saved choice from the settings file, falls
 * back to the OS UI culture when that choice is neither en-US nor zh-CN, sets the current thread's
 * UI culture, and looks up localized strings. SwitchLanguage changes the culture, raises the
 * change event and saves the choice. GetContent initializes on first use and reapplies the stored
 * culture on whichever thread calls it.
 */
using System;
using System.Linq;
using System.Threading;

using System.Windows.Forms;
using System.Resources;
using JaltaVan.Utility.Properties;
using System.Globalization;

namespace JaltaVan.Utility
{
    public class MultiLangUtil
    {
        /// <summary>
        /// Null until Initliaze or a successful SwitchLanguage sets it; GetContent treats null as
        /// "not yet initialized".
        /// </summary>
        static string currentLang;
        public static event EventHandler NofityLanguageChanged;
        public static void Initliaze()
        {
            string lang = IniHelper.GetConfigValue("UserSettings", "Language", "UserSettings.ini");
            LogHelper.Info("Language from config file:" + lang);
            
            if (lang!="en-US" && lang!="zh-CN")
            {
                LogHelper.Info("Illegal Language from config file:" + lang);
                //Set to OS language if illegal value of language settings in UserSettings.ini
                string osLanguage = CultureInfo.CurrentUICulture.Name;
                LogHelper.Info("OS Language:" + osLanguage);
                //如果系统语言为德文（de-DE)，立陶宛语（lt-LT),西班牙文（es-ES),土耳其文（tr-TR)等等非中文语言，都是自动使用英文显示。
                if (osLanguage.ToLower() != "zh-cn")
                {
                    osLanguage = "en-US";
                }
                lang = osLanguage;
                // Saves the fallback and raises the change event, so the next start reads a valid
                // value.
                SwitchLanguage(lang);
            }

            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(lang);
            currentLang = lang;
        }

        public static string GetCurrentLanguage()
        {
            return currentLang;
        }

        public static void SwitchLanguage(string lang)
        {
            //check if it's not a valid language code
            if (lang == "zh" || lang == "en")
            {
                LogHelper.Error("Not valid Language code : " + lang);
                return;
            }
            try
            {
                
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(lang);
                currentLang = lang;
            }
            catch {
                LogHelper.Error("Not valid Language code : " + lang);
                return;
            }

            if (NofityLanguageChanged != null)
            {
                // Handlers get a null sender and null arguments.
                NofityLanguageChanged(null, null);
            }
            IniHelper.WriteToIni("UserSettings", "Language", lang, "UserSettings.ini");
        }

        public static string GetContent(string key)
        {
            try
            {
                if (currentLang == null)
                {
                    Initliaze();
                }
                // UI culture is per thread, so it is set on every call before the resource lookup.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(currentLang);
                
                // A missing key makes GetObject return null, so ToString throws and the catch
                // returns an empty string.
                return UIResourceLanguage.ResourceManager.GetObject(key).ToString();

            }
            catch (Exception)
            {
               
                LogHelper.Error("Resource:"+key+" not exists ");
                return "";
            }
        }

        public static void ShowMessageBox(string resourceMessageTextID,string resourceMessageTitleID, 
            MessageBoxButtons messageBoxButton, MessageBoxIcon messageBoxIcon)
        {
            // Here the icon comes before the buttons, unlike this method's own parameter order.
            VALROVEXMessageBox.Show(GetContent(resourceMessageTextID), GetContent(resourceMessageTitleID), messageBoxIcon, messageBoxButton);
                 
        }
    }
}
