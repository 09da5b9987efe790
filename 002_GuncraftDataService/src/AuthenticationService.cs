/*
 * Keeps a user's presence reported to a remote authentication service. Start runs a background
 * loop that checks in at least every five minutes. QueueStatus stores the latest game status and
 * content and wakes the loop so it checks in at once. CheckIn sends the stored status through a
 * WCF client and returns true or false, logging any failure.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;

using GuncraftDataService;
using System.Threading;

internal static class AuthenticationService
{
    private static BackgroundWorker foregroundStatsWorker;


    /// <summary>
    /// Status and content sent on each check-in. They keep these defaults until QueueStatus first
    /// runs, and every worker shares them because they are static.
    /// </summary>
    private static UserInfo.GameStatus lastGameStatus = GuncraftDataService.UserInfo.GameStatus.InMenu;
    private static String lastContent = string.Empty;
    private static readonly ManualResetEvent _manualEvent = new ManualResetEvent(false);

    internal static void Start(String steamUsername)
    {
        if (foregroundStatsWorker != null)
        {
            Stop();
        }

        foregroundStatsWorker = new BackgroundWorker();
        foregroundStatsWorker.WorkerSupportsCancellation = true;

        foregroundStatsWorker.DoWork += new DoWorkEventHandler(StatsWorker);
        foregroundStatsWorker.RunWorkerAsync(steamUsername);
    }
    internal static void Stop()
    {
        if (foregroundStatsWorker != null)
        {
            // Cancellation is seen only after WaitOne returns, so a stopped loop can wait up to
            // five minutes, or until the next QueueStatus, before it exits without a final
            // check-in.
            foregroundStatsWorker.CancelAsync();
            foregroundStatsWorker = null;
        }
    }

    private static void StatsWorker(object sender, DoWorkEventArgs e)
    {

        BackgroundWorker worker = sender as BackgroundWorker;
        while (true)
        {
            // True when QueueStatus signalled and false after the five-minute timeout; a check-in
            // follows in both cases.
            bool signal = _manualEvent.WaitOne(new TimeSpan(0, 5, 0));

            if (worker.CancellationPending)
            {
                e.Cancel = true;
                break;
            }

            CheckIn((String)e.Argument);

            if (signal)
            {
                _manualEvent.Reset();
            }
        }
    }
    internal static Boolean CheckIn(String steamUsername)
    {

        try
        {
            using (var client = new UserAuthenticationClient("WSHttpBinding_IUserAuthentication", GameState2.GetClientDataPath()))
            {
                GameState2.Log.Debug("Attempting Check-In.");

                SystemMessage msg = client.CheckIn(steamUsername, lastGameStatus, lastContent);
                // A returned SystemMessage means the service rejected the check-in, and null means
                // it succeeded.
                if (msg != null)
                {
                    GameState2.Log.Error("CheckIn Error:\n" + msg.MessageBody);
                    return false;
                }
                else
                {
                    GameState2.Log.Debug("User Checked In.");
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            GameState2.Log.Error("STACK: " + e);

            return false;
        }
    }

    internal static void QueueStatus(UserInfo.GameStatus gameStatus, string content)
    {
        lastGameStatus = gameStatus;
        lastContent = content;
        _manualEvent.Set();

    }

}
