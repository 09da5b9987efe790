/*
 * Loads two skinned models and a set of weapon models, attaches the loadout's weapons to bones of
 * those models, and renders the result with the camera's view and projection. LoadModels loads the
 * content, calls ResolveAttachments to map the ClassLoadout onto content Models or WeaponModel2
 * parts, and creates one AnimationPlayer per skinned model. UpdateAnimations advances both players
 * each frame. DrawWithTexture or DrawPreview then draws both skinned models through a shared
 * static Effect, and drawing the secondary model also draws every attachment at a bone-relative
 * transform. LoadModels must run before any update or draw, because the players, bone buffer and
 * effects are created there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.SkinnedAnimation;
using WeldaVo.GunCraft.SkinnedAnimation;

internal sealed class WeaponViewModel
{
    #region variables

    /// <summary>
    /// Shared by every instance and loaded only when null or disposed; each draw method overwrites
    /// its parameters per mesh before applying pass 0.
    /// </summary>
    private static Effect weaponEffect;

    /// <summary>
    /// Its Tag must hold SkinningData; its player supplies the bone transforms for the side, melee,
    /// grenade and utility attachments.
    /// </summary>
    internal Model primaryModel;

    /// <summary>
    /// Chosen from the four candidate models below by ResolveAttachments or SwitchSecondaryModel.
    /// The main weapon rides this model's skeleton, and attachments are drawn only while this model
    /// is drawn.
    /// </summary>
    internal Model secondaryModel;

    public Model defaultSecondaryModel;

    public Model bazookaModel;

    public Model pistolModel;

    public Model pickAxeModel;

    public AnimationPlayer primaryPlayer;

    public AnimationPlayer secondaryPlayer;

    public SkinningData primarySkinning;

    public SkinningData secondarySkinning;

    /// <summary>
    /// Indexed by a weapon enum value cast to byte; LoadModels pads it to 55 nulls, then loads a
    /// subset of slots, so every other index reads back null.
    /// </summary>
    public List<Model> weaponModels = new List<Model>(55);

    internal Model mainWeaponModel;

    /// <summary>
    /// ResolveAttachments leaves at most one of mainWeaponPart and mainWeaponModel non-null;
    /// DrawSkinnedModel draws the part when it is set and otherwise the model. The side and
    /// tertiary pairs follow the same rule.
    /// </summary>
    internal WeaponModel2 mainWeaponPart;

    internal Model sideWeaponModel;

    internal WeaponModel2 sideWeaponPart;

    internal Model tertiaryWeaponModel;

    internal WeaponModel2 tertiaryWeaponPart;

    internal Model grenadeModel;

    internal Model utilityModel;

    internal Vector3 mainOffset;

    internal Vector3 sideOffset;

    internal Vector3 defaultOffset;

    internal Vector3 grenadeOffset;

    internal Vector3 utilityOffset;

    /// <summary>
    /// Scratch buffer sized from the primary bind pose; UpdateAnimations reuses it for both
    /// players, one after the other.
    /// </summary>
    internal Matrix[] boneTransforms;

    /// <summary>
    /// Holds the first clip of whichever skeleton was started last; each start overwrites it.
    /// </summary>
    internal AnimationClip currentClip;

    /// <summary>
    /// Selects which of the two sets of five base models LoadModels loads.
    /// </summary>
    private Animation animation;

    internal ClassLoadout loadout;

    private CameraRig2 camera;

    internal bool isAiming;

    /// <summary>
    /// Read and cleared by DrawPreview, which then re-resolves the loadout before drawing.
    /// </summary>
    internal bool NeedsRefresh;

    /// <summary>
    /// Untextured, unlit, vertex-coloured effect used only for WeaponModel2 parts, which bring
    /// their own vertex and index buffers.
    /// </summary>
    private BasicEffect partEffect;

    #endregion

    /// <summary>
    /// Only stores its references; no content or GPU object exists until LoadModels runs.
    /// </summary>
    internal WeaponViewModel(ClassLoadout loadout, CameraRig2 camera, Animation animation)
    {
        this.loadout = loadout;
        this.camera = camera;
        this.animation = animation;
    }

    internal void LoadModels()
    {
        // Only XYZ_Run takes the first set; every other animation value takes the second set.
        if (this.animation == Animation.XYZ_Run) {
            this.primaryModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039686));
            this.defaultSecondaryModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039713));
            this.bazookaModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039630));
            this.pistolModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039659));
            this.pickAxeModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039568));
        } else {
            this.primaryModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039613));
            this.defaultSecondaryModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039513));
            this.bazookaModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039431));
            this.pistolModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039469));
            this.pickAxeModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039371));
        }

        // Padding comes first so that the indexed assignments below have slots to write to. A
        // second call would append 55 more nulls, making 110 entries, while the assignments still
        // hit only the first 55.
        for (int i = 0; i < 55; i = i + 1)
        {
            this.weaponModels.Add(null);
        }

        // Slots are loaded in no particular order. ResolveAttachments later indexes these slots
        // directly, including the fallback slots 1, 2, 3, 4 and 9.
        this.weaponModels[1] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039409));

        this.weaponModels[6] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039307));

        this.weaponModels[7] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039340));

        this.weaponModels[4] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040256));

        this.weaponModels[5] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040281));

        this.weaponModels[0] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040314));

        this.weaponModels[2] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040229));

        this.weaponModels[42] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040251));

        this.weaponModels[43] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040153));

        this.weaponModels[44] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040187));

        this.weaponModels[45] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040092));

        this.weaponModels[14] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040124));

        this.weaponModels[15] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040031));

        this.weaponModels[12] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040055));

        this.weaponModels[18] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039956));

        this.weaponModels[16] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039989));

        this.weaponModels[17] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039894));

        this.weaponModels[13] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039920));

        this.weaponModels[25] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039827));

        this.weaponModels[9] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474039863));

        this.weaponModels[3] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474038730));

        this.weaponModels[8] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474038767));

        this.weaponModels[10] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474038658));

        // This has to precede the Tag reads, because secondaryModel is first assigned inside
        // ResolveAttachments. While it runs, primaryPlayer is still null, so any
        // SwitchSecondaryModel call starts at time zero and is then replaced by the player built
        // below.
        this.ResolveAttachments();

        this.primarySkinning = (SkinningData)this.primaryModel.Tag;

        this.secondarySkinning = (SkinningData)this.secondaryModel.Tag;

        this.primaryPlayer = new AnimationPlayer(this.primarySkinning);

        this.secondaryPlayer = new AnimationPlayer(this.secondarySkinning);

        // One matrix per bone of the primary skeleton, as given by its bind pose.
        this.boneTransforms = new Matrix[this.primarySkinning.BindPose.Count];

        // Takes only the first clip in dictionary enumeration order, then breaks.
        foreach (KeyValuePair<string, AnimationClip> current in this.primarySkinning.AnimationClips)
        {
            this.currentClip = current.Value;

            break;
        }

        // Both players loop their clip forward without end; nothing in this class stops or changes
        // the clip.
        this.primaryPlayer.StartClip(this.currentClip, Direction.Forward, Loop.Repeat);

        foreach (KeyValuePair<string, AnimationClip> current2 in this.secondarySkinning.AnimationClips)
        {
            this.currentClip = current2.Value;

            break;
        }

        this.secondaryPlayer.StartClip(this.currentClip, Direction.Forward, Loop.Repeat);

        // Creates a new BasicEffect on each LoadModels call, unlike the shared weaponEffect.
        this.partEffect = new BasicEffect(GameContext.GetDevice());

        this.partEffect.LightingEnabled = false;

        this.partEffect.TextureEnabled = false;

        this.partEffect.VertexColorEnabled = true;

        // Reloads only when the static effect is missing or disposed, so instances created later
        // share the one already loaded.
        if (weaponEffect == null || weaponEffect.IsDisposed)
        {
            weaponEffect = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474067680));
        }

        // Runs on every LoadModels call, including calls that reuse an already loaded effect.
        GameSession.ClearLightingParams(weaponEffect);
    }

    /// <summary>
    /// Fills each weapon slot by priority. For the main slot, a skin package found for
    /// CustomWeaponId comes first, then a weapon definition whose Effects.AssetName names an item
    /// definition, and last a content model. The secondary skinned model is chosen from the same
    /// loadout.
    /// </summary>
    internal void ResolveAttachments()
    {
        if (this.loadout == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474038694));
        }

        if (this.weaponModels == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474038608));
        }

        // Both conditions must hold; a custom id whose package Find returns null falls through to
        // the definition and content paths.
        if (this.loadout.HasCustomWeapon && GameState2.SkinPackages.Find(this.loadout.CustomWeaponId) != null)
        {
            this.mainWeaponPart = GameState2.SkinPackages.Find(this.loadout.CustomWeaponId);

            this.mainWeaponModel = null;
        }
        else if (GameState2.WeaponDefinitions[this.loadout.PrimaryWeapon].Effects.AssetName != null)
        {
            // An item definition part takes precedence over any content model, so mainWeaponModel
            // is cleared.
            this.mainWeaponPart = GameSession.ItemDefinitions[GameState2.WeaponDefinitions[this.loadout.PrimaryWeapon].Effects.AssetName];

            this.mainWeaponModel = null;
        }
        else
        {
            // A locked weapon, or one checked with no UserInfo, is swapped for a fixed slot. For
            // example, XYZ_AK1337 with UserInfo null resolves to weaponModels[1].
            if (this.loadout.PrimaryWeapon == WeaponKind.XYZ_AK1337 && (GameSession.UserInfo == null || !GameSession.UserInfo.ak1337_unlock)) {
                this.mainWeaponModel = this.weaponModels[1];
            } else if (this.loadout.PrimaryWeapon == WeaponKind.XYZ_RCP9000 && (GameSession.UserInfo == null || !GameSession.UserInfo.rcp9000_unlock)) {
                this.mainWeaponModel = this.weaponModels[4];
            } else {
                // The enum value is truncated to a byte and used as the list index.
                this.mainWeaponModel = this.weaponModels[(int)((byte)this.loadout.PrimaryWeapon)];
            }

            this.mainWeaponPart = null;
        }


        // The side slot follows the same part-then-model priority as the main slot, but without
        // the custom package check.
        if (GameState2.WeaponDefinitions[this.loadout.SecondaryWeapon].Effects.AssetName != null)
        {
            this.sideWeaponPart = GameSession.ItemDefinitions[GameState2.WeaponDefinitions[this.loadout.SecondaryWeapon].Effects.AssetName];

            this.sideWeaponModel = null;
        }
        else
        {
            // A locked or unchecked revolver falls back to slot 2.
            if (this.loadout.SecondaryWeapon == WeaponKind.XYZ_Revolver && (GameSession.UserInfo == null || !GameSession.UserInfo.revolver_unlock)) {
                this.sideWeaponModel = this.weaponModels[2];
            } else {
                this.sideWeaponModel = this.weaponModels[(int)((byte)this.loadout.SecondaryWeapon)];
            }

            this.sideWeaponPart = null;
        }


        // The melee slot uses the same priority as the side slot.
        if (GameState2.WeaponDefinitions[this.loadout.MeleeWeapon].Effects.AssetName != null)
        {
            this.tertiaryWeaponPart = GameSession.ItemDefinitions[GameState2.WeaponDefinitions[this.loadout.MeleeWeapon].Effects.AssetName];

            this.tertiaryWeaponModel = null;
        }
        else
        {
            // A locked BeamSaber uses slot 9. A Hatchet always uses slot 3, whatever its unlock
            // state.
            if (this.loadout.MeleeWeapon == WeaponKind.XYZ_BeamSaber && (GameSession.UserInfo == null || !GameSession.UserInfo.beamsaber_unlock)) {
                this.tertiaryWeaponModel = this.weaponModels[9];
            } else if (this.loadout.MeleeWeapon == WeaponKind.Hatchet) {
                this.tertiaryWeaponModel = this.weaponModels[3];
            } else {
                this.tertiaryWeaponModel = this.weaponModels[(int)((byte)this.loadout.MeleeWeapon)];
            }

            this.tertiaryWeaponPart = null;
        }

        // With a custom package, the package's Profile.Sound is read as a FireMode, and
        // SwitchSecondaryModel both picks the model and rebuilds secondarySkinning and
        // secondaryPlayer.
        if (this.loadout.HasCustomWeapon && GameState2.SkinPackages.Find(this.loadout.CustomWeaponId) != null)
        {
            this.SwitchSecondaryModel(GameState2.SkinPackages.Find(this.loadout.CustomWeaponId).Profile.Sound);
        }
        else
        {
            // Without a package, only the model is swapped here. LoadModels builds the matching
            // skinning and player afterwards, but a later call through DrawPreview keeps the
            // existing secondaryPlayer.
            switch (this.loadout.PrimaryWeapon)
            {
                case WeaponKind.XYZ_Pistol:
                case WeaponKind.XYZ_SubmachineGun:
                    this.secondaryModel = this.pistolModel;
                    break;
                case WeaponKind.XYZ_BlockBuster:
                    this.secondaryModel = this.bazookaModel;
                    break;
                default:
                    this.secondaryModel = this.defaultSecondaryModel;
                    break;
            }
        }

        if (this.loadout.Grenades == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474038530));
        }

        // Grenades[0] picks the grenade model. Any kind not listed leaves grenadeModel as it was,
        // whether null or from an earlier call.
        switch (this.loadout.Grenades[0])
        {
            case GrenadeKind.XYZ_BouncingBetty:
                this.grenadeModel = this.weaponModels[14];
                break;
            case GrenadeKind.XYZ_C4:
                this.grenadeModel = this.weaponModels[15];
                break;
            case GrenadeKind.XYZ_FragGrenade:
                this.grenadeModel = this.weaponModels[12];
                break;
            case GrenadeKind.XYZ_StickyGrenade:
                this.grenadeModel = this.weaponModels[13];
                break;
        }

        // Grenades[1] picks the utility model. Unlisted kinds likewise leave utilityModel
        // unchanged.
        switch (this.loadout.Grenades[1])
        {
            case GrenadeKind.XYZ_GlueGrenade:
                this.utilityModel = this.weaponModels[18];
                break;
            case GrenadeKind.XYZ_GunkGrenade:
                this.utilityModel = this.weaponModels[16];
                break;
            case GrenadeKind.XYZ_SmokeBomb:
                this.utilityModel = this.weaponModels[17];
                break;
        }
    }

    /// <summary>
    /// Each player is advanced by the frame's elapsed time. Its bone transforms are copied into the
    /// shared buffer, which then drives world and skin transforms. The primary finishes all four
    /// steps before the secondary overwrites the buffer.
    /// </summary>
    internal void UpdateAnimations(GameTime gameTime)
    {
        this.primaryPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity, null);

        this.primaryPlayer.GetBoneTransforms().CopyTo(this.boneTransforms, 0);

        this.primaryPlayer.UpdateWorldTransforms(Matrix.Identity, this.boneTransforms);

        this.primaryPlayer.UpdateSkinTransforms();

        this.secondaryPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity, null);

        this.secondaryPlayer.GetBoneTransforms().CopyTo(this.boneTransforms, 0);

        this.secondaryPlayer.UpdateWorldTransforms(Matrix.Identity, this.boneTransforms);

        this.secondaryPlayer.UpdateSkinTransforms();
    }

    /// <summary>
    /// Texture and shade come from PlayerCharacter tables indexed by method cast to byte. The same
    /// method is passed down to DrawAttachedModel.
    /// </summary>
    internal void DrawWithTexture(GameTime gameTime, AcquisitionMethod method, Matrix world, bool drawAttachments, float partScale)
    {
        // Sets depth, point-clamped sampling and opaque blending before either model draws, so
        // earlier device state does not leak into these draws.
        GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;

        GameContext.GetDevice().SamplerStates[0] = SamplerState.PointClamp;

        GameContext.GetDevice().BlendState = BlendState.Opaque;

        // The primary model is drawn first. Attachments are drawn only during the secondary draw,
        // so they land on top of both models in draw order.
        this.DrawSkinnedModel(this.primaryModel, PlayerCharacter.BlockTextures[(byte)method], method, PlayerCharacter.GetSkinShade(method), this.primaryPlayer, world, this.camera.GetView(), this.camera.GetProjection(), drawAttachments, partScale);

        this.DrawSkinnedModel(this.secondaryModel, PlayerCharacter.BlockTextures[(byte)method], method, PlayerCharacter.GetSkinShade(method), this.secondaryPlayer, world, this.camera.GetView(), this.camera.GetProjection(), drawAttachments, partScale);
    }

    /// <summary>
    /// Takes the texture and shade from the caller and always passes AcquisitionMethod.Crafty. As a
    /// result, the CraftyTron texture swap in DrawAttachedModel never applies here.
    /// </summary>
    internal void DrawPreview(GameTime gameTime, Texture2D texture, Vector4 shade, Matrix world, bool drawAttachments, float partScale)
    {
        // The flag is cleared before resolving, so one request triggers exactly one
        // ResolveAttachments call.
        if (this.NeedsRefresh)
        {
            this.NeedsRefresh = false;
            this.ResolveAttachments();
        }
        GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;

        GameContext.GetDevice().SamplerStates[0] = SamplerState.PointClamp;

        GameContext.GetDevice().BlendState = BlendState.Opaque;

        this.DrawSkinnedModel(this.primaryModel, texture, AcquisitionMethod.Crafty, shade, this.primaryPlayer, world, this.camera.GetView(), this.camera.GetProjection(), drawAttachments, partScale);

        this.DrawSkinnedModel(this.secondaryModel, texture, AcquisitionMethod.Crafty, shade, this.secondaryPlayer, world, this.camera.GetView(), this.camera.GetProjection(), drawAttachments, partScale);
    }

    /// <summary>
    /// Sets the skin palette and transforms per mesh, then draws only the first mesh part of each
    /// mesh, using the vertex and index buffers of that part.
    /// </summary>
    private void DrawSkinnedModel(Model model, Texture2D texture, AcquisitionMethod method, Vector4 shade, AnimationPlayer player, Matrix world, Matrix view, Matrix projection, bool drawAttachments, float partScale)
    {
        Color ambient = Color.LightBlue;

        // Skin transforms come from the last UpdateSkinTransforms call, so UpdateAnimations must
        // have run for the pose to be current.
        Matrix[] array = player.GetSkinTransforms();

        foreach (ModelMesh current in model.Meshes)
        {
            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(array);

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(world);

            // The inverse transpose of world is the standard matrix for transforming normals under
            // non-uniform scale.
            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(world)));

            // Row-vector order: world is applied first, then view, then projection.
            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(world * view * projection);

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(Vector3.Zero);

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(texture);

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(ambient.ToVector3());

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(new Vector4(1f, 1f, 1f, 1f));

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(shade);

            // Only pass 0 of the current technique is applied.
            WeaponViewModel.weaponEffect.CurrentTechnique.Passes[0].Apply();

            GameContext.GetDevice().SetVertexBuffer(current.MeshParts[0].VertexBuffer);

            GameContext.GetDevice().Indices = current.MeshParts[0].IndexBuffer;

            // Draws the full vertex buffer as a triangle list starting at offset 0, with
            // PrimitiveCount triangles.
            GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, current.MeshParts[0].VertexBuffer.VertexCount, 0, current.MeshParts[0].PrimitiveCount);
        }

        // The attachment check compares by reference, so attachments draw after the secondary
        // model's meshes. The main weapon follows the secondary skeleton, and every other slot
        // follows the primary one.
        if (drawAttachments && model == this.secondaryModel)
        {
            if (this.mainWeaponPart != null) {
                this.DrawAttachedPart(this.mainWeaponPart, this.secondarySkinning, this.secondaryPlayer, view, projection, model, world, partScale);
            } else {
                this.DrawAttachedModel(this.mainWeaponModel, this.secondarySkinning, this.secondaryPlayer, view, projection, model, world, method);
            }

            if (this.sideWeaponPart != null) {
                this.DrawAttachedPart(this.sideWeaponPart, this.primarySkinning, this.primaryPlayer, view, projection, model, world, partScale);
            } else {
                this.DrawAttachedModel(this.sideWeaponModel, this.primarySkinning, this.primaryPlayer, view, projection, model, world, method);
            }

            if (this.tertiaryWeaponPart != null) {
                this.DrawAttachedPart(this.tertiaryWeaponPart, this.primarySkinning, this.primaryPlayer, view, projection, model, world, partScale);
            } else {
                this.DrawAttachedModel(this.tertiaryWeaponModel, this.primarySkinning, this.primaryPlayer, view, projection, model, world, method);
            }

            // The grenade is drawn only when a grenade kind matched in ResolveAttachments.
            if (this.grenadeModel != null) {
                this.DrawAttachedModel(this.grenadeModel, this.primarySkinning, this.primaryPlayer, view, projection, model, world, method);
            }

            this.DrawAttachedModel(this.utilityModel, this.primarySkinning, this.primaryPlayer, view, projection, model, world, method);
        }
    }

    /// <summary>
    /// Treats the weapon as a rigid model: its own bone transforms fill the skin palette slot, and
    /// a single world matrix from ComputeModelWorld places it on the parent bone. Its shade is
    /// fixed at Vector4.One.
    /// </summary>
    private void DrawAttachedModel(Model model, SkinningData skinning, AnimationPlayer player, Matrix view, Matrix projection, Model parent, Matrix world, AcquisitionMethod method)
    {
        Color ambient = Color.LightBlue;

        // Sized from the weapon's own bone count, independent of either skeleton.
        Matrix[] array = new Matrix[model.Bones.Count];

        model.CopyBoneTransformsTo(array);

        Matrix matrix = this.ComputeModelWorld(skinning, player, model, parent, world);

        foreach (ModelMesh current in model.Meshes)
        {
            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(array);

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(matrix);

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(matrix)));

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(matrix * view * projection);

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(Vector3.Zero);

            // The slot-1 model swaps to PlayerCharacter.HudTexture only when method is CraftyTron
            // and GameSession.IsPreorderOwner is true. Otherwise it uses the texture of the mesh's
            // first effect, which must be a SkinnedEffect.
            if (model == this.weaponModels[1] && (method == AcquisitionMethod.CraftyTron && GameSession.IsPreorderOwner)) {
                WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(PlayerCharacter.HudTexture);
            } else {
                WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(((SkinnedEffect)current.Effects[0]).Texture);
            }

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(ambient.ToVector3());

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(new Vector4(1f, 1f, 1f, 1f));

            WeaponViewModel.weaponEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(Vector4.One);

            WeaponViewModel.weaponEffect.CurrentTechnique.Passes[0].Apply();

            GameContext.GetDevice().SetVertexBuffer(current.MeshParts[0].VertexBuffer);

            GameContext.GetDevice().Indices = current.MeshParts[0].IndexBuffer;

            GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, current.MeshParts[0].VertexBuffer.VertexCount, 0, current.MeshParts[0].PrimitiveCount);
        }
    }

    /// <summary>
    /// Draws a WeaponModel2 part from its own buffers with partEffect. If the part has no vertex or
    /// index buffer, it returns before touching any device state.
    /// </summary>
    private void DrawAttachedPart(WeaponModel2 part, SkinningData skinning, AnimationPlayer player, Matrix view, Matrix projection, Model parent, Matrix world, float partScale)
    {
        Color ambient = Color.LightBlue;

        if (part.GetVertexBuffer() == null || part.GetIndexBuffer() == null) {
            return;
        }

        if (part == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474038464));
        }

        if (skinning == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474038496));
        }

        if (player == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474038414));
        }

        // Placement uses the bone matching the slot this part occupies; see
        // ComputeAttachmentWorld.
        Matrix matrix2 = this.ComputeAttachmentWorld(skinning, player, part, parent, world, partScale);

        this.partEffect.World = matrix2;

        this.partEffect.View = view;

        this.partEffect.Projection = projection;

        this.partEffect.Alpha = 1f;

        this.partEffect.AmbientLightColor = ambient.ToVector3();

        GameContext.GetDevice().SetVertexBuffer(part.GetVertexBuffer());

        GameContext.GetDevice().Indices = part.GetIndexBuffer();

        // All passes of the BasicEffect technique are applied; each draws the whole part. Triangle
        // count is IndexCount / 3, so 36 indices give 12 triangles.
        foreach (EffectPass current in this.partEffect.CurrentTechnique.Passes)
        {
            current.Apply();

            GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, part.GetVertexBuffer().VertexCount, 0, part.GetIndexBuffer().IndexCount / 3);
        }
    }

    /// <summary>
    /// The slot is found by comparing part against tertiaryWeaponPart, then sideWeaponPart;
    /// anything else is treated as the main part. The result composes, in row-vector order: scale,
    /// a 90° Y rotation, the slot offset, a fixed −0.15 X shift, the bone's world transform, and
    /// finally world.
    /// </summary>
    internal Matrix ComputeAttachmentWorld(SkinningData skinning, AnimationPlayer player, WeaponModel2 part, Model parent, Matrix world, float scale)
    {
        int num = 0;

        Matrix result = world;

        Matrix matrix = Matrix.Identity;

        Matrix matrix2;

        // If the same part object fills both the side and melee slots, the melee branch wins.
        if (part == this.tertiaryWeaponPart)
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474038455)];

            matrix2 = Matrix.CreateTranslation(0.35f, -0.075f, -0.175f);
        }
        else if (part == this.sideWeaponPart)
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474067729)];

            matrix2 = Matrix.CreateTranslation(0.4f, -0.2f, 0.5f);
        }
        else
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474070919)];

            matrix2 = Matrix.Identity;
        }

        // UpdateAnimations builds these world transforms with Identity, so the caller's world is
        // applied only once, at the end.
        Matrix[] array = player.GetWorldTransforms();

        matrix = Matrix.CreateRotationY(MathHelper.ToRadians(90f));

        // Scale comes first, so the offsets are not scaled. With a scale of 0.5, the part halves
        // in size but still sits 0.35 units along X from the melee bone.
        return Matrix.CreateScale(scale) * matrix * matrix2 * Matrix.CreateTranslation(-0.15f, 0f, 0f) * array[num] * result;
    }

    /// <summary>
    /// Matches model by reference in the order melee, main, side, grenade, utility, and the first
    /// match wins. If one Model object fills two slots, both draws use the earlier branch. A model
    /// matching no slot gets Matrix.Identity, ignoring world.
    /// </summary>
    internal Matrix ComputeModelWorld(SkinningData skinning, AnimationPlayer player, Model model, Model parent, Matrix world)
    {
        int num = 0;

        Matrix result = Matrix.Identity;

        Matrix matrix = Matrix.Identity;

        Matrix matrix2;

        Matrix[] array;

        if (model == this.tertiaryWeaponModel)
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474038455)];

            array = player.GetWorldTransforms();

            matrix2 = Matrix.CreateTranslation(0.35f, -0.075f, -0.175f);

            // The drill is flipped 180° about X and moved in to X 0.1, against 0.35 for other
            // melee weapons.
            if (this.loadout.MeleeWeapon == WeaponKind.XYZ_Drill)
            {
                matrix = Matrix.CreateRotationX(MathHelper.ToRadians(180f)) * Matrix.CreateRotationY(MathHelper.ToRadians(90f));

                matrix2 = Matrix.CreateTranslation(0.1f, -0.075f, -0.175f);
            }
            else
            {
                matrix = Matrix.CreateRotationY(MathHelper.ToRadians(90f));
            }

            result = Matrix.CreateScale(1f) * matrix * matrix2 * array[num] * world;
        }
        else if (model == this.mainWeaponModel)
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474070919)];

            array = player.GetWorldTransforms();

            matrix = Matrix.CreateRotationX(MathHelper.ToRadians(90f)) * Matrix.CreateRotationY(MathHelper.ToRadians(90f));

            // The main weapon has no per-slot offset, only the shared −0.15 X shift also used for
            // main parts.
            result = Matrix.CreateScale(1f) * matrix * Matrix.CreateTranslation(-0.15f, 0f, 0f) * array[num] * world;
        }
        else if (model == this.sideWeaponModel)
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474067729)];

            array = player.GetWorldTransforms();

            matrix2 = Matrix.Identity;

            // Rotation and offset depend on the secondary weapon kind. AssaultRifle and any
            // unlisted kind keep both at Identity, so the model sits at the bone origin.
            switch (this.loadout.SecondaryWeapon)
            {
                case WeaponKind.XYZ_BlockBuster:
                    matrix2 = Matrix.CreateTranslation(0.4f, -0.2f, 0.5f);
                    // The 0° Y rotation here, and in the HookShot case, is an identity factor.
                    matrix = Matrix.CreateRotationX(MathHelper.ToRadians(45f)) * Matrix.CreateRotationY(MathHelper.ToRadians(0f)) * Matrix.CreateRotationZ(MathHelper.ToRadians(270f));
                    break;
                case WeaponKind.XYZ_HookShot:
                    matrix2 = Matrix.CreateTranslation(0.1f, 0.15f, 0.5f);
                    matrix = Matrix.CreateRotationY(MathHelper.ToRadians(0f)) * Matrix.CreateRotationZ(MathHelper.ToRadians(180f));
                    break;
                case WeaponKind.XYZ_Pistol:
                case WeaponKind.XYZ_Revolver:
                    matrix2 = Matrix.CreateTranslation(0.1f, 0.15f, 0.35f);
                    matrix = Matrix.CreateRotationY(MathHelper.ToRadians(90f)) * Matrix.CreateRotationZ(MathHelper.ToRadians(135f));
                    break;
                case WeaponKind.XYZ_AssaultRifle:
                    break;
            }

            result = Matrix.CreateScale(1f) * matrix * matrix2 * array[num] * world;
        }
        else if (model == this.grenadeModel)
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474038336)];

            array = player.GetWorldTransforms();

            matrix2 = Matrix.CreateTranslation(0.15f, 0f, 0.175f);

            matrix = Matrix.CreateRotationY(MathHelper.ToRadians(90f));

            // Grenade and utility models are drawn at half size; scaling first keeps their offsets
            // unscaled.
            result = Matrix.CreateScale(0.5f) * matrix * matrix2 * array[num] * world;
        }
        else if (model == this.utilityModel)
        {
            num = skinning.BoneIndices[ResourceStrings.ResolveString(474038455)];

            array = player.GetWorldTransforms();

            matrix2 = Matrix.CreateTranslation(0.15f, 0.165f, -0.115f);

            matrix = Matrix.CreateRotationY(MathHelper.ToRadians(90f));

            result = Matrix.CreateScale(0.5f) * matrix * matrix2 * array[num] * world;
        }

        return result;
    }

    /// <summary>
    /// Maps the mode to one of four models, with unmatched modes taking the default. It then
    /// rebuilds secondarySkinning and a new secondaryPlayer from that model's Tag.
    /// </summary>
    internal void SwitchSecondaryModel(FireMode mode)
    {
        switch (mode)
        {
            case FireMode.XYZ_Bazooka:
                this.secondaryModel = this.bazookaModel;
                break;
            case FireMode.XYZ_Pistol:
                this.secondaryModel = this.pistolModel;
                break;
            case FireMode.XYZ_PickAxe:
                this.secondaryModel = this.pickAxeModel;
                break;
            default:
                this.secondaryModel = this.defaultSecondaryModel;
                break;
        }

        this.secondarySkinning = (SkinningData)this.secondaryModel.Tag;

        this.secondaryPlayer = new AnimationPlayer(this.secondarySkinning);

        foreach (KeyValuePair<string, AnimationClip> current in this.secondarySkinning.AnimationClips)
        {
            this.currentClip = current.Value;

            break;
        }

        // Starting at the primary player's current time keeps both skeletons in step. When
        // primaryPlayer is still null, as during the first LoadModels, the clip starts at zero.
        this.secondaryPlayer.StartClip(this.currentClip, ((this.primaryPlayer == null) ? TimeSpan.Zero : this.primaryPlayer.CurrentTime), Direction.Forward, Loop.Repeat);
    }
}
