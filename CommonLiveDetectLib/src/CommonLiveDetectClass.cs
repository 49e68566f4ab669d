/*
 * Declares the managed side of a COM live-detection control: a creatable class bound to a CLSID,
 * the dispatch interface whose members it forwards, the event interface the control raises, and
 * the delegate that receives that event. None of these methods has a managed body; the runtime's
 * COM interop layer routes each call through IDispatch using the member's DispId. The DispIds on
 * the class and on _DCommonLiveDetect therefore have to stay identical. Handlers attached to
 * LiveDetectStatusEvent are reached through the control's connection point for
 * _DCommonLiveDetectEvents.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CommonLiveDetectLib
{
    /// <summary>
    /// ComImport with this Guid makes new CommonLiveDetectClass() create the COM object registered
    /// under that CLSID, and FControl marks it as a control in the type library. The
    /// source-interface string lists interface names separated by nulls and ends with a double
    /// null.
    /// </summary>
    [ComImport]
    [Guid("F968BF6F-304F-435D-A387-A9AB273D1FD7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("CommonLiveDetectLib._DCommonLiveDetectEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class CommonLiveDetectClass : _DCommonLiveDetect, CommonLiveDetect, _DCommonLiveDetectEvents_Event
    {
        /// <summary>
        /// -552 is the standard DISPID_ABOUTBOX dispatch id that ActiveX controls use for their
        /// about dialog.
        /// </summary>
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        public virtual extern void AboutBox();
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime leaves the body to the runtime, which invokes
        /// DispId 1 on the control and hands back its bool result.
        /// </summary>
        [DispId(1)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool StartLiveDetection();

        /// <summary>
        /// The index is marshalled as an unsigned 16-bit value, so it ranges from 0 to 65535. The
        /// marshaler converts the returned BSTR into a managed string.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [PreserveSig]
        public virtual extern string GetQualifiedImageByIndex([In] ushort nImgIndex);

        /// <summary>
        /// Unlike GetQualifiedImageByIndex, this method takes a signed short, so the declared index
        /// range is -32768 to 32767.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetShrinkQualifiedImageByIndex([In] short nImgIndex);

        [DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern string GetVersion();

        /// <summary>
        /// StartVedio and StopVedio are separate dispatch calls, DispIds 6 and 7, and each returns
        /// a bool outcome.
        /// </summary>
        [DispId(6)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool StartVedio();

        [DispId(7)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool StopVedio();

        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(8)]
        public virtual extern string GetUnqualifiedInfo();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [PreserveSig]
        [DispId(9)]
        public virtual extern string getProduct();

        /// <summary>
        /// The event has no managed body either; the runtime services adding or removing a handler
        /// against the control's _DCommonLiveDetectEvents connection point.
        /// </summary>
        public virtual extern event _DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler LiveDetectStatusEvent;
    }

    /// <summary>
    /// Because the interface is dispatch-only, calls are late-bound by DispId, so member order here
    /// does not matter but each DispId must match the control's.
    /// </summary>
    [ComImport]
    [Guid("B75D4FAE-F447-49CF-9953-92D26B1E2488")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _DCommonLiveDetect
    {
        [PreserveSig]
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AboutBox();
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        bool StartLiveDetection();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [PreserveSig]
        [DispId(2)]
        string GetQualifiedImageByIndex([In] ushort nImgIndex);

        [DispId(4)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetShrinkQualifiedImageByIndex([In] short nImgIndex);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [PreserveSig]
        [DispId(5)]
        string GetVersion();
        [DispId(6)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool StartVedio();

        [PreserveSig]
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool StopVedio();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(8)]
        [PreserveSig]
        string GetUnqualifiedInfo();
        [PreserveSig]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        string getProduct();
    }

    /// <summary>
    /// ComVisible(false) keeps this delegate out of COM. It is the managed shape of the event and
    /// carries the short value unchanged from the control.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler(short nGatherImgs);

    /// <summary>
    /// This is the outgoing interface the control calls on each connected sink. Its Guid is the IID
    /// the event provider asks the connection point container for, and
    /// _DCommonLiveDetectEvents_SinkHelper implements it.
    /// </summary>
    [ComImport]
    [Guid("29A98D09-1DE8-41B1-9FB9-45026CD6352D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _DCommonLiveDetectEvents
    {
        /// <summary>
        /// The control invokes DispId 1 for this event, so a sink must keep this id to receive the
        /// call.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void LiveDetectStatusEvent([In] short nGatherImgs);
    }
}
