/*
 * Renders a top-down map of the loaded world into a texture, one pixel per block column, and draws
 * a 340×250 window of it around the camera with player blips. BuildTexture must run before Draw,
 * because Draw reads Texture and the drawArea that BuildTexture sets. The texture is a snapshot,
 * so block changes show only after another BuildTexture call. Draw uses a translation matrix so
 * world X/Z coordinates become screen pixels and a scissor rectangle to crop to the window, then
 * restores the previous scissor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class Minimap {
    private Vector2 position;
    internal Texture2D Texture;
    private Rectangle drawArea;

    private readonly Vector2 viewSize = new Vector2(340f, 250f);
    private readonly RasterizerState scissorRasterizer = new RasterizerState { ScissorTestEnable = true };

    internal Minimap(Vector2 position) {
        this.position = position;
    }
    internal void BuildTexture() {
        // The texture size is the world's X and Z extent; for example, bounds from 0 to 256 on X
        // give a texture 256 pixels wide.
        Texture = new Texture2D(GameContext.GetDevice(), (int)(WorldManager.WorldBounds.Max.X - WorldManager.WorldBounds.Min.X),
            (int)(WorldManager.WorldBounds.Max.Z - WorldManager.WorldBounds.Min.Z));
        Color[] pixels = new Color[Texture.Width * Texture.Height];
        Color[] mipColors = ChunkRenderer.ReadMipColors();
        foreach (Chunk chunk in WorldManager.World.Values) {
            for (byte x = 0; x < Chunk.ChunkSize.X; x++) {
                for (byte z = 0; z < Chunk.ChunkSize.Z; z++) {
                    // Height starts one above the top and is decremented before the first read, so
                    // the scan begins at ChunkSize.Y - 1. It stops at the first block that is not
                    // empty and whose top-face color in the mip table has nonzero alpha, or at
                    // height 0 whatever is there.
                    byte height = Chunk.ChunkSize.Y;
                    BlockState block;
                    do {
                        height--;
                        block = chunk.GetLocalBlock(x, height, z, true);
                    } while (height > 0 && (TileTable.Tiles[(byte)block.Type].IsEmpty || mipColors[
                        (int)BlockTextureMapper.GetTextureIndex(block.Type, FaceDirection.Top, 0)].A == 0));
                    GridPoint point = chunk.Origin + new GridPoint(x, 0U, z);
                    // The pixel index is row-major with the world's X extent as row width. For
                    // example, with bounds starting at (0, 0) and width 256, a column at X 10, Z 3
                    // maps to 10 + 3 * 256 = 778.
                    uint pixelX = point.X - (uint)WorldManager.WorldBounds.Min.X;
                    uint pixelY = point.Z - (uint)WorldManager.WorldBounds.Min.Z;
                    uint index = pixelX + pixelY * (uint)(WorldManager.WorldBounds.Max.X -
                        WorldManager.WorldBounds.Min.X);
                    if (!TileTable.Tiles[(byte)block.Type].IsEmpty) {
                        TextureId textureIndex = BlockTextureMapper.GetTextureIndex(block.Type, FaceDirection.Top, 0);
                        Color color = mipColors[(int)textureIndex];
                        // Alpha is forced to 255, so the top block shows opaque on the map
                        // whatever its texture color's alpha. A column that reached height 0 on an
                        // empty block stays transparent.
                        color.A = 255;
                        pixels[index] = color;
                    } else {
                        pixels[index] = new Color(0, 0, 0, 0);
                    }
                }
            }
        }
        Texture.SetData(pixels);
        drawArea = new Rectangle((int)position.X, (int)position.Y, (int)viewSize.X, (int)viewSize.Y);
    }
    internal void Draw(SpriteBatch spriteBatch) {
        Rectangle oldScissor = spriteBatch.GraphicsDevice.ScissorRectangle;
        Vector3 center;
        // On an axis where the texture is narrower than the view, the camera coordinate is used
        // unclamped. Otherwise it is clamped so the window stays inside the world. For example, X
        // bounds 0..512 and a view width of 340 restrict the centre X to 170..342.
        if (Texture.Width < viewSize.X && Texture.Height < viewSize.Y)
            center = GameContext.Session.Camera.GetPosition();
        else if (Texture.Width < viewSize.X)
            center = new Vector3(GameContext.Session.Camera.GetPosition().X, 0f,
                MathHelper.Clamp(GameContext.Session.Camera.GetPosition().Z,
                WorldManager.WorldBounds.Min.Z + viewSize.Y / 2f, WorldManager.WorldBounds.Max.Z - viewSize.Y / 2f));
        else if (Texture.Height < viewSize.Y)
            center = new Vector3(MathHelper.Clamp(GameContext.Session.Camera.GetPosition().X,
                WorldManager.WorldBounds.Min.X + viewSize.X / 2f, WorldManager.WorldBounds.Max.X - viewSize.X / 2f), 0f,
                GameContext.Session.Camera.GetPosition().Z);
        else
            center = new Vector3(MathHelper.Clamp(GameContext.Session.Camera.GetPosition().X,
                WorldManager.WorldBounds.Min.X + viewSize.X / 2f, WorldManager.WorldBounds.Max.X - viewSize.X / 2f), 0f,
                MathHelper.Clamp(GameContext.Session.Camera.GetPosition().Z, WorldManager.WorldBounds.Min.Z + viewSize.Y / 2f,
                WorldManager.WorldBounds.Max.Z - viewSize.Y / 2f));

        RasterizerState rasterizer = scissorRasterizer;
        // The first translation moves the centre point to the origin and the second moves it to
        // the middle of drawArea, so world (X, Z) is drawn at its screen offset from the centre.
        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, rasterizer, null, Matrix.CreateTranslation(-
            center.X, -center.Z, 0f) * Matrix.CreateTranslation(drawArea.X + drawArea.Width /
            2f, drawArea.Y + drawArea.Height / 2f, 0f));
        // In Deferred mode the sprites are submitted at End, so the scissor set here crops them.
        spriteBatch.GraphicsDevice.ScissorRectangle = drawArea;
        // Placing the texture at the world minimum lines its pixels up with world X/Z, so players
        // can be drawn at their raw positions.
        spriteBatch.Draw(Texture, new Vector2(WorldManager.WorldBounds.Min.X, WorldManager.WorldBounds.Min.Z),
            Color.White);

        // Eliminated players, spectators and the local player are skipped here; the local player
        // is drawn last so its blip is on top. Each blip is drawn black at a larger scale, then in
        // the race colour smaller, which leaves a black outline.
        foreach (PlayerCharacter player in GameContext.Session.Players.Values) {
            if (player.IsEliminated) {
                continue;
            }
            if (player.Team != Team.XYZ_Spectator && player != GameContext.Session.GetLocalPlayer()) {
                spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(player.Position.X, player.Position.Z),
                    SpriteAtlas.BlipLevel, Color.Black, 0f, new Vector2(SpriteAtlas.BlipLevel.Width / 2,
                    SpriteAtlas.BlipLevel.Height / 2), 1.25f, SpriteEffects.None, 0f);
                spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(player.Position.X, player.Position.Z),
                    SpriteAtlas.BlipLevel, player.GetRaceColor(), 0f, new Vector2(SpriteAtlas.BlipLevel.Width / 2,
                    SpriteAtlas.BlipLevel.Height / 2), 1f, SpriteEffects.None, 0f);
            }
        }
        // The local player's blip is larger than the others (1.5 and 1.25 instead of 1.25 and 1).
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(GameContext.Session.GetLocalPlayer().Position.X, GameContext.Session.GetLocalPlayer().Position.Z), SpriteAtlas.BlipLevel,
            Color.Black, 0f, new Vector2(SpriteAtlas.BlipLevel.Width / 2, SpriteAtlas.BlipLevel.Height /
            2), 1.5f, SpriteEffects.None, 0f);
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(GameContext.Session.GetLocalPlayer().Position.X, GameContext.Session.GetLocalPlayer().Position.Z), SpriteAtlas.BlipLevel,
            GameContext.Session.GetLocalPlayer().GetRaceColor(), 0f, new Vector2(SpriteAtlas.BlipLevel.Width / 2,
            SpriteAtlas.BlipLevel.Height / 2), 1.25f, SpriteEffects.None, 0f);
        spriteBatch.End();
        // Restored after End so later drawing is not cropped to the minimap.
        spriteBatch.GraphicsDevice.ScissorRectangle = oldScissor;
    }
}
