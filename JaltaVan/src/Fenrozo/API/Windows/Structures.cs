using System.Runtime.InteropServices;
using System;

namespace Fenrozo.API.Windows
{
    #region Structures

    /// <summary>
    /// Win32 SIZE: width and height as two 32-bit ints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SIZE
    {
        public int cx;
        public int cy;
    }

    /// <summary>
    /// Win32 RECT: the edges as four 32-bit ints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Win32 MSG, as a message loop receives it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MSG
    {
        public IntPtr hwnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;
        public POINT pt;
    }

    /// <summary>
    /// Win32 FILETIME: 100-nanosecond intervals since 1601 split into two 32-bit halves.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }

    #endregion
}
