using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

// Settings and key bindings changed on their screens, saved, and read back by the start's load path.
[Collection("client")]
public class SettingsTests
{
    readonly ClientHarness client;
    public SettingsTests(ClientHarness client) { this.client = client; }

    // The save file as it is now (null: none), for Restore.
    internal static byte[] SavedFile(ClientHarness client)
    {
        return client.Do(() =>
        {
            SaveHost host = (SaveHost)GameSession.Server;
            MemoryStream copy = null;
            if (host.FileExists(GameSession.SaveChannel, GameSession.SaveHandlerName))
                host.ReadFile(GameSession.SaveChannel, GameSession.SaveHandlerName, s => s.CopyTo(copy = new MemoryStream()));
            return copy == null ? null : copy.ToArray();
        });
    }

    // The save file, the loadouts and the bindings in memory as they were, so no later start or round reads what this test left.
    internal static void Restore(ClientHarness client, byte[] saved, ClassLoadout[] loadouts)
    {
        client.Do(() =>
        {
            InputBindings.InitBindings();
            SaveHost host = (SaveHost)GameSession.Server;
            if (saved == null) host.DeleteFile(GameSession.SaveChannel, GameSession.SaveHandlerName);
            else host.WriteFile(new MemoryStream(saved), GameSession.SaveChannel, GameSession.SaveHandlerName);
            GameSession.Profile.Loadouts.Clear();
            GameSession.Profile.Loadouts.AddRange(loadouts);
        });
    }

    [Fact]
    public void ChangedSettingsAndBindingsAreSavedAndReadBackAtTheNextStart()
    {
        byte[] saved = SavedFile(client);
        ClassLoadout[] loadouts = client.Do(() => GameSession.Profile.Loadouts.ToArray());
        bool hints = client.Do(() => GameSession.ShowHints);
        try { SaveAndReadBack(); }
        finally
        {
            Restore(client, saved, loadouts);
            client.Do(() => GameSession.ShowHints = hints);   // the mouse look-inversion flag the test toggles
        }
    }

    void SaveAndReadBack()
    {
        SettingsScreen settings = client.Show(() => new SettingsScreen());
        client.Do(() =>     // the profile holds the starting loadout (a start adds it when the file has none)
        {
            GameSession.Profile.Loadouts.Clear();
            ClassLoadout saved = new ClassLoadout("Saved");
            saved.PrimaryWeapon = Named(saved.PrimaryWeapon, "SniperRifle");    // a row once filed under a made-up key
            GameSession.Profile.Loadouts.Add(saved);
        });
        bool hints = !client.Do(() => GameSession.ShowHints);
        client.Do(() => settings.OnItemSelected(3, PlayerIndex.One));       // the hints toggle (first page)

        client.Do(() => settings.OnItemSelected(0, PlayerIndex.One));       // Controls: the key-binding pages
        client.WaitFor(() => MenuTests.TopScreen() is PagedMenuScreen);
        PagedMenuScreen controls = (PagedMenuScreen)client.Do(() => MenuTests.TopScreen());
        client.Do(() => controls.OnItemSelected(0, PlayerIndex.One));       // the first binding waits for a key
        int bound = -1;
        MenuTests.PressKey(client, System.Windows.Forms.Keys.K, () =>
            (bound = System.Array.FindIndex(InputBindings.Bindings, b => b.Key == Microsoft.Xna.Framework.Input.Keys.K)) >= 0);
        client.Do(() => controls.OnItemSelected(controls.Menu.Items.Count - 1, PlayerIndex.One));   // Back

        client.Do(() => settings.OnItemSelected(11, PlayerIndex.One));      // Apply: stores and saves
        Assert.Equal(hints, client.Do(() => GameSession.ShowHints));

        // The next start: fresh defaults in memory, then the start's own load of the saved data.
        client.Do(() =>
        {
            GameSession.Profile.Loadouts.Clear();
            GameSession.ShowHints = !hints;
            InputBindings.InitBindings();
            GameSettingsLoader.Initialize(null, GameContext.GetGame().GetScreenManager());
        });
        Assert.Equal(hints, client.Do(() => GameSession.ShowHints));
        Assert.Equal(Microsoft.Xna.Framework.Input.Keys.K, client.Do(() => InputBindings.Bindings[bound].Key));
        // The loadout is read back as saved, not dropped by its check nor lost to the corrupt-file path (a modal box).
        Assert.Equal("Saved", client.Do(() => GameSession.Profile.Loadouts.Single().Name));
        Assert.True(client.Do(() => { var w = GameSession.Profile.Loadouts.Single().PrimaryWeapon; return w.Equals(Named(w, "SniperRifle")); }));
    }

    // Enter on a binding of the controls page waits for a key; the key pressed next (not that Enter) becomes the binding.
    [Fact]
    public void RebindingAKeyTakesTheKeyPressed()
    {
        client.Show(() => new SettingsScreen());
        InputBindings.ControlBinding kept = client.Do(() => InputBindings.Bindings[6]);    // the first item of the page: forward
        try
        {
            MenuTests.PressKey(client, System.Windows.Forms.Keys.Enter, () => MenuTests.TopScreen() is PagedMenuScreen);   // Controls
            KeyBindingMenuItem first = (KeyBindingMenuItem)client.Do(() => ((PagedMenuScreen)MenuTests.TopScreen()).Menu.Items[0]);
            MenuTests.PressKey(client, System.Windows.Forms.Keys.Enter, () => first.isWaitingForInput);
            MenuTests.PressKey(client, System.Windows.Forms.Keys.K, () => !first.isWaitingForInput);
            Assert.Equal(Microsoft.Xna.Framework.Input.Keys.K, client.Do(() => InputBindings.Bindings[6].Key));
        }
        finally { client.Do(() => InputBindings.Bindings[6] = kept); }
    }

    // Reset shows the defaults and Apply stores what the screen shows: the look-inversion ("hints") and names toggles
    // turned on, then Reset and Apply, leave both settings off.
    [Fact]
    public void ResetThenApplyStoresTheDefaultsTheScreenShows()
    {
        byte[] saved = SavedFile(client);
        ClassLoadout[] loadouts = client.Do(() => GameSession.Profile.Loadouts.ToArray());
        bool hints = client.Do(() => GameSession.ShowHints), names = client.Do(() => GameSession.ShowNames);
        try
        {
            client.Do(() => { GameSession.ShowHints = false; GameSession.ShowNames = false; });
            SettingsScreen settings = client.Show(() => new SettingsScreen());
            client.Do(() => settings.OnItemSelected(3, PlayerIndex.One));       // the hints toggle: on
            client.Do(() => settings.OnItemSelected(6, PlayerIndex.One));       // the names toggle: on
            client.Do(() => settings.OnItemSelected(10, PlayerIndex.One));      // Reset
            client.Do(() => settings.OnItemSelected(11, PlayerIndex.One));      // Apply
            Assert.False(client.Do(() => GameSession.ShowHints));
            Assert.False(client.Do(() => GameSession.ShowNames));
        }
        finally
        {
            Restore(client, saved, loadouts);
            client.Do(() => { GameSession.ShowHints = hints; GameSession.ShowNames = names; });
        }
    }

    // WeaponKind is named in both the client and the server assembly; the test reads the client's through a value.
    static T Named<T>(T kind, string name)
    {
        return (T)System.Enum.Parse(typeof(T), name);
    }
}
