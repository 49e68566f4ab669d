/*
 * Button-set and icon enums that live in JaltaVan.Utility, separate from the System.Windows.Forms
 * types with the same names.
 */
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;

namespace JaltaVan.Utility
{
    public enum MessageBoxButtons
    {
        OK,
        YesNo,
        YesNoCancel,
        OKCancel
    }

    public enum MessageBoxIcon
    {
        Error,
        Warning,
        Information,
        Question
    }
}
