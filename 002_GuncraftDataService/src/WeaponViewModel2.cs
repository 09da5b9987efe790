/*
 * Animates and draws one player's weapon and the item models attached to its bones, every frame.
 * UpdateAnimations advances three animation players. BasePlayer gets raw elapsed time;
 * ThirdPersonPlayer and ActivePlayer get that time scaled by the session AnimationSpeed. In third
 * person it also bends bones for pitch and mounted yaw, then rebuilds the world matrix, picks the
 * diffuse and override textures, and returns short one-shot animations to idle. Draw reads the
 * transforms those players last computed and sets shared effect parameters, then issues one
 * indexed draw per mesh. ComputeBoneMatrix places a bone-attached item in world space, around the
 * character in third person or around the camera in first person.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.GunCraft.SkinnedAnimation;

internal sealed class WeaponViewModel2 : WeaponModel
{
	/// <summary>
	/// The character whose team, pose, vehicle and class drive every update and draw here; it is
	/// the same object handed to the base constructor.
	/// </summary>
	private readonly PlayerCharacter mCharacter;

	/// <summary>
	/// Set true at the end of every UpdateAnimations call that gets past the spectator check;
	/// nothing in this class sets it back to false.
	/// </summary>
	internal bool hasUpdated;

	/// <summary>
	/// One pose tweak per item-model slot, indexed by the same i that Draw uses for
	/// Models.itemModels. Rotation is in degrees and is applied X, then Y, then Z; Position is a
	/// translation and Scale is uniform. Draw indexes this array with the item index, so itemModels
	/// must hold at most 10 entries.
	/// </summary>
	private readonly ModelPose[] mPerBoneModifiers = new ModelPose[10];

	internal WeaponViewModel2(ModelLibrary pModels, PlayerCharacter pCharacter)
		: base(pModels, pCharacter)
	{
		mCharacter = pCharacter;

		// Give every slot an instance before the per-slot values below are written into it.
		for (int i = 0; i < mPerBoneModifiers.Length; ++i)
		{
			mPerBoneModifiers[i] = new ModelPose();
		}

		// Slots are tuned out of order, but all ten are set. Slots 3 and 5 are shrunk again in
		// first person, so here 0.875 becomes 0.875 / 1.25 = 0.7.
		mPerBoneModifiers[0].Rotation = new Vector3(90.0f, 90.0f, 0.0f);
		mPerBoneModifiers[0].Position = new Vector3(0.0f, 0.001f, 0.0f);
		mPerBoneModifiers[0].Scale = 1.125f;

		mPerBoneModifiers[1].Rotation = new Vector3(0.0f, 270.0f, 0.0f);
		mPerBoneModifiers[1].Position = new Vector3(0.0f, 0.0025f, 0.0f);
		mPerBoneModifiers[1].Scale = 1.225f;

		mPerBoneModifiers[7].Rotation = new Vector3(270.0f, 0.0f, 270.0f);
		mPerBoneModifiers[7].Position = new Vector3(0.0f, 0.0f, 0.0f);
		mPerBoneModifiers[7].Scale = 1.05f;

		mPerBoneModifiers[9].Rotation = new Vector3(270.0f, 0.0f, 270.0f);
		mPerBoneModifiers[9].Position = new Vector3(0.0f, 0.0f, 0.0f);
		mPerBoneModifiers[9].Scale = 1.05f;

		mPerBoneModifiers[3].Rotation = new Vector3(0.0f, 180.0f, 270.0f);
		mPerBoneModifiers[3].Position = new Vector3(-0.0125f, 0.0f, 0.0f);
		mPerBoneModifiers[3].Scale = 0.875f;

		mPerBoneModifiers[5].Rotation = new Vector3(270.0f, 0.0f, 90.0f);
		mPerBoneModifiers[5].Position = new Vector3(-0.0125f, -0.05f, 0.0f);
		mPerBoneModifiers[5].Scale = 0.875f;

		mPerBoneModifiers[2].Rotation = new Vector3(0.0f, 180.0f, 270.0f);
		mPerBoneModifiers[2].Position = new Vector3(-0.055f, 0.0f, 0.0f);
		mPerBoneModifiers[2].Scale = 1.0f;

		mPerBoneModifiers[4].Rotation = new Vector3(90.0f, 0.0f, 90.0f);
		mPerBoneModifiers[4].Position = new Vector3(0.055f, 0.0f, 0.0f);
		mPerBoneModifiers[4].Scale = 1.0f;

		mPerBoneModifiers[6].Rotation = new Vector3(90.0f, 180.0f, 90.0f);
		mPerBoneModifiers[6].Position = new Vector3(0.0f, 0.0f, 0.0f);
		mPerBoneModifiers[6].Scale = 1.05f;

		mPerBoneModifiers[8].Rotation = new Vector3(90.0f, 0.0f, 90.0f);
		mPerBoneModifiers[8].Position = new Vector3(0.0f, 0.0f, 0.0f);
		mPerBoneModifiers[8].Scale = 1.05f;
	}

	/// <summary>
	/// Animations that return to idle by themselves, mapped to the number of seconds of
	/// ActivePlayer.CurrentTime after which that happens. For example, Die switches to XYZ_Idle
	/// once more than 0.5 s has played. The dictionary is static and shared by all instances.
	/// </summary>
	private static Dictionary<Animation, float> AnimationsToIdle = new Dictionary<Animation, float>
		{
			{ Animation.SpawnPose, 0.50f },
			{ Animation.Die, 0.50f },
			{ Animation.Death, 0.50f },
			{ Animation.Laugh01, 0.50f }
		};

	internal override Animation GetMotionState()
	{
		return base.GetMotionState();
	}

	internal override void SetMotionState(Animation pNewType)
	{
		// Clears the character's ChangeNextState only on a real change, so setting the same
		// animation every frame leaves it alone. The comparison has to run before the base call
		// records the new state.
		if (pNewType != GetMotionState())
			mCharacter.ChangeNextState = 0;

		base.SetMotionState(pNewType);
	}

	internal override void UpdateAnimations(GameTime pGameTime)
	{
		// Spectators skip everything below, including the texture choice, the idle timeout and
		// hasUpdated.
		if (mCharacter.Team == Team.XYZ_Spectator)
			return;

		TimeSpan lTimeSpan = pGameTime.ElapsedGameTime;
		// Scaled step for the third-person and active players; a 16 ms frame at AnimationSpeed 1.5
		// gives 24 ms. BasePlayer below advances by the unscaled time.
		TimeSpan lIdleTimeSpan = TimeSpan.FromSeconds(lTimeSpan.TotalSeconds * GameState.Session.AnimationSpeed);

		// Update Animations
		BasePlayer.Update(pGameTime.ElapsedGameTime, true, Matrix.Identity, ResourceStrings.ResolveString(474053239));
		ThirdPersonPlayer.Update(lIdleTimeSpan, true, Matrix.Identity, ResourceStrings.ResolveString(474053243));

		if (GetViewMode() == CameraMode.XYZ_ThirdPerson)
		{
			// Copies the sampled third-person bones into BoneTransforms, so the bones can be
			// edited before the world and skin transforms are rebuilt from that array.
			ThirdPersonPlayer.GetBoneTransforms().CopyTo(BoneTransforms, 0);

			if (!ThirdPersonSkinning.BoneIndices.ContainsKey(ResourceStrings.ResolveString(474053134)))
				GameState2.Log.Error(ResourceStrings.ResolveString(474053150));

			int lBoneIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474053134)];
			ref Matrix lControlledBone = ref BoneTransforms[lBoneIndex];
			// Writes through the ref into BoneTransforms, prepending a Z rotation by ClampPitch of
			// the negated mCharacter.Scale to the controlled bone.
			lControlledBone = Matrix.CreateRotationZ(ClampPitch(-mCharacter.Scale)) * BoneTransforms[lBoneIndex];

			// Only the driver of a WeaponMount gets this yaw correction; passengers and other
			// vehicles keep just the pitch edit.
			if (mCharacter.Vehicle is WeaponMount)
			{
				if (mCharacter.Vehicle.GetDriver() == mCharacter)
				{
					if (!ThirdPersonSkinning.BoneIndices.ContainsKey(ResourceStrings.ResolveString(474067729)))
						GameState2.Log.Error(ResourceStrings.ResolveString(474023362));

					int lRevertBoneIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474067729)];
					ref Matrix lRevertControlledBone = ref BoneTransforms[lRevertBoneIndex];
					// The second bone turns about X by vehicle yaw + π − character yaw. For
					// vehicle yaw 0 and character yaw π/2 that is π/2.
					lRevertControlledBone = Matrix.CreateRotationX(mCharacter.Vehicle.Yaw + (float)Math.PI - mCharacter.Yaw) * BoneTransforms[lRevertBoneIndex];

					// The first bone gets the opposite angle (π/2 − π = −π/2 in the same example),
					// composed onto its already pitch-adjusted matrix, so the two edits cancel
					// along the chain.
					lControlledBone = Matrix.CreateRotationX(mCharacter.Yaw - (mCharacter.Vehicle.Yaw + (float)Math.PI)) * BoneTransforms[lBoneIndex];
				}
			}

			// Rebuilds the world transforms and then the skin transforms from the edited array, so
			// Draw and ComputeBoneMatrix see the bent pose.
			ThirdPersonPlayer.UpdateWorldTransforms(Matrix.Identity, BoneTransforms);
			ThirdPersonPlayer.UpdateSkinTransforms();
		}

		// ActivePlayer only advances while the current animation shows the weapon. Its CurrentTime
		// is what the idle timeout below reads.
		if (!Models.Animations[(int)GetMotionState()].HidesWeapon)
			ActivePlayer.Update(lIdleTimeSpan, true, Matrix.Identity, ResourceStrings.ResolveString(474023415));

		UpdateWorldMatrix();

		hasUpdated = true;

		TextureAsset lPackage;

		// Each team has its own flag, id and rank: Blue uses IsFinished, Score and Tier; Red uses
		// HasSeed, ElapsedTicks and SecondaryRank; Solo uses IsPaused, Seed and Rank. A team
		// branch is taken only when its id is nonzero while its flag is set, or its rank is not
		// Max while the flag is clear.
		if (mCharacter.Team == Team.XYZ_Blue
			&& (GameState.Session.IsFinished ? GameState.Session.Score != 0 : GameState.Session.Tier != AcquisitionMethod.Max))
		{
			// Inside a team branch, a cosmetic package found by id wins, then the rank's block
			// texture, then slot 0. A set flag with an unknown id and a Max rank ends at slot 0.
			if (GameState.Session.IsFinished && (lPackage = GameState2.CosmeticPackages.Find(GameState.Session.Score)) != null)
			{
				DiffuseTexture = lPackage.Texture;
			}
			else if (GameState.Session.Tier != AcquisitionMethod.Max)
			{
				// The rank's enum value, cast to byte, indexes BlockTextures directly, so every
				// value except Max must fall inside that array.
				DiffuseTexture = PlayerCharacter.BlockTextures[(byte)GameState.Session.Tier];
			}
			else
			{
				DiffuseTexture = PlayerCharacter.BlockTextures[0];
			}
		}
		else if (mCharacter.Team == Team.XYZ_Red
			&& (GameState.Session.HasSeed ? GameState.Session.ElapsedTicks != 0 : GameState.Session.SecondaryRank != AcquisitionMethod.Max))
		{
			if (GameState.Session.HasSeed && (lPackage = GameState2.CosmeticPackages.Find(GameState.Session.ElapsedTicks)) != null)
			{
				DiffuseTexture = lPackage.Texture;
			}
			else if (GameState.Session.SecondaryRank != AcquisitionMethod.Max)
			{
				DiffuseTexture = PlayerCharacter.BlockTextures[(byte)GameState.Session.SecondaryRank];
			}
			else
			{
				DiffuseTexture = PlayerCharacter.BlockTextures[0];
			}
		}
		else if (mCharacter.Team == Team.XYZ_Solo
			&& (GameState.Session.IsPaused ? GameState.Session.Seed != 0 : GameState.Session.Rank != AcquisitionMethod.Max))
		{
			if (GameState.Session.IsPaused && (lPackage = GameState2.CosmeticPackages.Find(GameState.Session.Seed)) != null)
			{
				DiffuseTexture = lPackage.Texture;
			}
			else if (GameState.Session.Rank != AcquisitionMethod.Max)
			{
				DiffuseTexture = PlayerCharacter.BlockTextures[(byte)GameState.Session.Rank];
			}
			else
			{
				DiffuseTexture = PlayerCharacter.BlockTextures[0];
			}
		}
		else if (mCharacter.CurrentClass.HasCustomSkin)
		{
			// A class with a custom skin falls back to slot 0 when its package id is not found.
			lPackage = GameState2.CosmeticPackages.Find(mCharacter.CurrentClass.CustomSkinId);
			if (lPackage != null)
			{
				DiffuseTexture = lPackage.Texture;
			}
			else
			{
				DiffuseTexture = PlayerCharacter.BlockTextures[0];
			}
		}
		else if (mCharacter != GameContext.Session.GetLocalPlayer() || GameSession.IsPreorderOwner || mCharacter.CurrentClass.Skin != AcquisitionMethod.CraftyTron)
		{
			DiffuseTexture = PlayerCharacter.BlockTextures[(byte)mCharacter.CurrentClass.Skin];
		}
		else
		{
			DiffuseTexture = PlayerCharacter.BlockTextures[0];
		}

		// OverrideTexture is set only for an assault rifle with the CraftyTron skin, under the
		// same ownership test as above. Every other case clears it, so an override never carries
		// over from a previous weapon or skin.
		if (GetWeaponType() == WeaponKind.XYZ_AssaultRifle)
		{
			if (mCharacter.CurrentClass.Skin == AcquisitionMethod.CraftyTron && (mCharacter != GameContext.Session.GetLocalPlayer() || GameSession.IsPreorderOwner))
			{
				OverrideTexture = PlayerCharacter.HudTexture;
			}
			else
			{
				OverrideTexture = null;
			}
		}
		else
		{
			OverrideTexture = null;
		}

		if (AnimationsToIdle.ContainsKey(GetMotionState()))
		{
			// Once a one-shot animation has played past its limit, the character goes back to idle
			// and its Fire and Reload flags are cleared with it.
			if (ActivePlayer.CurrentTime.TotalSeconds > AnimationsToIdle[GetMotionState()])
			{
				SetMotionState(Animation.XYZ_Idle);
				mCharacter.Fire = false;
				mCharacter.Reload = false;
			}
		}
	}

	/// <summary>
	/// Draws the character's weapon in one of two ways. If DrawsBodyParts is set, it draws each
	/// item model at its bone and then the skinned weapon; otherwise it passes visibility flags to
	/// DrawWeapon. In third person it may also draw the primary model. All draws go through
	/// SharedEffect, whose parameters are set before each pass Apply.
	/// </summary>
	internal void Draw(GameTime pGameTime, Color pColor, Vector4 pHackColor)
	{
		// Day lighting goes onto the shared effect once, before any per-mesh parameters are set.
		GameSession.ApplyDayLighting(SharedEffect);

		if (mCharacter.DrawsBodyParts)
		{
			for (int i = 0; i < Models.itemModels.Length; i++)
			{
				// In third person no slot is skipped. In any other view only slots 3 and 5 are
				// drawn, and none at all while zoomed.
				if ((mCharacter.GetWeapons().IsZoomed || (i != 5 && i != 3)) && GetViewMode() != CameraMode.XYZ_ThirdPerson)
					continue;

				if (Models.itemModels[i] == null)
					continue;

				String BoneName = ResourceStrings.ResolveString(474067729);

				// Declared per item, so the casting flag set by the switch holds for every mesh of
				// that item and resets for the next one.
				Boolean CurrentCasting = false;

				foreach (ModelMesh lModelMesh in Models.itemModels[i].Meshes)
				{
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(GetViewMode() == CameraMode.XYZ_ThirdPerson
																		? ThirdPersonPlayer.GetSkinTransforms()
																		: ActivePlayer.GetSkinTransforms());

					// Maps each slot to its bone. Slots 2–5 also set CurrentCasting, which makes
					// the lookup below use the first-person player and skinning even in third
					// person.
					switch (i)
					{
						case 0:
						{
							BoneName = ResourceStrings.ResolveString(474053134);
							break;
						}

						case 1:
						{
							BoneName = ResourceStrings.ResolveString(474067729);
							break;
						}

						case 2:
						{
							BoneName = ResourceStrings.ResolveString(474023418);
							CurrentCasting = true;
							break;
						}

						case 3:
						{
							BoneName = ResourceStrings.ResolveString(474023318);
							CurrentCasting = true;
							break;
						}

						case 4:
						{
							BoneName = ResourceStrings.ResolveString(474023342);
							CurrentCasting = true;
							break;
						}

						case 5:
						{
							BoneName = ResourceStrings.ResolveString(474070919);
							CurrentCasting = true;
							break;
						}

						case 6:
						{
							BoneName = ResourceStrings.ResolveString(474038455);
							break;
						}

						case 7:
						{
							BoneName = ResourceStrings.ResolveString(474023354);
							break;
						}

						case 8:
						{
							BoneName = ResourceStrings.ResolveString(474038336);
							break;
						}

						case 9:
						{
							BoneName = ResourceStrings.ResolveString(474023254);
							break;
						}
					}

					Matrix[] lWorldTransforms;
					Int32 IndexOfBone;

					// Every slot looks its bone up in the chosen BoneIndices, so that name must be
					// present there even for slots whose lBone goes unused further down.
					if (GetViewMode() == CameraMode.XYZ_ThirdPerson && !CurrentCasting)
					{
						lWorldTransforms = ThirdPersonPlayer.GetWorldTransforms();
						IndexOfBone = ThirdPersonSkinning.BoneIndices[BoneName];
					}
					else
					{
						lWorldTransforms = ActivePlayer.GetWorldTransforms();
						IndexOfBone = FirstPersonSkinning.BoneIndices[BoneName];
					}

					// XNA multiplies row vectors, so the X rotation is applied first, then Y, then
					// Z.
					var lYPR_Matrix = Matrix.CreateRotationX(MathHelper.ToRadians(mPerBoneModifiers[i].Rotation.X))
											* Matrix.CreateRotationY(MathHelper.ToRadians(mPerBoneModifiers[i].Rotation.Y))
											* Matrix.CreateRotationZ(MathHelper.ToRadians(mPerBoneModifiers[i].Rotation.Z));

					// The slot's Position offset comes after the bone transform, so it moves the
					// item along the model's axes rather than the bone's.
					var lBone = lWorldTransforms[IndexOfBone] * Matrix.CreateTranslation(mPerBoneModifiers[i].Position);

					Matrix lScale = Matrix.CreateScale(mPerBoneModifiers[i].Scale);

					SharedEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(Unit.Textures[20]);

					SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(mCharacter.GetNameColor().ToVector4());
					// The tint is pColor multiplied by gray component-wise, so white becomes about
					// 0.5 in each channel.
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(pColor.ToVector3() * Color.Gray.ToVector3());
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(Vector4.One);

					Matrix lWorldMatrix;

					// Slots 0, 2, 3, 4 and 5 are placed by ComputeBoneMatrix, which already
					// includes the character or camera placement, so WorldMatrix is not multiplied
					// in. Their bones come from third-person skinning while the animation hides
					// the weapon.
					if (i == 5 || i == 4 || i == 3 || i == 2 || i == 0)
					{
						Matrix lBoneMatrix;

						if (Models.Animations[(int)GetMotionState()].HidesWeapon)
						{
							lBoneMatrix = ComputeBoneMatrix(ThirdPersonSkinning, ThirdPersonPlayer, BoneName);
						}
						else
						{
							lBoneMatrix = ComputeBoneMatrix(FirstPersonSkinning, ActivePlayer, BoneName);
						}

						if (GetViewMode() == CameraMode.XYZ_FirstPerson)
						{
							if (i == 5 || i == 3)
								lScale = Matrix.CreateScale(mPerBoneModifiers[i].Scale / 1.25f);
						}

						lWorldMatrix = (lScale * lYPR_Matrix) * lBoneMatrix;
					}
					else
					{
						// The other slots ride their sampled bone and then the character's world
						// matrix from UpdateWorldMatrix.
						lWorldMatrix = (lScale * lYPR_Matrix) * lBone * WorldMatrix;
					}

					SharedEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(lWorldMatrix);
					// The inverse transpose keeps normals correct under the non-uniform result of
					// the slot scale and rotation.
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(lWorldMatrix)));
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(lWorldMatrix * GameContext.Session.Camera.GetView() * GameContext.Session.Camera.GetProjection());
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(GameContext.Session.Camera.GetPosition());

					// Pass 0 is applied after every parameter is set, so this draw uses them.
					SharedEffect.CurrentTechnique.Passes[0].Apply();

					// Only the first mesh part of each mesh is drawn, with its whole vertex buffer
					// and primitive count.
					GameContext.GetDevice().SetVertexBuffer(lModelMesh.MeshParts[0].VertexBuffer);
					GameContext.GetDevice().Indices = lModelMesh.MeshParts[0].IndexBuffer;
					GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, lModelMesh.MeshParts[0].VertexBuffer.VertexCount, 0, lModelMesh.MeshParts[0].PrimitiveCount);
				}
			}

			// True when the animation shows the weapon, it is not zoomed (or the view is third
			// person), and in first person the character is either on foot or in a vehicle that
			// allows the weapon.
			bool lFirstPersonWeapon = !Models.Animations[(int)GetMotionState()].HidesWeapon
				&& (!mCharacter.GetWeapons().IsZoomed || GetViewMode() == CameraMode.XYZ_ThirdPerson)
				&& (GetViewMode() != CameraMode.XYZ_FirstPerson || mCharacter.Vehicle == null || mCharacter.CanShowWeaponInVehicle());

			if (lFirstPersonWeapon)
			{
				// Even then the weapon stays hidden for a zoomed local player without
				// ForceWeaponVisible, during either grenade throw, in a vehicle that forbids it,
				// or while holding an objective.
				bool lHidden = (mCharacter == GameContext.Session.GetLocalPlayer() && mCharacter.GetWeapons().IsZoomed && !mCharacter.ForceWeaponVisible)
					|| (GetMotionState() == Animation.XYZ_GrenadeThrow || GetMotionState() == Animation.XYZ_CrouchGrenadeThrow)
					|| (mCharacter.Vehicle != null && !mCharacter.CanShowWeaponInVehicle())
					|| mCharacter.Objective != null;

				if (!lHidden)
					DrawSkinnedMesh(FirstPersonSkinning, ActivePlayer, pColor, pHackColor);
			}
			else if (GetViewMode() == CameraMode.XYZ_ThirdPerson && (mCharacter.Vehicle == null || mCharacter.CanShowWeaponInVehicle()) && mCharacter.Objective == null)
			{
				DrawSkinnedMesh(ThirdPersonSkinning, ThirdPersonPlayer, pColor, pHackColor);
			}
		}
		else
		{
			bool lShowWeapon;

			if (!Models.Animations[(int)GetMotionState()].HidesWeapon && (!mCharacter.GetWeapons().IsZoomed || GetViewMode() == CameraMode.XYZ_ThirdPerson))
			{
				lShowWeapon = GetViewMode() != CameraMode.XYZ_FirstPerson || mCharacter.Vehicle == null || mCharacter.CanShowWeaponInVehicle();
			}
			else
			{
				lShowWeapon = false;
			}

			// Unlike the weapon flag, ForceWeaponVisible lets the hands show while zoomed, and the
			// animation's HidesWeapon does not hide them.
			bool lShowHands = (GetViewMode() == CameraMode.XYZ_ThirdPerson || !mCharacter.GetWeapons().IsZoomed || mCharacter.ForceWeaponVisible)
				&& (GetMotionState() != Animation.XYZ_GrenadeThrow && GetMotionState() != Animation.XYZ_CrouchGrenadeThrow)
				&& (mCharacter.Vehicle == null || mCharacter.CanShowWeaponInVehicle())
				&& mCharacter.Objective == null;

			DrawWeapon(pGameTime, pColor, pHackColor, lShowWeapon, lShowHands);

			// Draws the aux model at a third-person bone with a fixed 90° X and 270° Y turn, unit
			// scale and no offset.
			if (mCharacter.ShowsAuxModel && GetViewMode() == CameraMode.XYZ_ThirdPerson)
			{
				foreach (ModelMesh lModelMesh_ in Models.auxModel.Meshes)
				{
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(ThirdPersonPlayer.GetSkinTransforms());

					Matrix[] lWorldTransforms = ThirdPersonPlayer.GetWorldTransforms();
					int lBoneIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474067729)];

					var lRotation = Matrix.CreateRotationX(MathHelper.ToRadians(90.0f)) * Matrix.CreateRotationY(MathHelper.ToRadians(270.0f)) * Matrix.CreateRotationZ(MathHelper.ToRadians(0.0f));
					var lBone = lWorldTransforms[lBoneIndex] * Matrix.CreateTranslation(new Vector3(0, 0, 0));
					var lScale = Matrix.CreateScale(1.0f);

					// The texture comes from the mesh's own effect, which must be a SkinnedEffect
					// or the cast throws.
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(((SkinnedEffect)lModelMesh_.Effects[0]).Texture);

					// The Solo team is drawn with a white name color instead of the character's
					// own.
					if (mCharacter.Team == Team.XYZ_Solo)
					{
						SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(Vector4.One);
					}
					else
					{
						SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(mCharacter.GetNameColor().ToVector4());
					}

					SharedEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(pColor.ToVector3() * Color.Gray.ToVector3());
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(Vector4.One);

					var lWorldMatrix = lScale * lRotation * lBone * WorldMatrix;

					SharedEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(lWorldMatrix);
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(lWorldMatrix)));
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(lWorldMatrix * GameContext.Session.Camera.GetView() * GameContext.Session.Camera.GetProjection());
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(GameContext.Session.Camera.GetPosition());

					SharedEffect.CurrentTechnique.Passes[0].Apply();

					GameContext.GetDevice().SetVertexBuffer(lModelMesh_.MeshParts[0].VertexBuffer);
					GameContext.GetDevice().Indices = lModelMesh_.MeshParts[0].IndexBuffer;
					GameContext.GetDevice().DrawIndexedPrimitives(
														PrimitiveType.TriangleList,
														0,
														0,
														lModelMesh_.MeshParts[0].VertexBuffer.VertexCount,
														0,
														lModelMesh_.MeshParts[0].PrimitiveCount);
				}
			}
		}

		if (GetViewMode() == CameraMode.XYZ_ThirdPerson)
		{
			// The primary model is also drawn during a weapon switch, or while BasePlayer runs
			// backward and has not finished. It uses BasePlayer's bones, ViewOffset times
			// WorldMatrix, and a white name color.
			if (mCharacter.IsSwitchingWeapon() || BasePlayer.Direction == WeldaVo.GunCraft.SkinnedAnimation.Direction.Backward && !BasePlayer.IsFinished)
			{
				Matrix lWorldMatrix = ViewOffset * WorldMatrix;
				Matrix[] lSkinTransforms = BasePlayer.GetSkinTransforms();

				foreach (ModelMesh lModelMesh_ in Models.primaryModel.Meshes)
				{
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(lSkinTransforms);
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(lWorldMatrix);
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(Matrix.Transpose(Matrix.Invert(lWorldMatrix)));
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(lWorldMatrix * GameContext.Session.Camera.GetView() * GameContext.Session.Camera.GetProjection());
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(GameContext.Session.Camera.GetPosition());
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(pColor.ToVector3() * Color.Gray.ToVector3());
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(Vector4.One);
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(Vector4.One);
					SharedEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(((SkinnedEffect)lModelMesh_.Effects[0]).Texture);

					SharedEffect.CurrentTechnique.Passes[0].Apply();

					GameContext.GetDevice().SetVertexBuffer(lModelMesh_.MeshParts[0].VertexBuffer);
					GameContext.GetDevice().Indices = lModelMesh_.MeshParts[0].IndexBuffer;
					GameContext.GetDevice().DrawIndexedPrimitives(
														PrimitiveType.TriangleList,
														0,
														0,
														lModelMesh_.MeshParts[0].VertexBuffer.VertexCount,
														0,
														lModelMesh_.MeshParts[0].PrimitiveCount);
				}
			}
		}
	}

	/// <summary>
	/// Returns the world matrix for an item pinned to pBoneName in pAP's pose. The bone is first
	/// turned 90° about X and then 90° about Y.
	/// </summary>
	internal Matrix ComputeBoneMatrix(SkinningData pSD, AnimationPlayer pAP, String pBoneName)
	{
		var lIndexOfBone = pSD.BoneIndices[pBoneName];

		var lWorldTransforms = pAP.GetWorldTransforms();
		var lPerBoneWorldTransforms = Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateRotationY(MathHelper.PiOver2) * lWorldTransforms[lIndexOfBone];

		if (GetViewMode() == CameraMode.XYZ_ThirdPerson)
		{
			if (!Models.Animations[(int)GetMotionState()].HidesWeapon)
			{
				var lBoneIndex = ThirdPersonSkinning.BoneIndices[ResourceStrings.ResolveString(474053134)];
				// Sandwiching the Z rotation between the controlled bone's inverse and itself
				// turns it about that bone's own axes. This is the same pitch bend
				// UpdateAnimations gives the third-person bones.
				lPerBoneWorldTransforms = lPerBoneWorldTransforms
										 * Matrix.Invert(lWorldTransforms[lBoneIndex])
										 * Matrix.CreateRotationZ(ClampPitch(-mCharacter.Scale))
										 * lWorldTransforms[lBoneIndex];
			}

			// The third-person result is then turned by the character's yaw and moved to the
			// character's position.
			return (lPerBoneWorldTransforms * Matrix.CreateRotationY(mCharacter.Yaw)
						* Matrix.CreateTranslation(mCharacter.GetPosition()));
		}

		Vector3 lOffset;
		uint? lModelId = GetModelId();

		// The grip offset comes from the skin package when the model id has one (indexed by its
		// Profile.Sound as stored). With no weapon it is zero; otherwise it is the weapon type's
		// AttachOffsets entry.
		if (lModelId.HasValue && GameState2.SkinPackages.Find(lModelId.Value) != null)
		{
			lOffset = GripOffsets[(int)GameState2.SkinPackages.Find(lModelId.Value).Profile.Sound];
		}
		else if (GetWeaponType() == WeaponKind.None)
		{
			lOffset = Vector3.Zero;
		}
		else
		{
			lOffset = AttachOffsets[(int)GetWeaponType()];
		}

		// The anchor is the camera position shifted by the offset in X and Y only; Z stays at the
		// camera's.
		var lAnchor = new Vector3(GameContext.Session.Camera.GetPosition().X + lOffset.X,
								  GameContext.Session.Camera.GetPosition().Y + lOffset.Y,
								  GameContext.Session.Camera.GetPosition().Z);

		// The last two translations add up to the camera position. A bone point at anchor −
		// character position therefore lands exactly on the camera, and everything else swings
		// around it with the camera's pitch and then yaw.
		return (lPerBoneWorldTransforms
				* Matrix.CreateTranslation(-(lAnchor - mCharacter.GetPosition()))
				* Matrix.CreateRotationX(GameContext.Session.Camera.GetPitch())
				* Matrix.CreateRotationY(GameContext.Session.Camera.GetYaw())
				* Matrix.CreateTranslation(GameContext.Session.Camera.GetPosition() - mCharacter.GetPosition())
				* Matrix.CreateTranslation(mCharacter.GetPosition()));
	}

	internal override Matrix ComputeWorldMatrix(SkinningData pSD, AnimationPlayer pAP, bool pFlag)
	{
		Vector3 lPosition = mCharacter.GetPosition();
		// Passes the character's position to the four-argument ComputeBoneMatrix overload.
		return ComputeBoneMatrix(pSD, pAP, lPosition, pFlag);
	}

	protected internal override Matrix ComputeAttachMatrix(Vector3 pOffset)
	{
		// Builds the attach matrix from pOffset, using the character's position.
		return ComputeOffsetMatrix(pOffset, mCharacter.GetPosition());
	}

	internal override void ResetHitFlags()
	{
		// The hitboxes follow the current animation, and the bounds are recomputed after the
		// primitives are replaced.
		Owner.Primitives = Models.Animations[(int)GetMotionState()].Hitboxes;
		Owner.UpdateBounds();
	}

	internal override void UpdateWorldMatrix()
	{
		// Rolls by Alpha about Z before turning by Yaw about Y, then moves to the character's
		// position; swapping the two rotations would tilt about a yawed axis.
		WorldMatrix = Matrix.CreateRotationZ(mCharacter.Alpha) * Matrix.CreateRotationY(mCharacter.Yaw) * Matrix.CreateTranslation(mCharacter.GetPosition());
	}
}
