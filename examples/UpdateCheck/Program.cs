using System;
using JaltaVan.AutoUpdate;
using JaltaVan.Utility;
using JaltaVan.WidgetManager;
using log4net.Config;

namespace UpdateCheck
{
    /// <summary>
    /// What the client does at start with the JaltaVan library: check the update server, then
    /// update the widgets and the start page, or hand off to the updater.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            BasicConfigurator.Configure();
            MultiLangUtil.Initliaze();

            var helper = new AutoUpdateHelper();
            var result = helper.CheckUpdateStatus();
            Console.WriteLine("Update check: " + result);
            if (result == CheckUpdateResult.Need && helper.IsOnlyWidgetUpdate)
            {
                WidgetDownloader.DownloadManager();
                IndexHelper.modifyIndexWithLocalResource();
                Console.WriteLine("Widgets updated; start page rebuilt: " + IndexHelper.appPath + "/www/index.html");
            }
            else if (result == CheckUpdateResult.Need)
            {
                Console.WriteLine("Handing off to the updater (self-update: " + helper.IsSelfUpdateNeed + ")");
                helper.RunAutoUpdate(args);
            }
            return result < 0 ? 1 : 0;
        }
    }
}
