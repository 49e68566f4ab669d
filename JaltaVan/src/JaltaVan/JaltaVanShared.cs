/*
 * Shared types: codes for Excel interop actions, Excel add-in registration results where zero is
 * success and negatives are failures, and an upload progress-event delegate.
 */
using System.Windows.Forms;
using JaltaVan.Utility;

namespace JaltaVan
{
    public enum ExcelInteropAction
    {
        Connect = 1,
        RequestOrder = 11,
        ResponseOrder = 12,
        ResponseMarket = 22,
        Reset = 99
    }

    public enum RegisterExcelAddinResult
    {
        VSTONotInstall = -49,
        VSTONeedUpgrade = -48,
        AccessRegistryKey = -39,
        Success = 0
    }

    public delegate void UploadProcessEventHandler(object sender, ProcessEventArgs e);
}
