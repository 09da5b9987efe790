/*
 * Lets the user pick a rectangular range of chunks from a world on disk and hands that range out
 * through Selection and ExportReady. LoadWorld opens the world and enters preview mode, where
 * WorldPreview holds one pixel per chunk and the mouse drags a selection box over it. A click
 * calls DrawWorld, which enters rendered mode and draws a 3x3 grid: the selected window in the
 * centre and its eight neighbours darkened around it. It refines this in passes, with a timer tick
 * releasing each pass. Clicking an outer cell moves the window, and the Redraw button publishes
 * the selection. Chunk colours are cached in CachedColors, which the preview and the renderer both
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Substrate;
using Substrate.Core;

public sealed partial class WorldMapForm : Form
{
    /// <summary>
    /// Set to true only by OnButtonClick_RedrawMap, at the same moment Selection is filled in.
    /// </summary>
    internal bool ExportReady;
    internal ExportSelection Selection;
    private string Path;
    private NbtWorld World;
    private IChunkManager ChunkManager;
    private Bitmap WorldPreview;
    private Rectangle MapRegion;
    /// <summary>
    /// False means preview mode (one pixel per chunk, selection box follows the mouse); true means
    /// the 3x3 grid drawn by DrawWorld is showing. Clearing it cancels any render in progress.
    /// </summary>
    private bool Rendered;
    /// <summary>
    /// Set once DrawWorld's final full-resolution pass completes, or when the form closes or an
    /// export is taken; every render loop checks it to stop early.
    /// </summary>
    private bool Done;
    /// <summary>
    /// Raised by the timer tick; DrawWorld lowers it before each pass and spins until it is raised
    /// again, and mouse hover tracking waits for it too.
    /// </summary>
    private bool AsyncReady;
    /// <summary>
    /// Hovered cell of the 3x3 grid, -1, 0 or 1 on each axis; (0, 0) is the centre and draws no
    /// highlight.
    /// </summary>
    private int MapIndexX;
    private int MapIndexZ;
    /// <summary>
    /// Pixels per cell side for the current DrawWorld pass, doubled after each pass.
    /// </summary>
    private int Factor = 1;
    /// <summary>
    /// Scroll position of mapPanel, saved by DrawWorld and restored by LoadWorld so a refreshed
    /// preview keeps its place.
    /// </summary>
    private Point Offset = new Point(0, 0);
    /// <summary>
    /// Lowered while PosX and PosZ are set from code so that their change handlers do not each
    /// start a redraw.
    /// </summary>
    private bool RedrawOnValueChange = true;
    /// <summary>
    /// Chunk bounds start at the opposite extremes so the first chunk seen by LoadWorld replaces
    /// them; they stay at these values when the world has no chunks.
    /// </summary>
    private int MinChunkX = int.MaxValue;
    private int MinChunkZ = int.MaxValue;
    private int MaxChunkX = int.MinValue;
    private int MaxChunkZ = int.MinValue;
    /// <summary>
    /// Colour per chunk, indexed by chunk coordinate minus MinChunkX and MinChunkZ; null means not
    /// yet computed. It is allocated only when null, so it survives a refresh of the same world.
    /// </summary>
    private Color?[,] CachedColors;
    private IContainer components;
    private Button cmdChangeMap;
    private NumericUpDown BlocksX;
    private NumericUpDown BlocksZ;
    private Label lblX;
    private Label lblZ;
    private Button cmdRedrawMap;
    private PictureBox worldMap;
    private Panel mapPanel;
    private NumericUpDown PosX;
    private NumericUpDown PosZ;
    private Label lblPosX;
    private Label lblPosZ;
    private Button cmdRefreshPreview;
    private Timer mapRenderTimer;

    public WorldMapForm()
    {
        this.InitializeComponent();
    }

    private void OnButtonClick_ChangeMap(object sender, EventArgs e)
    {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Filter = ResourceStrings2.ckv() + ResourceStrings.ResolveString(474074348);
        OpenFileDialog diag = openFileDialog;
        if (diag.ShowDialog() == DialogResult.OK)
        {
            this.Offset = new Point(0, 0);
            this.CachedColors = (Color?[,]) null;
            this.LoadWorld(diag.FileName);
        }
        diag.Dispose();
    }

    private void OnResized(object sender, EventArgs e)
    {
        // Keeps the Change Map button at a fixed distance from the bottom-right corner; the other
        // controls follow it vertically, the X row one row (33 pixels) above the Z row.
        this.cmdChangeMap.Location = new Point(this.Size - new Size(103, 71));
        this.lblX.Location = new Point(this.lblX.Location.X, this.cmdChangeMap.Location.Y - 33);
        this.BlocksX.Location = new Point(this.BlocksX.Location.X, this.cmdChangeMap.Location.Y - 33);
        this.lblZ.Location = new Point(this.lblZ.Location.X, this.cmdChangeMap.Location.Y);
        this.BlocksZ.Location = new Point(this.BlocksZ.Location.X, this.cmdChangeMap.Location.Y);
        this.cmdRedrawMap.Location = new Point(this.cmdChangeMap.Location.X, this.cmdChangeMap.Location.Y - 33);
    }

    private void OnWorldMapMouseMove(object sender, MouseEventArgs e)
    {
        // In preview mode the box is placed from the mouse position inside the paint handler, so
        // any movement just forces a repaint.
        if (this.WorldPreview != null && !this.Rendered)
        {
            this.mapPanel.Invalidate();
            this.worldMap.Invalidate();
        }
        else if (this.Rendered && this.AsyncReady)
        {
            int x;
            int z;
            this.GetChunkSelectorOffset(out x, out z);
            // Only repaint when the cursor is inside the map and has moved to a different cell.
            if (x == int.MaxValue || z == int.MaxValue || (x == this.MapIndexX && z == this.MapIndexZ))
                return;
            this.MapIndexX = x;
            this.MapIndexZ = z;
            this.mapPanel.Invalidate();
            this.worldMap.Invalidate();
        }
    }

    private void OnWorldMapPaint(object sender, PaintEventArgs e)
    {
        if (this.WorldPreview == null)
            return;
        // Nearest-neighbour scaling keeps each chunk a sharp square instead of a blurred one.
        e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
        e.Graphics.DrawImage((Image) this.WorldPreview, new Rectangle(0, 0, this.worldMap.Width, this.worldMap.Height));
        Point client = this.worldMap.PointToClient(Control.MousePosition);
        if (!this.Rendered)
        {
            // The preview control is 5 pixels per chunk, so the box spans 5 pixels for each
            // selected chunk.
            int num1 = 5 * (int) this.BlocksX.Value;
            int num2 = 5 * (int) this.BlocksZ.Value;
            // Centres the box on the cursor, clamps it inside the map, snaps it down to a multiple
            // of 5 and moves it 2 pixels left. Example: BlocksX 4, cursor at 37, wide map: 37 - 10
            // = 27, snapped to 25, so x = 23 and PosX becomes 23 / 5 = 4.
            int x = Math.Max(0, Math.Min(5 * this.WorldPreview.Width - num1, client.X - 5 * (int) (this.BlocksX.Value / 2M))) / 5 * 5 - 2;
            int y = Math.Max(0, Math.Min(5 * this.WorldPreview.Height - num2, client.Y - 5 * (int) (this.BlocksZ.Value / 2M))) / 5 * 5 - 2;
            // Setting these raises the value-changed handlers; in preview mode those only clamp,
            // they do not redraw.
            this.PosX.Value = (Decimal) (x / 5);
            this.PosZ.Value = (Decimal) (y / 5);
            this.MapRegion = new Rectangle(x, y, num1, num2);
            e.Graphics.DrawRectangle(Pens.Blue, this.MapRegion);
        }
        else
        {
            // The centre cell is the current window and gets no highlight.
            if (this.MapIndexX == 0 && this.MapIndexZ == 0)
                return;
            int num1 = this.worldMap.Width / 3 - 1;
            int num2 = this.worldMap.Height / 3 - 1;
            // Left edge of the hovered third. Example with a 300-pixel map: cell -1 starts at -1,
            // cell 0 at 99, cell 1 at 199, each 99 pixels wide.
            int x = (this.MapIndexX + 1) * this.worldMap.Width / 3 - 1;
            int y = (this.MapIndexZ + 1) * this.worldMap.Height / 3 - 1;
            this.MapRegion = new Rectangle(x, y, num1, num2);
            e.Graphics.DrawRectangle(Pens.Blue, this.MapRegion);
        }
    }

    private void OnWorldMapClick(object sender, EventArgs e)
    {
        if (this.WorldPreview == null)
            return;
        if (this.Rendered)
        {
            int x;
            int z;
            this.GetChunkSelectorOffset(out x, out z);
            // A click on the centre cell or beyond the map edge does nothing.
            if ((x != 0 || z != 0) && (x != int.MaxValue && z != int.MaxValue))
            {
                // Moving one cell shifts the window by its own size. Example: PosX 10, BlocksX 4,
                // left column clicked gives 6.
                int num1 = (int) (this.PosX.Value + (Decimal) x * this.BlocksX.Value);
                int num2 = (int) (this.PosZ.Value + (Decimal) z * this.BlocksZ.Value);
                if (num1 >= 0 && (Decimal) num1 < this.PosX.Maximum && (num2 >= 0 && (Decimal) num2 < this.PosZ.Maximum))
                {
                    // Both values are set with redraws suppressed, so the single DrawWorld below
                    // renders the new window once.
                    this.RedrawOnValueChange = false;
                    this.PosX.Value = (Decimal) num1;
                    this.PosZ.Value = (Decimal) num2;
                    this.RedrawOnValueChange = true;
                    // Resetting the hover cell drops the highlight until the mouse moves again.
                    this.MapIndexX = this.MapIndexZ = 0;
                    this.DrawWorld();
                }
            }
        }
        else
            this.DrawWorld();
    }

    /// <summary>
    /// Maps the cursor to a third of the map on each axis. Example with width 300: X below 100
    /// gives -1, 100 to 199 gives 0, 200 to 299 gives 1, and 300 or more gives int.MaxValue, which
    /// callers treat as outside.
    /// </summary>
    private void GetChunkSelectorOffset(out int x, out int z)
    {
        Point client = this.worldMap.PointToClient(Control.MousePosition);
        if (client.X < this.worldMap.Size.Width / 3)
            x = -1;
        else if (client.X < 2 * this.worldMap.Size.Width / 3)
            x = 0;
        else if (client.X < this.worldMap.Size.Width)
            x = 1;
        else
            x = int.MaxValue;
        if (client.Y < this.worldMap.Size.Height / 3)
            z = -1;
        else if (client.Y < 2 * this.worldMap.Size.Height / 3)
            z = 0;
        else if (client.Y < this.worldMap.Size.Height)
            z = 1;
        else
            z = int.MaxValue;
    }

    /// <summary>
    /// Maps each block ID to one of a few flat colours by listed group; any ID not listed falls to
    /// Magenta.
    /// </summary>
    private Color GetColorForBlockID(int id)
    {
        switch (id)
        {
            case 1:
            case 4:
            case 7:
            case 13:
            case 14:
            case 15:
            case 16:
            case 23:
            case 29:
            case 33:
            case 42:
            case 43:
            case 44:
            case 61:
            case 62:
            case 67:
            case 70:
            case 71:
            case 77:
            case 82:
            case 93:
            case 94:
            case 97:
            case 98:
            case 101:
            case 109:
            case 110:
                return Color.Gray;
            case 2:
            case 6:
            case 18:
            case 48:
            case 59:
            case 81:
            case 83:
            case 103:
            case 104:
            case 105:
            case 106:
            case 111:
                return Color.Green;
            case 3:
            case 5:
            case 17:
            case 25:
            case 27:
            case 28:
            case 31:
            case 32:
            case 34:
            case 39:
            case 47:
            case 53:
            case 54:
            case 58:
            case 60:
            case 63:
            case 64:
            case 65:
            case 66:
            case 68:
            case 69:
            case 72:
            case 84:
            case 85:
            case 88:
            case 95:
            case 96:
            case 100:
            case 107:
                return Color.Brown;
            case 8:
            case 9:
            case 21:
            case 22:
            case 56:
            case 57:
            case 79:
                return Color.Blue;
            case 10:
            case 11:
            case 26:
            case 38:
            case 40:
            case 45:
            case 46:
            case 55:
            case 73:
            case 74:
            case 75:
            case 76:
            case 87:
            case 99:
            case 108:
            case 112:
            case 113:
            case 114:
            case 115:
                return Color.Red;
            case 12:
            case 24:
            case 89:
                return Color.SandyBrown;
            case 19:
            case 37:
            case 41:
                return Color.Yellow;
            case 20:
            case 30:
            case 35:
            case 78:
            case 80:
            case 92:
            case 102:
                return Color.White;
            case 36:
            case 49:
            case 52:
                return Color.Black;
            case 50:
            case 51:
            case 86:
            case 91:
                return Color.Orange;
            case 90:
                return Color.Purple;
            default:
                return Color.Magenta;
        }
    }

    /// <summary>
    /// Renders the 3x3 grid around the window PosX..PosX+BlocksX by PosZ..PosZ+BlocksZ (chunk
    /// indices relative to the minimum chunk). The do loop draws coarse passes with growing Factor;
    /// the code after it draws one last pass with every cell at full resolution.
    /// </summary>
    private void DrawWorld()
    {
        this.Offset = new Point(this.mapPanel.HorizontalScroll.Value, this.mapPanel.VerticalScroll.Value);
        // An export is offered only for windows of at most 625 chunks, such as 25 by 25.
        this.cmdRedrawMap.Enabled = this.BlocksX.Value * this.BlocksZ.Value <= new Decimal(625);
        this.cmdRefreshPreview.Enabled = true;
        this.Done = false;
        this.Rendered = true;
        int blockEndX1 = (int) this.PosX.Value;
        int startY = (int) this.PosZ.Value;
        int num1 = (int) this.BlocksX.Value + blockEndX1;
        int num2 = (int) this.BlocksZ.Value + startY;
        this.Factor = 1;
        int num3;
        int num4;
        // Example with a 4 by 4 window: passes run at Factor 1, 2 and 4; after the third, Factor
        // is 8 and 4 < 4 fails, so the final pass draws 4 pixels per cell side.
        do
        {
            // Pixels per cell side for this pass, capped by the window size; the division below
            // then gives how many chunks each pixel covers.
            num3 = Math.Min(num1 - blockEndX1, Math.Min(this.Factor, this.worldMap.Width));
            num4 = Math.Min(num2 - startY, Math.Min(this.Factor, this.worldMap.Height));
            int blockEndX2 = (num1 - blockEndX1) / num3;
            int blockEndY = (num2 - startY) / num4;
            // Three cells across and three down; the control itself stays 5 pixels per chunk per
            // cell and the image is stretched to fit it.
            Bitmap floatImage = new Bitmap(num3 * 3, num4 * 3);
            this.worldMap.Size = new Size(5 * (int) this.BlocksX.Value * 3, 5 * (int) this.BlocksZ.Value * 3);
            this.worldMap.Location = new Point(0, 0);
            this.AsyncReady = false;
            // Outer cells use a coarser, square grid of samples. Example with 8 pixels per side: 2
            // samples per side, each filling a 4 by 4 pixel block, while the centre gets all 8 by
            // 8 samples.
            int num5 = Math.Max(1, num3 / 4);
            int num6 = Math.Max(1, num4 / 4);
            int num7 = Math.Max(num5, num6);
            int num8 = num3 / num7;
            int num9 = num4 / num7;
            // Nine calls, one per cell, in column order left, middle, right; each neighbour spans
            // the same number of chunks as the window and is dimmed to 35% brightness, while the
            // centre is drawn at full brightness.
            this.DrawChunks(floatImage, blockEndX1 - blockEndX2 * num3, startY - blockEndY * num4, blockEndX1, startY, num7, num7, 0, 0, num8, num9, 0.35f);
            this.DrawChunks(floatImage, blockEndX1 - blockEndX2 * num3, startY, blockEndX1, num2, num7, num7, 0, num4, num8, num9, 0.35f);
            this.DrawChunks(floatImage, blockEndX1 - blockEndX2 * num3, num2, blockEndX1, num2 + blockEndY * num4, num7, num7, 0, 2 * num4, num8, num9, 0.35f);
            this.DrawChunks(floatImage, blockEndX1, startY - blockEndY * num4, num1, startY, num7, num7, num3, 0, num8, num9, 0.35f);
            this.DrawChunks(floatImage, blockEndX1, startY, num1, num2, num3, num4, num3, num4, 1, 1, 1f);
            this.DrawChunks(floatImage, blockEndX1, num2, num1, num2 + blockEndY * num4, num7, num7, num3, 2 * num4, num8, num9, 0.35f);
            this.DrawChunks(floatImage, num1, startY - blockEndY * num4, num1 + blockEndX2 * num3, startY, num7, num7, 2 * num3, 0, num8, num9, 0.35f);
            this.DrawChunks(floatImage, num1, startY, num1 + blockEndX2 * num3, num2, num7, num7, 2 * num3, num4, num8, num9, 0.35f);
            this.DrawChunks(floatImage, num1, num2, num1 + blockEndX2 * num3, num2 + blockEndY * num4, num7, num7, 2 * num3, 2 * num4, num8, num9, 0.35f);
            // Cancelled while drawing, so the half-drawn image is dropped and the current preview
            // kept.
            if (!this.Rendered || this.Done)
                return;
            if (this.WorldPreview != null)
                this.WorldPreview.Dispose();
            this.WorldPreview = floatImage;
            this.mapPanel.Invalidate();
            this.worldMap.Invalidate();
            this.Factor *= 2;
            // Each pass stays on screen until the 1000 ms timer ticks; DoEvents keeps the form
            // responsive meanwhile, and a close or export during the wait ends the render.
            this.mapRenderTimer.Start();
            while (!this.AsyncReady)
            {
                Application.DoEvents();
                if (!this.Rendered || this.Done)
                    return;
            }
        }
        while (this.Rendered && !this.Done && (this.Factor / 2 < num1 - blockEndX1 && this.Factor / 2 < num2 - startY));
        int num11 = Math.Min(num1 - blockEndX1, Math.Min(this.Factor, this.worldMap.Width));
        int num12 = Math.Min(num2 - startY, Math.Min(this.Factor, this.worldMap.Height));
        int blockEndX3 = (num1 - blockEndX1) / num11;
        int blockEndZ = (num2 - startY) / num12;
        Bitmap bitmap = new Bitmap(num11 * 3, num12 * 3);
        this.worldMap.Size = new Size(5 * (int) this.BlocksX.Value * 3, 5 * (int) this.BlocksZ.Value * 3);
        this.worldMap.Location = new Point(0, 0);
        this.AsyncReady = false;
        // Final pass: every cell, centre and neighbours, is sampled at one pixel per sample.
        this.DrawChunks(bitmap, blockEndX1 - blockEndX3 * num11, startY - blockEndZ * num12, blockEndX1, startY, num11, num12, 0, 0, 1, 1, 0.35f);
        this.DrawChunks(bitmap, blockEndX1 - blockEndX3 * num11, startY, blockEndX1, num2, num11, num12, 0, num12, 1, 1, 0.35f);
        this.DrawChunks(bitmap, blockEndX1 - blockEndX3 * num11, num2, blockEndX1, num2 + blockEndZ * num12, num11, num12, 0, 2 * num12, 1, 1, 0.35f);
        this.DrawChunks(bitmap, blockEndX1, startY - blockEndZ * num12, num1, startY, num11, num12, num11, 0, 1, 1, 0.35f);
        this.DrawChunks(bitmap, blockEndX1, startY, num1, num2, num11, num12, num11, num12, 1, 1, 1f);
        this.DrawChunks(bitmap, blockEndX1, num2, num1, num2 + blockEndZ * num12, num11, num12, num11, 2 * num12, 1, 1, 0.35f);
        this.DrawChunks(bitmap, num1, startY - blockEndZ * num12, num1 + blockEndX3 * num11, startY, num11, num12, 2 * num11, 0, 1, 1, 0.35f);
        this.DrawChunks(bitmap, num1, startY, num1 + blockEndX3 * num11, num2, num11, num12, 2 * num11, num12, 1, 1, 0.35f);
        this.DrawChunks(bitmap, num1, num2, num1 + blockEndX3 * num11, num2 + blockEndZ * num12, num11, num12, 2 * num11, 2 * num12, 1, 1, 0.35f);
        if (!this.Rendered || this.Done)
            return;
        if (this.WorldPreview != null)
            this.WorldPreview.Dispose();
        this.WorldPreview = bitmap;
        this.mapPanel.Invalidate();
        this.worldMap.Invalidate();
        this.mapRenderTimer.Start();
        // Marks the render complete, which also stops any later check in a loop still unwinding.
        this.Done = true;
    }

    /// <summary>
    /// Samples the chunk range [blockStart, blockEnd] into a sizeX by sizeY grid; each sample
    /// paints an incX by incY block at offset (offX, offY), with colour channels multiplied by
    /// scale. The coordinates are relative to the minimum chunk.
    /// </summary>
    private void DrawChunks(Bitmap floatImage, int blockStartX, int blockStartY, int blockEndX, int blockEndY, int sizeX, int sizeY, int offX, int offY, int incX, int incY, float scale)
    {
        // Chunks per sample; fractional steps are floored when each chunk coordinate is computed.
        float stepX = (float) (blockEndX - blockStartX) / (float) sizeX;
        float stepY = (float) (blockEndY - blockStartY) / (float) sizeY;
        for (int index1 = 0; index1 < sizeX && this.Rendered && !this.Done; ++index1)
        {
            for (int index2 = 0; index2 < sizeY && this.Rendered && !this.Done; ++index2)
            {
                bool drawn = false;
                // Searches the chunks covered by the sample and uses the first one that exists, so
                // a sample shows empty only when all of its chunks are missing.
                for (int index3 = 0; index3 < stepX && !drawn && this.Rendered && !this.Done; ++index3)
                {
                    int num1 = (int) (index3 + blockStartX + stepX * index1);
                    if (num1 > blockEndX)
                        break;
                    for (int index4 = 0; index4 < stepY && this.Rendered && !this.Done; ++index4)
                    {
                        int num2 = (int) (index4 + blockStartY + stepY * index2);
                        if (num2 > blockEndY)
                            break;
                        IChunk chunk = this.ChunkManager.GetChunk(num1 + this.MinChunkX, num2 + this.MinChunkZ);
                        if (chunk != null)
                        {
                            Color color;
                            // Colours are computed once per chunk and reused by every later pass
                            // and by the preview.
                            if (this.CachedColors[num1, num2].HasValue)
                            {
                                color = this.CachedColors[num1, num2].Value;
                            }
                            else
                            {
                                color = this.GetChunkColor(chunk);
                                this.CachedColors[num1, num2] = new Color?(color);
                            }
                            for (int index5 = 0; index5 < incX; ++index5)
                            {
                                for (int index6 = 0; index6 < incY; ++index6)
                                {
                                    int num3 = index1 * incX + offX + index5;
                                    int num4 = index2 * incY + offY + index6;
                                    if (num3 >= 0 && num3 < floatImage.Width && (num4 >= 0 && num4 < floatImage.Height))
                                        floatImage.SetPixel(num3, num4, Color.FromArgb((int) byte.MaxValue, (int) (color.R * scale), (int) (color.G * scale), (int) (color.B * scale)));
                                }
                            }
                            // Stops scanning this sample: the break leaves the Z scan and drawn
                            // ends the X scan.
                            drawn = true;
                            break;
                        }
                    }
                }
                // Yields to the message loop after every sample so the form stays live and the
                // cancel flags can change mid-render.
                Application.DoEvents();
            }
        }
        // When the pixel blocks are not square, the shorter side leaves a strip of the cell
        // unpainted; it is filled by copying the last painted column (or row) outward, incY - incX
        // columns (or incX - incY rows) wide.
        if (incX < incY)
        {
            for (int index1 = 0; index1 < incY - incX; ++index1)
            {
                for (int index2 = 0; index2 < incY * sizeY; ++index2)
                {
                    int num3 = (sizeX - 1) * incX + offX + incX + index1;
                    int num4 = index2 + offY;
                    if (num3 >= 0 && num3 < floatImage.Width && (num4 >= 0 && num4 < floatImage.Height))
                        floatImage.SetPixel(num3, num4, floatImage.GetPixel(num3 - 1, num4));
                }
            }
        }
        else
        {
            // Equal block sizes leave nothing to pad.
            if (incY >= incX)
                return;
            for (int index1 = 0; index1 < incX * sizeX; ++index1)
            {
                for (int index2 = 0; index2 < incX - incY; ++index2)
                {
                    int num1 = index1 + offX;
                    int num2 = (sizeY - 1) * incY + offY + incY + index2;
                    if (num1 >= 0 && num1 < floatImage.Width && (num2 >= 0 && num2 < floatImage.Height))
                        floatImage.SetPixel(num1, num2, floatImage.GetPixel(num1, num2 - 1));
                }
            }
        }
    }

    private void LoadWorld(string path)
    {
        this.Path = path;
        // The world is opened from the folder holding the chosen file, not from the file itself.
        this.World = NbtWorld.Open(System.IO.Path.GetDirectoryName(path));
        if (this.WorldPreview != null)
            this.WorldPreview.Dispose();
        if (this.World == null)
        {
            this.WorldPreview = (Bitmap) null;
            this.mapPanel.Invalidate();
            this.worldMap.Invalidate();
        }
        else
        {
            this.ChunkManager = this.World.GetChunkManager();
            this.MinChunkX = int.MaxValue;
            this.MaxChunkX = int.MinValue;
            this.MinChunkZ = int.MaxValue;
            this.MaxChunkZ = int.MinValue;
            // First pass over all chunks finds the bounds; the second below needs them to place
            // pixels.
            foreach (ChunkRef chunkRef in (IEnumerable<ChunkRef>) this.ChunkManager)
            {
                this.MinChunkX = Math.Min(this.MinChunkX, chunkRef.X);
                this.MaxChunkX = Math.Max(this.MaxChunkX, chunkRef.X);
                this.MinChunkZ = Math.Min(this.MinChunkZ, chunkRef.Z);
                this.MaxChunkZ = Math.Max(this.MaxChunkZ, chunkRef.Z);
            }
            // No chunks leaves the sentinels in place and takes this branch; a world only one
            // chunk wide or deep on either axis takes it too.
            if (this.MaxChunkX <= this.MinChunkX || this.MaxChunkZ <= this.MinChunkZ)
            {
                this.WorldPreview = (Bitmap) null;
                this.mapPanel.Invalidate();
                this.worldMap.Invalidate();
            }
            else
            {
                // One pixel per chunk. Example: chunks from X -3 to 4 give a width of 8, and chunk
                // -3 lands on pixel 0.
                this.WorldPreview = new Bitmap(this.MaxChunkX - this.MinChunkX + 1, this.MaxChunkZ - this.MinChunkZ + 1);
                if (this.CachedColors == null)
                    this.CachedColors = new Color?[this.WorldPreview.Width, this.WorldPreview.Height];
                foreach (ChunkRef chunkRef in (IEnumerable<ChunkRef>) this.ChunkManager)
                {
                    int x = chunkRef.X - this.MinChunkX;
                    int z = chunkRef.Z - this.MinChunkZ;
                    // Chunks not yet coloured by a render show as black; those seen in earlier
                    // renders of this world keep their cached colour.
                    Color color = this.CachedColors[chunkRef.X - this.MinChunkX, chunkRef.Z - this.MinChunkZ].HasValue ? this.CachedColors[chunkRef.X - this.MinChunkX, chunkRef.Z - this.MinChunkZ].Value : Color.Black;
                    this.WorldPreview.SetPixel(x, z, color);
                }
                // The selection can be at most the whole world on each axis.
                this.BlocksX.Maximum = (Decimal) (this.MaxChunkX - this.MinChunkX + 1);
                this.BlocksZ.Maximum = (Decimal) (this.MaxChunkZ - this.MinChunkZ + 1);
                // Back to preview mode, with export and refresh disabled until the next DrawWorld.
                this.Rendered = false;
                this.worldMap.Size = new Size(5 * this.WorldPreview.Width, 5 * this.WorldPreview.Height);
                this.cmdRedrawMap.Enabled = false;
                this.cmdRefreshPreview.Enabled = false;
                this.MapIndexX = this.MapIndexZ = 0;
                this.mapPanel.AutoScrollPosition = this.Offset;
            }
        }
    }

    /// <summary>
    /// Averages the colour of the topmost non-air block (ID not 0) in each column. Columns with no
    /// block count in the divisor but add nothing, so they darken the result. Example: 256 columns,
    /// half Gray (128,128,128), half Green (0,128,0) gives (64,128,64).
    /// </summary>
    private Color GetChunkColor(IChunk chunk)
    {
        Vector3 vector3_1 = new Vector3();
        int num4 = 0;
        for (int xDim = 0; xDim < chunk.Blocks.XDim; ++xDim)
        {
            for (int zDim = 0; zDim < chunk.Blocks.ZDim; ++zDim)
            {
                ++num4;
                for (int yDim = chunk.Blocks.YDim - 1; yDim >= 0; --yDim)
                {
                    AlphaBlock block = chunk.Blocks.GetBlock(xDim, yDim, zDim);
                    if (block.ID != 0)
                    {
                        Color colorForBlockId = this.GetColorForBlockID(block.ID);
                        Vector3 vector3_2 = new Vector3();
                        vector3_2.X = vector3_1.X + colorForBlockId.R / 255f;
                        vector3_2.Y = vector3_1.Y + colorForBlockId.G / 255f;
                        vector3_2.Z = vector3_1.Z + colorForBlockId.B / 255f;
                        vector3_1 = vector3_2;
                        break;
                    }
                }
            }
        }
        return Color.FromArgb((int) (byte) ((double) byte.MaxValue * (vector3_1.X / (double) num4)), (int) (byte) ((double) byte.MaxValue * (vector3_1.Y / (double) num4)), (int) (byte) ((double) byte.MaxValue * (vector3_1.Z / (double) num4)));
    }

    private void OnFormClosed(object sender, FormClosedEventArgs e)
    {
        // Raising the cancel flags first lets any DrawWorld or DrawChunks loop still spinning in
        // DoEvents exit instead of drawing on a disposed form.
        this.Rendered = false;
        this.Done = true;
        this.Dispose();
    }

    private void OnFormEnter(object sender, EventArgs e)
    {
        Cursor.Show();
    }

    private void OnPosXValueChanged(object sender, EventArgs e)
    {
        // Keeps the window start inside the world; the assignment raises this handler once more,
        // which then passes the check.
        if (this.PosX.Value > (Decimal) (this.MaxChunkX - this.MinChunkX))
            this.PosX.Value = (Decimal) (this.MaxChunkX - this.MinChunkX);
        // Redraws only in rendered mode and only when the change did not come from a click that
        // redraws by itself.
        if (!this.Rendered || !this.RedrawOnValueChange)
            return;
        this.DrawWorld();
    }

    private void OnPosZValueChanged(object sender, EventArgs e)
    {
        if (this.PosZ.Value > (Decimal) (this.MaxChunkZ - this.MinChunkZ))
            this.PosZ.Value = (Decimal) (this.MaxChunkZ - this.MinChunkZ);
        if (!this.Rendered || !this.RedrawOnValueChange)
            return;
        this.DrawWorld();
    }

    private void OnPanelPaint(object sender, PaintEventArgs e)
    {
    }

    private void OnMapRenderTimerTick(object sender, EventArgs e)
    {
        // Releases DrawWorld's wait for the current pass; stopping the timer makes each Start
        // yield exactly one tick.
        this.AsyncReady = true;
        this.mapRenderTimer.Stop();
    }

    private void OnBlocksXZValueChanged(object sender, EventArgs e)
    {
        // Export is allowed only in rendered mode and for at most 625 chunks.
        this.cmdRedrawMap.Enabled = this.BlocksX.Value * this.BlocksZ.Value <= new Decimal(625) && this.Rendered;
        if (!this.Rendered || !this.RedrawOnValueChange)
            return;
        this.DrawWorld();
    }

    private void OnButtonClick_RefreshPreview(object sender, EventArgs e)
    {
        // Reloads the same world without clearing CachedColors, so chunks coloured by earlier
        // renders now show in the preview.
        this.LoadWorld(this.Path);
    }

    private void OnButtonClick_RedrawMap(object sender, EventArgs e)
    {
        if (this.Path == null || !this.Rendered)
            return;
        // Stored coordinates are absolute chunk positions. Example: PosX 5 with MinChunkX -3 gives
        // ChunkX 2.
        this.Selection = new ExportSelection()
        {
            WorldPath = this.Path,
            ChunkX = (int) this.PosX.Value + this.MinChunkX,
            ChunkCountX = (int) this.BlocksX.Value,
            ChunkZ = (int) this.PosZ.Value + this.MinChunkZ,
            ChunkCountZ = (int) this.BlocksZ.Value
        };
        this.ExportReady = true;
        // Ending rendered mode and marking it done stops any pass still running.
        this.Rendered = false;
        this.Done = true;
    }
}
