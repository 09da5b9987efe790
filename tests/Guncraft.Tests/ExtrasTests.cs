using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zlib;
using Microsoft.Xna.Framework;
using Xunit;

// The main menu's Extras (the loadout editor and the content-package menu, both saved with the profile).
[Collection("client")]
public class ExtrasTests
{
    readonly ClientHarness client;
    public ExtrasTests(ClientHarness client) { this.client = client; }

    // Main menu -> Extras -> the item at the given index; returns the screen it opens.
    T OpenFromExtras<T>(int item) where T : class
    {
        MainMenuScreen2 menu = client.Show(() => new MainMenuScreen2());
        client.Do(() => menu.Menu.Items.First(i => i.GetText() == ResourceStrings2.ExtrasButtonText().ToUpper(GameSession.GetCulture())).Select(PlayerIndex.One));
        client.Do(() => client.Top<ExtrasScreen>().Menu.Items[item].Select(PlayerIndex.One));
        return client.Top<T>();
    }

    // The next start: the profile read again by the start's own load of the saved data.
    void NextStart()
    {
        client.Do(() =>
        {
            GameSession.Profile.Loadouts.Clear();
            Array.Clear(GameSession.ChecksumTable, 0, GameSession.ChecksumTable.Length);
            GameSettingsLoader.Initialize(null, GameContext.GetGame().GetScreenManager());
        });
    }

    void Saved(Action job)
    {
        byte[] saved = SettingsTests.SavedFile(client);
        ClassLoadout[] loadouts = client.Do(() => GameSession.Profile.Loadouts.ToArray());
        uint[] packages = client.Do(() => (uint[])GameSession.ChecksumTable.Clone());
        try { job(); }
        finally
        {
            SettingsTests.Restore(client, saved, loadouts);
            client.Do(() => packages.CopyTo(GameSession.ChecksumTable, 0));
        }
    }

    [Fact]
    public void ANewLoadoutIsEditedSavedAndReadBackAtTheNextStart()
    {
        Saved(() =>
        {
            LoadoutListScreen list = OpenFromExtras<LoadoutListScreen>(0);
            int count = client.Do(() => GameSession.Profile.Loadouts.Count);
            Assert.Equal(count + 2, client.Do(() => list.Menu.Items.Count));       // the loadouts, New, Back
            client.Do(() => list.Menu.Items[count].Select(PlayerIndex.One));       // New
            LoadoutScreen2 editor = client.Top<LoadoutScreen2>();
            client.Do(() => editor.Menu.Items[4].Select(PlayerIndex.One));         // the melee picker
            PlayerHud picker = client.Top<PlayerHud>();
            // The hatchet (kind 47), whose preview holds the pickaxe's view model.
            int other = client.Do(() => picker.Menu.Items.FindIndex(i => i.GetText() == GameState2.WeaponDefinitions.Values.Single(d => (int)d.Kind == 47).Name));
            client.Do(() => picker.OnItemSelected(other, PlayerIndex.One));
            var melee = client.Do(() => editor.Loadout.MeleeWeapon);
            Assert.NotEqual(client.Do(() => new ClassLoadout("x").MeleeWeapon), melee);
            client.Do(() => ((TextInputField)editor.Menu.Items[0]).Text = "Melee");
            client.Do(() => editor.Menu.Items[editor.Menu.Items.Count - 2].Select(PlayerIndex.One));    // Save
            client.WaitFor(() => client.Top<LoadoutListScreen>() == list);
            Assert.Equal("Melee", client.Do(() => list.Menu.Items[count].GetText()));

            NextStart();
            Assert.Equal(count + 1, client.Do(() => GameSession.Profile.Loadouts.Count));
            Assert.Equal("Melee", client.Do(() => GameSession.Profile.Loadouts[count].Name));
            Assert.Equal(melee, client.Do(() => GameSession.Profile.Loadouts[count].MeleeWeapon));
        });
    }

    // The shovel's preview draws its part model (GameSession.ItemDefinitions, by its item key; blank, no art). Picked and
    // saved, its loadout is chosen in a hosted LAN round, where it is the local player's melee weapon.
    [Fact]
    public void TheShovelIsPickedSavedAndIsTheMeleeWeaponOfAHostedRound()
    {
        Saved(() =>
        {
            // the new loadout is the only one, so it is the class of the round's first spawn (a class chosen later waits for a wave)
            client.Do(() => GameSession.Profile.Loadouts.Clear());
            LoadoutListScreen list = OpenFromExtras<LoadoutListScreen>(0);
            int count = client.Do(() => GameSession.Profile.Loadouts.Count);
            client.Do(() => list.Menu.Items[count].Select(PlayerIndex.One));       // New
            LoadoutScreen2 editor = client.Top<LoadoutScreen2>();
            client.Do(() => editor.Menu.Items[4].Select(PlayerIndex.One));         // the melee picker
            PlayerHud picker = client.Top<PlayerHud>();
            var shovel = client.Do(() => GameState2.WeaponDefinitions.Values.Single(d => d.Effects.AssetName != null).Kind);   // the one part model
            client.Do(() => picker.OnItemSelected(picker.Menu.Items.FindIndex(i => i.GetText() == GameState2.WeaponDefinitions[shovel].Name), PlayerIndex.One));
            Assert.Equal(shovel, client.Do(() => editor.Loadout.MeleeWeapon));
            Assert.NotNull(client.Do(() => editor.Preview.tertiaryWeaponPart));
            client.Do(() => editor.Menu.Items[editor.Menu.Items.Count - 2].Select(PlayerIndex.One));    // Save
            client.WaitFor(() => client.Top<LoadoutListScreen>() == list);

            GameHost2 server = HostTests.HostLanGame(client);
            try
            {
                HostTests.StartRound(client, count);    // the saved loadout
                client.WaitFor(() => GameContext.Session.GetLocalPlayer().HasChosenClass);
                Assert.Equal(shovel, client.Do(() => GameContext.Session.GetLocalPlayer().MeleeWeapon.Data.Kind));
                Assert.True(client.Do(() => GameContext.Session.GetLocalPlayer().IsSpawned));
            }
            finally
            {
                client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
                System.Threading.SpinWait.SpinUntil(() => server.Server.Status == Lidgren.Network.NetPeerStatus.NotRunning, 20000);
            }
        });
    }

    [Fact]
    public void AfterADeleteEachItemOpensItsOwnLoadout()
    {
        Saved(() =>
        {
            client.Do(() =>
            {
                GameSession.Profile.Loadouts.Clear();
                GameSession.Profile.Loadouts.Add(new ClassLoadout("First"));
                GameSession.Profile.Loadouts.Add(new ClassLoadout("Second"));
            });
            LoadoutListScreen list = OpenFromExtras<LoadoutListScreen>(0);
            client.Do(() => list.Menu.Items[0].Select(PlayerIndex.One));
            LoadoutScreen2 editor = client.Top<LoadoutScreen2>();
            client.Do(() => editor.Menu.Items[10].Select(PlayerIndex.One));        // Delete
            client.WaitFor(() => client.Top<LoadoutListScreen>() == list);
            client.Do(() => list.Menu.Items[0].Select(PlayerIndex.One));
            Assert.Equal("Second", client.Do(() => client.Top<LoadoutScreen2>().Loadout.Name));
        });
    }

    // A structure package in the content-package folder (<documents folder>/<content folder>/<pattern>, hidden names as the
    // code has them), written as the prefab editor's save writes one, is found by the start's content scan (whose header
    // reads close a partly read gzip stream), listed by the content-package menu, ticked, and read back at the next start.
    [Fact]
    public void APackageInTheContentFolderIsListedTickedAndReadBackAtTheNextStart()
    {
        string path = Path.Combine(client.Do(() => GameState2.GetDocumentsDirectory()), ResourceStrings.ResolveString(474059512), ResourceStrings.ResolveString(474059406));
        Saved(() =>
        {
            try
            {
                using (FileStream file = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (GZipStream zip = new GZipStream(file, CompressionMode.Compress, CompressionLevel.Default, true))
                {
                    BinaryWriter writer = new BinaryWriter(zip);
                    writer.Write(3);
                    writer.Write("Tower");
                    var rock = default(TargetPair).Target;
                    rock.Type += 5;   // a rock (block kind 5)
                    ChunkMap.WriteEntities(new List<TargetPair> { new TargetPair(new GridPoint(0u, 0u, 0u), rock) }, writer);
                }
                client.Do(() => GameState2.InitializeContent());   // the start's scan of the content folders
                uint id = client.Do(() => GameState2.ContentPackages.GetAll().Single(s => s.FilePath == path && s.Name == "Tower").Id);
                LoadoutMenu packages = OpenFromExtras<LoadoutMenu>(1);
                IconLabel tower = client.Do(() => packages.Menu.Items.OfType<IdentifiedLabel>().Single(l => l.levelId == id));
                Assert.False(client.Do(() => tower.ShowIcon));
                MenuTests.PressKey(client, System.Windows.Forms.Keys.Enter, () => tower.ShowIcon);   // the first item is chosen
                client.Do(() => packages.Menu.Items[packages.Menu.Items.Count - 2].Select(PlayerIndex.One));    // Confirm

                NextStart();
                client.Do(() => GameState2.InitializeContent());
                Assert.Equal(id, client.Do(() => GameSession.ChecksumTable[0]));
                Assert.Equal(1, client.Do(() => GameState2.ContentPackages.Find(id).GetBlockCount()));
            }
            finally
            {
                File.Delete(path);
                client.Do(() => GameState2.InitializeContent());
            }
        });
    }
}
