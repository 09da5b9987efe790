using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Xunit;

// The Minecraft world import form (WorldMapForm): it reads a world through Substrate, previews its chunks by their
// top blocks, and exports the chosen chunks (GameSession2.ShowSettingsForm then imports them into the running world).
[Collection("client")]
public class ImportTests
{
    readonly ClientHarness client;
    public ImportTests(ClientHarness client) { this.client = client; }

    // NBT (big-endian): a named tag is its type, its name, its payload.
    static void Tag(BinaryWriter w, byte type, string name) { w.Write(type); Short(w, name.Length); w.Write(Encoding.UTF8.GetBytes(name)); }
    static void Short(BinaryWriter w, int v) { w.Write((byte)(v >> 8)); w.Write((byte)v); }
    static void Int(BinaryWriter w, int v) { Short(w, v >> 16); Short(w, v); }

    // A chunk filled with the block from y 0 to top. Anvil: Level { xPos, zPos, Sections [ { Y, Blocks[4096] (index
    // y*256 + z*16 + x) } ] }.
    static byte[] RegionChunk(int cx, int cz, byte block, int top)
    {
        var nbt = new MemoryStream();
        var w = new BinaryWriter(nbt);
        Tag(w, 10, ""); Tag(w, 10, "Level");
        Tag(w, 3, "xPos"); Int(w, cx); Tag(w, 3, "zPos"); Int(w, cz);
        Tag(w, 9, "Sections"); w.Write((byte)10); Int(w, 1); Tag(w, 1, "Y"); w.Write((byte)0);
        var blocks = new byte[4096];
        for (int i = 0; i < blocks.Length; i++) blocks[i] = (byte)((i >> 8) <= top ? block : 0);
        Tag(w, 7, "Blocks"); Int(w, blocks.Length); w.Write(blocks);
        w.Write(new byte[3]);
        var z = new MemoryStream();
        z.WriteByte(0x78); z.WriteByte(0x9C);
        using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(nbt.ToArray(), 0, (int)nbt.Length);
        uint a = 1, b = 0;
        foreach (byte x in nbt.ToArray()) { a = (a + x) % 65521; b = (b + a) % 65521; }
        z.Write(new[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, 0, 4);
        return z.ToArray();
    }

    // A world folder: level.dat (gzip NBT, Data.version 19133 Anvil) and region/r.0.0.mca.
    static string WriteWorld(Dictionary<Point, Tuple<byte, int>> chunks)
    {
        string dir = Path.Combine(Path.GetTempPath(), "E-world-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "region"));
        using (var w = new BinaryWriter(new GZipStream(File.Create(Path.Combine(dir, "level.dat")), CompressionMode.Compress)))
        {
            Tag(w, 10, ""); Tag(w, 10, "Data"); Tag(w, 3, "version"); Int(w, 19133); w.Write((byte)0); w.Write((byte)0);
        }
        using (var w = new BinaryWriter(File.Create(Path.Combine(dir, "region", "r.0.0.mca"))))
        {
            w.Write(new byte[8192]);
            foreach (var c in chunks)
            {
                byte[] data = RegionChunk(c.Key.X, c.Key.Y, c.Value.Item1, c.Value.Item2);
                int sector = (int)(w.BaseStream.Length / 4096), count = (data.Length + 5 + 4095) / 4096;
                w.BaseStream.Position = w.BaseStream.Length;
                Int(w, data.Length + 1); w.Write((byte)2); w.Write(data); w.Write(new byte[count * 4096 - data.Length - 5]);
                w.BaseStream.Position = 4 * (c.Key.X + 32 * c.Key.Y);
                Int(w, sector << 8 | count);
            }
        }
        return Path.Combine(dir, "level.dat");
    }

    static void Call(object target, string method, params object[] args)
    {
        target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    [Fact]
    public void TheChangeMapButtonStopsAtItsHiddenFileFilter()
    {
        client.Do(() =>
        {
            using (var form = new WorldMapForm())
            {
                form.Show();
                Assert.Throws<ArgumentException>(() => ((Button)form.Controls.Find("cmdChangeMap", true)[0]).PerformClick());
            }
        });
    }

    [Fact]
    public void AMinecraftWorldIsReadPreviewedAndItsChosenChunksExported()
    {
        // Grass (2) up to y 3 in chunk (0,0); stone (1) up to y 5 in (1,0), (0,1), (1,1).
        string levelDat = WriteWorld(new Dictionary<Point, Tuple<byte, int>>
        {
            { new Point(0, 0), Tuple.Create((byte)2, 3) }, { new Point(1, 0), Tuple.Create((byte)1, 5) },
            { new Point(0, 1), Tuple.Create((byte)1, 5) }, { new Point(1, 1), Tuple.Create((byte)1, 5) },
        });
        try
        {
            client.Do(() =>
            {
                using (var form = new WorldMapForm())
                {
                    form.Show();
                    Call(form, "LoadWorld", levelDat);                       // the file the Change Map dialog returns
                    ((NumericUpDown)form.Controls.Find("PosX", true)[0]).Value = 1;
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(form.Controls.Find("worldMap", true)[0], new object[] { EventArgs.Empty });   // draws chunk (1,0)
                    var colors = Field<System.Drawing.Color?[,]>(form, "CachedColors");
                    System.Drawing.Color grass = colors[0, 0].Value, stone = colors[1, 0].Value;
                    Assert.True(grass.G > 100 && grass.R < 10 && grass.B < 10, "grass previews green: " + grass);
                    Assert.True(stone.R > 100 && stone.R == stone.G && stone.G == stone.B, "stone previews gray: " + stone);

                    ((Button)form.Controls.Find("cmdRedrawMap", true)[0]).PerformClick();   // export the chosen chunk
                    Assert.True(form.ExportReady);
                    Assert.Equal(new[] { 1, 1, 0, 1 }, new[] { form.Selection.ChunkX, form.Selection.ChunkCountX, form.Selection.ChunkZ, form.Selection.ChunkCountZ });
                    Assert.Equal(levelDat, form.Selection.WorldPath);
                }
            });
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(levelDat), true);
        }
    }
}
