using System.Diagnostics;

namespace JaltaVan.Utility
{
    public class WindowsHelper
    {
        public static void OpenFile(string path)
        {
            // The path is quoted, so a path containing spaces stays one argument.
            Process.Start(new ProcessStartInfo("Explorer.exe") { Arguments = "\"" + path + "\"" });
        }
        public static void OpenFolderSelectFile(string path)
        {
            // Opens the containing folder with the file selected.
            Process.Start(new ProcessStartInfo("Explorer.exe") { Arguments = " /select,\"" + path + "\"" });
        }
    }
}
