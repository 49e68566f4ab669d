/*
 * Routes the managed LiveDetectStatusEvent's add and remove to the provider's own methods, and
 * tears the connection down in the finalizer: under a lock on the provider, it unadvises every
 * sink by its cookie and releases the connection point.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonLiveDetectLib
{
    internal sealed partial class _DCommonLiveDetectEvents_EventProvider
    {
        #region _DCommonLiveDetectEvents_Event Members

        event _DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler _DCommonLiveDetectEvents_Event.LiveDetectStatusEvent
        {
            add { add_LiveDetectStatusEvent(value); }
            remove { remove_LiveDetectStatusEvent(value); }
        }

        #endregion

        #region Finalizer

        /// <summary>
        /// Dispose invokes this by reflection: every sink is unadvised and the connection point
        /// released, so the next add runs Init again.
        /// </summary>
        ~_DCommonLiveDetectEvents_EventProvider()
        {
            lock (this)
            {
                // A null connection point means no handler was ever connected, or teardown has
                // already run.
                if (null == m_ConnectionPoint)
                    return;
                try
                {
                    foreach (_DCommonLiveDetectEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                catch (Exception)
                {
                }
                // This is reached even when Unadvise or the release threw, because the empty catch
                // swallows the exception.
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }

        #endregion
    }
}
