/*
 * Tests the COM event plumbing of the live-detection interop and its AxHost wrapper. ControlEvents
 * acts as the control: FindConnectionPoint returns the object itself and records the requested
 * interface, Advise keeps each sink under a new cookie, and Raise calls the event on each sink.
 * The event provider is looked up by name in the interop assembly and created over that object.
 * Adding a handler advises a sink, removing it unadvises, and Dispose disconnects whatever is
 * left. The AxHost wrapper is created without its constructor to check its multicaster and its
 * refusal of calls before the control exists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Serialization;
using System.Windows.Forms;
using AxCommonLiveDetectLib;
using CommonLiveDetectLib;
using Xunit;

namespace JaltaVan.Tests
{
    public class LiveDetectTests
    {
        /// <summary>
        /// The control's side of the events: a container with one connection point that keeps the
        /// advised sinks and raises the event on each of them.
        /// </summary>
        private class ControlEvents : IConnectionPointContainer, IConnectionPoint
        {
            /// <summary>
            /// Maps cookie to sink. Sinks leave only through Unadvise, so an empty map after
            /// Dispose shows every sink was unadvised.
            /// </summary>
            public readonly Dictionary<int, _DCommonLiveDetectEvents> Sinks = new Dictionary<int, _DCommonLiveDetectEvents>();
            /// <summary>
            /// The interface id from the last FindConnectionPoint call.
            /// </summary>
            public Guid FoundInterface;
            /// <summary>
            /// Cookies start at 1 and only grow, so every Advise gets a distinct key, even after
            /// removals.
            /// </summary>
            private int nextCookie = 1;

            public void Raise(short n)
            {
                // Iterating over a copy lets a sink unadvise during the call without breaking the
                // enumeration.
                foreach (var sink in new List<_DCommonLiveDetectEvents>(Sinks.Values))
                    sink.LiveDetectStatusEvent(n);
            }

            public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
            {
                FoundInterface = riid;
                ppCP = this;
            }

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                pdwCookie = nextCookie++;
                // The cast requires the sink to implement _DCommonLiveDetectEvents; any other
                // object throws InvalidCastException here.
                Sinks.Add(pdwCookie, (_DCommonLiveDetectEvents)pUnkSink);
            }

            public void Unadvise(int dwCookie)
            {
                Sinks.Remove(dwCookie);
            }

            /// <summary>
            /// These members throw NotImplementedException if called; the tests pass without
            /// reaching them.
            /// </summary>
            public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
            public void GetConnectionInterface(out Guid pIID) { throw new NotImplementedException(); }
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
            public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
        }

        [Fact]
        public void EventProvider_RoutesTheEventToEachAddedHandlerUntilRemoved()
        {
            var control = new ControlEvents();
            // The provider type is looked up by name in the interop assembly and created through
            // Activator, with the fake control as its only constructor argument.
            var providerType = typeof(_DCommonLiveDetectEvents_Event).Assembly.GetType("CommonLiveDetectLib._DCommonLiveDetectEvents_EventProvider");
            var provider = (_DCommonLiveDetectEvents_Event)Activator.CreateInstance(providerType, control);
            var first = new List<short>();
            var second = new List<short>();
            CommonLiveDetectLib._DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler h1 = n => first.Add(n);
            CommonLiveDetectLib._DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler h2 = n => second.Add(n);

            provider.LiveDetectStatusEvent += h1;
            provider.LiveDetectStatusEvent += h2;
            // Both handlers get 3; after h1 is removed, only h2 gets 5.
            control.Raise(3);
            provider.LiveDetectStatusEvent -= h1;
            control.Raise(5);

            // The provider asked for the connection point by the events interface's GUID.
            Assert.Equal(typeof(_DCommonLiveDetectEvents).GUID, control.FoundInterface);
            Assert.Equal(new short[] { 3 }, first);
            Assert.Equal(new short[] { 3, 5 }, second);

            // Dispose unadvises every sink that is still connected.
            ((IDisposable)provider).Dispose();
            Assert.Empty(control.Sinks);
        }

        [Fact]
        public void AxControl_RaisesStatusWithItselfAsSender_AndRefusesCallsBeforeTheControlExists()
        {
            // Mono has no ActiveX, so the wrapper is built without running AxHost's constructor.
            var ax = (AxCommonLiveDetect)FormatterServices.GetUninitializedObject(typeof(AxCommonLiveDetect));
            object sender = null;
            short gathered = 0;
            // The handler records the sender and the nGatherImgs field of the event arguments.
            ax.LiveDetectStatusEvent += (s, e) => { sender = s; gathered = e.nGatherImgs; };

            // The multicaster turns the raw event call into ax's LiveDetectStatusEvent, with ax as
            // the sender and 4 as nGatherImgs.
            new AxCommonLiveDetectEventMulticaster(ax).LiveDetectStatusEvent(4);

            Assert.Same(ax, sender);
            Assert.Equal(4, gathered);
            // The underlying control was never created, so calling a method throws
            // AxHost.InvalidActiveXStateException.
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.StartLiveDetection());
        }
    }
}
