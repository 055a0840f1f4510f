// Stand-in for the COM server's StdXTimer object and for the COM runtime's part in its events:
// neither is on these machines. It keeps the sinks advised on it and calls Tick on them when
// RaiseTick is called; the library's event provider and sink run for real on it.
namespace StdBackgrWorker.Stubs {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    public sealed class StdXTimerStub : StdXTimer, IConnectionPointContainer, IConnectionPoint, IDisposable {
        private readonly Dictionary<int, __StdXTimer> m_Sinks = new Dictionary<int, __StdXTimer>();
        private int m_NextCookie;
        private __StdXTimer_Event m_EventProvider;

        public void RaiseTick() {
            foreach (__StdXTimer sink in new List<__StdXTimer>(m_Sinks.Values))
                sink.Tick();
        }

        /// <summary>
        /// As the COM runtime does, hands each subscription to the event provider that
        /// __StdXTimer_Event's ComEventInterface attribute names, created on first use.
        /// </summary>
        public event __StdXTimer_TickEventHandler Tick {
            add { EventProvider().Tick += value; }
            remove { EventProvider().Tick -= value; }
        }

        private __StdXTimer_Event EventProvider() {
            if (m_EventProvider == null) {
                ComEventInterfaceAttribute attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(
                    typeof(__StdXTimer_Event), typeof(ComEventInterfaceAttribute));
                m_EventProvider = (__StdXTimer_Event)Activator.CreateInstance(attribute.EventProvider, this);
            }
            return m_EventProvider;
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) {
            ppCP = riid == typeof(__StdXTimer).GUID ? this : null;
        }

        public void Advise(object pUnkSink, out int pdwConnection) {
            pdwConnection = ++m_NextCookie;
            m_Sinks.Add(pdwConnection, (__StdXTimer)pUnkSink);
        }

        public void Unadvise(int dwCookie) {
            m_Sinks.Remove(dwCookie);
        }

        /// <summary>
        /// Releasing the COM object disposes its event provider.
        /// </summary>
        public void Dispose() {
            if (m_EventProvider != null)
                ((IDisposable)m_EventProvider).Dispose();
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) {
            throw new NotImplementedException();
        }

        public void GetConnectionInterface(out Guid pIID) {
            throw new NotImplementedException();
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) {
            throw new NotImplementedException();
        }

        public void EnumConnections(out IEnumConnections ppEnum) {
            throw new NotImplementedException();
        }
    }
}
