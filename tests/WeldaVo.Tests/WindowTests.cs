using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ionic.Zlib;
using Xunit;

// The server window as Program.Main opens it: the archives are loaded, then LobbyForm shows the modes, the maps and the saved settings.
public sealed class WindowTests
{
    internal static T Field<T>(LobbyForm form, string name)
    {
        return (T) typeof(LobbyForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    // A map (file version 4: name only) in the maps folder. The folder's file pattern is a hidden string,
    // so the file is named after its placeholder.
    internal static string WriteMap()
    {
        string maps = Path.Combine(AppState.GetTempFolder(), StringTable.ckg(-916685169));
        Directory.CreateDirectory(maps);
        string map = Path.Combine(maps, StringTable.ckg(-916685304));
        using (FileStream file = File.Create(map))
        using (GZipStream gzip = new GZipStream(file, CompressionMode.Compress, CompressionLevel.Default, false))
        using (BinaryWriter writer = new BinaryWriter(gzip))
        {
            writer.Write(4);
            writer.Write("World");
        }
        return map;
    }

    [Fact]
    public void WindowOpensWithTheModesTheMapsAndTheSavedSettings()
    {
        string map = WriteMap();
        string settings = Path.Combine(AppState.GetDataFolder(), StringTable.Get(-916652293));
        Directory.CreateDirectory(AppState.GetDataFolder());
        string saved = File.Exists(settings) ? File.ReadAllText(settings) : null;
        File.WriteAllLines(settings, new[] { "3", "Saved game" });
        try
        {
            AppState.StartWatchers();
            using (LobbyForm form = new LobbyForm())
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal(new object[] { GameMode.DeathMatch, GameMode.TeamDeathMatch, GameMode.CaptureTheFlag, GameMode.SiegeMode, GameMode.LavaSurvival, GameMode.Spleef, GameMode.Onslaught, GameMode.MeteorSurvival }, Field<ListBox>(form, "avaliable_game_types").Items.Cast<object>());
                Assert.Contains("World", Field<ListBox>(form, "worlds_choice").Items.Cast<object>().Select(item => item.ToString()));
                Assert.Equal("Saved game", Field<TextBox>(form, "game_name").Text);
                form.Close();
            }
        }
        finally
        {
            File.Delete(map);
            if (saved == null)
                File.Delete(settings);
            else
                File.WriteAllText(settings, saved);
        }
    }

    // The hosting account's password is kept in the settings file only in protected form, and the next window fills it in again.
    [Fact]
    public void SavedAccountPasswordIsNotInTheSettingsFileAndFillsInAgain()
    {
        string settings = Path.Combine(AppState.GetDataFolder(), StringTable.Get(-916652293));
        Directory.CreateDirectory(AppState.GetDataFolder());
        string saved = File.Exists(settings) ? File.ReadAllText(settings) : null;
        try
        {
            using (LobbyForm form = new LobbyForm())
            {
                form.Show();
                Application.DoEvents();
                Field<TextBox>(form, "failsafe_password").Text = "Hunter2Pass";
                form.Close();
            }
            Assert.DoesNotContain("Hunter2Pass", File.ReadAllText(settings));
            using (LobbyForm form = new LobbyForm())
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal("Hunter2Pass", Field<TextBox>(form, "failsafe_password").Text);
            }
        }
        finally
        {
            if (saved == null)
                File.Delete(settings);
            else
                File.WriteAllText(settings, saved);
        }
    }

    // Before any game is hosted, the allowed-accounts box adds a typed name (as the server keeps names: upper case) and removes it again.
    [Fact]
    public void AllowedAccountIsAddedAndRemovedBeforeHosting()
    {
        using (LobbyForm form = new LobbyForm())
        {
            form.Show();
            Application.DoEvents();
            ListBox allowed = Field<ListBox>(form, "allowed_profile");
            Field<TextBox>(form, "block_account").Text = "Friend";
            Field<Button>(form, "add_allowed_button").PerformClick();
            Assert.Contains("FRIEND", allowed.Items.Cast<object>());
            allowed.SelectedItem = "FRIEND";
            Field<Button>(form, "remove_allowed_profile").PerformClick();
            Assert.DoesNotContain("FRIEND", allowed.Items.Cast<object>());
        }
    }

    // The maps folder's index file cut short (a save that was interrupted): the start still loads the maps and the window lists the map.
    [Fact]
    public void WindowOpensWithATruncatedMapIndex()
    {
        string map = WriteMap();
        string index = Path.Combine(Path.GetDirectoryName(map), StringTable.ckg(-916700211));
        File.WriteAllBytes(index, new byte[] { 1, 0, 0, 0, 1, 0, 0, 0 }); // version, one entry, and nothing of it
        try
        {
            AppState.StartWatchers();
            using (LobbyForm form = new LobbyForm())
            {
                form.Show();
                Application.DoEvents();
                Assert.Contains("World", Field<ListBox>(form, "worlds_choice").Items.Cast<object>().Select(item => item.ToString()));
            }
        }
        finally
        {
            File.Delete(map);
            File.Delete(index);
        }
    }
}
