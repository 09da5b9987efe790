using System.IO;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.model;
using Xunit;

// The settings' block-destruction value (IsEnabled: the thirteenth value of the settings message, which the game client's
// lobby toggle writes) decides whether an explosion a client reports breaks blocks.
public sealed partial class HostGameTests
{
    private BlockType Explode(byte me, short y)
    {
        Send(client, MessageType.Explode, me, m =>
        {
            m.Write((short) 0); m.Write(y); m.Write((short) 0); m.Write((byte) 1); m.Write(false); m.Write((byte) WeaponKind.XYZ_FragGrenade);
            m.Write((ushort) 100); m.Write(ushort.MaxValue); m.Write((ushort) 100); m.WriteTime(false); m.Write((ushort) 0);
        });
        Send(client, MessageType.Chat, me, m => { m.Write("sync"); m.Write(false); });
        Data(client, MessageType.Chat);
        return ChunkQueries.GetBlockAt(ChunkQueries.MapCenter + new Vector3(0, y, 0)).BlockType;
    }

    [Fact]
    public void ExplosionBreaksBlocksOnlyWhileTheSettingsAllowIt()
    {
        string map = WriteStoredMap(BlockType.XYZ_Rock);
        try
        {
            byte me = StartWorld(GameMode.DeathMatch, StoredMap, 1);
            Send(client, MessageType.PlayerClass, me, m => { m.Write((byte) 0); m.Write((byte) 0); });
            Assert.Equal(BlockType.XYZ_None, Explode(me, 0));
            // the host's lobby sends its settings (GameModeMenuScreen.SendSettings) with block destruction off
            Send(client, MessageType.GameSettings, me, m =>
            {
                m.Write((byte) GameMode.DeathMatch); m.Write(16); m.Write(true); m.Write(15); m.Write(10); m.Write(0);
                m.Write(false); m.Write(false); m.Write(false); m.Write(false); m.Write(5000);
                foreach (bool value in new[] { false, false, false, true, true, true, true, true, true, true })
                    m.Write(value);
                m.Write(1); m.Write(1f); m.Write(5f); m.Write(false); m.Write(0); m.Write(1f); m.Write(true);
                for (int skin = 0; skin < 3; skin++) { m.Write(false); m.Write((byte) 0); }
            });
            Assert.Equal(BlockType.XYZ_Rock, Explode(me, -4));
        }
        finally
        {
            File.Delete(map);
        }
    }
}
