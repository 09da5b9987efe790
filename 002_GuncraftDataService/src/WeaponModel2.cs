using Ionic.Zlib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class WeaponModel2 : AssetBase
{
  internal static readonly WeaponKind[] WeaponTypes = new WeaponKind[7]
  {
    WeaponKind.XYZ_AssaultRifle,
    WeaponKind.XYZ_LightMachineGun,
    default (WeaponKind),
    WeaponKind.XYZ_Pistol,
    WeaponKind.XYZ_Shotgun,
    WeaponKind.XYZ_SubmachineGun,
    WeaponKind.XYZ_SniperRifle
  };
  internal ItemDefinition Profile;
  internal WeaponKind WeaponType;
  internal List<Vector3> Offsets = new List<Vector3>();
  private int modelLength;
  private int modelHeight;
  private Vector3 modelCenter = Vector3.Zero;
  private bool extraFlag;
  internal ModelKind Kind = ModelKind.XYZ_Misc;
  internal bool IsLoaded;
  internal bool HasExtendedData;
  private VertexBuffer vertexBuffer;
  private IndexBuffer indexBuffer;
  private Texture2D previewTexture;
  private Texture2D overrideTexture;

  internal VertexBuffer GetVertexBuffer()
  {
    return this.vertexBuffer;
  }

  private void SetVertexBuffer(VertexBuffer value)
  {
    this.vertexBuffer = value;
  }

  internal IndexBuffer GetIndexBuffer()
  {
    return this.indexBuffer;
  }

  private void SetIndexBuffer(IndexBuffer value)
  {
    this.indexBuffer = value;
  }

  internal Texture2D GetPreviewTexture()
  {
    return this.previewTexture;
  }

  private void SetPreviewTexture(Texture2D value)
  {
    this.previewTexture = value;
  }

  internal Texture2D GetOverrideTexture()
  {
    return this.overrideTexture;
  }

  private void SetOverrideTexture(Texture2D value)
  {
    this.overrideTexture = value;
  }

  internal override void ReadHeader()
  {
    using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
    {
      using (GZipStream source = new GZipStream((Stream) fileStream, CompressionMode.Decompress))
      {
        using (BinaryReader binaryReader = new BinaryReader((Stream) source))
        {
          binaryReader.ReadInt32();
          this.Name = binaryReader.ReadString();
          source.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
          binaryReader.Close();
          ((Stream) source).Close();
        }
      }
    }
  }

  internal override void LoadModel()
  {
    // A part model the weapon table names has no art in the tree (no file): it stays blank, without buffers.
    if (this.FilePath == null)
      return;
    this.PrepareLoad();
    using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
    {
      using (GZipStream gzipStream = new GZipStream((Stream) fileStream, CompressionMode.Decompress, true))
      {
        using (BinaryReader binaryReader = new BinaryReader((Stream) gzipStream))
        {
          int num = binaryReader.ReadInt32();
          if (num > 7)
            throw new IOException("This file seems to have been created with a newer version of the game");
          this.HasExtendedData = num >= 7;
          this.Name = binaryReader.ReadString();
          int patternSize = binaryReader.ReadInt32();
          int num1 = binaryReader.ReadInt32();
          bool multiplayerOnly = binaryReader.ReadBoolean();
          FireMode type = (FireMode) binaryReader.ReadByte();
          int layoutValue = binaryReader.ReadInt32();
          int bulletSpeed = binaryReader.ReadInt32();
          int area1 = binaryReader.ReadInt32();
          int area2 = binaryReader.ReadInt32();
          int area3 = binaryReader.ReadInt32();
          int area4 = binaryReader.ReadInt32();
          int fireRate = binaryReader.ReadInt32();
          int burstCount = binaryReader.ReadInt32();
          float bloom = binaryReader.ReadSingle();
          bool beamMode = binaryReader.ReadBoolean();
          int reloadTime = binaryReader.ReadInt32();
          bool throwing = binaryReader.ReadBoolean();
          float armorPiercing = binaryReader.ReadSingle();
          int spreadFalloff = binaryReader.ReadInt32();
          int spreadMin = binaryReader.ReadInt32();
          int range = binaryReader.ReadInt32();
          int capacity = binaryReader.ReadInt32();
          float bulletFalloff = binaryReader.ReadSingle();
          bool multipelletFalloff = binaryReader.ReadBoolean();
          bool unlockedHead = false;
          if (num >= 3)
            unlockedHead = binaryReader.ReadBoolean();
          bool unlockedBody = false;
          if (num >= 4)
            unlockedBody = binaryReader.ReadBoolean();
          this.Profile = new ItemDefinition(this.Id, this.Name, Faction.ARMORY_Weapons, type, new DisplayOptions(beamMode, area1, area2, area3, area4, fireRate, burstCount, bloom, armorPiercing), new ProjectileSettings(bulletSpeed, 0.2f, bulletFalloff, reloadTime, spreadFalloff, range, true, throwing, 0.0f, capacity, multipelletFalloff, 1), new ItemEffects(Color.Gray, throwing, false, null), new SlotInfo(patternSize, num1, multiplayerOnly, !throwing), new ArenaLayout(false, layoutValue, spreadMin, 0, unlockedHead, unlockedBody), false);
          if (num >= 6)
            this.Kind = (ModelKind) binaryReader.ReadByte();
          int num2 = num >= 5 ? binaryReader.ReadInt32() : 1;
          for (int index = 0; index < num2; ++index)
            this.Offsets.Add(new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle()));
          this.extraFlag = binaryReader.ReadBoolean();
          if (num >= 2)
          {
            int typeIndex = binaryReader.ReadInt32();
            if (typeIndex < 0 || typeIndex >= WeaponModel2.WeaponTypes.Length)
              throw new IOException("Invalid weapon type in model file");
            this.WeaponType = WeaponModel2.WeaponTypes[typeIndex];
          }
          else
            this.WeaponType = WeaponKind.XYZ_AssaultRifle;
          int num3 = binaryReader.ReadInt32();
          int length1 = binaryReader.ReadInt32();
          if (num3 < 0 || num3 > (int) ushort.MaxValue + 1 || length1 < 0)
            throw new IOException("Invalid vertex or index count in model file");
          VertexPositionColor[] source = new VertexPositionColor[num3];
          List<ushort> indexList = new List<ushort>();
          Vector3 vector3_1 = new Vector3(float.MaxValue);
          Vector3 vector3_2 = new Vector3(float.MinValue);
          for (int index = 0; index < num3; ++index)
          {
            VertexPositionColor vertexPositionColor = new VertexPositionColor(new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle()), new Color((int) binaryReader.ReadByte(), (int) binaryReader.ReadByte(), (int) binaryReader.ReadByte()));
            source[index] = vertexPositionColor;
            if ((double) vertexPositionColor.Position.X < (double) vector3_1.X)
              vector3_1.X = vertexPositionColor.Position.X;
            if ((double) vertexPositionColor.Position.X > (double) vector3_2.X)
              vector3_2.X = vertexPositionColor.Position.X;
            if ((double) vertexPositionColor.Position.Y < (double) vector3_1.Y)
              vector3_1.Y = vertexPositionColor.Position.Y;
            if ((double) vertexPositionColor.Position.Y > (double) vector3_2.Y)
              vector3_2.Y = vertexPositionColor.Position.Y;
            if ((double) vertexPositionColor.Position.Z < (double) vector3_1.Z)
              vector3_1.Z = vertexPositionColor.Position.Z;
            if ((double) vertexPositionColor.Position.Z > (double) vector3_2.Z)
              vector3_2.Z = vertexPositionColor.Position.Z;
          }
          this.modelLength = (int) (Math.Ceiling((double) (vector3_2.Z - vector3_1.Z)) + 1.0);
          this.modelHeight = (int) (Math.Ceiling((double) (vector3_2.Y - vector3_1.Y)) + 1.0);
          this.modelCenter = (vector3_2 + vector3_1) / 2f;
          for (int index = 0; index < length1; ++index)
          {
            ushort vertexIndex = binaryReader.ReadUInt16();
            if ((int) vertexIndex >= num3)
              throw new IOException("Invalid vertex index in model file");
            indexList.Add(vertexIndex);
          }
          ushort[] data = indexList.ToArray();
          if (source.Length > 0)
          {
            VertexBuffer vertexBuffer = null;
            IndexBuffer indexBuffer;
            try
            {
              vertexBuffer = new VertexBuffer((GraphicsDevice) GameContext.GetDevice(), typeof (VertexPositionColor), source.Length, BufferUsage.WriteOnly);
              indexBuffer = new IndexBuffer((GraphicsDevice) GameContext.GetDevice(), IndexElementSize.SixteenBits, data.Length, BufferUsage.WriteOnly);
            }
            catch (Exception ex)
            {
              if (vertexBuffer != null)
                vertexBuffer.Dispose();
              GameState2.Log.LogError("Error reading vertex buffers, no memory for drawing!");
              return;
            }
            if (this.GetVertexBuffer() != null)
              this.GetVertexBuffer().Dispose();
            if (this.GetIndexBuffer() != null)
              this.GetIndexBuffer().Dispose();
            this.SetVertexBuffer(vertexBuffer);
            this.GetVertexBuffer().SetData<VertexPositionColor>(source, 0, source.Length);
            this.SetIndexBuffer(indexBuffer);
            this.GetIndexBuffer().SetData<ushort>(data, 0, data.Length);
          }
          else
          {
            if (this.GetVertexBuffer() != null)
            {
              this.GetVertexBuffer().Dispose();
              this.SetVertexBuffer((VertexBuffer) null);
            }
            if (this.GetIndexBuffer() != null)
            {
              this.GetIndexBuffer().Dispose();
              this.SetIndexBuffer((IndexBuffer) null);
            }
          }
          binaryReader.Close();
          ((Stream) gzipStream).Close();
        }
      }
    }
    this.BuildPreview();
    this.IsLoaded = true;
  }

  internal void BuildPreview()
  {
    try
    {
      string path2 = Path.Combine(Path.GetDirectoryName(this.FilePath), Path.GetFileNameWithoutExtension(this.FilePath) + ".png");
      if (!File.Exists(path2))
      {
        float num = (float) this.modelLength / (float) this.modelHeight;
        int width = (int) (81f * num);
        BasicEffect basicEffect = new BasicEffect((GraphicsDevice) GameContext.GetDevice());
        RenderTarget2D renderTarget2D = new RenderTarget2D((GraphicsDevice) GameContext.GetDevice(), width, 81, false, SurfaceFormat.Color, DepthFormat.Depth16);
        GameContext.GetDevice().SetRenderTarget((RenderTarget2D) renderTarget2D);
        GameContext.GetDevice().Clear(new Color(0, 0, 0, 0));
        basicEffect.LightingEnabled = false;
        basicEffect.TextureEnabled = false;
        basicEffect.VertexColorEnabled = true;
        basicEffect.Projection = Matrix.CreateOrthographic((float) this.modelLength, (float) this.modelHeight, 0.01f, 100f);
        basicEffect.View = Matrix.CreateLookAt(Vector3.Zero, Vector3.Forward, Vector3.Up);
        basicEffect.World = Matrix.CreateTranslation(-this.modelCenter) * Matrix.CreateRotationY(-1.5707964f) * Matrix.CreateTranslation(0.0f, 0.0f, -20f);
        GameContext.GetDevice().SetVertexBuffer(this.GetVertexBuffer());
        GameContext.GetDevice().Indices = this.GetIndexBuffer();
        foreach (EffectPass pass in ((Effect) basicEffect).CurrentTechnique.Passes)
        {
          ((EffectPass) pass).Apply();
          GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, this.GetVertexBuffer().VertexCount, 0, this.GetIndexBuffer().IndexCount / 3);
        }
        GameContext.GetDevice().SetRenderTarget((RenderTarget2D) null);
        using (Stream stream = (Stream) File.OpenWrite(path2))
          ((Texture2D) renderTarget2D).SaveAsPng(stream, ((Texture2D) renderTarget2D).Width, ((Texture2D) renderTarget2D).Height);
        basicEffect.Dispose();
        renderTarget2D.Dispose();
      }
      if (this.GetPreviewTexture() != null)
        this.GetPreviewTexture().Dispose();
      using (FileStream fileStream = new FileStream(path2, FileMode.Open, FileAccess.Read))
        this.SetPreviewTexture(Texture2D.FromStream((GraphicsDevice) GameContext.GetDevice(), (Stream) fileStream));
      if (this.Kind != ModelKind.XYZ_Melee)
        this.LoadOverrideTexture(Path.Combine(Path.GetDirectoryName(this.FilePath), Path.GetFileNameWithoutExtension(this.FilePath)) + ".s.png");
    }
    catch (Exception ex)
    {
      GameContext.GetDevice().SetRenderTarget((RenderTarget2D) null);
      GameState2.Log.LogException(ex);
      this.SetPreviewTexture((Texture2D) null);
    }
  }

  internal void SetBuffers(VertexBuffer Vertices, IndexBuffer Indices)
  {
    this.SetVertexBuffer(Vertices);
    this.SetIndexBuffer(Indices);
  }

  internal void LoadOverrideTexture(string value)
  {
    if (File.Exists(value))
    {
      using (FileStream fileStream = new FileStream(value, FileMode.Open, FileAccess.Read))
        this.SetOverrideTexture(Texture2D.FromStream((GraphicsDevice) GameContext.GetDevice(), (Stream) fileStream));
    }
    else
      this.SetOverrideTexture((Texture2D) null);
  }
}
