/*
 * Tears down the Tick event wiring under the instance lock: each advised sink is unadvised, then
 * the connection point is released.
 */
namespace StdBackgrWorker {
    using System.Runtime.InteropServices;
    using System.Threading;

    internal sealed partial class __StdXTimer_EventProvider {
        event __StdXTimer_TickEventHandler __StdXTimer_Event.Tick {
            add { add_Tick(value); }
            remove { remove_Tick(value); }
        }

        /// <summary>
        /// Unadvises every sink still registered and releases the connection point, as remove_Tick
        /// does after the last sink.
        /// </summary>
        public void Finalize() {
            Monitor.Enter(this);
            try {
                // This field is null after a teardown, so a second call does nothing.
                if (m_ConnectionPoint != null) {
                    foreach (__StdXTimer_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally {
                // This sits in finally so the lock is freed even when Unadvise or the release
                // throws.
                Monitor.Exit(this);
            }
        }
    }
}
