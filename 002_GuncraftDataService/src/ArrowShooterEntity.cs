/*
 * A unit with one point of life that acts about once a second from its position. If the block
 * there is not XYZ_GSCans, it sets its remaining life to zero. Otherwise it fires one arrow in
 * each of four horizontal directions through the local player's weapons. All timing runs in
 * UpdateSpatialIndex, while OnUpdate and TransferParticle are overridden to do nothing.
 */
using System.Collections.Generic;

using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;

using WeldaVo.GunCraft.SkinnedAnimation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class ArrowShooterEntity : Unit
{
	/// <summary>
	/// Starts at zero, so the first UpdateSpatialIndex after creation checks the block right away.
	/// </summary>
	float shotCooldown;

	internal ArrowShooterEntity(byte type, short id, bool remote = false
	) : base(type, id, remote, CreatureKind.XYZ_ArrowShooter) {
		this.SetBehaviour(new CooldownResetter(this));
		this.InitialLife = 1;
		this.RemainingLife = 1;
		this.AddSlot(ResourceStrings.ResolveString(474067746), Loop.XYZ_Once);
	}

	/// <summary>
	/// Supplies no position list.
	/// </summary>
	protected internal override List<Vector3> GetPositions() {
		return null;
	}

	protected internal override void UpdateSpatialIndex(GameTime gameTime) {
		base.UpdateSpatialIndex(gameTime);

		// Counts down in seconds of game time. At 60 frames per second it drops by about 0.0167
		// each frame, so it takes about 60 frames to fall from 1 to zero.
		this.shotCooldown = this.shotCooldown - (float)gameTime.ElapsedGameTime.TotalSeconds;
		if (this.shotCooldown <= 0) {
			BlockType blockType = WorldManager.GetBlockAt(this.Position).Type;
			// The block check runs only when the cooldown has expired, not every frame.
			if (blockType != BlockType.XYZ_GSCans) {
				this.RemainingLife = 0;
			} else {
				// Each shot starts one unit from the unit's position in its direction. The four
				// calls differ only in that direction: forward, backward, left and right.
				GameContext.Session.GetLocalPlayer().GetWeapons().FireShots(this.Position + Vector3.Forward, Vector3.Forward, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow], false, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow].Stats.GetScaledSize(), 0f, (float)Lidgren.Network.NetTime.Now, 0, null);
				GameContext.Session.GetLocalPlayer().GetWeapons().FireShots(this.Position + Vector3.Backward, Vector3.Backward, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow], false, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow].Stats.GetScaledSize(), 0f, (float)Lidgren.Network.NetTime.Now, 0, null);
				GameContext.Session.GetLocalPlayer().GetWeapons().FireShots(this.Position + Vector3.Left, Vector3.Left, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow], false, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow].Stats.GetScaledSize(), 0f, (float)Lidgren.Network.NetTime.Now, 0, null);
				GameContext.Session.GetLocalPlayer().GetWeapons().FireShots(this.Position + Vector3.Right, Vector3.Right, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow], false, GameState2.WeaponDefinitions[WeaponKind.XYZ_Arrow].Stats.GetScaledSize(), 0f, (float)Lidgren.Network.NetTime.Now, 0, null);

				// The cooldown is reset to 1 rather than having 1 added, so any overshoot below
				// zero is dropped and volleys come at most once a second.
				this.shotCooldown = 1;
			}
		}
	}

	internal override void TransferParticle(SceneObject source, int amount, Hitbox hitbox, bool flag, ItemDefinition item
	) {
	}

	internal override void OnUpdate(GameTime gameTime) {
	}
}
