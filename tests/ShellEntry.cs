using System;
using JaltaVan.WidgetManager;

namespace JaltaVan.Tests
{
    /// <summary>
    /// The shell's part for IndexHelper, which finds the start page beside the entry assembly:
    /// only an executed program has one, so the test runs this entry point in an AppDomain of its
    /// own, with the shipped settings beside it.
    /// </summary>
    public static class ShellEntry
    {
        public static void Main(string[] args)
        {
            IndexHelper.modifyIndexWithLocalResource(bool.Parse(args[0]));
        }

        public static void Run(params string[] args)
        {
            var domain = AppDomain.CreateDomain("shell", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.ExecuteAssembly(typeof(ShellEntry).Assembly.Location, args);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
