using System;
using System.Runtime.InteropServices;
using Fenrozo.API.Windows;

namespace Fenrozo.API.Shell32
{
    /// <summary>
    /// QueryContextMenu flags (DWORD).
    /// </summary>
    [Flags]
    public enum CMF : uint
    {
    }

    /// <summary>
    /// GetCommandString flags (UINT).
    /// </summary>
    [Flags]
    public enum GCS : uint
    {
    }

    /// <summary>
    /// BrowseObject flags (UINT).
    /// </summary>
    [Flags]
    public enum SBSP : uint
    {
    }

    /// <summary>
    /// Storage access mode flags (DWORD).
    /// </summary>
    [Flags]
    public enum STGM : uint
    {
    }

    /// <summary>
    /// SetToolbarItems flags (UINT).
    /// </summary>
    [Flags]
    public enum FCT : uint
    {
    }

    /// <summary>
    /// EnumObjects flags (SHCONTF, a DWORD).
    /// </summary>
    [Flags]
    public enum SHCONTF : uint
    {
    }

    /// <summary>
    /// Item attribute flags (SFGAOF, a ULONG).
    /// </summary>
    [Flags]
    public enum SFGAO : uint
    {
    }

    /// <summary>
    /// Display name flags (SHGDNF, a DWORD).
    /// </summary>
    [Flags]
    public enum SHGNO : uint
    {
    }

    /// <summary>
    /// Column state flags (SHCOLSTATEF, a DWORD).
    /// </summary>
    [Flags]
    public enum SHCOLSTATE : uint
    {
    }

    /// <summary>
    /// UIActivate state (UINT).
    /// </summary>
    public enum SVUIA_STATUS : uint
    {
    }

    /// <summary>
    /// Win32 CMINVOKECOMMANDINFOEX; strings stay raw pointers, cbSize is the size of this struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CMINVOKECOMMANDINFOEX
    {
        public int cbSize;
        public uint fMask;
        public IntPtr hwnd;
        public IntPtr lpVerb;
        public IntPtr lpParameters;
        public IntPtr lpDirectory;
        public int nShow;
        public uint dwHotKey;
        public IntPtr hIcon;
        public IntPtr lpTitle;
        public IntPtr lpVerbW;
        public IntPtr lpParametersW;
        public IntPtr lpDirectoryW;
        public IntPtr lpTitleW;
        public POINT ptInvoke;
    }

    /// <summary>
    /// Win32 STRRET: the kind, then a union of a wide string pointer, an offset and a 260-byte
    /// ANSI buffer, aligned as a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRRET
    {
        public uint uType;
        public STRRETData data;

        [StructLayout(LayoutKind.Explicit, Size = Constant.MAX_PATH)]
        public struct STRRETData
        {
            [FieldOffset(0)]
            public IntPtr pOleStr;
            [FieldOffset(0)]
            public uint uOffset;
        }
    }

    /// <summary>
    /// Win32 SHCOLUMNID (PROPERTYKEY): format id and property id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SHCOLUMNID
    {
        public Guid fmtid;
        public uint pid;
    }

    /// <summary>
    /// Win32 SHELLDETAILS: column format, width in characters and the text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SHELLDETAILS
    {
        public int fmt;
        public int cxChar;
        public STRRET str;
    }

    /// <summary>
    /// Win32 FOLDERSETTINGS: view mode and folder flags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FOLDERSETTINGS
    {
        public uint ViewMode;
        public uint fFlags;
    }

    [ComImport(), Guid("000214F2-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumIDList
    {
    }

    [ComImport(), Guid("0E700BE1-9DB6-11d1-A1CE-00C04FD75D13"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumExtraSearch
    {
    }
}
