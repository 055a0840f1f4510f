/*
 * Runs a demo on the stub COM objects. It raises a chosen number of ticks on a timer with two
 * handlers, removes one handler and ticks once more. It then hands a countdown worker to the
 * monitor and blocks until the worker reports Completed or Failed. The arguments are the tick
 * count, the poll count and the interval in milliseconds.
 */
namespace StdBackgrWorker.Example {
    using System;
    using System.Threading;
    using StdBackgrWorker.Stubs;

    /// <summary>
    /// A worker that answers Started while polls remain, counting them down.
    /// </summary>
    internal sealed class CountdownWorker : IStdBackgrWorker {
        private int m_Polls;
        public readonly ManualResetEvent m_Done = new ManualResetEvent(false);

        public CountdownWorker(int polls) {
            m_Polls = polls;
        }

        public bool Execute() {
            Console.WriteLine("Execute: " + (m_Polls > 0));
            return m_Polls > 0;
        }

        public bool Started() {
            Console.WriteLine("Started: " + m_Polls);
            // Decrements before comparing, so 3 polls give true, true, false and Completed follows
            // the third call. With 0 or fewer polls, Execute returns false and the monitor calls
            // Failed instead.
            return --m_Polls > 0;
        }

        public void Completed() {
            Console.WriteLine("Completed");
            m_Done.Set();
        }

        public void Failed() {
            Console.WriteLine("Failed");
            m_Done.Set();
        }
    }

    /// <summary>
    /// Usage: dotnet run --project example -- TICKS POLLS INTERVAL
    /// </summary>
    internal static class Program {
        private static void Main(string[] args) {
            StdXTimer timer = new StdXTimerStub();
            __StdXTimer_TickEventHandler first = () => Console.WriteLine("Tick: first");
            timer.Tick += first;
            timer.Tick += () => Console.WriteLine("Tick: second");
            for (int i = 0; i < int.Parse(args[0]); i++)
                timer.RaiseTick();
            timer.Tick -= first;
            timer.RaiseTick();

            CountdownWorker worker = new CountdownWorker(int.Parse(args[1]));
            short interval = short.Parse(args[2]);
            StdBackgrWorkerMonitor monitor = new StdBackgrWorkerMonitorStub();
            monitor.StartAndExcecute(worker, ref interval);
            // The polling thread is a background thread, so Main must wait here or the process
            // could end before Completed runs.
            worker.m_Done.WaitOne();
        }
    }
}
