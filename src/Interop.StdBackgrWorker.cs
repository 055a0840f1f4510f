/*
 * Declares the COM types a .NET caller uses to reach a background worker component. A monitor
 * object takes a worker and a 16-bit interval, and the worker exposes Execute, Completed, Failed
 * and Started calls. A timer object exposes RaiseTick and a Tick event. A .NET handler attached to
 * Tick goes through __StdXTimer_EventProvider, which finds the timer's connection point on the
 * first attach, advises one sink helper per handler, and forwards each COM callback to that
 * handler's delegate. The provider's sink list and connection point are shared state, guarded by
 * locking on the provider, and are reset once the last handler is removed.
 */
namespace StdBackgrWorker {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The CoClass attribute lets `new StdBackgrWorkerMonitor()` create
    /// StdBackgrWorkerMonitorClass, and the GUID matches _StdBackgrWorkerMonitor, so both names
    /// refer to the same COM interface.
    /// </summary>
    [ComImport, CoClass(typeof(StdBackgrWorkerMonitorClass))]
    [Guid("3730B523-B7CD-4987-B52E-42A533A325EA")]
    public interface StdBackgrWorkerMonitor : _StdBackgrWorkerMonitor {
    }
    /// <summary>
    /// The GUID is the same as _IStdBackgrWorker's, and CoClass lets `new IStdBackgrWorker()`
    /// create IStdBackgrWorkerClass.
    /// </summary>
    [ComImport, CoClass(typeof(IStdBackgrWorkerClass))]
    [Guid("FC455E73-0146-4670-950F-F40E59A04AB6")]
    public interface IStdBackgrWorker : _IStdBackgrWorker {
    }
    /// <summary>
    /// Combines the method interface with the event interface, so one reference gives access to
    /// RaiseTick and the Tick event.
    /// </summary>
    [ComImport, Guid("563CA13D-0A60-4A2D-9C98-EB5CD7D7FADA"), CoClass(typeof(StdXTimerClass))]
    public interface StdXTimer : _StdXTimer, __StdXTimer_Event {
    }
    /// <summary>
    /// One instance is passed to Advise for each attached handler, and the COM object calls its
    /// Tick through IDispatch with DispId 1.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class __StdXTimer_SinkHelper : __StdXTimer {
        /// <summary>
        /// Stays null until add_Tick sets it after Advise returns; remove_Tick matches handlers
        /// against this field.
        /// </summary>
        public __StdXTimer_TickEventHandler m_TickDelegate;
        /// <summary>
        /// Holds the value Advise returns and stays zero until then; remove_Tick passes it to
        /// Unadvise.
        /// </summary>
        public int m_dwCookie;
        internal __StdXTimer_SinkHelper() {
            m_dwCookie = 0;
            m_TickDelegate = null;
        }

        /// <summary>
        /// Forwards the COM callback to the single stored handler, so each sink serves exactly one
        /// delegate.
        /// </summary>
        public void Tick() {
            if (m_TickDelegate != null)
                m_TickDelegate();
        }
    }
    /// <summary>
    /// Maps adding and removing Tick handlers on the interface to add_Tick and remove_Tick on
    /// __StdXTimer_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(__StdXTimer), typeof(__StdXTimer_EventProvider))]
    public interface __StdXTimer_Event {
        event __StdXTimer_TickEventHandler Tick;
    }
    [ComVisibleAttribute(false)]
    public delegate void __StdXTimer_TickEventHandler();
    /// <summary>
    /// A dispatch-only outgoing interface, so the COM object identifies Tick by DispId 1 rather
    /// than by vtable slot.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("7E00AFC3-937E-4ECB-B4F1-A505EC297C84")]
    public interface __StdXTimer {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Tick();
    }
    /// <summary>
    /// ComSourceInterfaces names __StdXTimer as the outgoing event interface in a list terminated
    /// by two nulls.
    /// </summary>
    [ComImport]
    [ComSourceInterfaces("StdBackgrWorker.__StdXTimer\0\0"), ClassInterface(ClassInterfaceType.None), Guid("FA0004C3-0CC1-4B0D-B537-9A7C45FCAEA8"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class StdXTimerClass : _StdXTimer, StdXTimer, __StdXTimer_Event {
        /// <summary>
        /// Uses the same DispId as RaiseTick on _StdXTimer, so late-bound and early-bound calls
        /// reach the same member.
        /// </summary>
        [DispId(1610809347)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern virtual void RaiseTick();

        /// <summary>
        /// Attaching to or detaching from this extern event goes through the event provider, not
        /// through a field.
        /// </summary>
        public extern virtual event __StdXTimer_TickEventHandler Tick;
    }
    [ComImport]
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("6D770266-D709-4377-B137-58F558672D25")]
    public class StdBackgrWorkerMonitorClass : _StdBackgrWorkerMonitor, StdBackgrWorkerMonitor {
        /// <summary>
        /// The interval is passed by reference as a 16-bit value, limited to -32768..32767, and any
        /// change the callee makes is visible to the caller after the call.
        /// </summary>
        [DispId(1610809346)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern virtual void Start([In, MarshalAs(UnmanagedType.Interface)]IStdBackgrWorker iBackgrWorker, [In, Out]ref short iInterval);

        [DispId(1610809347), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern virtual void StartAndExcecute([In, MarshalAs(UnmanagedType.Interface)]IStdBackgrWorker iBackgrWorker, [In, Out]ref short iInterval);
}
    /// <summary>
    /// Dual interface, so the same four methods can be reached through the vtable or through
    /// IDispatch by the DispIds listed.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("FC455E73-0146-4670-950F-F40E59A04AB6")]
    public interface _IStdBackgrWorker {

        [DispId(1610809344), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool Execute();
        [DispId(1610809345), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Completed();
        [DispId(1610809346), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Failed();
        [DispId(1610809347), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool Started();
}
    /// <summary>
    /// Shares its GUID with StdBackgrWorkerMonitor, which adds only the CoClass mapping.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [Guid("3730B523-B7CD-4987-B52E-42A533A325EA")]
    public interface _StdBackgrWorkerMonitor {
        [DispId(1610809346), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Start([In, MarshalAs(UnmanagedType.Interface)]IStdBackgrWorker iBackgrWorker, [In, Out]ref short iInterval);
        [DispId(1610809347), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void StartAndExcecute([In, MarshalAs(UnmanagedType.Interface)]IStdBackgrWorker iBackgrWorker, [In, Out]ref short iInterval);
}
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("563CA13D-0A60-4A2D-9C98-EB5CD7D7FADA")]
    public interface _StdXTimer {
        [DispId(1610809347), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RaiseTick();
}
    /// <summary>
    /// A creatable class implementing the worker interface, and the class
    /// StdBackgrWorkerMonitorClass receives when `new IStdBackgrWorker()` is used.
    /// </summary>
    [ComImport]
    [Guid("16C756A2-4D53-4568-8569-82ECA6BF9FD0"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class IStdBackgrWorkerClass : _IStdBackgrWorker, IStdBackgrWorker {
        [DispId(1610809344), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern virtual bool Execute();
        [DispId(1610809345), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern virtual void Completed();
        [DispId(1610809346), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern virtual void Failed();
        [DispId(1610809347), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern virtual bool Started();
}
}
namespace StdBackgrWorker {
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    internal sealed partial class __StdXTimer_EventProvider : __StdXTimer_Event, IDisposable {
        /// <summary>
        /// Holds one sink helper per attached handler; it is null before the first attach and again
        /// after the last detach.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value tells add_Tick to run Init before advising.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Set once by the constructor and kept for re-running Init after the connection point has
        /// been released.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        private void Init() {
            Guid eventInterfaceId = new Guid(new byte[] {0xc3, 0xaf, 0x0, 0x7e, 0x7e, 0x93, 0xcb, 0x4e, 0xb4,
                                                         0xf1, 0xa5, 0x5, 0xec, 0x29, 0x7c, 0x84});
            // The connection point is looked up by the event interface ID held in these bytes. If
            // the container has no such point, m_ConnectionPoint stays null and the next Advise call
            // fails.
            m_ConnectionPointContainer.FindConnectionPoint(ref eventInterfaceId, out m_ConnectionPoint);
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Each call creates a new sink, so attaching the same handler twice gives two sinks and
        /// two calls per tick.
        /// </summary>
        public void add_Tick(__StdXTimer_TickEventHandler handler) {
            Monitor.Enter(this);
            try {
                // Also true after remove_Tick released the point, so a later attach finds it
                // again.
                if (m_ConnectionPoint == null)
                    Init();
                __StdXTimer_SinkHelper eventSinkHelper = new __StdXTimer_SinkHelper();
                // Advise registers the sink with the COM object before the delegate is stored.
                // Tick checks the delegate for null, so a callback that arrives in between is
                // ignored.
                // The cookie is the only handle Unadvise accepts, so it stays with the sink it
                // belongs to.
                m_ConnectionPoint.Advise(eventSinkHelper, out eventSinkHelper.m_dwCookie);
                eventSinkHelper.m_TickDelegate = handler;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only the first sink whose delegate equals the handler is removed; a handler attached
        /// twice needs two removals, and an unknown handler leaves everything unchanged.
        /// </summary>
        public void remove_Tick(__StdXTimer_TickEventHandler handler) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int count = m_aEventSinkHelpers.Count;
                    for (int j = 0; j < count; j++) {
                        __StdXTimer_SinkHelper eventSinkHelper = (__StdXTimer_SinkHelper)m_aEventSinkHelpers[j];
                        if (eventSinkHelper.m_TickDelegate != null && eventSinkHelper.m_TickDelegate.Equals(handler)) {
                            // The loop breaks right after this removal, so the shifted indices are
                            // never read.
                            m_aEventSinkHelpers.RemoveAt(j);
                            m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // count is the size before RemoveAt, so 1 means the list is now empty;
                            // for example, with one handler attached, removing it releases the
                            // connection point, and the next add_Tick calls Init again.
                            if (count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object has no IConnectionPointContainer; no
        /// connection point is searched for until the first handler is attached.
        /// </summary>
        public __StdXTimer_EventProvider(object container) {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Suppressing finalization after Finalize has run keeps the garbage collector from running
        /// it a second time.
        /// </summary>
        public void Dispose() {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
