/*
 * Defines a boss unit that flies an elliptical orbit above the level. At fixed intervals it fires
 * one of two splitter weapons or spawns an aerial enemy. When it is killed, it pays the killer a
 * score that shrinks the longer it survived. The constructor sets its life from a multiplier,
 * applies a texture and builds a fixed set of body spheres. After that, UpdateSpatialIndex moves
 * the boss and runs its attacks each frame, but only on the owning client. GetPositions supplies
 * bone-derived points to the weapon firing calls, and TransferParticle awards the kill score once
 * when life reaches zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.GunCraft.SkinnedAnimation;



internal sealed class BossEnemy : Unit
{
    /// <summary>
    /// Semi-axes of the elliptical orbit, each two thirds of the level's full extent on that axis,
    /// so the path reaches a sixth of the extent past each side of the bounds.
    /// </summary>
    float radiusX;
    float radiusZ;
    /// <summary>
    /// Current orbit angle in radians; starts at a random value in [0, 2π) and grows on every
    /// owning-client update.
    /// </summary>
    float orbitAngle;

    /// <summary>
    /// Weapons fired by the boss. They are null until a player is known for them, either in the
    /// constructor or lazily on the first owning-client update.
    /// </summary>
    WeaponInstance splitterGun;
    WeaponInstance splitxGun;

    /// <summary>
    /// Seconds since the last attack; an attack happens when it reaches 5, and it is then reset to
    /// 0.
    /// </summary>
    float spawnTimer;
    /// <summary>
    /// Seconds of owning-client updates accumulated; lowers the kill score linearly until it
    /// reaches about zero near 300 seconds.
    /// </summary>
    float aliveTime;

    /// <summary>
    /// Bonus passed alongside the score to AddScore; set to 100 in the constructor.
    /// </summary>
    byte scoreBonus;

    /// <summary>
    /// Keeps the kill score from being paid more than once when further hits arrive after life
    /// reaches zero.
    /// </summary>
    bool scoreAwarded;

    /// <summary>
    /// Reused buffer returned by GetPositions; its contents are replaced on each call, so callers
    /// must not keep the list across calls.
    /// </summary>
    readonly List<Vector3> positions = new List<Vector3>(3);

    /// <summary>
    /// Life scales with strenghtMultiplierForBoss: with 1.5, both initial and remaining life become
    /// 4500. The strength byte is also used as a key into the session's players to pick the owner
    /// of the two weapons.
    /// </summary>
    internal BossEnemy(byte strength, short enemyNumberOnWave, float strenghtMultiplierForBoss, bool isSpawned = false)
        : base(strength, enemyNumberOnWave, isSpawned, CreatureKind.XYZ_BossAIEnemy)
    {
        this.IsFrozen = true;
        this.InitialLife = (int)(3000f * strenghtMultiplierForBoss);
        this.RemainingLife = (int)(3000f * strenghtMultiplierForBoss);

        BoundingBox levelBounds = WorldManager.WorldBounds;
        Vector3 totalBoxOffset = levelBounds.Max - levelBounds.Min;

        this.radiusX = 2 * totalBoxOffset.X / 3;
        this.radiusZ = 2 * totalBoxOffset.Z / 3;
        this.orbitAngle = RandomExtensions.NextFloat(SceneObject.RandomSource, 0.0f, (float)6.2831853071795862);

        this.SetBehaviour(new CooldownResetter(this));

        // When no player has this key, the weapons stay null and UpdateSpatialIndex later creates
        // them for the local player.
        if (GameContext.Session.Players.ContainsKey(strength))
        {
            this.splitterGun = new WeaponInstance(WeaponKind.XYZ_SmallItem_SplitterGun, GameContext.Session.Players[strength]);
            this.splitxGun = new WeaponInstance(WeaponKind.XYZ_SmallItem_SplitxGun, GameContext.Session.Players[strength]);
        }
        else
        {
            this.splitterGun = null;
            this.splitxGun = null;
        }

        this.AddSlot(ResourceStrings.ResolveString(474067483), Loop.XYZ_Loop);
        Texture2D gunTexture = GameContext.GetGame().Content.Load<Texture2D>(ResourceStrings.ResolveString(474070468));
        // The loaded texture replaces the texture of every effect on the model of the slot for the
        // current state. The cast assumes each effect is a SkinnedEffect and throws
        // InvalidCastException otherwise.
        if (gunTexture != null)
        {
            foreach (ModelMesh mesh in this.Slots[(int)this.GetState()].SourceModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    SkinnedEffect skinnedEffect = (SkinnedEffect)effect;
                    skinnedEffect.Texture = gunTexture;
                }
            }
        }

        this.scoreBonus = 100;

        //Body
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -22), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -22), 7), 1.0f));
        // Besides this single sphere at z -26, the body is nine left/right pairs at x ±6, spaced 5
        // apart from z -22 to 18. All nineteen spheres have radius 7 at height 7, so neighbouring
        // spheres overlap into one continuous body.
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(0, 7, -26), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -17), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -17), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -12), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -12), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -7), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -7), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -2), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -2), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 3), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 3), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 8), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 8), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 13), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 13), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 18), 7), 1.0f));
        this.Primitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 18), 7), 1.0f));

        // The overlay list receives the same nineteen spheres as the primitives above.
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -22), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -22), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(0, 7, -26), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -17), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -17), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -12), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -12), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -7), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -7), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, -2), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, -2), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 3), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 3), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 8), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 8), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 13), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 13), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(6, 7, 18), 7), 1.0f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BigGranade, new BoundingSphere(new Vector3(-6, 7, 18), 7), 1.0f));
        
        this.UpdateBounds();
        this.SetMode(Team.XYZ_Red);
    }

    /// <summary>
    /// Only the client whose local team id equals OwnerId moves the boss, advances its weapons and
    /// attacks; other clients run only the base update.
    /// </summary>
    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        base.UpdateSpatialIndex(gameTime);

        if (GameContext.Session.GetLocalTeamId() == this.OwnerId)
        {
            if (this.splitterGun == null)
            {
                // Creates both weapons for the local player when the constructor found no player
                // for the strength key.
                this.splitterGun = new WeaponInstance(WeaponKind.XYZ_SmallItem_SplitterGun, GameContext.Session.GetLocalPlayer());
                this.splitxGun = new WeaponInstance(WeaponKind.XYZ_SmallItem_SplitxGun, GameContext.Session.GetLocalPlayer());
            }

            this.splitterGun.Update(gameTime);
            this.splitxGun.Update(gameTime);

            this.aliveTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Places the boss on an ellipse around the centre of the world bounds. Y is then
            // overwritten so the boss flies 10 above the top of the bounds, or at half the chunk
            // height if that is higher.
            this.Position = (WorldManager.WorldBounds.Max + WorldManager.WorldBounds.Min) / 2 + new Vector3(this.radiusX * (float)Math.Cos(this.orbitAngle), 0.0f, this.radiusZ * (float)Math.Sin(this.orbitAngle));
            this.Position.Y = Math.Max(WorldManager.WorldBounds.Max.Y + 10.0f, Chunk.ChunkSize.Y / 2);
            // The angle step is 10·dt/radiusX, about 10 units per second along the orbit. With
            // radiusX 40, the boss gains 0.25 radians per second, a lap in roughly 25 seconds.
            this.orbitAngle += 10 * (float)gameTime.ElapsedGameTime.TotalSeconds / this.radiusX;

            this.Yaw = -this.orbitAngle + (float)Math.PI;

            this.spawnTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (this.spawnTimer >= 5.0f)
            {
                this.spawnTimer = 0.0f;

                // The target is a random ground point at Y 0 within the X/Z bounds; the upper
                // bounds of Random.Next are exclusive.
                Vector3 position = new Vector3(
                    GameSession2.rng.Next((int)WorldManager.WorldBounds.Min.X, (int)WorldManager.WorldBounds.Max.X),
                    0.0f,
                    GameSession2.rng.Next((int)WorldManager.WorldBounds.Min.Z, (int)WorldManager.WorldBounds.Max.Z));
                Vector3 targetDirection = Vector3.Normalize(position - this.Position);

                // The roll picks the attack: below 0.2 the splitx gun (20%), below 0.6 the
                // splitter gun (40%), otherwise an aerial enemy spawn (40%). Each attack starts 2
                // units from the boss toward the target, and shots use the bone positions from
                // GetPositions.
                float itemType = RandomExtensions.NextFloat01(GameSession2.rng);

                if (itemType < 0.2f)
                {
                    GameContext.Session.GetLocalPlayer().GetWeapons().TryFire(this.splitxGun, this.Position + targetDirection * 2, targetDirection, 0.0f, gameTime, this.GetPositions());
                }
                else if (itemType < 0.6f)
                {
                    GameContext.Session.GetLocalPlayer().GetWeapons().TryFire(this.splitterGun, this.Position + targetDirection * 2, targetDirection, 0.0f, gameTime, this.GetPositions());
                }
                else
                {
                    FireAerialAttack(CreatureKind.XYZ_AerialAIEnemy, this.Position + targetDirection * 2);
                }
            }
        }
    }

    /// <summary>
    /// Chooses one active player (not eliminated and not paused) uniformly at random and counts the
    /// enemies of the four listed types owned by that player. It sends a spawn message owned by
    /// that player only while that count is below 30.
    /// </summary>
    internal static void FireAerialAttack(CreatureKind type, Vector3 position)
    {
        int humanPlayerNumber = 0;
        foreach (PlayerCharacter player in GameContext.Session.Players.Values)
        {
            if (player.IsEliminated)
            {
                continue;
            }

            if (!player.IsPaused)
            {
                humanPlayerNumber++;
            }
        }

        // With no active players, rnd is 0 and no iteration matches, so the local player remains
        // the chosen owner.
        int rnd = GameSession2.rng.Next(humanPlayerNumber);
        int hitecNumber = 0;
        PlayerCharacter ignoreHitecPlayer = GameContext.Session.GetLocalPlayer();
        foreach (PlayerCharacter player in GameContext.Session.Players.Values)
        {
            if (!player.IsEliminated && !player.IsPaused)
            {
                hitecNumber++;
                // Matches the rnd-th active player, counting from 1, in the same order the first
                // loop counted them.
                if(hitecNumber == rnd + 1)
                {
                    ignoreHitecPlayer = player;
                }
            }
        }

        int enemyNum = 0;
        foreach (Unit enemy in GameContext.Session.Camera2.Values)
        {
            if (enemy is GroundEnemyAI || enemy is AerialEnemy || enemy is BossEnemy || enemy is EnemySoldierAI)
            {
                if (enemy.OwnerId == ignoreHitecPlayer.PlayerId)
                {
                    enemyNum++;
                }
            }
        }

        if (enemyNum < 30)
        {
            VehicleSelector.SendSpawnMessage(type, 0,0,0, 0, position, ignoreHitecPlayer, 0, 0, Team.XYZ_Red, false);
        }
    }

    /// <summary>
    /// Names of the six bones whose positions GetPositions reports, resolved through
    /// ResourceStrings on every call.
    /// </summary>
    protected string[] GetBoneNames()
    { 
        return new string[] {
            ResourceStrings.ResolveString(474070496),
            ResourceStrings.ResolveString(474070404),
            ResourceStrings.ResolveString(474070424),
            ResourceStrings.ResolveString(474070460),
            ResourceStrings.ResolveString(474070359),
            ResourceStrings.ResolveString(474070378),
        };
    }

    /// <summary>
    /// Converts each bone's animated world-transform translation into world space with the unit's
    /// world matrix, in the order of GetBoneNames, and returns the shared positions list.
    /// </summary>
    protected internal override List<Vector3> GetPositions()
    {
        this.positions.Clear();
        foreach (string bone in this.GetBoneNames())
        {
            int boneIndex = this.SkinData.BoneIndices[bone];
            Matrix[] transforms = this.Animator.GetWorldTransforms();
            Matrix transform = transforms[boneIndex];

            this.positions.Add(Vector3.Transform(new Vector3(transform.Translation.X, transform.Translation.Y, transform.Translation.Z), this.GetWorldMatrix()));
        }

        return this.positions;
    }

    /// <summary>
    /// After the base applies the hit, a kill pays out once, unless hitData's kind counts as a
    /// hostile threat. The score is InitialLife scaled by the time left out of 300 seconds, plus 1,
    /// clamped to [0, InitialLife]. For 3000 life killed after 60 s it is 2401; killed at once it
    /// caps at 3000; after about 300 s it falls to 0.
    /// </summary>
    internal override void TransferParticle(SceneObject killer, int hitDamage, Hitbox hitArea, bool isLocalShot, ItemDefinition hitData)
    {
        base.TransferParticle(killer, hitDamage, hitArea, isLocalShot, hitData);

        if (this.RemainingLife <= 0 && !GameState2.IsHostileThreat(hitData.Kind) && !this.scoreAwarded)
        {
            int scoreUpdate = Math.Min(this.InitialLife, Math.Max(0, (int)(this.InitialLife * (300 - this.aliveTime) / 300f) + 1));
            // Player kills pay only a positive score; a vehicle kill pays its driver, and a
            // driverless vehicle pays nobody.
            if (killer is PlayerCharacter)
            {
                if (scoreUpdate > 0)
                {
                    ((PlayerCharacter)killer).AddScore(scoreUpdate, this.scoreBonus);
                }
            }
            else if (killer is Vehicle && ((Vehicle)killer).GetDriver() != null)
            {
                ((Vehicle)killer).GetDriver().AddScore(scoreUpdate, this.scoreBonus);
            }

            // Set even when no one was paid, so later hits never award score.
            this.scoreAwarded = true;
        }
    }

    internal override void OnAnimate(float elapsedTime)
    {
        const int outlineSize = 20;
        const float outlineWidth = 8.0f;

        this.DrawOutlineBillboard(elapsedTime, outlineSize, outlineWidth, Color.Red, new Vector3(0, 4, 0));
    }

    /// <summary>
    /// After base deactivation, plays the sound at the boss's last position through the local
    /// player's batcher.
    /// </summary>
    internal override void Deactivate(GameTime gameTime)
    {
        base.Deactivate(gameTime);
        GameContext.Session.GetLocalPlayer().Batcher.PlayRicochetSound(this.Position);
    }
}
