using System;
using Microsoft.Xna.Framework;

internal class ClickEventArgs : EventArgs {
    private readonly PlayerIndex playerIndex;

    internal ClickEventArgs(PlayerIndex playerIndex) {
        this.playerIndex = playerIndex;
    }

    internal PlayerIndex GetPlayerIndex() {
        return playerIndex;
    }
}
