/*
 * Checks, through the stub timer, how Tick subscriptions made with += and -= reach handlers. Every
 * handler runs on each tick in subscription order, and duplicates count separately. A removal
 * affects only the named handler, and Dispose cuts every handler off.
 */
namespace StdBackgrWorker.Tests {
    using System;
    using System.Collections.Generic;
    using StdBackgrWorker.Stubs;
    using Xunit;

    public class StdXTimerTests {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts with an empty call log.
        /// </summary>
        private readonly List<string> m_Calls = new List<string>();
        /// <summary>
        /// These delegates are kept in fields so that -= receives the same delegate instances that
        /// += added.
        /// </summary>
        private readonly __StdXTimer_TickEventHandler m_First;
        private readonly __StdXTimer_TickEventHandler m_Second;

        public StdXTimerTests() {
            m_First = () => m_Calls.Add("first");
            m_Second = () => m_Calls.Add("second");
        }

        [Fact]
        public void EverySubscribedHandlerGetsEveryTick() {
            StdXTimer timer = new StdXTimerStub();
            timer.Tick += m_First;
            timer.Tick += m_Second;
            timer.RaiseTick();
            timer.RaiseTick();
            Assert.Equal(new[] { "first", "second", "first", "second" }, m_Calls);
        }

        [Fact]
        public void RemovingAHandlerStopsOnlyItsTicks() {
            StdXTimer timer = new StdXTimerStub();
            timer.Tick += m_First;
            timer.Tick += m_Second;
            timer.Tick -= m_First;
            timer.RaiseTick();
            Assert.Equal(new[] { "second" }, m_Calls);
        }

        [Fact]
        public void HandlerAddedTwiceIsCalledTwiceAndNeedsTwoRemovals() {
            StdXTimer timer = new StdXTimerStub();
            timer.Tick += m_Second;
            timer.Tick += m_First;
            timer.Tick += m_First;
            timer.RaiseTick();
            Assert.Equal(new[] { "second", "first", "first" }, m_Calls);
            m_Calls.Clear();
            // Each -= removes one of the two first subscriptions, so first runs once here and not
            // at all after the next removal.
            timer.Tick -= m_First;
            timer.RaiseTick();
            Assert.Equal(new[] { "second", "first" }, m_Calls);
            m_Calls.Clear();
            timer.Tick -= m_First;
            timer.RaiseTick();
            Assert.Equal(new[] { "second" }, m_Calls);
        }

        [Fact]
        public void RemovingAHandlerNeverAddedChangesNothing() {
            StdXTimer timer = new StdXTimerStub();
            // Removing a handler before any subscription must not throw and must not block later
            // additions.
            timer.Tick -= m_First;
            timer.Tick += m_Second;
            timer.Tick -= m_First;
            timer.RaiseTick();
            Assert.Equal(new[] { "second" }, m_Calls);
        }

        [Fact]
        public void DisposeUnadvisesEverySink() {
            StdXTimer timer = new StdXTimerStub();
            timer.Tick += m_First;
            timer.Tick += m_Second;
            // The closing COM release needs a real COM object, and may throw on this platform.
            Record.Exception(() => ((IDisposable)timer).Dispose());
            // The stub raises Tick only on sinks still advised, so an empty log shows each sink
            // was unadvised even if the release threw.
            timer.RaiseTick();
            Assert.Empty(m_Calls);
        }
    }
}
