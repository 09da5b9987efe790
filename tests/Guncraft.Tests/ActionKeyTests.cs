using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// The round's action keys (reload, aim, weapon switch, melee, grenades, scoreboard), pressed as a player presses them
// in a hosted LAN round with the tests' second client joined (JoinTests).
[Collection("client")]
public class ActionKeyTests : IDisposable
{
    readonly ClientHarness client;
    NetClient other;
    byte index, host;
    public ActionKeyTests(ClientHarness client) { this.client = client; }

    public void Dispose()
    {
        if (other != null) other.Shutdown("bye");
        client.Show(() => new MainMenuScreen2());
    }

    // Hosts, lets the second client join and starts the round with the host's player in play.
    void StartRound()
    {
        index = JoinTests.HostAndJoin(client, out other);
        host = client.Do(() => GameContext.Session.GetLocalTeamId());
        JoinTests.StartRound(client, other, index);
    }

    // Tab (binding 48) held in a deathmatch round shows the scoreboard (HudRenderer draws DrawScoreboard2 while the local
    // player requests it); released, the scoreboard goes.
    [Fact]
    public void TabHeldShowsTheScoreboard()
    {
        StartRound();
        Assert.Equal(GameMode.DeathMatch, client.Do(() => GameState.Session.Mode));
        MenuTests.PressKey(client, Keys.Tab, () => GameContext.Session.GetLocalPlayer().IsScoreboardRequested);
        client.WaitFor(() => !GameContext.Session.GetLocalPlayer().IsScoreboardRequested); // cleared by the draw after the update that read the release
    }

    // The right button held aims: the host's player zooms and the second client receives its Flags with the zoom flag set;
    // the release ends the aim and a Flags with the flag cleared follows.
    [Fact]
    public void TheRightButtonHeldAimsAndTheSecondClientReceivesTheZoomFlag()
    {
        StartRound();
        bool zoomed = false;
        HoldButton(MouseButtons.Right, () =>
        {
            for (NetIncomingMessage m; (m = other.ReadMessage()) != null; )
                if (m.MessageType == NetIncomingMessageType.Data && m.ReadByte() == (byte)MessageType.Flags && m.ReadByte() == host) zoomed = Zoom(m);
            return zoomed && GameContext.Session.GetLocalPlayer().GetWeapons().IsZoomed;
        });
        client.WaitFor(() => !GameContext.Session.GetLocalPlayer().GetWeapons().IsZoomed); // ended by the draw after the update that read the release
        NetIncomingMessage flags;
        do flags = JoinTests.Data(other, MessageType.Flags); while (flags.ReadByte() != host || Zoom(flags));
    }

    // The zoom flag of a Flags message: the fourth of its flags (dead, crouching, spectating, zoomed, ...).
    static bool Zoom(NetIncomingMessage flags) { flags.ReadBoolean(); flags.ReadBoolean(); flags.ReadBoolean(); return flags.ReadBoolean(); }

    // Q takes out the secondary weapon and Q again the primary, F the loadout's melee weapon; the left button fires the
    // secondary (the default class's block buster, whose rocket is drawn) and swings the melee weapon, and the second
    // client gets the host's shots with each weapon's id.
    [Fact]
    public void QSwitchesToTheSecondaryWeaponAndFToTheMeleeWeaponWhoseShotsTheSecondClientGets()
    {
        StartRound();
        PlayerCharacter player = client.Do(() => GameContext.Session.GetLocalPlayer());
        Func<bool> fired = () => player.Statistics.WeaponStatsByType.ContainsKey(player.GetWeapons().Current.Data.Kind); // a shot counted
        MenuTests.PressKey(client, Keys.Q, () => player.GetWeapons().Current == player.SecondaryWeapon);
        HoldButton(MouseButtons.Left, fired);
        byte secondary = client.Do(() => (byte)player.SecondaryWeapon.Data.Kind), weapon;
        Assert.Equal(secondary, FiredWeapon(out _));
        MenuTests.PressKey(client, Keys.Q, () => player.GetWeapons().Current == player.PrimaryWeapon);
        MenuTests.PressKey(client, Keys.F, () => player.GetWeapons().Current == player.MeleeWeapon);
        HoldButton(MouseButtons.Left, fired);
        do weapon = FiredWeapon(out _); while (weapon == secondary);
        Assert.Equal(client.Do(() => (byte)player.MeleeWeapon.Data.Kind), weapon);
    }

    // The weapon id of the next shot of the host's player that the second client gets (the host's Fire, read up to it).
    byte FiredWeapon(out NetIncomingMessage fire)
    {
        do fire = JoinTests.Data(other, MessageType.Fire); while (fire.ReadByte() != host);
        fire.ReadBoolean();
        for (int i = 0; i < 6; i++) fire.ReadFloat();
        Assert.False(fire.ReadBoolean());
        return fire.ReadByte();
    }

    // G held runs the lethal grenade's clock (the throw preview's LethalGrenadeHeld); its release throws the grenade with the time held:
    // the slot's count drops and the second client gets the host's Fire with it. Each press throws one until none is left,
    // then a press throws nothing.
    [Fact]
    public void TheGrenadeKeyThrowsTheLethalGrenadeOnRelease()
    {
        StartRound();
        WeaponInstance slot = client.Do(() => GameContext.Session.GetLocalPlayer().GrenadeSlots[GameContext.Session.GetLocalPlayer().LethalGrenadeSlot]);
        for (int rows = client.Do(() => slot.Rows); rows > 0; rows--)
        {
            MenuTests.PressKey(client, Keys.G, () => GameContext.Session.GetLocalPlayer().LethalGrenadeHeld > 0.3f);
            client.WaitFor(() => slot.Rows == rows - 1);
            NetIncomingMessage fire;
            Assert.Equal(client.Do(() => (byte)slot.Data.Kind), FiredWeapon(out fire)); // the frag grenade of the first class
            fire.ReadBoolean();
            fire.ReadFloat();
            Assert.InRange(fire.ReadFloat(), 0.3f, 2.5f); // the time held, taken off the grenade's fuse
        }
        MenuTests.PressKey(client, Keys.G, () => GameContext.Session.GetLocalPlayer().LethalGrenadeHeld > 0.3f);
        Thread.Sleep(1000);
        for (NetIncomingMessage m; (m = other.ReadMessage()) != null; )
            Assert.False(m.MessageType == NetIncomingMessageType.Data && m.ReadByte() == (byte)MessageType.Fire && m.ReadByte() == host);
        Assert.Equal(0, client.Do(() => slot.Rows));
    }

    // R reloads the held weapon fired empty: the magazine is refilled from the reserve, the reload state ends and the weapon
    // fires again through the host; with the magazine full R changes nothing.
    [Fact]
    public void RReloadsTheEmptiedMagazineFromTheReserve()
    {
        StartRound();
        WeaponInstance weapon = client.Do(() => GameContext.Session.GetLocalPlayer().CurrentWeapon);
        int reserve = client.Do(() => weapon.Capacity);
        HoldButton(MouseButtons.Left, () => weapon.Rows == 0);
        Func<bool> read = () => InputBindings.State.CurrentKeyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.R);
        MenuTests.PressKey(client, Keys.R, read);
        client.WaitFor(() => weapon.Rows == weapon.Data.Model.RowCount && weapon.Capacity == reserve - weapon.Rows && !GameContext.Session.GetLocalPlayer().IsReloading());
        MenuTests.PressKey(client, Keys.R, read);
        Thread.Sleep(1000); // the first magazine's shots have reached the second client, and the draw has read the release
        Assert.Equal(new[] { weapon.Data.Model.RowCount, reserve - weapon.Data.Model.RowCount }, client.Do(() => new[] { weapon.Rows, weapon.Capacity }));
        while (other.ReadMessage() != null) { }
        HoldButton(MouseButtons.Left, () => weapon.Rows < weapon.Data.Model.RowCount);
        FiredWeapon(out _);
    }

    // With a map name set (the model editor's test of a gun) R fills the emptied magazine with no reserve left even when
    // the resources fall short of the refill's cost: what there is pays, and the resources end at zero.
    [Fact]
    public void RInAGunTestWithTooFewResourcesFillsTheMagazineAndLeavesNoResources()
    {
        StartRound();
        PlayerCharacter player = client.Do(() => GameContext.Session.GetLocalPlayer());
        WeaponInstance weapon = client.Do(() => player.CurrentWeapon);
        client.Do(() => { weapon.Rows = 0; weapon.Capacity = 0; player.Resources = 1; GameContext.Session.MapName = "gun test"; });
        try
        {
            MenuTests.PressKey(client, Keys.R, () => InputBindings.State.CurrentKeyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.R));
            client.WaitFor(() => weapon.Rows == weapon.Data.Model.RowCount);
            Assert.Equal(0u, client.Do(() => player.Resources));
        }
        finally { client.Do(() => GameContext.Session.MapName = null); }
    }

    // A boss's death (BossEnemy.Deactivate) plays the ricochet sound at it, and a walking monster's (PathWalker) the
    // debris sound, through the local player's sound player; with no sound loaded (no audio device) neither plays nor throws.
    [Fact]
    public void TheRicochetAndDebrisSoundsWithNoSoundLoadedPlayNothing()
    {
        StartRound();
        client.Do(() => GameContext.Session.GetLocalPlayer().Batcher.PlayRicochetSound(GameContext.Session.GetLocalPlayer().Position));
        client.Do(() => GameContext.Session.GetLocalPlayer().Batcher.PlayDebrisSound(GameContext.Session.GetLocalPlayer().Position));
    }

    // Holds a mouse button (over the window's centre) until the condition holds, then releases it and waits until the game
    // has read the release, as MenuTests.PressKey does for a key.
    void HoldButton(MouseButtons button, Func<bool> until)
    {
        Form form = client.Do(() => (Form)Control.FromHandle(client.Game.Window.Handle));
        MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
        client.Do(() => down.Invoke(form, new object[] { new MouseEventArgs(button, 1, 640, 360, 0) }));
        try { client.WaitFor(until); }
        finally { client.Do(() => up.Invoke(form, new object[] { new MouseEventArgs(button, 1, 640, 360, 0) })); }
        client.WaitFor(() => !InputBindings.State.IsMouseButtonDown(button == MouseButtons.Right ? MouseButton.XYZ_Right : button == MouseButtons.Middle ? MouseButton.XYZ_Middle : MouseButton.XYZ_Left));
    }
}
