using System.IO;
using System.Linq;
using System.Threading;
using Lidgren.Network;
using Xunit;

// The maps folder: <documents folder>/<maps folder>/<map pattern> (hidden names, as the code has them).
[Collection("client")]
public class MapFolderTests
{
    readonly ClientHarness client;
    public MapFolderTests(ClientHarness client) { this.client = client; }

    // A map the world editor saves (SaveMap) in the maps folder is found by the start's content scan (whose header reads
    // close a partly read gzip stream), listed in a hosted game's map menu (its second tab) and played.
    [Fact]
    public void AMapInTheMapsFolderIsListedInTheHostsMapMenuAndPlayed()
    {
        string path = Path.Combine(client.Do(() => GameState2.GetDocumentsDirectory()), ResourceStrings.ResolveString(474085249), ResourceStrings.ResolveString(474059646));
        var editor = new EditorTests(client);
        GameHost2 server = null;
        try
        {
            editor.StartWorldEditor();
            client.Do(() => { WorldManager.MapName = "Fortress"; WorldManager.World.SaveMap(GameContext.Session.GetLocalPlayer(), path); });
            editor.LeaveEditor();
            client.Do(() => GameState2.InitializeContent());   // the next start's scan of the content folders
            uint id = client.Do(() => GameState2.ModPackages.GetMaps().Single(m => m.FilePath == path && m.Name == "Fortress").Id);

            server = HostTests.HostLanGame(client);
            client.WaitFor(() => GameContext.Session.IsDiscovering && GameContext.Session.Players.Count == 1, 60);
            HostTests.Click(client, 640, 150);     // the map preview opens the map menu
            client.WaitFor(() => client.Top<MapSelectScreen>() != null);
            HostTests.Click(client, 940, 26);      // its second tab
            HostTests.Click(client, 100, 100);     // the first tile
            client.WaitFor(() => client.Top<HostScreen>() != null);
            Assert.Equal(id, client.Do(() => GameContext.Session.ServerIndex));
            HostTests.Click(client, 640, 358);     // ready: the round starts on the map
            client.WaitFor(() => GameContext.Session.GetLocalPlayer().IsSpawned && client.Top<RoundScreen>() != null, 120);
            Assert.Equal("Fortress", client.Do(() => WorldManager.MapName));
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            if (server != null) SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
            File.Delete(path);
            client.Do(() => GameState2.InitializeContent());
        }
    }

    // A broken file in the maps folder (no gzip stream, as a cut-off download can leave one) is passed over by the start's
    // content scan: the scan ends and lists no map for it.
    [Fact]
    public void ABrokenFileInTheMapsFolderIsPassedOverByTheContentScan()
    {
        string path = Path.Combine(client.Do(() => GameState2.GetDocumentsDirectory()), ResourceStrings.ResolveString(474085249), ResourceStrings.ResolveString(474059646));
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "not a map");
            client.Do(() => GameState2.InitializeContent());
            Assert.DoesNotContain(client.Do(() => GameState2.ModPackages.GetMaps()), m => m.FilePath == path);
        }
        finally
        {
            File.Delete(path);
            client.Do(() => GameState2.InitializeContent());
        }
    }

    // A content folder given by a relative path (as the temp folder is when TMPDIR is one) loads its files from where
    // the folder's listing names them.
    [Fact]
    public void AContentFolderGivenByARelativePathLoadsItsFiles()
    {
        string dir = "relative-content";
        try
        {
            Directory.CreateDirectory(dir);
            using (var w = new BinaryWriter(new Ionic.Zlib.GZipStream(File.Create(Path.Combine(dir, "a.tex")), Ionic.Zlib.CompressionMode.Compress)))
            {
                w.Write(1);
                w.Write("Stripes");
            }
            var textures = new FileIndexCache<TextureAsset>();
            client.Do(() => textures.LoadFromDirectory(dir, "*.tex", true));
            Assert.Equal(Path.Combine(dir, "a.tex"), textures.GetMaps().Single(t => t.Name == "Stripes").FilePath);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
