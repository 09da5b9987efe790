using System;
using System.Windows.Forms;

/// <summary>
/// Starts the dedicated server window.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        AppState.EnableCrashHandling();
        AppState.StartWatchers();
        Application.Run(new LobbyForm());
    }
}
