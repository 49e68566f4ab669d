/*
 * Connects managed handlers to the control's LiveDetectStatusEvent through the COM
 * connection-point protocol. The constructor keeps the source object as a connection point
 * container. The first add looks up the connection point for the event interface, and each add
 * then advises a new sink helper and keeps it with its cookie. Remove unadvises the first matching
 * sink, and when the last one goes it releases the connection point so a later add starts over.
 * Add and remove lock on the provider, so they do not interleave.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;

namespace CommonLiveDetectLib
{
    internal sealed partial class _DCommonLiveDetectEvents_EventProvider : _DCommonLiveDetectEvents_Event, IDisposable
    {
        #region Implementation

        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per successful add, in add order; it is null until the first add
        /// and again after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Add tests this for null to decide whether Init must run first.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint tmp = null;
            // This is the same Guid as _DCommonLiveDetectEvents, the IID of the event interface.
            Guid g = new Guid("29A98D09-1DE8-41B1-9FB9-45026CD6352D");
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out tmp);
            m_ConnectionPoint = tmp;
            // A fresh list here also replaces the list that the last remove set to null.
            m_aEventSinkHelpers = new ArrayList();
        }

        #endregion

        #region _DCommonLiveDetectEvents_Event Members

        /// <summary>
        /// Adds a LiveDetectStatusEvent handler.
        /// </summary>
        /// <param name="handler">Event handler.</param>
        public void add_LiveDetectStatusEvent(_DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint)
                    Init();

                // Each add gets its own sink and its own Advise, so adding the same handler twice
                // creates two subscriptions and the handler is called twice.
                _DCommonLiveDetectEvents_SinkHelper helper = new _DCommonLiveDetectEvents_SinkHelper();
                int cookie = 0;
                // The sink is stored only after Advise returns its cookie, so an Advise that
                // throws leaves the list unchanged.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LiveDetectStatusEventDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Removes a LiveDetectStatusEvent handler.
        /// </summary>
        /// <param name="handler">Event handler.</param>
        public void remove_LiveDetectStatusEvent(_DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler handler)
        {
            lock (this)
            {
                if (null != m_aEventSinkHelpers)
                {
                    int len = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < len; i++)
                    {
                        _DCommonLiveDetectEvents_SinkHelper helper =
                          (_DCommonLiveDetectEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Matching is by delegate equality and stops at the first hit, so one
                        // remove undoes one add; a handler that was never added changes nothing.
                        if ((null != helper.m_LiveDetectStatusEventDelegate) && (helper.m_LiveDetectStatusEventDelegate.Equals(handler)))
                        {
                            // The break below is needed after RemoveAt because later indices have
                            // shifted and len is stale.
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);

                            // len was counted before the removal, so 1 means the list is now
                            // empty. For example, after two adds and two removes, the connection
                            // point is released only on the second remove.
                            if (len == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Constructor

        public _DCommonLiveDetectEvents_EventProvider(object objSource)
        {
            // The cast throws InvalidCastException if the source is not a connection point
            // container.
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // Runs the Finalize method found by reflection on this instance, then suppresses
            // finalization so the garbage collector does not run it a second time.
            typeof(_DCommonLiveDetectEvents_EventProvider)
                .GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(this, null);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
