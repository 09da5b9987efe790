/*
 * Runs the host side of a match for GameHost2: it draws a debug HUD of round timing and per-player
 * connection data, starts rounds, and serialises round, admin, rank and block-change state into
 * Lidgren messages. Most methods read the shared roundManager.players table and GameState.Session
 * settings, then build a message with this.Server.CreateMessage, write a MessageType byte first
 * and hand it to SendTo or Broadcast. Several senders take a connection that, when null, turns a
 * single reply into a broadcast to every connection. StartRound must run after the session
 * settings are chosen, because it loads the world and spawns actors from them.
 */
#define LOG

internal sealed partial class GameHost2
{
    /// <summary>
    /// Draws a translucent black panel on the right half of panelBounds with a timer line and two
    /// text rows per player. For example, with panelBounds Width 800 and Left 0, hudArea.X is 416
    /// and its width 384; with 3 players its height is 3*48+24 = 168, leaving one 24-pixel header
    /// row plus two 24-pixel rows per player.
    /// </summary>
    private void DrawHud(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
    {
        // Counts 24-pixel text rows used so far; each player advances it by 2.
        int row = 0;
        this.hudArea.X = this.panelBounds.Width / 2 + this.panelBounds.Left + 16;
        this.hudArea.Y = this.panelBounds.Y;
        this.hudArea.Width = this.panelBounds.Width / 2 - 16;
        this.hudArea.Height = this.roundManager.players.Count * 48 + 24;
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), this.hudArea, Microsoft.Xna.Framework.Color.Black * 0.75f);
        int minutes = 0;
        int seconds;
        string text;
        Microsoft.Xna.Framework.Color labelColor;
        // Picks the label, colour and countdown for the current phase; minutes stays 0 while
        // preparing.
        if (this.roundManager.IsPreparing)
        {
            text = ResourceStrings2.cqe();
            labelColor = Microsoft.Xna.Framework.Color.Yellow;
            int interval = this.roundManager.PingIntervalSeconds;
            System.TimeSpan elapsed = this.roundManager.RoundTimer.Elapsed;
            // Counts down the ping interval: with PingIntervalSeconds 30 and 12.7 s elapsed, the
            // cast truncates to 12 and seconds shows 18.
            seconds = interval - (int)elapsed.TotalSeconds;
        }
        else if (this.roundManager.IsEnding)
        {
            text = ResourceStrings2.cft();
            labelColor = Microsoft.Xna.Framework.Color.Yellow;
            // TimeLimits is indexed by the session mode and is read as minutes by FromMinutes
            // below.
            double limit = GameState.Session.TimeLimits[(int)GameState.Session.Mode];
            System.TimeSpan elapsed = this.roundManager.FreeBuildTimer.Elapsed;
            // With a 10-minute limit and 3.5 minutes elapsed, remaining is 6.5 minutes, so minutes
            // shows 6.
            System.TimeSpan remaining = System.TimeSpan.FromMinutes(limit - elapsed.TotalMinutes);
            minutes = (int)remaining.TotalMinutes;
            // Seconds counts down from 59 within each elapsed minute: 30 seconds into a minute it
            // shows 29.
            seconds = 59 - this.roundManager.FreeBuildTimer.Elapsed.Seconds;
        }
        else
        {
            // Same countdown as the ending branch, differing only in the label colour.
            text = ResourceStrings2.cft();
            labelColor = Microsoft.Xna.Framework.Color.GreenYellow;
            double limit = GameState.Session.TimeLimits[(int)GameState.Session.Mode];
            System.TimeSpan elapsed = this.roundManager.FreeBuildTimer.Elapsed;
            System.TimeSpan remaining = System.TimeSpan.FromMinutes(limit - elapsed.TotalMinutes);
            minutes = (int)remaining.TotalMinutes;
            seconds = 59 - this.roundManager.FreeBuildTimer.Elapsed.Seconds;
        }
        // The timer label and value are drawn only for timed sessions; the clock line below is
        // always drawn.
        if (GameState.Session.IsTimed)
        {
            spriteBatch.DrawString(this.debugFont, text + ResourceStrings.ResolveString(474071535), new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.X + 32), (float)this.panelBounds.Y), labelColor);
            spriteBatch.DrawString(this.debugFont, string.Concat(minutes, ResourceStrings.ResolveString(474071618), seconds), new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.X + this.hudArea.Width / 5), (float)this.panelBounds.Y), Microsoft.Xna.Framework.Color.White);
        }
        // Shows the network clock from NetTime.Now formatted with a resolved format string, at the
        // middle of the panel header.
        spriteBatch.DrawString(this.debugFont, ResourceStrings2.ccy() + ResourceStrings.ResolveString(474071535) + Lidgren.Network.NetTime.Now.ToString(ResourceStrings.ResolveString(474050668)), new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.X + this.hudArea.Width / 2), (float)this.panelBounds.Y), Microsoft.Xna.Framework.Color.White);
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            Microsoft.Xna.Framework.Color nameColor = Microsoft.Xna.Framework.Color.White;
            // Team colour for the name; players on neither team keep white.
            if (player.CurrentTeam == Team.XYZ_Blue)
            {
                nameColor = Microsoft.Xna.Framework.Color.Blue;
            }
            if (player.CurrentTeam == Team.XYZ_Red)
            {
                nameColor = Microsoft.Xna.Framework.Color.Red;
            }
            // Each player's first row sits at row*24 + 24 below the panel top and holds id, name
            // and level data; the second row at row*24 + 48 holds connection details.
            spriteBatch.DrawString(this.debugFont, player.PlayerId.ToString(), new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.X + 8), (float)(this.hudArea.Y + row * 24 + 24)), Microsoft.Xna.Framework.Color.White);
            spriteBatch.DrawString(this.debugFont, player.Name, new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.X + 32), (float)(this.hudArea.Y + row * 24 + 24)), nameColor);
            spriteBatch.DrawString(this.debugFont, ResourceStrings2.cxs() + ResourceStrings.ResolveString(474071618), new Microsoft.Xna.Framework.Vector2((float)this.hudArea.X + (float)this.hudArea.Width / 2.5f, (float)(this.hudArea.Y + row * 24 + 48)), Microsoft.Xna.Framework.Color.White);
            Microsoft.Xna.Framework.Color statusColor = Microsoft.Xna.Framework.Color.Gray;
            // Status text is gray by default, red when disconnected and light green when
            // connected.
            if (player.Connection.Status == Lidgren.Network.NetConnectionStatus.Disconnected)
            {
                statusColor = Microsoft.Xna.Framework.Color.Red;
            }
            if (player.Connection.Status == Lidgren.Network.NetConnectionStatus.Connected)
            {
                statusColor = Microsoft.Xna.Framework.Color.LightGreen;
            }
            // AverageRoundtripTime is in seconds, so multiplying by 1000 shows milliseconds.
            float averageRoundtripTime = player.Connection.AverageRoundtripTime * 1000f;
            spriteBatch.DrawString(this.debugFont, player.Connection.Status.ToString(), new Microsoft.Xna.Framework.Vector2((float)this.hudArea.X + (float)this.hudArea.Width / 2.5f + 70f, (float)(this.hudArea.Y + row * 24 + 48)), statusColor);
            spriteBatch.DrawString(this.debugFont, ResourceStrings.ResolveString(474050678) + averageRoundtripTime.ToString(ResourceStrings.ResolveString(474050683)) + ResourceStrings.ResolveString(474050574), new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.Right - 125), (float)(this.hudArea.Y + row * 24 + 48)), Microsoft.Xna.Framework.Color.White * 0.75f);
            spriteBatch.DrawString(this.debugFont, ResourceStrings.ResolveString(474050583) + player.LastUpdateTime.ToString(ResourceStrings.ResolveString(474050668)), new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.X + 32), (float)(this.hudArea.Y + row * 24 + 48)), Microsoft.Xna.Framework.Color.White);
            // Joins the level, tier and rank with a resolved separator string between each.
            spriteBatch.DrawString(this.debugFont, string.Concat(new object[]
            {
                ResourceStrings.ResolveString(474050592),
                player.Level,
                ResourceStrings.ResolveString(474083325),
                player.Tier,
                ResourceStrings.ResolveString(474083325),
                player.Rank
            }), new Microsoft.Xna.Framework.Vector2((float)(this.hudArea.X + this.hudArea.Width / 3), (float)(this.hudArea.Y + row * 24 + 24)), Microsoft.Xna.Framework.Color.White * 0.75f);
            row += 2;
        }
    }

    /// <summary>
    /// Buffers eight log lines: the server's sent and received message, packet and byte totals from
    /// Lidgren statistics, then the crater and ore counts supplied by the caller.
    /// </summary>
    internal void LogNetStats(int craterCount, int oreCount)
    {
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474083388), this.Server.Statistics.SentMessages));
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474084296), this.Server.Statistics.SentPackets));
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474084315), this.Server.Statistics.SentBytes));
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474084340), this.Server.Statistics.ReceivedMessages));
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474084236), this.Server.Statistics.ReceivedPackets));
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474084251), this.Server.Statistics.ReceivedBytes));
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474050612), craterCount));
        GameHost2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474051535), oreCount));
    }

    /// <summary>
    /// Streams every entry in every roundManager.loadouts group to one connection, packing as many
    /// entries as fit into each Fire message. Nothing is sent when there are no entries, because a
    /// message is only created on the first entry.
    /// </summary>
    internal void SendChunkData(Lidgren.Network.NetConnection connection)
    {
        Lidgren.Network.NetOutgoingMessage netOutgoingMessage = null;
        foreach (byte key in this.roundManager.loadouts.Keys)
        {
            foreach (GameHost2.ChatEntry current in this.roundManager.loadouts[key].Values)
            {
                // A new message is started lazily, so a flush below leaves the next entry to open
                // a fresh one.
                if (netOutgoingMessage == null)
                {
                    netOutgoingMessage = this.Server.CreateMessage();
                    netOutgoingMessage.Write((byte)MessageType.Fire);
                }
                this.WriteEntity(current, netOutgoingMessage);
                // Once the written length passes the connection's MaximumTransmissionUnit less a
                // 64 margin, the message is sent and dropped; Lidgren owns a message after
                // SendMessage, so it must not be written to again.
                if (netOutgoingMessage.LengthBits > connection.Peer.Configuration.MaximumTransmissionUnit - 64)
                {
                    this.SendTo(MessageType.Fire, netOutgoingMessage, connection, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 7);
                    netOutgoingMessage = null;
                }
            }
        }
        // Sends whatever partial batch is left after the last entry.
        if (netOutgoingMessage != null)
        {
            this.SendTo(MessageType.Fire, netOutgoingMessage, connection, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
        }
    }

    /// <summary>
    /// Appends one entry to a message in a fixed field order that the receiving side must read back
    /// in the same order. Nothing is written unless the round is in the Playing phase.
    /// </summary>
    internal void WriteEntity(GameHost2.ChatEntry entry, Lidgren.Network.NetOutgoingMessage message)
    {
        if (this.roundManager.State != MatchPhase.Playing)
        {
            return;
        }
        message.Write(entry.Kind);
        // A constant false flag is written between Kind and the bounds.
        message.Write(false);
        message.Write(entry.MinBounds.X);
        message.Write(entry.MinBounds.Y);
        message.Write(entry.MinBounds.Z);
        message.Write(entry.MaxBounds.X);
        message.Write(entry.MaxBounds.Y);
        message.Write(entry.MaxBounds.Z);
        // IsVisible decides the next field: the Id when true, the Team when false, so readers must
        // branch on this bit.
        message.Write(entry.IsVisible);
        if (entry.IsVisible)
        {
            message.Write(entry.Id);
        }
        else
        {
            message.Write(entry.Team);
        }
        message.Write(entry.IsActive);
        message.Write(entry.Width);
        message.Write(entry.Height);
        // Depth is written with WriteTime and the second argument false, not as a plain float.
        message.WriteTime((double)entry.Depth, false);
        message.Write(entry.Index);
    }

    /// <summary>
    /// Starts a round: resets stats and round state, restarts the frame clock, resets per-player
    /// lives, loads the world, registers spawn and flag actors, respawns every player and finally
    /// tells all clients the game id. The world load must come before the spawn and flag loops,
    /// which read WorldManager tables filled by it.
    /// </summary>
    private void StartRound()
    {
        this.ClearStatCache();
        this.roundManager.State = MatchPhase.Playing;
        this.roundManager.ResetRound();
        this.frameClock.Reset();
        this.frameClock.Start();
        // A WaveSpawner exists only in Onslaught mode; in any other mode Onslaught is cleared to
        // null.
        this.Onslaught = ((GameState.Session.Mode == GameMode.Onslaught) ? new WaveSpawner(this) : null);
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            // SpawnPointIndex is set to the session's StartingLives for each player.
            player.SpawnPointIndex = GameState.Session.StartingLives;
        }
        this.elapsedTime = 0f;
        // Half of the limit at TimeLimits[11], converted from minutes to seconds: a 10-minute
        // value gives 300.
        this.meteorLockTime = (float)GameState.Session.TimeLimits[11] / 2f * 60f;
        WorldManager.LoadWorld(this.AllowWeapons, this.AllowBuilds, this.AllowVehicles, this.Options, this.MapId);
        if (GameState.Session.ShowNames)
        {
            // Each projectile spawn becomes a MonsterActor only when ShowNames is set.
            foreach (GridPoint point in WorldManager.Projectiles.Keys)
            {
                WorldManager.ProjectileSpawn spawn = WorldManager.Projectiles[point];
                // Positions are stored relative to WorldCenter as half-precision values, so
                // offsets far from the centre keep fewer exact digits.
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)point.X - WorldManager.WorldCenter.X);
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle2 = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)point.Y - WorldManager.WorldCenter.Y);
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle3 = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)point.Z - WorldManager.WorldCenter.Z);
                MonsterActor actor = new MonsterActor(GameState.CurrentStage, halfSingle.PackedValue, halfSingle2.PackedValue, halfSingle3.PackedValue, spawn.Model, GameState.CurrentInput);
                actor.Flags = spawn.Variant;
                // The actor's yaw is derived from its Flags byte, which was just copied from the
                // spawn variant.
                actor.Yaw = GameState2.ByteToAngle(actor.Flags);
                // Stores the actor's Slot on the spawn record so the spawn can refer back to the
                // registered actor.
                spawn.Timer = actor.Slot;
                this.roundManager.Ticker.Register(actor);
            }
        }
        // In capture-the-flag mode each team flag present in FlagPositions becomes a Flag actor; a
        // missing flag is skipped.
        if (GameState.Session.Mode == GameMode.CaptureTheFlag)
        {
            if (WorldManager.FlagPositions.ContainsKey(WeldaVo.Guncraft.model.BlockType.XYZ_RedFlag))
            {
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)WorldManager.FlagPositions[WeldaVo.Guncraft.model.BlockType.XYZ_RedFlag].X - WorldManager.WorldCenter.X);
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle4 = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)WorldManager.FlagPositions[WeldaVo.Guncraft.model.BlockType.XYZ_RedFlag].Y - WorldManager.WorldCenter.Y);
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle5 = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)WorldManager.FlagPositions[WeldaVo.Guncraft.model.BlockType.XYZ_RedFlag].Z - WorldManager.WorldCenter.Z);
                MonsterActor actor2 = new MonsterActor(GameState.CurrentStage, halfSingle.PackedValue, halfSingle4.PackedValue, halfSingle5.PackedValue, CreatureKind.Flag, GameState.CurrentInput);
                // Angle 1 marks the red flag actor and 2 the blue one.
                actor2.Angle = 1;
                this.roundManager.Ticker.Register(actor2);
            }
            if (WorldManager.FlagPositions.ContainsKey(WeldaVo.Guncraft.model.BlockType.XYZ_BlueFlag))
            {
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)WorldManager.FlagPositions[WeldaVo.Guncraft.model.BlockType.XYZ_BlueFlag].X - WorldManager.WorldCenter.X);
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle6 = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)WorldManager.FlagPositions[WeldaVo.Guncraft.model.BlockType.XYZ_BlueFlag].Y - WorldManager.WorldCenter.Y);
                Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle halfSingle7 = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle((float)WorldManager.FlagPositions[WeldaVo.Guncraft.model.BlockType.XYZ_BlueFlag].Z - WorldManager.WorldCenter.Z);
                MonsterActor actor3 = new MonsterActor(GameState.CurrentStage, halfSingle.PackedValue, halfSingle6.PackedValue, halfSingle7.PackedValue, CreatureKind.Flag, GameState.CurrentInput);
                actor3.Angle = 2;
                this.roundManager.Ticker.Register(actor3);
            }
        }
        // Respawns everyone with a zero delay, after all world actors are registered.
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            player.Respawn(0f);
        }
        this.SyncClock.Start();
        Lidgren.Network.NetOutgoingMessage netOutgoingMessage = this.Server.CreateMessage();
        netOutgoingMessage.Write((byte)MessageType.StartGame);
        netOutgoingMessage.Write(this.roundManager.GameId);
        // Announces the start with the round's GameId to all connections on channel 15.
        this.Broadcast(MessageType.StartGame, netOutgoingMessage, this.Server.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 15);
        GameHost2.Log.BufferInfo(ResourceStrings.ResolveString(474051566));
    }

    /// <summary>
    /// Sends one trebuchet section's built and destroyed flags for a team; a null connection
    /// broadcasts it on the same channel 12.
    /// </summary>
    private void SendTrebuchetStatus(Team team, byte section, bool isBuilt, bool isDestroyed, Lidgren.Network.NetConnection connection)
    {
        Lidgren.Network.NetOutgoingMessage netOutgoingMessage = this.Server.CreateMessage();
        netOutgoingMessage.Write((byte)MessageType.TrebuchetSection);
        netOutgoingMessage.Write((byte)team);
        netOutgoingMessage.Write(section);
        netOutgoingMessage.Write(isBuilt);
        netOutgoingMessage.Write(isDestroyed);
        if (connection != null)
        {
            this.SendTo(MessageType.TrebuchetSection, netOutgoingMessage, connection, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 12);
            return;
        }
        this.Broadcast(MessageType.TrebuchetSection, netOutgoingMessage, this.Server.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 12);
    }

    /// <summary>
    /// Sends one message to one connection through the server with the given delivery method and
    /// channel.
    /// </summary>
    internal void SendTo(MessageType type, Lidgren.Network.NetOutgoingMessage message, Lidgren.Network.NetConnection connection, Lidgren.Network.NetDeliveryMethod method, int channel)
    {
        this.Server.SendMessage(message, connection, method, channel);
    }

    /// <summary>
    /// Sends one message to a list of connections; nothing is sent when the list is empty.
    /// </summary>
    internal void Broadcast(MessageType type, Lidgren.Network.NetOutgoingMessage message, System.Collections.Generic.List<Lidgren.Network.NetConnection> recipients, Lidgren.Network.NetDeliveryMethod method, int channel)
    {
        if (recipients.Count == 0)
        {
            return;
        }
        this.Server.SendMessage(message, recipients, method, channel);
    }

    /// <summary>
    /// Adds the name, upper-cased with the invariant culture, to GameState2.BannedWords, the set
    /// IsAdmin checks. Adding an existing name leaves the set unchanged. If a current player has
    /// that name, the admin list is re-broadcast so clients see the change.
    /// </summary>
    internal void AddAdminByName(string name)
    {
        string upperName = name.ToUpperInvariant();
        if (!GameState2.BannedWords.Contains(upperName))
        {
            GameState2.BannedWords.Add(upperName);
        }
        // Names are compared upper-cased, so matching ignores case.
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            if (player.Name.ToUpperInvariant() == upperName)
            {
                this.SendAdminList();
            }
        }
    }

    /// <summary>
    /// Removes the upper-cased name from GameState2.BannedWords and re-broadcasts the admin list
    /// when a current player has that name; removing an absent name changes nothing in the set.
    /// </summary>
    internal void RemoveAdminByName(string name)
    {
        string upperName = name.ToUpperInvariant();
        GameState2.BannedWords.Remove(upperName);
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            if (player.Name.ToUpperInvariant() == upperName)
            {
                this.SendAdminList();
            }
        }
    }

    /// <summary>
    /// A name counts as admin when its upper-cased form is in GameState2.BannedWords, or, only when
    /// Access.IsLocal is false, when it is in GameState2.ExecutableNames.
    /// </summary>
    internal bool IsAdmin(string name)
    {
        string item = name.ToUpperInvariant();
        return GameState2.BannedWords.Contains(item) || (!this.Access.IsLocal && GameState2.ExecutableNames.Contains(item));
    }

    /// <summary>
    /// True when the upper-cased name is in GameState2.ReportedWords but not in
    /// GameState2.ExecutableNames.
    /// </summary>
    internal bool IsReserved(string name)
    {
        string item = name.ToUpperInvariant();
        return GameState2.ReportedWords.Contains(item) && !GameState2.ExecutableNames.Contains(item);
    }

    /// <summary>
    /// Sends the SpawnSlots count and whether PlayerLimit is below 2 on channel 31, to one
    /// connection or, when it is null, to all.
    /// </summary>
    internal void SendMapInfo(Lidgren.Network.NetConnection connection)
    {
        Lidgren.Network.NetOutgoingMessage netOutgoingMessage = this.Server.CreateMessage();
        netOutgoingMessage.Write((byte)MessageType.SkipMap);
        netOutgoingMessage.Write(this.SpawnSlots.Count);
        netOutgoingMessage.Write(this.PlayerLimit < 2);
        if (connection == null)
        {
            this.Broadcast(MessageType.SkipMap, netOutgoingMessage, this.Server.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 31);
            return;
        }
        this.SendTo(MessageType.SkipMap, netOutgoingMessage, connection, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 31);
    }

    /// <summary>
    /// Broadcasts a PlayerId and admin flag pair for every player; no count precedes the pairs, so
    /// a reader consumes pairs until the message ends.
    /// </summary>
    internal void SendAdminList()
    {
        Lidgren.Network.NetOutgoingMessage netOutgoingMessage = this.Server.CreateMessage();
        netOutgoingMessage.Write((byte)MessageType.PlayerAdmin);
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            netOutgoingMessage.Write(player.PlayerId);
            netOutgoingMessage.Write(this.IsAdmin(player.Name));
        }
        this.Broadcast(MessageType.PlayerAdmin, netOutgoingMessage, this.Server.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 7);
    }

    /// <summary>
    /// Looks up ranks for connected players whose TargetIndex is still -1, copies them back by
    /// case-insensitive name, and broadcasts the ranks. On any failure of the lookup, every
    /// player's TargetIndex goes back to -1 and isTeamMode becomes false; only a completed lookup
    /// sets isTeamMode to true.
    /// </summary>
    internal void UpdateRanks()
    {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            if (!player.StillConnected)
            {
                continue;
            }
            // Only players with TargetIndex -1 are queried; players already holding a rank keep
            // it.
            if (player.TargetIndex == -1)
            {
                list.Add(player.Name);
            }
        }
        try
        {
            GameStatsClient gameStatsClient = new GameStatsClient(ResourceStrings.ResolveString(474085215), GameState2.GetClientDataPath());
            // The inner finally disposes the client even when the lookup throws; the outer catch
            // then handles the exception.
            try
            {
                System.Collections.Generic.Dictionary<string, int> ranksForPlayers = gameStatsClient.GetRanksForPlayers(GameState2.ClientId, list.ToArray());
                foreach (string rankedName in ranksForPlayers.Keys)
                {
                    foreach (RemotePlayer player in this.roundManager.players.Values)
                    {
                        string item = player.Name.ToUpperInvariant();
                        // The returned names are matched upper-cased, so case differences between
                        // the service and player names do not matter; the first match wins.
                        if (rankedName.ToUpperInvariant() == item)
                        {
                            player.TargetIndex = ranksForPlayers[rankedName];
                            break;
                        }
                    }
                }
            }
            finally
            {
                ((System.IDisposable)gameStatsClient).Dispose();
            }
            this.isTeamMode = true;
        }
        catch (System.Exception ex)
        {
            GameState2.Log.BufferInfo(ex);
            foreach (RemotePlayer player in this.roundManager.players.Values)
            {
                player.TargetIndex = -1;
            }
            this.isTeamMode = false;
        }
        // Sends PlayerId and TargetIndex pairs for connected players only, sequenced on channel
        // 26.
        Lidgren.Network.NetOutgoingMessage netOutgoingMessage = this.Server.CreateMessage();
        netOutgoingMessage.Write((byte)MessageType.Ranks);
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            if (player.StillConnected)
            {
                netOutgoingMessage.Write(player.PlayerId);
                netOutgoingMessage.Write(player.TargetIndex);
            }
        }
        this.Broadcast(MessageType.Ranks, netOutgoingMessage, this.Server.Connections, Lidgren.Network.NetDeliveryMethod.ReliableSequenced, 26);
        // Teams are assigned after ranks are known, and only in the lobby when the mode is enabled
        // and randomized teams are on.
        if (this.roundManager.State == MatchPhase.Lobby && GameState.Session.IsEnabledForMode() && GameState.Session.RandomizedTeams)
        {
            this.AssignTeams();
        }
    }

    /// <summary>
    /// Decides whether the round should end from four counts: remaining (connected, not eliminated,
    /// not spectating, ChooseInitialClass set), flagged (ChooseInitialClass set), spectators, and
    /// bots (connected players). For example, 3 connected players with the flag set, none
    /// spectating and 2 eliminated give remaining 1, bots 3, flagged 3 and spectators 0, which
    /// meets the second clause, so it returns true.
    /// </summary>
    internal bool ShouldEndRound()
    {
        int remaining = 0;
        int flagged = 0;
        int spectators = 0;
        int bots = 0;
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            if (!this.roundManager.Eliminated.Contains(player.PlayerId) && player.StillConnected && player.CurrentTeam != Team.XYZ_Spectator && player.ChooseInitialClass)
            {
                remaining++;
            }
            if (player.ChooseInitialClass)
            {
                flagged++;
            }
            if (player.CurrentTeam == Team.XYZ_Spectator)
            {
                spectators++;
            }
            if (player.StillConnected)
            {
                bots++;
            }
        }
        // The first clause covers nobody left; the second covers one player left while more than
        // one took part.
        return (remaining == 0 && flagged > 0 && (spectators < flagged || spectators == bots)) || (remaining == 1 && bots > 1 && flagged > 1 && (spectators < flagged - 1 || spectators == bots - 1));
    }

    /// <summary>
    /// Sends per-player status lines as chat from sender 255 to the given connection. While
    /// loading, each line shows the data and gun sync flags and connection; otherwise only the
    /// listed survival and spleef modes send lines and every other mode sends nothing.
    /// </summary>
    internal void SendPlayerList(Lidgren.Network.NetConnection connection)
    {
        if (this.roundManager.State == MatchPhase.Loading)
        {
            foreach (RemotePlayer player in this.roundManager.players.Values)
            {
                object[] parts = new object[8];
                parts[0] = player.Name;
                parts[1] = ResourceStrings.ResolveString(474071535);
                parts[2] = player.DataIsSyncd;
                parts[3] = ResourceStrings.ResolveString(474071252);
                parts[4] = player.GunsSyncd;
                parts[5] = ResourceStrings.ResolveString(474071252);
                parts[6] = player.StillConnected;
                parts[7] = ResourceStrings.ResolveString(474074340);
                this.SendChatMessage(255, string.Concat(parts), false, connection);
            }
            return;
        }
        switch (GameState.Session.Mode)
        {
            case GameMode.LavaSurvival:
            case GameMode.HideAndACeek:
            case GameMode.MeteorSurvival:
                foreach (RemotePlayer player in this.roundManager.players.Values)
                {
                    object[] parts = new object[10];
                    parts[0] = player.Name;
                    parts[1] = ResourceStrings.ResolveString(474071535);
                    // For these modes the flag shown is membership in roundManager.Eliminated.
                    parts[2] = this.roundManager.Eliminated.Contains(player.PlayerId);
                    parts[3] = ResourceStrings.ResolveString(474071252);
                    parts[4] = player.StillConnected;
                    parts[5] = ResourceStrings.ResolveString(474071252);
                    parts[6] = player.CurrentTeam;
                    parts[7] = ResourceStrings.ResolveString(474071252);
                    parts[8] = player.ChooseInitialClass;
                    parts[9] = ResourceStrings.ResolveString(474074340);
                    this.SendChatMessage(255, string.Concat(parts), false, connection);
                }
                break;
            case GameMode.Spleef:
                foreach (RemotePlayer player in this.roundManager.players.Values)
                {
                    object[] parts = new object[10];
                    parts[0] = player.Name;
                    parts[1] = ResourceStrings.ResolveString(474071535);
                    // Spleef shows membership in SpleefAlive instead of Eliminated.
                    parts[2] = this.roundManager.SpleefAlive.Contains(player.PlayerId);
                    parts[3] = ResourceStrings.ResolveString(474071252);
                    parts[4] = player.StillConnected;
                    parts[5] = ResourceStrings.ResolveString(474071252);
                    parts[6] = player.CurrentTeam;
                    parts[7] = ResourceStrings.ResolveString(474071252);
                    parts[8] = player.ChooseInitialClass;
                    parts[9] = ResourceStrings.ResolveString(474074340);
                    this.SendChatMessage(255, string.Concat(parts), false, connection);
                }
                break;
        }
    }

    /// <summary>
    /// Sends up to three optional session values, but only when at least one of IsPaused, HasSeed
    /// or IsFinished is set. The fields appear in a fixed order and only when their flag is set, so
    /// the reader must know the same flags: with IsPaused and IsFinished true and HasSeed false,
    /// the message carries Seed and then Score.
    /// </summary>
    internal void SendCustomSkins(Lidgren.Network.NetConnection connection)
    {
        if (!GameState.Session.IsPaused && !GameState.Session.HasSeed && !GameState.Session.IsFinished)
        {
            return;
        }
        Lidgren.Network.NetOutgoingMessage netOutgoingMessage = this.Server.CreateMessage();
        netOutgoingMessage.Write((byte)MessageType.CustomSkinList);
        // A constant 255 byte follows the message type.
        netOutgoingMessage.Write((byte)255);
        if (GameState.Session.IsPaused)
        {
            netOutgoingMessage.Write(GameState.Session.Seed);
        }
        if (GameState.Session.HasSeed)
        {
            netOutgoingMessage.Write(GameState.Session.ElapsedTicks);
        }
        if (GameState.Session.IsFinished)
        {
            netOutgoingMessage.Write(GameState.Session.Score);
        }
        // A non-null connection gets its own copy; null broadcasts to all on channel 7.
        if (connection != null)
        {
            this.SendTo(MessageType.CustomSkinList, netOutgoingMessage, connection, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 7);
            return;
        }
        this.Broadcast(MessageType.CustomSkinList, netOutgoingMessage, this.Server.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 7);
    }

    /// <summary>
    /// Queues a block change under its chunk and starts timers for some replaced blocks; the world
    /// itself is not changed here. With a chunk size of 16, point (37, 20, 5) lies in chunk (2, 0),
    /// gets key 2&lt;&lt;16 + 0 = 131072 and local offsets x 5 and z 5.
    /// </summary>
    internal void RecordBlockChange(BlockState block, GridPoint point)
    {
        short num = (short)(point.X / Chunk.ChunkSize.X);
        short num2 = (short)(point.Z / Chunk.ChunkSize.Z);
        // The key puts the chunk X in the high 16 bits and adds the chunk Z below it.
        uint num3 = (uint)((int)((uint)num << 16) + (int)num2);
        // A chunk's queue is created on its first change and reused afterwards.
        if (!this.buildQueues.ContainsKey(num3))
        {
            this.buildQueues.Add(num3, new ListPoolHandle(num, num2));
        }
        byte b = (byte)(point.X % Chunk.ChunkSize.X);
        byte b2 = (byte)(point.Z % Chunk.ChunkSize.Z);
        // Packs local X into the high four bits and local Z into the low four, so each offset must
        // be 0 to 15 to fit; the example offsets 5 and 5 give 0x55, which is 85.
        byte packed = (byte)(((byte)(b << 4)) + b2);
        this.buildQueues[num3].Items.Add(new PackedBytes(packed, (byte)point.Y, 0, (byte)block.Type, block.flags));
        // Reads the block still at the point, which is the one being replaced since the change is
        // only queued.
        BlockState existing = WorldManager.GetBlockAtPosition(point);
        // A powered block being replaced gets a return timer 3 seconds past the current uptime,
        // unless one already exists for that point.
        if (existing.IsPowered() && !WorldManager.FlagReturnTimers.ContainsKey(point))
        {
            WorldManager.FlagReturnTimers.Add(point, new WorldManager.TimedBlock(existing)
            {
                Timer = (float)this.uptime.Elapsed.TotalSeconds + 3f
            });
        }
        // Replacing a race power-up with another block type restarts its timer 5 seconds past
        // uptime, only in Race mode and only if the point is already tracked.
        if (existing.Type == WeldaVo.Guncraft.model.BlockType.XYZ_RacePowerUp && block.Type != WeldaVo.Guncraft.model.BlockType.XYZ_RacePowerUp)
        {
            if (GameState.Session.Mode == GameMode.Race && WorldManager.RacePowerUpTimers.ContainsKey(point))
            {
                WorldManager.RacePowerUpTimers[point] = (float)this.uptime.Elapsed.TotalSeconds + 5f;
            }
        }
    }
}
