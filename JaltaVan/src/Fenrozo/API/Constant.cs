/*
 * Holds shared Win32 interop values. IntPtr can't be const, so the message results are static
 * readonly fields built from TRUE and FALSE, which makes MESSAGE_HANDLED equal MESSAGE_TRUE.
 */
using System;

namespace Fenrozo.API
{
    public static class Constant
    {
        public const int TRUE = 1;
        public const int FALSE = 0;
        public const int LB_ERR = -1;
        public const int S_OK = 0;
        public const int MAX_PATH = 260;
        public const int WM_USER = 0x400;
        public const int ICON_SMALL = 0;
        public const int ICON_LARGE = 1;
        public static readonly IntPtr MESSAGE_TRUE = new IntPtr(TRUE);
        public static readonly IntPtr MESSAGE_FALSE = new IntPtr(FALSE);
        public static readonly IntPtr MESSAGE_HANDLED = new IntPtr(TRUE);
        public static readonly IntPtr MESSAGE_PROCESS = new IntPtr(FALSE);
    }
}
