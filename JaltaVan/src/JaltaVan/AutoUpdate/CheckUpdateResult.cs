/*
 * Update-check outcomes: only Need is positive, zero means no update, and negatives mark
 * unchecked, unsupported or failed checks.
 */
using System;
using JaltaVan.Utility;
using System.Windows.Forms;

namespace JaltaVan.AutoUpdate
{
    public enum CheckUpdateResult
    {
        Need = 1,
        NoNeed = 0,
        Unchecked = -1,
        Unsupport = -100,
        Exception = -200,
        NetworkException = -300
    }
}
