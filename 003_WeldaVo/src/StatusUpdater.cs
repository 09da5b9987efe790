/*
 * Runs one background loop that revalidates a profile's session whenever SetStatus signals or five
 * minutes pass, until it is cancelled. StartWorker cancels any existing worker before starting a
 * new one and passes the profile as the worker argument. The status fields and the manual-reset
 * event are static, so all callers and workers share them.
 */
using System;
using System.ComponentModel;
using System.Threading;
using GuncraftDataService;

static partial class StatusUpdater
{
    private static BackgroundWorker worker = null;
    private static UserInfo.GameStatus currentStatus = UserInfo.GameStatus.InMenu;
    private static string currentState = String.Empty;
    private static readonly ManualResetEvent signal = new ManualResetEvent(false);
    public static void StartWorker(string profile)
    {
        if (worker != null)
        {
            StopWorker();
        }

        BackgroundWorker b = new BackgroundWorker();
        b.WorkerSupportsCancellation = true;
        worker = b;
        worker.DoWork += new DoWorkEventHandler(doWork);
        worker.RunWorkerAsync(profile);
    }
    //stop service
    public static void StopWorker()
    {
        if (worker != null)
        {
            worker.CancelAsync();
            worker = null;
        }
    }
    //background-service
    private static void doWork(object sender, DoWorkEventArgs e)
    {
        BackgroundWorker service = sender as BackgroundWorker;
        while (true)
        {
            //wait up to 5 minutes or until a status change is signaled
            bool signaled = StatusUpdater.signal.WaitOne(new TimeSpan(0, 5, 0));
            // Cancellation is checked only after the wait ends, so a stopped worker can stay
            // asleep for up to five minutes before it exits.
            if (service.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            StatusUpdater.ValidateSession((string)e.Argument);
            // The event is manual-reset, so it stays set until this reset; without it, every later
            // wait would return at once.
            if (signaled) signal.Reset();
        }
    }
    public static void SetStatus(UserInfo.GameStatus nstatus, string nstate)
    {
        currentStatus = nstatus;
        currentState = nstate;
        StatusUpdater.signal.Set();
    }
}
