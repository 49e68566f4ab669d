/*
 * Declares COM interop contracts that let managed code call native Windows Shell objects: context
 * menus, thumbnail extraction, storage enumeration, folders, and the browser and view windows.
 * Each interface is tied to its native IID by its Guid attribute and derives from IUnknown, so the
 * runtime maps calls onto the native vtable by declaration order. Methods the native interface
 * inherits are therefore repeated first and in order. Nearly every method keeps PreserveSig and
 * hands back the raw HRESULT for the caller to check instead of throwing. The two enums supply
 * flag and priority values for the image extraction calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Fenrozo.API.Windows;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

namespace Fenrozo.API.Shell32
{
    /// <summary>
    /// The methods follow the native vtable order, including those the native interface inherits.
    /// Reordering or removing one shifts every later slot and calls the wrong native function.
    /// </summary>
    [ComImport(), Guid("bcfce0a0-ec17-11d0-8d10-00a0c90f2719"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IContextMenu3
    {
        /// <summary>
        /// Command IDs added to hmenu must lie between idCmdFirst and idCmdLast. On success the
        /// HRESULT's code part is one more than the largest offset used, so a menu using offsets 0
        /// to 4 reports 5.
        /// </summary>
        [PreserveSig]
        int QueryContextMenu([In] IntPtr hmenu,
                                    [In] uint indexMenu,
                                    [In] uint idCmdFirst,
                                    [In] uint idCmdLast,
                                    [In] CMF uFlags);

        [PreserveSig]
        int InvokeCommand([In] ref CMINVOKECOMMANDINFOEX info);

        /// <summary>
        /// cch is the capacity of commandstring in characters. The StringBuilder must be created at
        /// least that large because the native side writes into its buffer.
        /// </summary>
        [PreserveSig]
        int GetCommandString([In]   uint idcmd,
                                [In]  GCS uflags,
                                [Out]  IntPtr reserved,
                                [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder commandstring,
                                [In]  int cch);

        [PreserveSig]
        int HandleMenuMsg([In] uint uMsg,
                                [In] IntPtr wParam,
                                [In] IntPtr lParam);

        /// <summary>
        /// plResult carries the value the window procedure should return for the handled message.
        /// </summary>
        [PreserveSig]
        int HandleMenuMsg2([In] uint uMsg,
                                [In] IntPtr wParam,
                                [In] IntPtr lParam, out IntPtr plResult);
    }

    /// <summary>
    /// Each member is a distinct bit, so values combine with OR; ASPECT | QUALITY gives 0x0204.
    /// Values are passed by ref into GetLocation, so the callee can write back changed flags.
    /// </summary>
    [Flags]
    public enum IEIFLAG
    {
        /// <summary>تولید تصویر را در یک ترد دیگر انجام بده و در صف برگشت تصویر قرار بده</summary>
        ASYNC = 0x0001,

        /// <summary>با استفاده از تصویر موجود</summary>
        CACHE = 0x0002,

        /// <summary>نسبت طول و عرض تصویر را حفظ کن</summary>
        ASPECT = 0x0004,

        OFFLINE = 0x0008,

        GLEAM = 0x0010,

        SCREEN = 0x0020,

        ORIGSIZE = 0x0040,

        NOSTAMP = 0x0080,

        /// <summary>بدون حاشیه</summary>
        NOBORDER = 0x0100,

        /// <summary>با بهترین کیفیت</summary>
        QUALITY = 0x0200
    }

    /// <summary>
    /// The uint backing makes the value marshal as a 32-bit unsigned field, which matches the out
    /// parameter it fills.
    /// </summary>
    public enum IEI_PRIORITY : uint
    {
        NORMAL = 0,

        MIN = 1,

        MAX = 2
    }

    [ComImport(), Guid("0000000d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumSTATSTG
    {
        /// <summary>
        /// Only the first pceltFetched entries of rgelt are filled. A result below celt comes back
        /// as a success code other than zero, not as an error.
        /// </summary>
        [PreserveSig]
        int Next([In]  uint celt, [Out, MarshalAs(UnmanagedType.LPArray)] STATSTG[] rgelt, out uint pceltFetched);
        /// <summary>
        /// Without PreserveSig, the runtime turns a failing HRESULT into an exception. A success
        /// code such as a partial skip passes silently.
        /// </summary>
        void Skip([In]  uint celt);
        void Reset();
        [PreserveSig]
        int Clone([Out, MarshalAs(UnmanagedType.Interface)] out IEnumSTATSTG ppenum);
    }

    [ComImport(), Guid("bb2e617c-0920-11d1-9a0b-00c04fc2d6c1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExtractImage
    {
        /// <summary>
        /// This is called before Extract, which works from the size, color depth and flags given
        /// here. pszPathBuffer needs a capacity of at least cchMax.
        /// </summary>
        [PreserveSig()]
        int GetLocation(
            [Out(), MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszPathBuffer,
            [In] uint cchMax,
            out IEI_PRIORITY pdwPriority,
            [In()] ref SIZE prgSize,
            [In()] uint dwRecClrDepth,
            [In(), Out()] ref IEIFLAG pdwFlags);

        /// <summary>
        /// The returned HBITMAP belongs to the caller, who must release it with DeleteObject.
        /// </summary>
        [PreserveSig()]
        int Extract(out IntPtr phBmpImage);
    } //Interface IExtractImage ends

    [ComImport(), Guid("953bb1ee-93b4-11d1-98a3-00c04fb687da"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExtractImage2 
    {
        /// <summary>
        /// These slots repeat those of IExtractImage in the same order, so GetDateStamp falls in
        /// the next vtable slot.
        /// </summary>
        [PreserveSig()]
        int GetLocation(
            /// <summary>مسیر بافر</summary>
            [Out(), MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszPathBuffer,
            /// <summary>حداکثر طول بفر</summary>
            [In] uint cchMax,
            /// <summary>اولویت استخراج که روتین فراخونده درخواست می کند این عملیات صورت گیرد</summary>
            out uint pdwPriority,
            /// <summary>سایزی که درخواست می شود</summary>
            [In()] ref SIZE prgSize,
            /// <summary>عمق رنگی موجود</summary>
            [In()] uint dwRecClrDepth,
            /// <summary>فلاگها</summary>
            [In(), Out()] ref IEIFLAG pdwFlags);

        [PreserveSig()]
        int Extract(out IntPtr phBmpImage);

        /// <summary>
        /// This reports when the image source last changed, so a cached thumbnail older than this
        /// stamp can be regenerated.
        /// </summary>
        [PreserveSig()]
        int GetDateStamp(out Fenrozo.API.Windows.FILETIME pDateStamp);
    }

    /// <summary>
    /// GetWindow and ContextSensitiveHelp fill the two inherited window slots ahead of the
    /// browser's own methods.
    /// </summary>
    [ComImport(), Guid("000214E2-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellBrowser
    {
        [PreserveSig]
        int GetWindow(out IntPtr phwnd);
        [PreserveSig]
        int ContextSensitiveHelp([In, MarshalAs(UnmanagedType.Bool)]  bool fEnterMode);
        [PreserveSig]
        int InsertMenusSB([In]  IntPtr IntPtrShared, [In]  IntPtr lpMenuWidths);
        [PreserveSig]
        int SetMenuSB([In]  IntPtr IntPtrShared, [In]  IntPtr holemenuRes, [In]  IntPtr IntPtrActiveObject);
        [PreserveSig]
        int RemoveMenusSB([In]  IntPtr IntPtrShared);
        [PreserveSig]
        int SetStatusTextSB([In, MarshalAs(UnmanagedType.LPWStr)] String pszStatusText);
        [PreserveSig]
        int EnableModelessSB([In, MarshalAs(UnmanagedType.Bool)]  bool fEnable);
        [PreserveSig]
        int TranslateAcceleratorSB([In]  ref MSG pmsg, [In]  ushort wID);
        /// <summary>
        /// The SBSP flags decide whether pidl is read as absolute or relative to the current
        /// folder, and whether a new window opens.
        /// </summary>
        [PreserveSig]
        int BrowseObject([In]  IntPtr pidl, [In]  SBSP wFlags);
        [PreserveSig]
        int GetViewStateStream([In]  STGM grfMode, [MarshalAs(UnmanagedType.Interface)] out IStream ppStrm);
        [PreserveSig]
        int GetControlWindow([In]  uint id, out IntPtr lpIntPtr);
        [PreserveSig]
        int SendControlMsg([In]  uint id, [In]  uint uMsg, [In]  IntPtr wParam, [In]  IntPtr lParam, [In]  IntPtr pret);
        [PreserveSig]
        int QueryActiveShellView([MarshalAs(UnmanagedType.Interface)] out IShellView ppshv);
        [PreserveSig]
        int OnViewWindowActive([In, MarshalAs(UnmanagedType.Interface)] IShellView ppshv);
        [PreserveSig]
        int SetToolbarItems([In]  IntPtr lpButtons, [In]  uint nButtons, [In]  FCT uFlags);
    }

    [ComVisible(false), ComImport(), Guid("000214E6-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellFolder
    {
        /// <summary>
        /// ppidl is allocated by the shell, and the caller frees it with CoTaskMemFree.
        /// pdwAttributes goes in as the mask of attributes to query and comes back filled.
        /// </summary>
        [PreserveSig]
        int ParseDisplayName([In]  IntPtr hwnd, [In]  IntPtr pbc, [In, MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, out uint pchEaten, out IntPtr ppidl, [In, Out]  ref uint pdwAttributes);

        /// <summary>
        /// When there is nothing to enumerate, this can return S_FALSE with a null enumerator, so
        /// check both.
        /// </summary>
        [PreserveSig]
        int EnumObjects([In]  IntPtr hwnd, [In]  SHCONTF grfFlags, out IEnumIDList ppenumIDList);

        /// <summary>
        /// Because ppv is typed as IShellFolder, riid must request that interface or the returned
        /// pointer will not match the wrapper.
        /// </summary>
        [PreserveSig]
        int BindToObject([In]  IntPtr pidl, [In]  IntPtr pbc, [In]  ref Guid riid, out IShellFolder ppv);

        [PreserveSig]
        int BindToStorage([In]  IntPtr pidl, [In]  IntPtr pbc, [In]  ref Guid riid, out object ppv);

        /// <summary>
        /// PreserveSig hands back the raw HRESULT, whose code part holds the sort order of the two
        /// items.
        /// </summary>
        [PreserveSig]
        int CompareIDs([In]  int lParam, [In]  IntPtr pidl1, [In]  IntPtr pidl2);

        [PreserveSig]
        int CreateViewObject([In]  IntPtr hwndOwner, [In]  ref Guid riid, out IShellView ppv);

        /// <summary>
        /// The caller sets the bits to query, and on return only bits true for every one of the
        /// cidl items stay set. If one of two items lacks a bit, the bit is cleared.
        /// </summary>
        [PreserveSig]
        int GetAttributesOf([In]  int cidl, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, [In, Out]  ref SFGAO rgfInOut);

        /// <summary>
        /// ppv is a raw interface pointer with a reference the caller owns. It must be wrapped or
        /// released explicitly.
        /// </summary>
        [PreserveSig]
        int GetUIObjectOf([In]  IntPtr hwndOwner, [In]  uint cidl, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, [In]  ref Guid riid, [In, Out] IntPtr rgfReserved, out IntPtr ppv);

        /// <summary>
        /// A STRRET can hold a wide-string pointer, an offset into the pidl or inline ANSI text.
        /// StrRetToBuf or StrRetToStr reads it whichever kind it is.
        /// </summary>
        [PreserveSig]
        int GetDisplayNameOf([In]  IntPtr pidl, [In]  SHGNO uFlags, out STRRET pName);

        [PreserveSig]
        int SetNameOf([In]  IntPtr hwnd, [In]  IntPtr pidl, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [In]  SHGNO uFlags, out IntPtr ppidlOut);

    } // IShellFolder ends

    /// <summary>
    /// The first ten methods repeat IShellFolder in the same order, and the column and search
    /// methods follow.
    /// </summary>
    [ComImport(), Guid("93f2f68c-1d1b-11d3-a30e-00c04f79abd1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellFolder2
    {
        [PreserveSig]
        int ParseDisplayName([In]  IntPtr hwnd, [In]  IntPtr pbc, [In, MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, out uint pchEaten, out IntPtr ppidl, [In, Out]  ref uint pdwAttributes);

        [PreserveSig]
        int EnumObjects([In]  IntPtr hwnd, [In]  SHCONTF grfFlags, out IEnumIDList ppenumIDList);

        [PreserveSig]
        int BindToObject([In]  IntPtr pidl, [In]  IntPtr pbc, [In]  ref Guid riid, out IShellFolder2 ppv);

        [PreserveSig]
        int BindToStorage([In]  IntPtr pidl, [In]  IntPtr pbc, [In]  ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

        [PreserveSig]
        int CompareIDs([In]  int lParam, [In]  IntPtr pidl1, [In]  IntPtr pidl2);

        [PreserveSig]
        int CreateViewObject([In]  IntPtr hwndOwner, [In]  ref Guid riid, out IShellView ppv);

        [PreserveSig]
        int GetAttributesOf([In]  int cidl, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, [In, Out]  ref SFGAO rgfInOut);

        [PreserveSig]
        int GetUIObjectOf([In]  IntPtr hwndOwner, [In]  uint cidl, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, [In]  ref Guid riid, [In, Out] IntPtr rgfReserved, out IntPtr ppv);

        [PreserveSig]
        int GetDisplayNameOf([In]  IntPtr pidl, [In]  SHGNO uFlags, out STRRET pName);

        [PreserveSig]
        int SetNameOf([In]  IntPtr hwnd, [In]  IntPtr pidl, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [In]  SHGNO uFlags, out IntPtr ppidlOut);

        [PreserveSig]
        int GetDefaultSearchGUID(out Guid pguid);

        [PreserveSig]
        int EnumSearches(out IEnumExtraSearch ppenum);

        /// <summary>
        /// dwRes is reserved and passed as zero.
        /// </summary>
        [PreserveSig]
        int GetDefaultColumn([In]  uint dwRes, out uint pSort, out uint pDisplay);

        [PreserveSig]
        int GetDefaultColumnState([In]  uint iColumn, out SHCOLSTATE pcsFlags);

        /// <summary>
        /// pscid names a column by format ID and property ID. The VARIANT result is unwrapped into
        /// a managed object.
        /// </summary>
        [PreserveSig]
        int GetDetailsEx([In]  IntPtr pidl, [In]  ref SHCOLUMNID pscid, out object pv);

        /// <summary>
        /// A zero pidl returns the column header instead of an item's value. A failure once iColumn
        /// passes the last column marks the end when looping over columns.
        /// </summary>
        [PreserveSig]
        int GetDetailsOf([In]  IntPtr pidl, [In]  uint iColumn, out SHELLDETAILS psd);

        [PreserveSig]
        int MapColumnToSCID([In]  uint iColumn, [In]  ref SHCOLUMNID pscid);

    } // IShellFolder2 ends

    /// <summary>
    /// GetWindow and ContextSensitiveHelp fill the two inherited window slots, so the view's own
    /// methods start at TranslateAccelerator.
    /// </summary>
    [ComImport(), Guid("000214e3-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellView
    {
        [PreserveSig]
        int GetWindow(out IntPtr phwnd);

        [PreserveSig]
        int ContextSensitiveHelp([In, MarshalAs(UnmanagedType.Bool)]  bool fEnterMode);

        [PreserveSig]
        int TranslateAccelerator([In]  ref MSG pmsg);

        [PreserveSig]
        int EnableModeless([In, MarshalAs(UnmanagedType.Bool)]  bool fEnable);

        [PreserveSig]
        int UIActivate([In]  SVUIA_STATUS uState);

        [PreserveSig]
        int Refresh();

        /// <summary>
        /// psvPrevious may be null when there is no earlier view. The new window handle is returned
        /// through phWnd.
        /// </summary>
        [PreserveSig]
        int CreateViewWindow([In]  IShellView psvPrevious, [In]  ref FOLDERSETTINGS lpfs, [In]  IShellBrowser psb, [In]  ref RECT prcView, out IntPtr phWnd);

        [PreserveSig]
        int DestroyViewWindow();

        [PreserveSig]
        int GetCurrentInfo(out FOLDERSETTINGS lpfs);

        [PreserveSig]
        int AddPropertySheetPages([In]  uint dwReserved, [In]  IntPtr pfn, [In]  IntPtr lparam);

        [PreserveSig]
        int SaveViewState();

        /// <summary>
        /// uFlags is a plain uint, so selection flags are passed as their raw bit values.
        /// </summary>
        [PreserveSig]
        int SelectItem([In]  IntPtr pidlItem, [In] uint uFlags);
        
        [PreserveSig]
        int GetItemObject([In]  uint uItem, [In]  ref Guid riid, out object ppv);
    }
}
