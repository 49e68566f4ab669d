/*
 * Hosts a COM ActiveX control inside a Windows Forms control and exposes its methods and one
 * status event to .NET code. AttachInterfaces stores the control's interface in ocx. Each public
 * method checks ocx before forwarding the call and its result. CreateSink connects an event
 * multicaster to the control's event connection point. RaiseOnLiveDetectStatusEvent passes status
 * events on to LiveDetectStatusEvent subscribers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxCommonLiveDetectLib
{
    /// <summary>
    /// DefaultEvent makes LiveDetectStatusEvent the handler the designer wires by default. The
    /// Clsid attribute holds the same GUID as the base constructor argument, which names the COM
    /// class the host creates.
    /// </summary>
    [DefaultEvent("LiveDetectStatusEvent")]
    [DesignTimeVisible(true)]
    [AxHost.Clsid("{f968bf6f-304f-435d-a387-a9ab273d1fd7}")]
    public class AxCommonLiveDetect : AxHost
    {
        /// <summary>
        /// Stays null until AttachInterfaces casts the hosted object successfully, so any call made
        /// before that throws InvalidActiveXStateException.
        /// </summary>
        private CommonLiveDetectLib._DCommonLiveDetect ocx;
        private AxCommonLiveDetectEventMulticaster eventMulticaster;
        private AxHost.ConnectionPointCookie cookie;

        public AxCommonLiveDetect()
            : base("f968bf6f-304f-435d-a387-a9ab273d1fd7")
        {
            // Routes the host's about-box request to AboutBox, which forwards it to the control's
            // own dialog.
            SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(AboutBox));
        }

        public event _DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler LiveDetectStatusEvent;

        public virtual void AboutBox()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AboutBox();
        }

        public virtual bool StartLiveDetection()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("StartLiveDetection", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.StartLiveDetection();
        }

        /// <summary>
        /// The index is a ushort here but a short in GetShrinkQualifiedImageByIndex; both are
        /// passed through unchanged, so only the short overload can receive a negative index.
        /// </summary>
        public virtual string GetQualifiedImageByIndex(ushort nImgIndex)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetQualifiedImageByIndex", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetQualifiedImageByIndex(nImgIndex);
        }

        public virtual string GetShrinkQualifiedImageByIndex(short nImgIndex)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetShrinkQualifiedImageByIndex", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetShrinkQualifiedImageByIndex(nImgIndex);
        }

        public virtual string GetVersion()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetVersion", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetVersion();
        }

        public virtual bool StartVedio()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("StartVedio", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.StartVedio();
        }

        public virtual bool StopVedio()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("StopVedio", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.StopVedio();
        }

        public virtual string GetUnqualifiedInfo()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetUnqualifiedInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetUnqualifiedInfo();
        }

        public virtual string getProduct()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getProduct", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.getProduct();
        }

        protected override void CreateSink()
        {
            try
            {
                eventMulticaster = new AxCommonLiveDetectEventMulticaster(this);
                // The cookie binds the multicaster to the _DCommonLiveDetectEvents connection
                // point of ocx. If this throws, for example because ocx is still null, the
                // exception is swallowed and no events are delivered.
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(CommonLiveDetectLib._DCommonLiveDetectEvents));
            }
            catch (Exception)
            {
            }
        }

        protected override void DetachSink()
        {
            try
            {
                // When CreateSink failed, cookie is null; the exception that Disconnect then
                // raises is absorbed by the catch below.
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        protected override void AttachInterfaces()
        {
            try
            {
                // If the cast fails, ocx stays null and every forwarding method throws
                // InvalidActiveXStateException.
                ocx = (CommonLiveDetectLib._DCommonLiveDetect)GetOcx();
            }
            catch (Exception)
            {
            }
        }

        internal void RaiseOnLiveDetectStatusEvent(object sender, _DCommonLiveDetectEvents_LiveDetectStatusEventEvent e)
        {
            // With no subscribers the event field is null, so the status is dropped.
            if (LiveDetectStatusEvent != null)
            {
                LiveDetectStatusEvent(sender, e);
            }
        }
    }

    /// <summary>
    /// Carries the single short value from the control's status event, stored exactly as received
    /// with no range check.
    /// </summary>
    public class _DCommonLiveDetectEvents_LiveDetectStatusEventEvent
    {
        public short nGatherImgs;

        public _DCommonLiveDetectEvents_LiveDetectStatusEventEvent(short nGatherImgs)
        {
            this.nGatherImgs = nGatherImgs;
        }
    }

    public delegate void _DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler(object sender, _DCommonLiveDetectEvents_LiveDetectStatusEventEvent e);
}
