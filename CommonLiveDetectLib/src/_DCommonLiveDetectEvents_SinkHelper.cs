/*
 * Serves as the COM sink that the event provider advises on the control's connection point,
 * passing each LiveDetectStatusEvent call to one managed delegate.
 */
using System.Runtime.InteropServices;

namespace CommonLiveDetectLib
{
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DCommonLiveDetectEvents_SinkHelper : _DCommonLiveDetectEvents
    {
        /// <summary>
        /// Holds the cookie from Advise, so the provider can later Unadvise exactly this sink.
        /// </summary>
        public int m_dwCookie;
        public _DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler
          m_LiveDetectStatusEventDelegate;

        internal _DCommonLiveDetectEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_LiveDetectStatusEventDelegate = null;
        }

        #region _DCommonLiveDetectEvents Members

        public void LiveDetectStatusEvent(short a)
        {
            // Calls that arrive before the provider sets the delegate are dropped.
            if (null != m_LiveDetectStatusEventDelegate)
                m_LiveDetectStatusEventDelegate(a);
            return;
        }
        #endregion
    }

}
