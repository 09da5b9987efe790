/*
 * Tracks, for each team, a sequence of structures to be built around that team's trebuchet and
 * whether the current one is finished. LoadAssets reads each structure from the configured files
 * and turns its block offsets into world cells for both teams, rotated according to where the
 * trebuchets stand relative to each other. It must run before Draw or DeployTeam, which use the
 * loaded structures and its rendering resources. Draw previews the local team's current structure,
 * UpdateOccupancy reports completion changes over the network, and DeployTeam and SetSlot apply
 * results and advance the slot counters.
 */
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class TrebuchetSpawnZones
{
    /// <summary>
    /// Index of each team's current structure; once it reaches the number of structures, Draw shows
    /// nothing and IsSlotComplete returns false.
    /// </summary>
    internal byte RedSlot;
    internal byte BlueSlot;
    /// <summary>
    /// Whether the last report for the current slot said complete; UpdateOccupancy sends only when
    /// this differs from the world.
    /// </summary>
    internal bool isRedFilled;
    internal bool isBlueFilled;
    /// <summary>
    /// Used by IsInsideZone; a position touching or inside either box counts as inside.
    /// </summary>
    internal BoundingBox allowedBounds;
    internal BoundingBox exclusionBounds;
    private Model model;
    private BasicEffect effect;
    private Texture2D texture;
    /// <summary>
    /// Rotation applied to structure offsets for each side, set in LoadAssets and reused by
    /// DeployTeam so placed blocks match the slot cells.
    /// </summary>
    private BlastFlags redRotation;
    private BlastFlags blueRotation;
    /// <summary>
    /// Per team, one cell list per structure in config-file order, so an index here matches an
    /// index into structures.
    /// </summary>
    internal readonly Dictionary<Team, List<List<GridPoint>>> teamSlots = new Dictionary<Team, List<List<GridPoint>>>();

    internal TrebuchetSpawnZones()
    {
      teamSlots.Add(Team.XYZ_Red, new List<List<GridPoint>>());
      teamSlots.Add(Team.XYZ_Blue, new List<List<GridPoint>>());
    }

    /// <summary>
    /// Static and cleared on each LoadAssets, so it holds the most recently loaded structures;
    /// DeployTeam indexes it by trebID.
    /// </summary>
    private static readonly List<Structure> structures = new List<Structure>();

    internal void LoadAssets()
    {
      structures.Clear();

      // The axis on which the trebuchets are farther apart picks the rotation: red at X 100 and
      // blue at X 20 with equal Z give red Rotate270 and blue Rotate90. Otherwise the Z order
      // picks None or Rotate180.
      if (Math.Abs((int)(WorldManager.TrebuchetPositions[BlockType.XYZ_RedTrebuchet].X - WorldManager.TrebuchetPositions[BlockType.XYZ_BlueTrebuchet].X)) > Math.Abs((int)(WorldManager.TrebuchetPositions[BlockType.XYZ_RedTrebuchet].Z - WorldManager.TrebuchetPositions[BlockType.XYZ_BlueTrebuchet].Z)))
      {
        if (WorldManager.TrebuchetPositions[BlockType.XYZ_RedTrebuchet].X > WorldManager.TrebuchetPositions[BlockType.XYZ_BlueTrebuchet].X)
        {
          redRotation = BlastFlags.Rotate270;
          blueRotation = BlastFlags.Rotate90;
        }
        else
        {
          redRotation = BlastFlags.Rotate90;
          blueRotation = BlastFlags.Rotate270;
        }
      }
      else if (WorldManager.TrebuchetPositions[BlockType.XYZ_RedTrebuchet].Z > WorldManager.TrebuchetPositions[BlockType.XYZ_BlueTrebuchet].Z)
      {
        redRotation = BlastFlags.None;
        blueRotation = BlastFlags.Rotate180;
      }
      else
      {
        redRotation = BlastFlags.Rotate180;
        blueRotation = BlastFlags.None;
      }

      for (int i = 0; i < GameState2.ConfigFileNames.Length; i++)
      {
        Structure structure = new Structure
        {
          FilePath = Path.Combine(GameState2.GetExeDirectory(), GameState2.ConfigFileNames[i])
        };
        Structure loaded = structure;
        loaded.LoadFromFile();
        loaded.Initialize();
        // Assumes both team lists start empty, so the list added here sits at index i.
        teamSlots[Team.XYZ_Red].Add(new List<GridPoint>());
        teamSlots[Team.XYZ_Blue].Add(new List<GridPoint>());
        foreach (BlockFace current in loaded.blocks.Keys)
        {
          // Each offset is rotated for its side and added to that team's trebuchet position.
          teamSlots[Team.XYZ_Red][i].Add(GameScreen.RotateOffset(redRotation, current) + WorldManager.TrebuchetPositions[BlockType.XYZ_RedTrebuchet]);
          teamSlots[Team.XYZ_Blue][i].Add(GameScreen.RotateOffset(blueRotation, current) + WorldManager.TrebuchetPositions[BlockType.XYZ_BlueTrebuchet]);
        }
        structures.Add(loaded);
      }
      effect = new BasicEffect(GameContext.GetDevice());
      model = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474041401));
      texture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474042333));
    }

    internal void Draw(SpriteBatch sb)
    {
      List<GridPoint> list;
      // Players on neither team see no previews or markers.
      if (GameContext.Session.GetLocalPlayer().Team == Team.XYZ_Red)
      {
        if (RedSlot >= teamSlots[Team.XYZ_Red].Count)
        {
          return;
        }
        list = teamSlots[Team.XYZ_Red][RedSlot];
      }
      else
      {
        if (GameContext.Session.GetLocalPlayer().Team != Team.XYZ_Blue)
        {
          return;
        }
        if (BlueSlot >= teamSlots[Team.XYZ_Blue].Count)
        {
          return;
        }
        list = teamSlots[Team.XYZ_Blue][BlueSlot];
      }

      foreach (GridPoint current in list)
      {
        // Only empty cells get the preview model, so cells that are already built drop out of it.
        if (TileTable.Tiles[(int)WorldManager.GetBlockAtPosition(current).Type].IsEmpty)
        {
          DrawModelAt(current);
        }
      }

      // Markers sit 15 units above each trebuchet, in the team's colour.
      Vector3 position = WorldManager.TrebuchetPositions[BlockType.XYZ_RedTrebuchet].ToVector3();
      position.Y += 15f;
      GameSession.DrawPlayerMarker(sb, position, SpriteHelper.secondaryTexture, SpriteAtlas.MarkerSource, Color.Red, null, null);
      position = WorldManager.TrebuchetPositions[BlockType.XYZ_BlueTrebuchet].ToVector3();
      position.Y += 15f;
      GameSession.DrawPlayerMarker(sb, position, SpriteHelper.secondaryTexture, SpriteAtlas.MarkerSource, Color.Blue, null, null);
    }

    /// <summary>
    /// Draws the first mesh of the model centred in the cell through the shared effect, skipping
    /// parts with no vertices.
    /// </summary>
    private void DrawModelAt(GridPoint position)
    {
      Vector3 one = Vector3.One;

      Vector3 center = position.ToVector3() + new Vector3(0.5f, one.Y / 2f, 0.5f);
      effect.World = Matrix.CreateTranslation(center);
      effect.View = GameContext.Session.Camera.GetView();
      effect.Projection = GameContext.Session.Camera.GetProjection();
      effect.Texture = texture;
      effect.TextureEnabled = true;

      // Depth is read but not written and no faces are culled, so terrain hides the preview
      // without the preview hiding later draws; depth and culling are set back afterwards.
      GameContext.GetDevice().DepthStencilState = DepthStencilState.DepthRead;
      GameContext.GetDevice().RasterizerState = RasterizerState.CullNone;
      GameContext.GetDevice().BlendState = BlendState.NonPremultiplied;

      foreach (EffectPass pass in effect.CurrentTechnique.Passes)
      {
        pass.Apply();
        int count = model.Meshes[0].MeshParts.Count;

        for (int i = 0; i < count; i++)
        {
          ModelMeshPart modelMeshPart = model.Meshes[0].MeshParts[i];
          if (modelMeshPart.NumVertices > 0)
          {
            GameContext.GetDevice().Indices = modelMeshPart.IndexBuffer;
            GameContext.GetDevice().SetVertexBuffer(modelMeshPart.VertexBuffer);
            GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, modelMeshPart.NumVertices, modelMeshPart.StartIndex, modelMeshPart.PrimitiveCount);
          }
        }
      }

      GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
      GameContext.GetDevice().RasterizerState = RasterizerState.CullCounterClockwise;
    }

    /// <summary>
    /// Searches every structure of the team, not only the current one.
    /// </summary>
    internal bool IsInSlot(GridPoint block, Team trebColor)
    {
      List<List<GridPoint>> source;
      source = teamSlots[trebColor];

      foreach (List<GridPoint> current in source)
      {
        using (List<GridPoint>.Enumerator enumerator = current.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            GridPoint point = enumerator.Current;
            if (point == block)
              return true;
          }
        }
      }

      return false;
    }

    internal bool IsInsideZone(GridPoint position)
    {
      if (exclusionBounds.Contains(position.ToVector3()) != ContainmentType.Disjoint || allowedBounds.Contains(position.ToVector3()) != ContainmentType.Disjoint)
        return true;

      return false;
    }

    /// <summary>
    /// Sends only on changes: a slot that becomes complete sends true once, and removing one of its
    /// blocks then sends false once.
    /// </summary>
    internal void UpdateOccupancy()
    {
      bool redComplete = IsSlotComplete(Team.XYZ_Red);

      if (!isRedFilled && redComplete)
      {
        SendSlotState(Team.XYZ_Red, RedSlot, true);
        isRedFilled = true;
      }
      else if (isRedFilled && !redComplete)
      {
        SendSlotState(Team.XYZ_Red, RedSlot, false);
        isRedFilled = false;
      }

      bool blueComplete = IsSlotComplete(Team.XYZ_Blue);

      if (!isBlueFilled && blueComplete)
      {
        SendSlotState(Team.XYZ_Blue, BlueSlot, true);
        isBlueFilled = true;
      }
      else if (isBlueFilled && !blueComplete)
      {
        SendSlotState(Team.XYZ_Blue, BlueSlot, false);
        isBlueFilled = false;
      }
    }

    /// <summary>
    /// A slot with no cells counts as complete, since nothing fails the check.
    /// </summary>
    private bool IsSlotComplete(Team trebColor)
    {
      byte slot = trebColor == Team.XYZ_Red ? RedSlot : BlueSlot;

      if (slot >= teamSlots[trebColor].Count)
      {
        return false;
      }
      BlockType realTeamBlockType = (trebColor == Team.XYZ_Red) ? BlockType.XYZ_RedTeamBlock : BlockType.XYZ_BlueTeamBlock;

      foreach (GridPoint position in teamSlots[trebColor][(int)slot])
      {
        if (WorldManager.GetBlockAtPosition(position).Type != realTeamBlockType)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Writes the byte 52, the local team id, the team and the flag in that order, sent reliable
    /// and ordered on channel 12; the reader must use the same order.
    /// </summary>
    private void SendSlotState(Team trebColor, byte trebID, bool progress)
    {
      NetOutgoingMessage outmsg = GameContext.Session.CreateOutgoingMessage();
      outmsg.Write((byte)52);
      outmsg.Write(GameContext.Session.GetLocalTeamId());
      outmsg.Write((byte)trebColor);
      outmsg.Write(progress);

      GameContext.Session.SendMessage(outmsg, NetDeliveryMethod.ReliableOrdered, 12);
    }

    /// <summary>
    /// Blocks are written only when GameState.CurrentStage equals the local team id, using the same
    /// rotation and trebuchet position as the slot cells. Each block keeps its stored Variant with
    /// the bit of value 4 added.
    /// </summary>
    internal void DeployTeam(Team trebColor, byte trebID, bool progress)
    {
      if (GameState.CurrentStage == GameContext.Session.GetLocalTeamId())
      {
        BlastFlags side = (trebColor == Team.XYZ_Red) ? redRotation : blueRotation;
        foreach (BlockFace current in structures[(int)trebID].blocks.Keys)
        {
          BlockType type = BlockType.XYZ_BlueTrebuchet;
          if (trebColor == Team.XYZ_Red)
          {
            type = BlockType.XYZ_RedTrebuchet;
          }
          GridPoint position = WorldManager.TrebuchetPositions[type] + GameScreen.RotateOffset(side, current);
          BlockState state = new BlockState(structures[(int)trebID].blocks[current].Kind)
          {
            flags = (byte)(structures[(int)trebID].blocks[current].Variant | 4)
          };

          // When progress is true, SetBlock writes the cell; otherwise PlaceBlockAt places it.
          if (progress)
          {
            WorldManager.SetBlock(position, state);
          }
          else
          {
            WorldManager.PlaceBlockAt(position, state, BlockFace.None, BlastFlags.None, false);
          }
        }
      }

      // A false progress moves that team to its next structure and clears its filled flag; a true
      // progress leaves the slot as it is.
      if (!progress)
      {
        if (trebColor != Team.XYZ_Red)
        {
          if (trebColor != Team.XYZ_Blue)
            return;
          BlueSlot++;
          isBlueFilled = false;
          return;
        }

        RedSlot++;
        isRedFilled = false;
      }
    }

    /// <summary>
    /// Overwrites a team's slot index and filled flag directly; teams other than red and blue are
    /// ignored.
    /// </summary>
    internal void SetSlot(Team trebColor, byte trebID, bool progress)
    {
      if (trebColor != Team.XYZ_Red)
      {
        if (trebColor != Team.XYZ_Blue)
          return;

        BlueSlot = trebID;
        isBlueFilled = progress;
      }
      else
      {
        RedSlot = trebID;
        isRedFilled = progress;
      }
    }
}
