/*
 * Builds a custom weapon skin from two images of exactly 128 × 128 pixels: a primary texture and a
 * mask. Once both are loaded, MakeNewColors merges them into a third texture, taking colour from
 * the primary and alpha from the mask's red channel. Draw3 previews this texture on a rotating
 * weapon model, tinted by the colour slider. Saving writes a gzip archive that holds the name, the
 * tint and the merged pixels. Upload writes that archive to the temp folder, loads it as an asset
 * to get its Id, renames it, zips it and posts it with WebClient. Any status or error text is
 * shown on screen through errMessage.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Ionic.Zip;
using Ionic.Zlib;

internal sealed class TextureEditorScreen : MenuScreen3
{
    /// <summary>
    /// Both inputs must match this size exactly, and the archive stores 128 × 128 × 4 = 65536 bytes
    /// of pixel data.
    /// </summary>
    private const int TextureSize = 128;

    private TextInputField label;
    /// <summary>
    /// textureA is the primary image, textureB the mask, and textureC the merged result built from
    /// the two.
    /// </summary>
    private Texture2D textureB;
    private Texture2D textureA;
    private Texture2D textureC;
    private WeaponViewModel currentSkinModel;
    /// <summary>
    /// Rotation angle of the preview, advanced in Draw3 and wrapped to the range −π to π.
    /// </summary>
    private float rotationStrth;
    private ColorSlider colorSlider;
    private string filenameA = string.Empty;
    private string filenameB = string.Empty;
    /// <summary>
    /// Drawn below the menu each frame; holds both error text and the upload success message.
    /// </summary>
    private string errMessage = string.Empty;

    internal TextureEditorScreen()
        : base(ResourceStrings2.TextureEditorTitle())
    {
        label = (TextInputField)Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.TextureNameLabel()), string.Empty, null));

        Menu.AddItem(new MenuItem(GameContext.WithSuffix(ResourceStrings2.PrimaryTextureLabel()), null)).AddSelected(new EventHandler<ClickEventArgs>(OnOpenPrimaryTexture));
        Menu.AddItem(new MenuItem(GameContext.WithSuffix(ResourceStrings2.MaskTextureLabel()), null)).AddSelected(new EventHandler<ClickEventArgs>(HandleLoadModel));
        Menu.AddItem(new MenuItem(ResourceStrings2.UploadLabel(), null)).AddSelected(new EventHandler<ClickEventArgs>(UploadTexture));
        Menu.AddItem(new MenuItem(ResourceStrings2.ExportDefaultLabel(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnExportDefault));
        Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));

        // Starts editing the name field as soon as the screen opens.
        label.BeginEdit();

        // Places a 150 × 150 colour slider 250 pixels left of the menu list at y = 420; the list
        // is then moved down 80 pixels.
        colorSlider = new ColorSlider(new Rectangle((int)Menu.ListPosition.X - 250, 420, 150, 150));
        Menu.ListPosition.Y += 80f;

        CameraRig2 camera = new CameraRig2();
        camera.RefreshAll();
        camera.SetPosition(Vector3.Right * 7f);
        camera.RefreshAll();

        // The preview model shows the profile's first weapon, using the idle animation.
        currentSkinModel = new WeaponViewModel(GameSession.Profile.Weapons[0], camera, Animation.XYZ_Idle);
    }

    internal override void LoadContent()
    {
        base.LoadContent();

        this.currentSkinModel.LoadModels();
        this.colorSlider.LoadContent();
    }

    internal void OnOpenPrimaryTexture(object sender, ClickEventArgs e)
    {
        OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
        open.Filter = ResourceStrings.ResolveString(474050376);
        open.RestoreDirectory = true;

        if (open.ShowDialog() == DialogResult.OK)
        {
            using (FileStream s = File.Open(open.FileName, FileMode.Open, FileAccess.Read))
            {
                Texture2D txU = Texture2D.FromStream(GameContext.GetDevice(), s);

                // An image of the wrong size is disposed and reported through errMessage, and the
                // previous texture stays in place.
                if (txU.Width == TextureSize && txU.Height == TextureSize)
                {
                    if (this.textureA != null)
                    {
                        // The old primary is disposed before it is replaced.
                        this.textureA.Dispose();
                    }

                    this.textureA = txU;
                    this.filenameA = open.FileName;

                    (sender as MenuItem).SetText(GameContext.WithSuffix(ResourceStrings2.PrimaryTextureLabel()) + Path.GetFileName(this.filenameA));

                    // The merge runs only once a mask is also loaded. Together with the same check
                    // in HandleLoadModel, this means textureC exists whenever both inputs do.
                    if (this.textureB != null)
                    {
                        this.MakeNewColors();
                    }
                }
                else
                {
                    this.errMessage = string.Format(ResourceStrings2.PrimaryTextureSizeError(), TextureSize);
                    txU.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Needs textureC to exist. ValidateInput ensures both inputs are loaded, and loading the
    /// second one always triggers the merge.
    /// </summary>
    internal void WriteArchive(string saveFileName)
    {
        GZipStream stream = null;
        using (FileStream fs = File.Open(
            saveFileName,
            FileMode.Create,
            FileAccess.Write,
            FileShare.Read))
        {
            stream = new GZipStream(fs, CompressionMode.Compress, CompressionLevel.Default, false);
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Writes the integer 3 as four bytes at the start of the stream.
                writer.Write(3);
                // BinaryWriter writes a length prefix before the string's bytes.
                writer.Write(this.label.Text);
                // The R, G and B parts of a Color are bytes, so each takes one byte; alpha is not
                // written.
                writer.Write(this.colorSlider.GetColor().R);
                writer.Write(this.colorSlider.GetColor().G);
                writer.Write(this.colorSlider.GetColor().B);

                // Four bytes per pixel for 16384 pixels; GetData requires a buffer that matches
                // the texture size.
                byte[] data = new byte[TextureSize * TextureSize * 4];
                this.textureC.GetData(data);
                writer.Write(data);

                writer.Flush();
                writer.Close();
                stream.Close();
            }
            fs.Close();
        }
    }

    private bool ValidateInput()
    {
        // Checks run in order (name, then primary, then mask), and only the first failure is
        // reported.
        if (TextUtility.IsBlank(this.label.Text))
        {
            this.errMessage = ResourceStrings2.MissingNameError();
            return false;
        }
        else if (this.textureA == null)
        {
            this.errMessage = ResourceStrings2.MissingPrimaryTextureError();
            return false;
        }
        else if (this.textureB == null)
        {
            this.errMessage = ResourceStrings2.MissingMaskTextureError();
            return false;
        }

        return true;
    }

    internal void UploadTexture(object sender, ClickEventArgs e)
    {
        if (!ValidateInput())
        {
            return;
        }

        // Uploading also needs a client id, which export does not.
        if (TextUtility.IsBlank(GameState2.ClientId))
        {
            this.errMessage = ResourceStrings2.NotSignedInError();
            return;
        }

        string tempPath = Path.GetTempPath();
        // Each character that is not valid in a file name becomes an underscore, so the name
        // "my/skin" gives the file "my_skin" plus a resolved suffix.
        string saveFileName = Path.Combine(tempPath, string.Join("_", label.Text.Split(Path.GetInvalidFileNameChars())) + ResourceStrings.ResolveString(474050419));
        try
        {
            WriteArchive(saveFileName);
        }
        catch (Exception ex)
        {
            // A failed write is logged and stops the upload before any asset or zip is made.
            GameState2.Log.Error(ex);

            this.errMessage = ResourceStrings2.SaveFailedError();
            return;
        }

        TextureAsset asset = new TextureAsset();
        asset.FilePath = saveFileName;
        // Loads the written archive as an asset to get its Id. The file is then copied to an
        // Id-based name and the label-based copy is deleted.
        asset.Load();

        string signedZipFilenameA = Path.Combine(tempPath, asset.Id.ToString() + ResourceStrings.ResolveString(474050419));
        File.Copy(saveFileName, signedZipFilenameA, true);
        File.Delete(saveFileName);

        string signedZipFilenameB = Path.Combine(tempPath, asset.Id.ToString() + ResourceStrings.ResolveString(474084189));

        using (ZipFile zip = new ZipFile())
        {
            // An empty directory path places the archive at the root of the zip.
            zip.AddFile(signedZipFilenameA, string.Empty);

            zip.Save(signedZipFilenameB);
        }

        using (System.Net.WebClient client = new System.Net.WebClient())
        {
            // The request carries the client id, a fixed header value and the skin name as
            // headers.
            client.Headers.Add(ResourceStrings.ResolveString(474050548), GameState2.ClientId);
            client.Headers.Add(ResourceStrings.ResolveString(474050436), ResourceStrings.ResolveString(474050305));
            client.Headers.Add(ResourceStrings.ResolveString(474050456), label.Text);

            try
            {
                client.UploadFile(GameState2.GetBaseInstallPath() + ResourceStrings.ResolveString(474050474), signedZipFilenameB);
                // Both temp files are deleted only after a successful upload; on any failure they
                // are left behind.
                File.Delete(signedZipFilenameB);
                File.Delete(signedZipFilenameA);
                this.errMessage = ResourceStrings2.UploadDoneMessage();
            }
            catch (WebException err)
            {
                GameState2.Log.Error(err);

                HttpWebResponse response = err.Response as HttpWebResponse;
                if (response == null)
                {
                    // A WebException with no HTTP response, such as a connection failure, gets the
                    // generic failure message.
                    this.errMessage = ResourceStrings2.UploadFailedError();
                }
                else
                {
                    int statusCode = (int)response.StatusCode;
                    switch (statusCode)
                    {
                        case 402:
                        case 403:
                        case 404:
                        case 415:
                        case 424:
                            this.errMessage = ResourceStrings2.UploadFailedError();
                            break;
                        default:
                            // Any status not listed above rethrows the WebException out of the
                            // click handler; statuses 402, 403, 404, 415 and 424 only set the
                            // failure message.
                            throw;
                    }
                }
            }
        }
    }

    internal void ExportTexture(object sender, ClickEventArgs e)
    {
        if (!ValidateInput())
        {
            return;
        }

        SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
        save.InitialDirectory = GameState2.GetDocumentsDirectory();
        save.Filter = ResourceStrings.ResolveString(474050324);
        save.FilterIndex = 1;
        save.RestoreDirectory = true;

        if (save.ShowDialog() == DialogResult.OK)
        {
            // Has no try block, so a write error here propagates to the caller.
            WriteArchive(save.FileName);
        }
    }

    private void MakeNewColors()
    {
        // Disposes the previous merge before building a new one.
        if (this.textureC != null)
        {
            this.textureC.Dispose();
        }

        this.textureC = new Texture2D(GameContext.GetDevice(), TextureSize, TextureSize);

        Color[] colorsize = new Color[TextureSize * TextureSize];
        Color[] colorsA = new Color[colorsize.Length];

        this.textureA.GetData<Color>(colorsA);

        Color[] colorsB = new Color[colorsize.Length];

        this.textureB.GetData<Color>(colorsB);

        // Takes RGB from the primary and alpha from the mask's red channel. A primary pixel of
        // (200, 100, 50, 255) with a mask red of 128 gives (200, 100, 50, 128).
        for (int j2 = 0; j2 < colorsize.Length; j2++)
        {
            colorsize[j2] = new Color(
                    colorsA[j2].R,
                    colorsA[j2].G,
                    colorsA[j2].B,
                    colorsB[j2].R
                    );
        }

        this.textureC.SetData<Color>(colorsize);
    }

    /// <summary>
    /// Works like OnOpenPrimaryTexture, but for the mask; the merge runs only if a primary is
    /// already loaded.
    /// </summary>
    internal void HandleLoadModel(object sender, ClickEventArgs e)
    {
        OpenFileDialog open = new OpenFileDialog();
        open.Filter = ResourceStrings.ResolveString(474050376);
        open.RestoreDirectory = true;

        if (open.ShowDialog() == DialogResult.OK)
        {
            using (FileStream s = File.Open(open.FileName, FileMode.Open, FileAccess.Read))
            {
                Texture2D txU = Texture2D.FromStream(GameContext.GetDevice(), s);

                if (txU.Width == TextureSize && txU.Height == TextureSize)
                {
                    this.filenameB = open.FileName;
                    if (this.textureB != null)
                    {
                        this.textureB.Dispose();
                    }

                    this.textureB = txU;

                    (sender as MenuItem).SetText(GameContext.WithSuffix(ResourceStrings2.MaskTextureLabel()) + Path.GetFileName(this.filenameB));

                    if (this.textureA != null)
                    {
                        this.MakeNewColors();
                    }
                }
                else
                {
                    this.errMessage = string.Format(ResourceStrings2.MaskTextureSizeError(), TextureSize);
                    txU.Dispose();
                }
            }
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        float vz = this.rotationStrth;
        // Adds the elapsed seconds to the angle, so the model turns at one radian per second.
        float timeElapseWrapped = MathHelper.WrapAngle(vz + (float)gameTime.ElapsedGameTime.TotalSeconds);

        this.rotationStrth = timeElapseWrapped;

        // Scales by 2.25 and rotates by the angle plus 180 degrees. It then moves the model 12
        // units forward, 2.25 down and 1 to the right.
        Matrix rt = Matrix.CreateScale(2.25f) * (Matrix.CreateRotationY(rotationStrth) * Matrix.CreateRotationY(MathHelper.ToRadians(180f))) *
            (Matrix.CreateTranslation(Vector3.Forward * 12f) * Matrix.CreateTranslation(Vector3.Down * 2.25f) * Matrix.CreateTranslation(Vector3.Right * 1f));

        // The preview prefers the merged texture tinted by the slider colour. Without it, the
        // primary is drawn untinted, and with no primary a default texture is drawn.
        if (this.textureC != null)
        {
            this.currentSkinModel.DrawPreview(gameTime, this.textureC, this.colorSlider.GetColor().ToVector4(), rt, true, 1f);
        }
        else
        {
            if (this.textureA != null)
            {
                this.currentSkinModel.DrawPreview(gameTime, this.textureA, Vector4.One, rt, true, 1f);
            }
            else
            {
                this.currentSkinModel.DrawWithTexture(gameTime, AcquisitionMethod.Crafty, rt, true, 1f);
            }
        }

        base.Draw3(gameTime);

        GetScreenManager().GetSpriteBatch().Begin();

        // The message is centred 60 pixels below the screen position, in yellow with a dark red
        // second colour.
        SpriteHelper.DrawCenteredString(GetScreenManager().GetSpriteBatch(), this.Font,
            this.errMessage,
            this.Position + new Microsoft.Xna.Framework.Vector2(0f, 60f),
            Microsoft.Xna.Framework.Color.Yellow,
            Color.DarkRed);

        this.colorSlider.Draw(GetScreenManager().GetSpriteBatch());

        GetScreenManager().GetSpriteBatch().End();
    }

    internal override void Update(GameTime t0, bool shold, bool s3)
    {
        base.Update(t0, shold, s3);

        // Animations and slider input update after the base menu has updated.
        currentSkinModel.UpdateAnimations(t0);
        colorSlider.HandleInput();
    }

    internal void OnExportDefault(object sender, ClickEventArgs e)
    {
        // Does nothing if the bundled default file is missing from the exe directory. Otherwise it
        // copies the file to the chosen path and overwrites any existing file there.
        if (File.Exists(Path.Combine(GameState2.GetExeDirectory(), ResourceStrings.ResolveString(474050245))))
        {
            SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = ResourceStrings.ResolveString(474050266);
            save.RestoreDirectory = true;
            if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                File.Copy(Path.Combine(GameState2.GetExeDirectory(), ResourceStrings.ResolveString(474050245)), save.FileName, true);
            }
        }
    }
}
