/*
 * Lets the local player aim a bunker buster drop along the camera's forward direction, previews
 * the aimed spot with a textured marker, and spawns the strike. HandleButtons recomputes the
 * shared dropPosition for the local player, RenderPreview draws the marker there, and IsActive
 * raises that position to the top of the chunk height and sends the spawn message. dropPosition
 * starts at Vector3.Zero, which RenderPreview treats as nothing aimed yet.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class BunkerBusterStrike : GameScreen
{
    private Vector3 dropPosition;

    internal BunkerBusterStrike(PlayerCharacter player) : base(player)
    {
        this.dropPosition = Vector3.Zero;
    }

    internal override void HandleButtons(GameTime gameTime)
    {
        // Only the local player's screen aims; for other players dropPosition keeps whatever it
        // already holds.
        if (this.player == GameContext.Session.GetLocalPlayer())
        {
            this.dropPosition = this.FindDropPosition(this.player);
        }
    }

    internal override bool IsActive()
    {
        // Only Y is replaced, so the strike spawns at the top layer above the aimed column. This
        // mutates the stored field, so a later preview draws at the raised height.
        this.dropPosition.Y = Chunk.ChunkSize.Y - 1f;
        VehicleSelector.SendSpawnMessage(CreatureKind.XYZ_BunkerBuster, this.player.Yaw, 0f, 0f, 0, this.dropPosition, this.player, 0, 0, this.player.Team, false);

        return true;
    }

    private Vector3 FindDropPosition(PlayerCharacter player)
    {
        Vector3 position;
        // Each step moves half a unit along the camera's forward vector, so step 3 samples 1.5
        // units in front of the player.
        int step = 0;
        Vector3 forward = GameContext.Session.Camera.GetForward();
        bool inLoadedArea = true;
        bool loaded;
        do
        {
            position = player.Position + forward * (step * 0.5f);
            // Stops at the first solid tile and returns that sample point as the drop position.
            if (TileTable.Tiles[(byte)WorldManager.GetBlockAt(position).Type].IsSolid)
            {
                break;
            }
            step++;
            // The load check uses the point just sampled, before the next step moves it.
            loaded = WorldManager.IsPositionLoaded((uint)position.X, (uint)position.Y, (uint)position.Z);
            inLoadedArea = loaded;
        }
        while (loaded);
        if (!inLoadedArea)
        {
            // When the march leaves the loaded area, the point backs off one full forward vector
            // (two steps) toward the player.
            position -= forward;
        }
        return position;
    }

    internal override void RenderPreview(GameTime gameTime)
    {
        if (this.dropPosition != Vector3.Zero)
        {
            // The marker is lifted 0.51 units on Y from the aimed point.
            Vector3 markerPosition = this.dropPosition + new Vector3(0f, 0.51f, 0f);
            this.Effect.World = Matrix.CreateTranslation(markerPosition);
            this.Effect.View = GameContext.Session.Camera.GetView();
            this.Effect.Projection = GameContext.Session.Camera.GetProjection();
            this.Effect.Texture = this.Texture;
            this.Effect.TextureEnabled = true;
            // DepthRead tests against existing depth without writing it, so the marker can be
            // hidden by terrain but never hides what is drawn after it.
            GameContext.GetDevice().DepthStencilState = DepthStencilState.DepthRead;
            GameContext.GetDevice().RasterizerState = RasterizerState.CullNone;
            GameContext.GetDevice().BlendState = BlendState.NonPremultiplied;
            foreach (EffectPass pass in this.Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Only the first mesh of the model is drawn, and parts with no vertices are
                // skipped.
                int count = this.Model.Meshes[0].MeshParts.Count;
                for (int i = 0; i < count; i++)
                {
                    ModelMeshPart part = this.Model.Meshes[0].MeshParts[i];
                    if (part.NumVertices > 0)
                    {
                        GameContext.GetDevice().Indices = part.IndexBuffer;
                        GameContext.GetDevice().SetVertexBuffer(part.VertexBuffer);
                        GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
            // Depth and rasterizer states are put back to the values the rest of the scene draws
            // with.
            GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
            GameContext.GetDevice().RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
