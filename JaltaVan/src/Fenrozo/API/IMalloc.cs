/*
 * Declares the COM memory-allocator interface, matched by the GUID and derived from IUnknown.
 * PreserveSig returns raw values rather than turning HRESULTs into exceptions, and method order
 * must follow the COM vtable layout.
 */
using System;
using System.Runtime.InteropServices;

namespace Fenrozo.API
{

    [ComImport, Guid("00000002-0000-0000-C000-000000000046"), 
    InterfaceType (ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMalloc
    {
        [PreserveSig]
        IntPtr Alloc([In]uint cb);

        [PreserveSig]
        IntPtr Realloc([In] IntPtr pv,[In] uint cb);

        [PreserveSig]
        void Free([In] IntPtr pv);

        [PreserveSig]
        uint GetSize([In] IntPtr pv);

        [PreserveSig]
        int DidAlloc([In] IntPtr pv);

        [PreserveSig]
        void HeapMinimize();
    }
}
