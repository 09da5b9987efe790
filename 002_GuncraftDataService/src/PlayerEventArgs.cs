/*
 * Event data carrying a load-stage value and an optional player index, exposed through get and set
 * methods. Both fields keep their defaults until set, so the index starts as null.
 */
using System;
using Lidgren.Network;
using GuncraftDataService;

using Microsoft.Xna.Framework;

public sealed class PlayerEventArgs: EventArgs
{
    #region Fields

    private LoadStage player;
    private PlayerIndex? playerIndex;

    #endregion

    #region Public methods

    public LoadStage GetPlayer()
    {
        return this.player;
    }

    public void SetPlayer(LoadStage value)
    {
        this.player = value;
    }

    public PlayerIndex? GetPlayerIndex()
    {
        return this.playerIndex;
    }

    public void SetPlayerIndex(PlayerIndex? value)
    {
        this.playerIndex = value;
    }

    #endregion
}
