/*
 * Background-worker handler that sends the rank dictionary in e.Argument to the stats service
 * under LogUser. The client is disposed in finally, and any failure, including a bad cast, is only
 * logged.
 */
using System.Collections.Generic;
using System;
internal sealed partial class RoundController {
    private void SubmitRankings(object sender, System.ComponentModel.DoWorkEventArgs e) {
        try {
            GameStatsClient client = new GameStatsClient(StringTable.ckg(-916696559), AppState.GetServiceEndpoint());
            try {
                client.UpdateRanksForPlayers(AppState.LogUser, (Dictionary<string, int>)e.Argument);
            }  finally {
                ((IDisposable)client).Dispose();
            }
        }  catch (Exception ex) {
            AppState.StorageFile.LogInfo(ex);
        }
    }
}
