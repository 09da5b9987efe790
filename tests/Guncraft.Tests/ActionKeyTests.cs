using System;
using System.Reflection;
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
        Assert.Equal(new[] { weapon.Data.Model.RowCount, reserve - weapon.Data.Model.RowCount }, client.Do(() => new[] { weapon.Rows, weapon.Capacity }));
        System.Threading.Thread.Sleep(1000); // the first magazine's shots have reached the second client
        while (other.ReadMessage() != null) { }
        HoldButton(MouseButtons.Left, () => weapon.Rows < weapon.Data.Model.RowCount);
        NetIncomingMessage fire;
        do fire = JoinTests.Data(other, MessageType.Fire); while (fire.ReadByte() != host);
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
