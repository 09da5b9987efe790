partial class WorldMapForm
{
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorldMapForm));
      this.cmdChangeMap = new System.Windows.Forms.Button();
      this.BlocksX = new System.Windows.Forms.NumericUpDown();
      this.BlocksZ = new System.Windows.Forms.NumericUpDown();
      this.lblX = new System.Windows.Forms.Label();
      this.lblZ = new System.Windows.Forms.Label();
      this.cmdRedrawMap = new System.Windows.Forms.Button();
      this.worldMap = new System.Windows.Forms.PictureBox();
      this.mapPanel = new System.Windows.Forms.Panel();
      this.PosX = new System.Windows.Forms.NumericUpDown();
      this.PosZ = new System.Windows.Forms.NumericUpDown();
      this.lblPosX = new System.Windows.Forms.Label();
      this.lblPosZ = new System.Windows.Forms.Label();
      this.cmdRefreshPreview = new System.Windows.Forms.Button();
      this.mapRenderTimer = new System.Windows.Forms.Timer(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.BlocksX)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.BlocksZ)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.worldMap)).BeginInit();
      this.mapPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.PosX)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.PosZ)).BeginInit();
      this.SuspendLayout();
      // 
      // cmdChangeMap
      // 
      this.cmdChangeMap.Location = new System.Drawing.Point(563, 500);
      this.cmdChangeMap.Name = "cmdChangeMap";
      this.cmdChangeMap.Size = new System.Drawing.Size(75, 23);
      this.cmdChangeMap.TabIndex = 0;
      this.cmdChangeMap.Text = "Change Map";
      this.cmdChangeMap.UseVisualStyleBackColor = true;
      this.cmdChangeMap.Click += new System.EventHandler(this.OnButtonClick_ChangeMap);
      // 
      // BlocksX
      // 
      this.BlocksX.Location = new System.Drawing.Point(56, 470);
      this.BlocksX.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.BlocksX.Name = "BlocksX";
      this.BlocksX.Size = new System.Drawing.Size(40, 20);
      this.BlocksX.TabIndex = 1;
      this.BlocksX.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.BlocksX.ValueChanged += new System.EventHandler(this.OnBlocksXZValueChanged);
      // 
      // BlocksZ
      // 
      this.BlocksZ.Location = new System.Drawing.Point(56, 503);
      this.BlocksZ.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.BlocksZ.Name = "BlocksZ";
      this.BlocksZ.Size = new System.Drawing.Size(40, 20);
      this.BlocksZ.TabIndex = 2;
      this.BlocksZ.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.BlocksZ.ValueChanged += new System.EventHandler(this.OnBlocksXZValueChanged);
      // 
      // lblX
      // 
      this.lblX.AutoSize = true;
      this.lblX.Location = new System.Drawing.Point(12, 470);
      this.lblX.Name = "lblX";
      this.lblX.Size = new System.Drawing.Size(35, 13);
      this.lblX.TabIndex = 4;
      this.lblX.Text = "BlocksX";
      // 
      // lblZ
      // 
      this.lblZ.AutoSize = true;
      this.lblZ.Location = new System.Drawing.Point(12, 505);
      this.lblZ.Name = "lblZ";
      this.lblZ.Size = new System.Drawing.Size(38, 13);
      this.lblZ.TabIndex = 5;
      this.lblZ.Text = "BlocksZ";
      // 
      // cmdRedrawMap
      // 
      this.cmdRedrawMap.Enabled = false;
      this.cmdRedrawMap.Location = new System.Drawing.Point(562, 466);
      this.cmdRedrawMap.Name = "cmdRedrawMap";
      this.cmdRedrawMap.Size = new System.Drawing.Size(75, 23);
      this.cmdRedrawMap.TabIndex = 14;
      this.cmdRedrawMap.Text = "Redraw";
      this.cmdRedrawMap.UseVisualStyleBackColor = true;
      this.cmdRedrawMap.Click += new System.EventHandler(this.OnButtonClick_RedrawMap);
      // 
      // worldMap
      // 
      this.worldMap.BackColor = System.Drawing.Color.Magenta;
      this.worldMap.Location = new System.Drawing.Point(0, 0);
      this.worldMap.Name = "worldMap";
      this.worldMap.Size = new System.Drawing.Size(625, 448);
      this.worldMap.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.worldMap.TabIndex = 1;
      this.worldMap.TabStop = false;
      this.worldMap.Click += new System.EventHandler(this.OnWorldMapClick);
      this.worldMap.Paint += new System.Windows.Forms.PaintEventHandler(this.OnWorldMapPaint);
      this.worldMap.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnWorldMapMouseMove);
      // 
      // mapPanel
      // 
      this.mapPanel.AutoScroll = true;
      this.mapPanel.Controls.Add(this.worldMap);
      this.mapPanel.Location = new System.Drawing.Point(12, 12);
      this.mapPanel.Name = "mapPanel";
      this.mapPanel.Size = new System.Drawing.Size(625, 448);
      this.mapPanel.TabIndex = 8;
      this.mapPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPanelPaint);
      // 
      // PosX
      // 
      this.PosX.Location = new System.Drawing.Point(162, 470);
      this.PosX.Maximum = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
      this.PosX.Name = "PosX";
      this.PosX.Size = new System.Drawing.Size(48, 20);
      this.PosX.TabIndex = 9;
      this.PosX.ValueChanged += new System.EventHandler(this.OnPosXValueChanged);
      // 
      // PosZ
      // 
      this.PosZ.Location = new System.Drawing.Point(162, 503);
      this.PosZ.Maximum = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
      this.PosZ.Name = "PosZ";
      this.PosZ.Size = new System.Drawing.Size(48, 20);
      this.PosZ.TabIndex = 10;
      this.PosZ.ValueChanged += new System.EventHandler(this.OnPosZValueChanged);
      // 
      // lblPosX
      // 
      this.lblPosX.AutoSize = true;
      this.lblPosX.Location = new System.Drawing.Point(102, 470);
      this.lblPosX.Name = "lblPosX";
      this.lblPosX.Size = new System.Drawing.Size(54, 13);
      this.lblPosX.TabIndex = 11;
      this.lblPosX.Text = "World X:";
      // 
      // lblPosZ
      // 
      this.lblPosZ.AutoSize = true;
      this.lblPosZ.Location = new System.Drawing.Point(102, 505);
      this.lblPosZ.Name = "lblPosZ";
      this.lblPosZ.Size = new System.Drawing.Size(54, 13);
      this.lblPosZ.TabIndex = 12;
      this.lblPosZ.Text = "World Z:";
      // 
      // cmdRefreshPreview
      // 
      this.cmdRefreshPreview.Enabled = false;
      this.cmdRefreshPreview.Location = new System.Drawing.Point(216, 500);
      this.cmdRefreshPreview.Name = "cmdRefreshPreview";
      this.cmdRefreshPreview.Size = new System.Drawing.Size(107, 23);
      this.cmdRefreshPreview.TabIndex = 13;
      this.cmdRefreshPreview.Text = "Refresh Preview";
      this.cmdRefreshPreview.UseVisualStyleBackColor = true;
      this.cmdRefreshPreview.Click += new System.EventHandler(this.OnButtonClick_RefreshPreview);
      // 
      // mapRenderTimer
      // 
      this.mapRenderTimer.Interval = 1000;
      this.mapRenderTimer.Tick += new System.EventHandler(this.OnMapRenderTimerTick);
      // 
      // WorldMapForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(650, 531);
      this.Controls.Add(this.cmdRefreshPreview);
      this.Controls.Add(this.lblPosZ);
      this.Controls.Add(this.lblPosX);
      this.Controls.Add(this.PosZ);
      this.Controls.Add(this.PosX);
      this.Controls.Add(this.mapPanel);
      this.Controls.Add(this.cmdRedrawMap);
      this.Controls.Add(this.lblZ);
      this.Controls.Add(this.lblX);
      this.Controls.Add(this.BlocksZ);
      this.Controls.Add(this.BlocksX);
      this.Controls.Add(this.cmdChangeMap);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "WorldMapForm";
      this.Text = "Minecraft World Map Tester";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
      this.Enter += new System.EventHandler(this.OnFormEnter);
      this.Resize += new System.EventHandler(this.OnResized);
      ((System.ComponentModel.ISupportInitialize)(this.BlocksX)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.BlocksZ)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.worldMap)).EndInit();
      this.mapPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.PosX)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.PosZ)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
}
