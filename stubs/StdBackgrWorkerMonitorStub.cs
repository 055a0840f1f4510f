// Stand-in for the COM server's StdBackgrWorkerMonitor object, which is not on these machines. The
// server's own behaviour isn't known here: this one reads the members by their names.
namespace StdBackgrWorker.Stubs {
    using System.Threading;

    public sealed class StdBackgrWorkerMonitorStub : StdBackgrWorkerMonitor {
        /// <summary>
        /// Returns at once; a background thread asks the worker every interval milliseconds whether
        /// it is still started, and tells it once it has completed.
        /// </summary>
        public void Start(IStdBackgrWorker iBackgrWorker, ref short iInterval) {
            int interval = iInterval;
            Thread thread = new Thread(() => {
                while (iBackgrWorker.Started())
                    Thread.Sleep(interval);
                iBackgrWorker.Completed();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void StartAndExcecute(IStdBackgrWorker iBackgrWorker, ref short iInterval) {
            if (iBackgrWorker.Execute())
                Start(iBackgrWorker, ref iInterval);
            else
                iBackgrWorker.Failed();
        }
    }
}
