/*
 * Keeps a character's animated body and held weapon in step with its state, and draws them with
 * XNA skinned rendering. Each setter for view mode, weapon kind, skin package id or motion state
 * changes state only when the value differs, then calls RebuildPlayers. RebuildPlayers picks
 * skinning data from the model library and restarts the body, weapon and block animation players
 * on their first clips. Each frame UpdateAnimations advances the players and tilts one body bone
 * by a clamped pitch. DrawWeapon then feeds bone palettes and matrices into the shared effect and
 * issues indexed draws. Load2 must run before updating or drawing, because it creates BasePlayer,
 * basicEffect and SharedEffect.
 */
#define LOG
using WeldaVo.Guncraft.SkinnedAnimation;
using WeldaVo.GunCraft.SkinnedAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

    /// <summary>
    /// Animation and rendering state for one owner's body and weapon, exposed through get/set
    /// pairs. Derived types can override the motion state, world matrix, attach and hit-flag steps.
    /// </summary>
    internal class WeaponModel
    {
        #region Statics

        /// <summary>
        /// Static, so every instance shares it. Load2 loads it when it is null or disposed. Each
        /// draw overwrites its parameters right before Apply, so no instance relies on values left
        /// by another.
        /// </summary>
        protected static Effect SharedEffect;

        /// <summary>
        /// Bone palette for rigid block models, so shader skinning leaves their vertices where the
        /// mesh transform puts them.
        /// </summary>
        private static readonly Matrix[] identityBones = new Matrix[]
        {
            Matrix.Identity,
            Matrix.Identity,
            Matrix.Identity,
            Matrix.Identity,
            Matrix.Identity
        };
        #endregion

        #region Private fields

        private CameraMode viewMode;
        private WeaponKind weaponType;
        /// <summary>
        /// When set, it picks the attach point, the grip offset and the probe points from a skin
        /// package. SetWeaponType clears it, and SetModelId sets the weapon kind to None.
        /// </summary>
        private uint? modelId;
        private BasicEffect basicEffect;
        /// <summary>
        /// Used as an int index into Models.Animations everywhere, so it must stay within that
        /// array.
        /// </summary>
        private Animation motionState;
        private Direction direction;
        private AnimationPlayer firstPersonWeaponPlayer;
        private AnimationPlayer thirdPersonWeaponPlayer;
        /// <summary>
        /// Created with the first block skinning found and reused afterwards. Only GetProbePoints
        /// reads its transforms.
        /// </summary>
        private AnimationPlayer blockPlayer;
        private SkinningData baseSkinning;
        private SkinningData blockSkinning;
        /// <summary>
        /// First clip of the base skinning, picked in Load2. RestartBaseClip and
        /// PlayDirectionalClip replay it.
        /// </summary>
        private AnimationClip baseClip;

        #endregion

        internal Direction PlayDirection;
        internal Animation previousMotionState;
        internal Matrix WorldMatrix;
        internal Texture2D DiffuseTexture;
        internal Texture2D OverrideTexture;
        /// <summary>
        /// Points at the first- or third-person weapon player, chosen by RebuildPlayers from the
        /// view mode. It is left as it was when the current animation hides the weapon.
        /// </summary>
        internal AnimationPlayer ActivePlayer;
        internal AnimationPlayer ThirdPersonPlayer;
        protected AnimationPlayer BasePlayer;
        protected readonly ModelLibrary Models;
        protected readonly SceneObject Owner;
        /// <summary>
        /// Holds the skinning of the active weapon model in both views. RebuildPlayers assigns it
        /// from the third-person weapon list as well.
        /// </summary>
        protected SkinningData FirstPersonSkinning;
        internal SkinningData ThirdPersonSkinning;
        /// <summary>
        /// FireMode value used as the index into the FirstPersonWeapons and ThirdPersonWeapons maps
        /// and into GripOffsets.
        /// </summary>
        protected FireMode AttachPoint;
        /// <summary>
        /// Sized to the body bind pose when ThirdPersonPlayer is first created. It holds the body's
        /// local bone transforms with the pitch applied, as of the last UpdateAnimations.
        /// </summary>
        protected Matrix[] BoneTransforms;
        /// <summary>
        /// Computed once in Load2 from the zero-time world transform of one body bone, lowered by
        /// 0.2 on Y.
        /// </summary>
        protected Matrix ViewOffset;
        internal WeaponKind PreviousWeaponType = WeaponKind.AssaultRifle;

        /// <summary>
        /// Indexed by the integer weapon kind, 55 entries. Only the slots set in InitializeOffsets
        /// are nonzero. Kinds left at zero place the first-person attach point exactly at the
        /// camera.
        /// </summary>
        protected readonly Vector3[] AttachOffsets = new Vector3[45 + 5 + 5];

        /// <summary>
        /// Indexed by the skin package profile's FireMode.
        /// </summary>
        protected readonly Vector3[] GripOffsets = new Vector3[5];

        /// <summary>
        /// Reused by GetProbePoints, which clears and refills it. Callers get the same list every
        /// time, and its contents change on the next call.
        /// </summary>
        private readonly List<Vector3> probePoints = new List<Vector3>(3);

        /// <summary>
        /// Models and Owner are assigned first because the setters below may call RebuildPlayers,
        /// which reads the library and writes Owner's hitboxes.
        /// </summary>
        internal WeaponModel(ModelLibrary models, SceneObject owner)
        {
            Models = models;
            Owner = owner;

            SetMotionState(Animation.Idle);
            SetWeaponType(WeaponKind.AssaultRifle);
            SetViewMode(CameraMode.ThirdPerson);

            InitializeOffsets();
        }

        internal CameraMode GetViewMode()
        {
            return viewMode;
        }

        /// <summary>
        /// When the mode changes, the attach point is re-derived. A skin package gives its
        /// profile's value, or Rifle when the package is not found; without an id the weapon
        /// definition supplies it. Then the players are rebuilt for the new view.
        /// </summary>
        internal void SetViewMode(CameraMode mode)
        {
            if (mode != viewMode)
            {
                viewMode = mode;
                if (modelId.HasValue)
                {
                    WeaponModel2 model = GameState2.SkinPackages.GetPackage(modelId.Value);
                    if (model != null) AttachPoint = model.Profile.Sound;
                    else AttachPoint = FireMode.Rifle;
                }
                else AttachPoint = GameState2.WeaponDefinitions[weaponType].Sound;
                RebuildPlayers();
            }
        }

        internal WeaponKind GetWeaponType()
        {
            return weaponType;
        }

        /// <summary>
        /// Saves the old kind, takes the attach point from the new kind's definition, rebuilds, and
        /// only then drops any skin package id. Setting the same kind again does nothing, even if a
        /// package id is set.
        /// </summary>
        internal void SetWeaponType(WeaponKind value)
        {
            if (value != weaponType)
            {
                PreviousWeaponType = weaponType;
                weaponType = value;
                AttachPoint = GameState2.WeaponDefinitions[weaponType].Sound;
                RebuildPlayers();
                modelId = null;
            }
        }

        internal uint? GetModelId()
        {
            return modelId;
        }

        /// <summary>
        /// Setting an id resets both the current and previous kinds to None. The attach point
        /// changes only when a package with a profile is found; otherwise, including for null, it
        /// keeps its last value.
        /// </summary>
        internal void SetModelId(uint? value)
        {
            if (value != modelId)
            {
                modelId = value;
                PreviousWeaponType = WeaponKind.None;
                weaponType = WeaponKind.None;
                WeaponModel2 model = modelId.HasValue ? GameState2.SkinPackages.GetPackage(modelId.Value) : null;
                if (model != null && model.Profile != null)
                    AttachPoint = model.Profile.Sound;
                RebuildPlayers();
            }
        }

        internal virtual Animation GetMotionState()
        {
            return motionState;
        }

        /// <summary>
        /// Remembers the outgoing state in previousMotionState before rebuilding the players for
        /// the new one.
        /// </summary>
        internal virtual void SetMotionState(Animation value)
        {
            if (value != motionState)
            {
                previousMotionState = motionState;
                motionState = value;
                RebuildPlayers();
            }
        }

        internal Direction GetDirection()
        {
            return direction;
        }

        /// <summary>
        /// Writes to both players without a null check. ActivePlayer exists only once
        /// RebuildPlayers has run for an animation that shows the weapon.
        /// </summary>
        internal void SetDirection(Direction value)
        {
            ActivePlayer.Direction = value;
            ThirdPersonPlayer.Direction = value;
            direction = value;
        }

        /// <summary>
        /// The order matters: the body player's local transforms are copied, one bone is tilted,
        /// and world and skin transforms are then rebuilt from the changed array. That way the tilt
        /// reaches every child bone. The weapon player advances only when the animation shows the
        /// weapon. OverrideTexture is cleared at the end, so an override set after this call lasts
        /// for one draw.
        /// </summary>
        internal virtual void UpdateAnimations(GameTime gameTime)
        {
            BasePlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity, ResourceStrings.ResolveString(474053239));
            if (viewMode == CameraMode.ThirdPerson)
            {
                ThirdPersonPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity, ResourceStrings.ResolveString(474053243));
                ThirdPersonPlayer.GetBoneTransforms().CopyTo(BoneTransforms, 0);
                int boneIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474053134)];
                // The tilt is a Z rotation of the negated Owner.Scale, clamped. For example, Scale
                // 1.2 gives -1.2 rad, which clamps to -π/3 ≈ -1.047.
                BoneTransforms[boneIndex] = Matrix.CreateRotationZ(ClampPitch(-Owner.Scale)) * BoneTransforms[boneIndex];
                ThirdPersonPlayer.UpdateWorldTransforms(Matrix.Identity, BoneTransforms);
                ThirdPersonPlayer.UpdateSkinTransforms();
            }

            if (!Models.Animations[(int)motionState].HidesWeapon)
                ActivePlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity, ResourceStrings.ResolveString(474023415));
            UpdateWorldMatrix();
            OverrideTexture = null;
        }

        /// <summary>
        /// Limits the angle to [-π/3, π/4], about [-1.047, 0.785] rad. For example, 1.0 becomes
        /// 0.785 and -0.5 is unchanged.
        /// </summary>
        protected static float ClampPitch(float rotX)
        {
            float temp = rotX;
            return MathHelper.Clamp(temp, -(float)Math.PI / 3f, (float)Math.PI / 4f);
        }

        /// <summary>
        /// Applies day lighting, then in third person draws the body with the body skin palette.
        /// When bDrawGun is set it draws the weapon meshes with the active weapon palette.
        /// bDrawBones adds the held item through DrawSkinnedMesh, using the weapon player when the
        /// gun is drawn and the body player otherwise.
        /// </summary>
        internal void DrawWeapon(GameTime gameTime, Color color, Vector4 vec, bool bDrawGun, bool bDrawBones)
        {
            GameSession.ApplyDayLighting(SharedEffect);

            // The range check only writes a log entry; it does not stop the draw.
            if ((int)motionState >= Models.Animations.Length || (int)motionState < 0)
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474023511) + (int)motionState);

            if (viewMode == CameraMode.ThirdPerson)
            {
                Matrix[] boneTransforms = ThirdPersonPlayer.GetSkinTransforms();
                foreach (ModelMesh mesh in Models.Animations[(int)motionState].BodyModel.Meshes)
                {
                    // Effect parameter names come from resolved resource strings. The third matrix
                    // is the inverse-transpose of world, for normals. The fourth is world × view ×
                    // projection, combined on the CPU.
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(boneTransforms);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(WorldMatrix);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(WorldMatrix)));
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(WorldMatrix * GameContext.Session.Camera.GetView() * GameContext.Session.Camera.GetProjection());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(GameContext.Session.Camera.GetPosition());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(DiffuseTexture);
                    // The tint is the color multiplied by gray, about 0.502 per channel, so white
                    // becomes roughly (0.502, 0.502, 0.502).
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(color.ToVector3() * Color.Gray.ToVector3());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(Vector4.One);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(vec);
                    SharedEffect.CurrentTechnique.Passes[0].Apply();

                    // Only the first mesh part of each mesh is drawn, over its whole vertex buffer
                    // from index 0.
                    GameContext.GetDevice().SetVertexBuffer(mesh.MeshParts[0].VertexBuffer);
                    GameContext.GetDevice().Indices = mesh.MeshParts[0].IndexBuffer;
                    GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mesh.MeshParts[0].VertexBuffer.VertexCount, 0, mesh.MeshParts[0].PrimitiveCount);
                }
            }

            if (bDrawGun)
            {
                Matrix[] boneTransforms = ActivePlayer.GetSkinTransforms();

                ModelMeshCollection modelMeshCollection;
                Vector3 lookTo;

                if (viewMode == CameraMode.FirstPerson)
                {
                    // In Race mode a Grenade attach point is drawn from slot 1 instead of its own
                    // slot. RebuildPlayers makes the same substitution, so skinning and meshes
                    // match.
                    if (GameState.Session.Mode == GameMode.Race && AttachPoint == FireMode.Grenade)
                        modelMeshCollection = Models.Animations[(int)motionState].FirstPersonWeapons[1].Meshes;
                    else
                        modelMeshCollection = Models.Animations[(int)motionState].FirstPersonWeapons[(int)AttachPoint].Meshes;

                    // The attach point is the camera plus the package grip offset for a skin
                    // package, the camera itself for kind None, and otherwise the camera shifted
                    // by the kind's AttachOffsets on X and Y only. For a kind with value 1 that is
                    // camera + (0.3, 0.15, 0).
                    if (modelId.HasValue && GameState2.SkinPackages.GetPackage(modelId.Value) != null)
                        lookTo = GameContext.Session.Camera.GetPosition() + GripOffsets[(int)GameState2.SkinPackages.GetPackage(modelId.Value).Profile.Sound];
                    else if (weaponType == WeaponKind.None)
                        lookTo = GameContext.Session.Camera.GetPosition();
                    else
                        lookTo = new Vector3(GameContext.Session.Camera.GetPosition().X + AttachOffsets[(int)weaponType].X, GameContext.Session.Camera.GetPosition().Y + AttachOffsets[(int)weaponType].Y, GameContext.Session.Camera.GetPosition().Z);
                }
                else
                {
                    if (GameState.Session.Mode == GameMode.Race && AttachPoint == FireMode.Grenade)
                        modelMeshCollection = Models.Animations[(int)motionState].ThirdPersonWeapons[1].Meshes;
                    else
                        modelMeshCollection = Models.Animations[(int)motionState].ThirdPersonWeapons[(int)AttachPoint].Meshes;

                    lookTo = GameContext.Session.Camera.GetPosition();
                }

                foreach (ModelMesh mesh in modelMeshCollection)
                {
                    Matrix calibrationMatrix;
                    // Third person: the inverse bone transform, the pitch rotation, then the bone
                    // transform again rotate the weapon about that bone's world frame instead of
                    // the origin. WorldMatrix then places it in the scene.
                    if (viewMode == CameraMode.ThirdPerson)
                    {
                        int baseIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474053134)];
                        Matrix[] worldTransforms = ThirdPersonPlayer.GetWorldTransforms();
                        // An out-of-range bone index is only logged.
                        if (baseIndex < 0 || baseIndex >= worldTransforms.Length)
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474023530) + worldTransforms.Length + ResourceStrings.ResolveString(474023434) + baseIndex);
                        calibrationMatrix = Matrix.Invert(worldTransforms[baseIndex]) * Matrix.CreateRotationZ(ClampPitch(-Owner.Scale)) * worldTransforms[baseIndex] * WorldMatrix;
                    }
                    else
                        calibrationMatrix = ComputeAttachMatrix(lookTo);

                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(boneTransforms);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(calibrationMatrix);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(calibrationMatrix)));
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(calibrationMatrix * GameContext.Session.Camera.GetView() * GameContext.Session.Camera.GetProjection());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(GameContext.Session.Camera.GetPosition());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(DiffuseTexture);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(color.ToVector3() * Color.Gray.ToVector3());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(Vector4.One);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(vec);
                    SharedEffect.CurrentTechnique.Passes[0].Apply();

                    GameContext.GetDevice().SetVertexBuffer(mesh.MeshParts[0].VertexBuffer);
                    GameContext.GetDevice().Indices = mesh.MeshParts[0].IndexBuffer;
                    GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mesh.MeshParts[0].VertexBuffer.VertexCount, 0, mesh.MeshParts[0].PrimitiveCount);
                }

                if (bDrawBones)
                    DrawSkinnedMesh(FirstPersonSkinning, ActivePlayer, color, vec);
            }
            else if (bDrawBones)
                DrawSkinnedMesh(ThirdPersonSkinning, ThirdPersonPlayer, color, vec);
        }

        /// <summary>
        /// Two paths. With a skin package or an item asset name, the item model is drawn with
        /// basicEffect using vertex colors; it returns without drawing if the model or either
        /// buffer is missing. Otherwise, a block model registered under the weapon kind's byte
        /// value is drawn rigidly through SharedEffect.
        /// </summary>
        protected void DrawSkinnedMesh(SkinningData skinningData, AnimationPlayer animPlayer, Color color, Vector4 vec)
        {
            if (modelId.HasValue || GameState2.WeaponDefinitions[weaponType].Effects.AssetName != null)
            {
                WeaponModel2 model = modelId.HasValue
                    ? GameState2.SkinPackages.GetPackage(modelId.Value)
                    : GameSession.ItemDefinitions[GameState2.WeaponDefinitions[weaponType].Effects.AssetName];
                if (model == null || model.GetVertexBuffer() == null || model.GetIndexBuffer() == null)
                    return;

                // false skips the extra 90° X rotation that the block path asks for.
                Matrix translation = ComputeWorldMatrix(skinningData, animPlayer, false);

                basicEffect.World = translation;
                basicEffect.View = GameContext.Session.Camera.GetView();
                basicEffect.Projection = GameContext.Session.Camera.GetProjection();
                basicEffect.Alpha = 1f;
                basicEffect.DiffuseColor = color.ToVector3();

                GameContext.GetDevice().SetVertexBuffer(model.GetVertexBuffer());
                GameContext.GetDevice().Indices = model.GetIndexBuffer();
                foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // Triangle count is the index count divided by three, so 36 indices draw 12
                    // triangles.
                    GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, model.GetVertexBuffer().VertexCount, 0, model.GetIndexBuffer().IndexCount / 3);
                }
            }
            else if (Models.blockModels.ContainsKey((byte)weaponType))
            {
                Matrix transform = ComputeWorldMatrix(skinningData, animPlayer, true);

                foreach (ModelMesh mesh in Models.blockModels[(byte)weaponType].Meshes)
                {
                    // An override texture uses the caller's vec. Otherwise the mesh's own texture
                    // comes from its first effect, which must be a SkinnedEffect, and the
                    // parameter is set to Vector4.One.
                    if (OverrideTexture != null)
                    {
                        SharedEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(OverrideTexture);
                        SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(vec);
                    }
                    else
                    {
                        SharedEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(((SkinnedEffect)mesh.Effects[0]).Texture);
                        SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(Vector4.One);
                    }

                    // Identity bones, so the block is moved only by transform.
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(identityBones);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(transform);
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(transform)));
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(transform * GameContext.Session.Camera.GetView() * GameContext.Session.Camera.GetProjection());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(GameContext.Session.Camera.GetPosition());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(color.ToVector3() * Color.Gray.ToVector3());
                    SharedEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(Vector4.One);
                    SharedEffect.CurrentTechnique.Passes[0].Apply();

                    GameContext.GetDevice().SetVertexBuffer(mesh.MeshParts[0].VertexBuffer);
                    GameContext.GetDevice().Indices = mesh.MeshParts[0].IndexBuffer;
                    GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mesh.MeshParts[0].VertexBuffer.VertexCount, 0, mesh.MeshParts[0].PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Anchors the bone matrix at the owner's position. Derived types can supply another.
        /// </summary>
        internal virtual Matrix ComputeWorldMatrix(SkinningData data, AnimationPlayer anim, bool usePerspectiveTransformation)
        {
            return ComputeBoneMatrix(data, anim, Owner.Position, usePerspectiveTransformation);
        }

        /// <summary>
        /// Starts from one named bone's world transform, rotated 90° about Y, with an optional
        /// extra 90° about X. Third person then tilts about the base bone (only if the weapon is
        /// shown), applies owner yaw and translates to position. First person offsets by the attach
        /// point, rotates by camera pitch then yaw, and ends at the camera.
        /// </summary>
        protected internal Matrix ComputeBoneMatrix(SkinningData data, AnimationPlayer anim, Vector3 position, bool usePerspectiveTransformation)
        {
            // A missing bone name is logged before the lookup below.
            if (!data.BoneIndices.ContainsKey(ResourceStrings.ResolveString(474070919)))
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474023457) + GetMotionState() + ResourceStrings.ResolveString(474071252) + GetViewMode());

            int playerDataBoneIndex = data.BoneIndices[ResourceStrings.ResolveString(474070919)];
            Matrix[] bones = anim.GetWorldTransforms();

            Matrix transform = Matrix.CreateRotationY((float)Math.PI / 2) * bones[playerDataBoneIndex];

            if (usePerspectiveTransformation)
                transform = Matrix.CreateRotationX((float)Math.PI / 2) * transform;

            if (viewMode == CameraMode.ThirdPerson)
            {
                if (!Models.Animations[(int)motionState].HidesWeapon)
                {
                    if (!data.BoneIndices.ContainsKey(ResourceStrings.ResolveString(474053134)))
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474022338) + GetMotionState() + ResourceStrings.ResolveString(474071252) + GetViewMode());

                    int baseBoneIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474053134)];
                    transform = transform *
                        Matrix.Invert(bones[baseBoneIndex]) *
                        Matrix.CreateRotationZ(ClampPitch(-Owner.Scale)) *
                        bones[baseBoneIndex];
                }
                // Yaw is applied before translation, so the model turns about its own origin.
                return transform * Matrix.CreateRotationY(Owner.Yaw) * Matrix.CreateTranslation(position);
            }

            Vector3 lookTo;
            if (modelId.HasValue && GameState2.SkinPackages.GetPackage(modelId.Value) != null)
                lookTo = GameContext.Session.Camera.GetPosition() + GripOffsets[(int)GameState2.SkinPackages.GetPackage(modelId.Value).Profile.Sound];
            else if (weaponType == WeaponKind.None)
                lookTo = GameContext.Session.Camera.GetPosition();
            else
                lookTo = new Vector3(GameContext.Session.Camera.GetPosition().X + AttachOffsets[(int)weaponType].X, GameContext.Session.Camera.GetPosition().Y + AttachOffsets[(int)weaponType].Y, GameContext.Session.Camera.GetPosition().Z);

            // The last two translations add (camera − position) + position, so together they move
            // the result to the camera position.
            return transform * Matrix.CreateTranslation(-(lookTo - position)) * Matrix.CreateRotationX(GameContext.Session.Camera.GetPitch()) * Matrix.CreateRotationY(GameContext.Session.Camera.GetYaw()) * Matrix.CreateTranslation(GameContext.Session.Camera.GetPosition() - position) * Matrix.CreateTranslation(position);
        }

        protected internal virtual Matrix ComputeAttachMatrix(Vector3 attachmentPoint)
        {
            return ComputeOffsetMatrix(attachmentPoint, Owner.Position);
        }

        /// <summary>
        /// Moves the attachment point to the origin relative to position, rotates by camera pitch
        /// (X) then yaw (Y), and ends at the camera position. The two final translations sum to the
        /// camera position.
        /// </summary>
        protected internal Matrix ComputeOffsetMatrix(Vector3 attachmentPoint, Vector3 position)
        {
            return Matrix.CreateTranslation(-(attachmentPoint - position)) * Matrix.CreateRotationX(GameContext.Session.Camera.GetPitch()) * Matrix.CreateRotationY(GameContext.Session.Camera.GetYaw()) * Matrix.CreateTranslation(GameContext.Session.Camera.GetPosition() - position) * Matrix.CreateTranslation(position);
        }

        /// <summary>
        /// Uses the weapon player while the weapon is shown and the body player otherwise. The
        /// extra X rotation applies only when no skin package is set.
        /// </summary>
        internal List<Vector3> GetProbePoints()
        {
            Matrix transform;
            if (!Models.Animations[(int)motionState].HidesWeapon)
                transform = ComputeWorldMatrix(FirstPersonSkinning, ActivePlayer, !modelId.HasValue);
            else
                transform = ComputeWorldMatrix(ThirdPersonSkinning, ThirdPersonPlayer, !modelId.HasValue);

            if (modelId.HasValue)
            {
                WeaponModel2 model = GameState2.SkinPackages.GetPackage(modelId.Value);
                // A skin package that cannot be found, or that has no offsets, gives null instead
                // of a list.
                if (model == null || model.Offsets.Count == 0)
                    return null;

                probePoints.Clear();
                foreach (Vector3 offset in model.Offsets)
                    probePoints.Add(Vector3.Transform(offset, transform));
            }
            else
            {
                probePoints.Clear();
                if (blockSkinning != null)
                {
                    int boneIndex = blockSkinning.BoneIndices[ResourceStrings.ResolveString(474069241)];
                    Matrix[] bones = blockPlayer.GetWorldTransforms();
                    Matrix bone = bones[boneIndex];
                    // The bone translation's axes are reordered before transforming. For example,
                    // (1, 2, 3) becomes (1, -3, -2).
                    probePoints.Add(Vector3.Transform(new Vector3(bone.Translation.X, -bone.Translation.Z, -bone.Translation.Y), transform));
                }
                else
                    probePoints.Add(Vector3.Zero);
            }

            return probePoints;
        }

        /// <summary>
        /// Looks the clip up by name in the base skinning and plays it forward once. Unknown names
        /// are ignored. Needs Load2 to have set baseSkinning.
        /// </summary>
        internal void Play(string clipName)
        {
            AnimationClip clip;
            if (baseSkinning.AnimationClips.TryGetValue(clipName, out clip))
            {
                BasePlayer.StartClip(clip, Direction.Forward, Loop.PlayOnce);
            }
        }

        /// <summary>
        /// RebuildPlayers runs first so ThirdPersonPlayer exists before its zero-time update below.
        /// BasePlayer and ViewOffset are made only on the first call. basicEffect is recreated on
        /// every call.
        /// </summary>
        internal void Load2()
        {
            RebuildPlayers();
            baseSkinning = (SkinningData)Models.primaryModel.Tag;

            if (BasePlayer == null)
            {
                BasePlayer = new AnimationPlayer(baseSkinning);
                ThirdPersonPlayer.Update(TimeSpan.Zero, false, Matrix.Identity, null);
                int playerBoneIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474067729)];
                Matrix[] bones = ThirdPersonPlayer.GetWorldTransforms();
                ViewOffset = Matrix.CreateRotationX((float)Math.PI / 2) * Matrix.CreateRotationY((float)Math.PI / 2) *
                    bones[playerBoneIndex] * Matrix.CreateTranslation(0, -0.2f, 0);
            }

            // Takes only the first clip the enumeration yields.
            foreach (var clip in baseSkinning.AnimationClips)
            {
                baseClip = clip.Value;
                break;
            }

            BasePlayer.StartClip(baseClip, Direction.Forward, Loop.PlayOnce);

            basicEffect = new BasicEffect(GameContext.GetDevice())
            {
                LightingEnabled = false,
                TextureEnabled = false,
                VertexColorEnabled = true
            };

            if (SharedEffect == null || SharedEffect.IsDisposed)
                SharedEffect = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474067680));
            // Night lighting is set here once; DrawWeapon applies day lighting at the start of
            // each draw.
            GameSession.ApplyNightLighting(SharedEffect);
        }

        /// <summary>
        /// Re-derives the block, body and weapon skinning from the current motion state, weapon
        /// kind, view and attach point. Each player is created once and then reused. Every
        /// restarted player gets a zero-time Update, so its transforms are valid before the first
        /// frame. It finishes by refreshing the owner's hitboxes.
        /// </summary>
        protected void RebuildPlayers()
        {
            AnimationClip blockClip = null;

            // Missing entries are only logged; the lookups below still run.
            if ((int)motionState >= Models.Animations.Length)
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474022363) + (int)motionState);

            if (!Models.blockModels.ContainsKey((byte)weaponType))
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474022397) + weaponType);

            if (Models.blockModels.ContainsKey((byte)weaponType))
                blockSkinning = (SkinningData)Models.blockModels[(byte)weaponType].Tag;
            else
                blockSkinning = null;

            if (blockSkinning != null)
            {
                if (blockPlayer == null)
                    blockPlayer = new AnimationPlayer(blockSkinning);

                foreach (var clip in blockSkinning.AnimationClips)
                {
                    blockClip = clip.Value;
                    break;
                }

                // The block animation repeats in the current direction.
                blockPlayer.StartClip(blockClip, direction, Loop.Repeat);
                blockPlayer.Update(TimeSpan.Zero, false, Matrix.Identity, null);
            }

            AnimationClip bodyClip = null;
            ThirdPersonSkinning = (SkinningData)Models.Animations[(int)motionState].BodyModel.Tag;

            if (ThirdPersonPlayer == null)
            {
                ThirdPersonPlayer = new AnimationPlayer(ThirdPersonSkinning);
                // BoneTransforms is sized only here, from the first body skinning seen.
                BoneTransforms = new Matrix[ThirdPersonSkinning.BindPose.Count];
            }

            foreach (var clip in ThirdPersonSkinning.AnimationClips)
            {
                bodyClip = clip.Value;
                break;
            }

            ThirdPersonPlayer.StartClip(bodyClip, direction, Models.Animations[(int)motionState].LoopMode);

            if (!Models.Animations[(int)motionState].HidesWeapon)
            {
                if (viewMode == CameraMode.FirstPerson)
                {
                    if (!Models.Animations[(int)motionState].FirstPersonWeapons.ContainsKey((int)AttachPoint))
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474022306) + motionState + ResourceStrings.ResolveString(474022237) + AttachPoint);

                    // Same Race/Grenade slot substitution as in DrawWeapon.
                    if (GameState.Session.Mode == GameMode.Race && AttachPoint == FireMode.Grenade)
                        FirstPersonSkinning = (SkinningData)Models.Animations[(int)motionState].FirstPersonWeapons[1].Tag;
                    else
                        FirstPersonSkinning = (SkinningData)Models.Animations[(int)motionState].FirstPersonWeapons[(int)AttachPoint].Tag;

                    if (firstPersonWeaponPlayer == null)
                        firstPersonWeaponPlayer = new AnimationPlayer(FirstPersonSkinning);
                    else
                        firstPersonWeaponPlayer.SetSkinningData(FirstPersonSkinning);

                    ActivePlayer = firstPersonWeaponPlayer;
                }
                else
                {
                    if (!Models.Animations[(int)motionState].ThirdPersonWeapons.ContainsKey((int)AttachPoint))
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474022306) + motionState + ResourceStrings.ResolveString(474022269) + AttachPoint);

                    if (GameState.Session.Mode == GameMode.Race && AttachPoint == FireMode.Grenade)
                        FirstPersonSkinning = (SkinningData)Models.Animations[(int)motionState].ThirdPersonWeapons[1].Tag;
                    else
                        FirstPersonSkinning = (SkinningData)Models.Animations[(int)motionState].ThirdPersonWeapons[(int)AttachPoint].Tag;

                    if (thirdPersonWeaponPlayer == null)
                        thirdPersonWeaponPlayer = new AnimationPlayer(FirstPersonSkinning);
                    else
                        thirdPersonWeaponPlayer.SetSkinningData(FirstPersonSkinning);

                    ActivePlayer = thirdPersonWeaponPlayer;
                }

                AnimationClip weaponClip = null;
                foreach (var clip in FirstPersonSkinning.AnimationClips)
                {
                    weaponClip = clip.Value;
                    break;
                }

                ActivePlayer.StartClip(weaponClip, direction, Models.Animations[(int)motionState].LoopMode);
                ActivePlayer.Update(TimeSpan.Zero, false, Matrix.Identity, null);
            }

            ResetHitFlags();
        }

        /// <summary>
        /// Gives the owner the current animation's hitboxes, updates its bounds, and sets
        /// DamageMultiplier to 2 on every hitbox in that collection.
        /// </summary>
        internal virtual void ResetHitFlags()
        {
            Owner.Primitives = Models.Animations[(int)motionState].Hitboxes;
            Owner.UpdateBounds();
            foreach (Hitbox hitbox in Owner.Primitives)
                hitbox.DamageMultiplier = 2f;
        }

        internal void RestartBaseClip()
        {
            if (BasePlayer != null)
                BasePlayer.StartClip(baseClip, Direction.Forward, Loop.PlayOnce);
        }

        /// <summary>
        /// Starts the base clip backward only if it is not already running backward, so repeated
        /// calls do not restart it.
        /// </summary>
        internal void PlayDirectionalClip()
        {
            if (BasePlayer != null)
            {
                if (BasePlayer.Direction != Direction.Backward)
                {
                    BasePlayer.StartClip(baseClip, Direction.Backward, Loop.PlayOnce);
                }
            }
        }

        /// <summary>
        /// Forward always counts as finished. Backward reports the player's IsFinished, and any
        /// other direction gives false. Needs BasePlayer from Load2.
        /// </summary>
        internal bool IsAnimationFinished()
        {
            if (BasePlayer.Direction == Direction.Forward)
                return true;
            if (BasePlayer.Direction != Direction.Backward)
                return false;
            return BasePlayer.IsFinished;
        }

        /// <summary>
        /// Reads the pitched body transforms from the last UpdateAnimations. An unknown tag gives
        /// Vector3.Zero.
        /// </summary>
        internal Vector3 GetBoneTranslation(string tag)
        {
            int boneIndex;
            if (ThirdPersonSkinning.BoneIndices.TryGetValue(tag, out boneIndex))
                return BoneTransforms[boneIndex].Translation;
            return Vector3.Zero;
        }

        /// <summary>
        /// Same source as GetBoneTranslation. An unknown tag gives Matrix.Identity.
        /// </summary>
        internal Matrix GetBoneMatrix(string tag)
        {
            int boneIndex;
            if (ThirdPersonSkinning.BoneIndices.TryGetValue(tag, out boneIndex))
                return BoneTransforms[boneIndex];
            return Matrix.Identity;
        }

        /// <summary>
        /// Keys are integer weapon kind values; unlisted kinds keep a zero offset. GripOffsets[4]
        /// is left at its default zero.
        /// </summary>
        private void InitializeOffsets()
        {
            AttachOffsets[1] = new Vector3(0.3f, 0.15f, 0);
            AttachOffsets[0] = new Vector3(0, 0.1f, 0);
            AttachOffsets[8] = new Vector3(0.1f, 0, 0);
            AttachOffsets[10] = new Vector3(0.1f, 0, 0);
            AttachOffsets[25] = new Vector3(0.05f, 0, 0);
            AttachOffsets[6] = new Vector3(0.3f, 0.1f, 0);
            AttachOffsets[3] = new Vector3(0.1f, 0, 0);
            AttachOffsets[2] = new Vector3(0.1f, 0, 0);
            AttachOffsets[5] = new Vector3(0.3f, 0.1f, 0);
            AttachOffsets[7] = new Vector3(0.3f, 0.1f, 0);
            AttachOffsets[4] = new Vector3(0.1f, 0, 0);
            AttachOffsets[9] = new Vector3(0.1f, 0, 0);
            AttachOffsets[43] = new Vector3(0.3f, 0.15f, 0);
            AttachOffsets[44] = new Vector3(0.3f, 0.05f, 0);

            GripOffsets[0] = new Vector3(0.1f, 0.1f, 0);
            GripOffsets[1] = Vector3.Zero;
            GripOffsets[2] = Vector3.Zero;
            GripOffsets[3] = Vector3.Zero;
        }

        internal virtual void UpdateWorldMatrix()
        {
            // Yaw before translation, so the owner turns in place and is then moved to its
            // position.
            WorldMatrix = Matrix.CreateRotationY(Owner.Yaw) * Matrix.CreateTranslation(Owner.Position);
        }

        /// <summary>
        /// True only for the four death animations listed.
        /// </summary>
        internal static bool IsDeathState(Animation s)
        {
            return
            s == Animation.Death01 ||
            s == Animation.Death02 ||
            s == Animation.DeathBodyShot ||
            s == Animation.DeathHeadShot
            ;
        }
    }
