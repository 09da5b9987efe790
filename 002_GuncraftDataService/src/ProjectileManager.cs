/*
 * Runs every projectile in flight: it rents pooled instances per concrete type, fills them from an
 * item definition, moves them each frame and returns them to their pools once flagged as removed.
 * Shots whose definition model is visible resolve on their first update. They test rays or cones
 * against hitboxes and then trace blocks. Other shots move under gravity and walk voxel cells to
 * bounce, stick, explode or chew through blocks. UpdateHitscanProjectiles is the host pass: it
 * reads round-manager players and monsters and records block damage. UpdateProjectiles is the
 * client pass, reading session players and units. InitializeEmitters and LoadModels must run
 * before anything adds particles or draws. DrawProjectiles fills the lists that
 * DrawPendingProjectiles and UpdatePlayerHighlights then consume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

/// <summary>
/// Being static, it holds one set of pools, one active list and one block-damage table for the
/// whole process, so the host and client update passes walk the same projectiles.
/// </summary>
internal static class ProjectileManager {
    /// <summary>
    /// These five emitters stay null until InitializeEmitters runs, so any path that adds trail,
    /// impact, hit, smoke or shockwave particles depends on that call having happened first.
    /// </summary>
    private static BulletTrailPreset bulletTrailEmitter;
    private static SpawnItemDefinition smokeEffect;
    private static AdditiveEmitterPreset impactEmitter;
    private static ExplosionEmitter playerHitEmitter;
    private static ShockwaveEmitter shockwaveEmitter;

    /// <summary>
    /// A host-side record of one block being worn down by one owner. BlockType is captured at
    /// construction so that UpdateHitscanProjectiles can discard the record once the world block at
    /// Target changes type.
    /// </summary>
    private sealed class BlockDamage {
        /// <summary>
        /// Starts at the tile durability times the session block-strength modifier. TraceBlocks
        /// subtracts each hit's force, and CheckBlockDestroyed acts once it reaches zero or below.
        /// </summary>
        internal float RemainingHealth;

        internal GridPoint Target;

        /// <summary>
        /// Reset to zero by every hit and grown by the frame time in UpdateHitscanProjectiles. When
        /// no slot is free, TraceBlocks reuses the slot with the largest value.
        /// </summary>
        internal float SecondsSinceHit;
        internal readonly WeldaVo.Guncraft.model.BlockType BlockType;

        /// <summary>
        /// Reads the block type from the world at construction, so the record compares against
        /// whatever block occupied the cell when it was first hit.
        /// </summary>
        internal BlockDamage(float health, GridPoint target) {
            RemainingHealth = health;
            Target = target;
            SecondsSinceHit = 0f;
            BlockType = WorldManager.GetBlock(Target.X, Target.Y, Target.Z).Type;
        }
    }

    /// <summary>
    /// Filled by LoadModels and indexed directly while drawing. Any kind that reaches the mesh loop
    /// in DrawProjectiles must have an entry, or the lookup throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<WeaponKind, Model> projectileModels = new Dictionary<WeaponKind, Model>(
        WeaponKindComparer.Instance());

    /// <summary>
    /// Absolute bone matrices copied once per model in LoadModels. The keys match projectileModels,
    /// and each array is sized to that model's bone count.
    /// </summary>
    private static readonly Dictionary<WeaponKind, Matrix[]> boneTransforms = new Dictionary<WeaponKind, Matrix[]>(
        WeaponKindComparer.Instance());
    /// <summary>
    /// Holds at most 3600 colored vertices, which is 100 cubes of 36 vertices each. It is created
    /// in LoadModels and overwritten each frame by DrawProjectiles.
    /// </summary>
    private static VertexBuffer sphereVertexBuffer;

    /// <summary>
    /// One free list per concrete projectile type. Rent and Return index by typeof(T), so a type
    /// not registered in the static constructor throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<Type, List<Projectile>> pools = new Dictionary<Type, List<Projectile>>();

    /// <summary>
    /// Keyed by owner slot. Each value is a fixed array of five slots, allocated the first time
    /// that owner hits a destructible block on the host; slots hold null when free.
    /// </summary>
    private static readonly Dictionary<byte, BlockDamage[]> blockDamage = new Dictionary<byte,
            BlockDamage[]>();
    /// <summary>
    /// Six axis-aligned unit normals. QueueSphereVertices turns each normal into one square face,
    /// so every queued "sphere" is drawn as a cube with 36 vertices.
    /// </summary>
    private static readonly Vector3[] cubeFaces = new Vector3[]
                                                    {
                                                        new Vector3(
                                                            0f,
                                                            0f,
                                                            1f), new Vector3(
                                                            0f,
                                                            0f,
                                                            -1f), new Vector3(
                                                            1f,
                                                            0f,
                                                            0f), new Vector3(
                                                            -1f,
                                                            0f,
                                                            0f), new Vector3(
                                                            0f,
                                                            1f,
                                                            0f),
                                                        new Vector3(
                                                            0f,
                                                            -1f,
                                                            0f)};

    /// <summary>
    /// Models stuck to the local player, set aside by DrawProjectiles so that
    /// DrawPendingProjectiles can draw them later with different lighting. The list is cleared at
    /// the start of every DrawProjectiles.
    /// </summary>
    private static readonly List<Projectile> pendingDraws = new List<Projectile>();

    /// <summary>
    /// Every live projectile, including ones flagged IsRemoved until the next sweep. Multi-step
    /// reads and writes take the lock on this list itself; the lock is re-entrant, but changing the
    /// list inside a foreach over it throws.
    /// </summary>
    private static readonly List<Projectile> activeProjectiles = new List<Projectile>(100);

    /// <summary>
    /// Filled by DrawProjectiles for detector projectiles and emptied by UpdatePlayerHighlights. A
    /// player in range of two detectors is added twice.
    /// </summary>
    private static readonly List<PlayerCharacter> highlightedPlayers = new List<PlayerCharacter>();
    private static Effect sphereEffect;
    /// <summary>
    /// A reflection handle to a non-public instance field of List&lt;VertexPositionColor&gt;,
    /// resolved once in the static constructor.
    /// </summary>
    private static readonly System.Reflection.FieldInfo listItemsField;
    /// <summary>
    /// Rebuilt from scratch in each DrawProjectiles. Vertices past the first 3600 never reach the
    /// GPU.
    /// </summary>
    private static List<VertexPositionColor> sphereVertices = new List<VertexPositionColor>(3000);

    /// <summary>
    /// Shot indices per owner slot. UpdateProjectiles removes any projectile whose Index appears
    /// under its owner and then empties every list, so an entry affects only one client update.
    /// </summary>
    internal static Dictionary<byte, List<ushort>> recentShotIds = new Dictionary<byte,
            List<ushort>>();

    /// <summary>
    /// Used only to choose between the two enemy patterns in SpawnBossGroundEnemies.
    /// </summary>
    private static readonly Random random = new Random();

    /// <summary>
    /// Registers the six pool types before any Rent can run, because Rent and Return have no
    /// fallback for a missing type.
    /// </summary>
    static ProjectileManager() {
        pools.Add(typeof(Projectile), new List<Projectile>(100));
        pools.Add(typeof(RotatingBody), new List<Projectile>(100));
        pools.Add(typeof(Mine), new List<Projectile>(100));
        pools.Add(typeof(TargetAttachment), new List<Projectile>(100));
        pools.Add(typeof(ThrowableCanister), new List<Projectile>(100));
        pools.Add(typeof(SpinningModel), new List<Projectile>(100));
        listItemsField = typeof(List<VertexPositionColor>).GetField(
            ResourceStrings.ResolveString(474080562),
            System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Instance);
    }

    /// <summary>
    /// Each call builds new emitter instances. The Contains test on the trail emitter gates all
    /// five Add calls, so the five are registered together or not at all.
    /// </summary>
    internal static void InitializeEmitters() {
        bulletTrailEmitter = new BulletTrailPreset();
        bulletTrailEmitter.CreateDefaultDisplay();

        smokeEffect = new SpawnItemDefinition();
        smokeEffect.CreateDefaultDisplay();

        impactEmitter = new AdditiveEmitterPreset();
        impactEmitter.CreateDefaultDisplay();

        playerHitEmitter = new ExplosionEmitter();
        playerHitEmitter.CreateDefaultDisplay();

        shockwaveEmitter = new ShockwaveEmitter();
        shockwaveEmitter.CreateDefaultDisplay();

        if (!GameContext.Session.GetBootstrapper().GetForegroundSprites().Contains(bulletTrailEmitter)) {
            GameContext.Session.GetBootstrapper().GetForegroundSprites().Add(bulletTrailEmitter);
            GameContext.Session.GetBootstrapper().GetForegroundSprites().Add(smokeEffect);
            GameContext.Session.GetBootstrapper().GetForegroundSprites().Add(impactEmitter);
            GameContext.Session.GetBootstrapper().GetForegroundSprites().Add(playerHitEmitter);
            GameContext.Session.GetBootstrapper().GetForegroundSprites().Add(shockwaveEmitter);
        }
    }

    /// <summary>
    /// Pops from the end of the free list (last in, first out) or constructs a new instance when
    /// the list is empty. A reused instance keeps every field it had when it was returned, which is
    /// why CreateProjectile resets fields itself.
    /// </summary>
    private static T Rent<T>()
            where T : Projectile, new () {
        T t;
        var list = pools[typeof(T)];
        if (list.Count == 0) {
            t = new T();
        } else {
            t = (T)list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }

        return t;
    }

    /// <summary>
    /// Appends without checking for duplicates. An instance returned twice would later be rented to
    /// two callers at once, so each rent must be matched by exactly one return.
    /// </summary>
    private static void Return<T>(T t)
            where T : Projectile {
        var list = pools[typeof(T)];
        list.Add(t);
    }

    /// <summary>
    /// Tests the derived types in a fixed order and takes the first match, so the instance goes
    /// back to the list it was rented from; anything unmatched goes to the base Projectile list.
    /// </summary>
    private static void ReturnToPool(Projectile projectile) {
        if (projectile is Mine) {
            Return((Mine)projectile);
        } else if (projectile is RotatingBody) {
            Return((RotatingBody)projectile);
        } else if (projectile is TargetAttachment) {
            Return((TargetAttachment)projectile);
        } else if (projectile is ThrowableCanister) {
            Return((ThrowableCanister)projectile);
        } else if (projectile is SpinningModel) {
            Return((SpinningModel)projectile);
        } else {
            Return(projectile);
        }
    }

    /// <summary>
    /// Rents the instance type that matches item.Kind and clears its kind-specific state. It then
    /// calls Initialize(item) and copies position, direction, stats and owner onto it. Finally it
    /// appends the projectile to activeProjectiles under the lock, where the next update pass picks
    /// it up.
    /// </summary>
    internal static Projectile CreateProjectile(
        Vector3 position,
        Vector3 direction,
        ItemDefinition item,
        bool grounded,
        float speed,
        float elapsed,
        float weight,
        SceneObject owner,
        ushort index) {
        // The owner must be a PlayerCharacter or a RemotePlayer, because the OwnerSlot line
        // further down dereferences whichever cast succeeded.
        PlayerCharacter player = owner as PlayerCharacter;
        RemotePlayer remote = owner as RemotePlayer;
        if (player != null) {
            // Writes a creation line to the log only when the owner is a local PlayerCharacter.
            GameState2.Log.BufferInfo(string.Concat(
                ResourceStrings.ResolveString(474042205),
                item.Kind,
                ResourceStrings.ResolveString(474042227),
                player.PlayerId,
                ResourceStrings.ResolveString(474075632),
                player.Profile.Name,
                ResourceStrings.ResolveString(474071202)));
        }

        Projectile projectile;
        // Sticky grenades and detectors become TargetAttachment, bouncing mines become Mine, C4
        // becomes RotatingBody, and gunk, smoke and glue become ThrowableCanister. Frag grenades
        // become SpinningModel, and every other kind uses the base Projectile.
        switch (item.Kind) {
        case WeaponKind.XYZ_StickyGrenade:
        case WeaponKind.XYZ_AC1337PlayerDetector: {
            var sticky = Rent<TargetAttachment>();
            // Clears attachment state left over from the instance's previous use in the pool.
            sticky.IsTriggered = false;
            sticky.spinAngle = 0f;
            projectile = sticky;
            break;
        }

        case WeaponKind.XYZ_BouncingBetty: {
            var mine = Rent<Mine>();
            mine.SurfaceNormal = Vector3.Zero;
            projectile = mine;
            break;
        }

        case WeaponKind.XYZ_C4: {
            var body = Rent<RotatingBody>();
            // C4 starts rotated to the owner's yaw.
            body.spinAngle = owner.Yaw;
            projectile = body;
            break;
        }

        case WeaponKind.XYZ_GunkGrenade:
        case WeaponKind.XYZ_SmokeBomb:
        case WeaponKind.XYZ_GlueGrenade:
            projectile = Rent<ThrowableCanister>();
            break;

        case WeaponKind.XYZ_FragGrenade:
            projectile = Rent<SpinningModel>();
            break;

        default:
            projectile = Rent<Projectile>();
            break;
        }

        if (projectile == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042125));
        }

        if (projectile != null) {
            projectile.Initialize(item);
        }

        projectile.Position = position;
        // The owner of a hook shot is put into its shooting state, and a local owner also gets
        // this projectile as its Grapple, which the later state changes rely on.
        if (item.Kind == WeaponKind.XYZ_HookShot) {
            if (player != null) {
                player.CarriedObjectState = PlayerModel.XYZ_Shooting;
                player.Grapple = projectile;
            }

            if (remote != null) {
                remote.Model = PlayerModel.XYZ_Shooting;
            }
        }

        if (item.Model == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042150));
        }

        // Visible-model shots keep the raw aim direction, which is normalized later when it is
        // used. Other shots store direction times speed, so Direction becomes a per-second
        // velocity that the update passes add to Position.
        if (item.Model.isVisible) {
            projectile.Direction = direction;
        } else {
            projectile.Direction = direction * speed;
        }

        if (item.Effects == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042052));
        }

        projectile.Tint = item.Effects.Tint;

        if (item.Stats == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042074));
        }

        // Speed is taken from Stats.weight, not from the speed argument. DrawProjectiles uses it
        // as the cube size, and TraceCells uses it as the cannon's block-sweep extent.
        projectile.Speed = item.Stats.weight;

        projectile.Definition = item;
        if (item.SpawnInfo == null) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474041990));
        }

        // When SpawnInfo.Visible is set, damage, force and splash are split by Stride and rounded.
        // Math.Round rounds halves to the even neighbor: cost 30 with Stride 4 gives 7.5, which
        // rounds to 8, while charges 10 with Stride 4 gives 2.5, which rounds to 2.
        if (item.SpawnInfo.Visible) {
            projectile.Damage = (int)Math.Round(
                (item.Stats.cost / (float)item.SpawnInfo.Stride));
            projectile.Force = (int)Math.Round(
                (item.Stats.delay / item.SpawnInfo.Stride));
            projectile.SplashDamage = (int)Math.Round(
                (item.Stats.charges / (float)item.SpawnInfo.Stride));
        } else {
            projectile.Damage = item.Stats.cost;
            projectile.Force = (int)item.Stats.delay;
            projectile.SplashDamage = item.Stats.charges;
        }

        // Subtracting elapsed shortens the lifetime by time already spent before creation; for
        // example, spread 3 with elapsed 0.25 leaves 2.75. When spread is zero or below, this
        // method leaves Lifetime untouched.
        if (item.Stats.spread > 0f) {
            projectile.Lifetime = item.Stats.spread - elapsed;
        }

        // Weight is later passed to QueryNearby when hitboxes are fetched in TestHitTarget.
        projectile.Weight = weight;
        projectile.OwnerSlot = player != null ? player.PlayerId : remote.PlayerId;
        projectile.IsGrounded = grounded;
        projectile.Offset = Vector3.Zero;
        projectile.Range = item.Stats.burstCount;
        projectile.Count = item.Stats.ammo;
        projectile.IsRemoved = false;
        // Rotates the model by minus a quarter turn about X, then orients it to look along
        // Direction with Up as the up vector.
        projectile.Transform = Matrix.CreateRotationX(-1.5707964f)
                * Matrix.CreateWorld(Vector3.Zero, projectile.Direction, Vector3.Up);
        projectile.Index = index;
        // The add is locked so that it cannot interleave with an update or draw pass that holds
        // the same lock.
        lock (activeProjectiles) {
            activeProjectiles.Add(projectile);
        }

        return projectile;
    }

    /// <summary>
    /// Only sets IsRemoved; the instance stays in activeProjectiles until the sweep at the end of
    /// an update pass returns it to its pool.
    /// </summary>
    internal static void MarkForRemoval(Projectile projectile) {
        // A hook shot owned by the local id also sends a reliable, ordered message on channel 0,
        // tagged with byte 47 and carrying the local id. Each call sends the message again.
        if (projectile.OwnerSlot == GameContext.Session.GetLocalTeamId() && projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
            var netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
            netOutgoingMessage.Write((byte)47);
            netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
            GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 0);
        }

        projectile.IsRemoved = true;
    }

    /// <summary>
    /// Clears both dictionaries first, so a repeated call does not hit duplicate-key exceptions
    /// from Add.
    /// </summary>
    internal static void LoadModels() {
        projectileModels.Clear();
        boneTransforms.Clear();

        projectileModels.Add(
            WeaponKind.XYZ_StickyGrenade,
            GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474042020)));
        projectileModels.Add(WeaponKind.XYZ_FlashGrenade, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474042041)));
        projectileModels.Add(WeaponKind.XYZ_ShockGrenade, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474041937)));
        projectileModels.Add(WeaponKind.XYZ_IceGrenade, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474041980)));
        projectileModels.Add(
            WeaponKind.XYZ_BouncingBetty,
            GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474041887)));
        projectileModels.Add(WeaponKind.XYZ_C4, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474041912)));
        projectileModels.Add(WeaponKind.XYZ_SmokeBomb, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040794)));
        projectileModels.Add(WeaponKind.XYZ_GlueGrenade, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040827)));
        projectileModels.Add(WeaponKind.XYZ_GunkGrenade, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040734)));
        projectileModels.Add(WeaponKind.XYZ_FragGrenade, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040763)));
        // Cannon and PlasmaBullet load the same asset name, as do GunkGrenade and AC1337Bot. The
        // content manager caches by name, so each such pair shares one Model instance.
        projectileModels.Add(WeaponKind.XYZ_Cannon, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040679)));
        projectileModels.Add(WeaponKind.XYZ_PlasmaBullet, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040679)));
        projectileModels.Add(WeaponKind.XYZ_HookShot, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040583)));
        projectileModels.Add(WeaponKind.XYZ_AC1337Bot, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040734)));

        // Each array is sized to its model's bone count before CopyAbsoluteBoneTransformsTo fills
        // it; the copy throws if the array is shorter.
        boneTransforms.Add(
            WeaponKind.XYZ_StickyGrenade,
            new Matrix[projectileModels[WeaponKind.XYZ_StickyGrenade].Bones.Count]);
        projectileModels[WeaponKind.XYZ_StickyGrenade].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_StickyGrenade]);
        boneTransforms.Add(
            WeaponKind.XYZ_FlashGrenade,
            new Matrix[projectileModels[WeaponKind.XYZ_FlashGrenade].Bones.Count]);
        projectileModels[WeaponKind.XYZ_FlashGrenade].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_FlashGrenade]);
        boneTransforms.Add(
            WeaponKind.XYZ_ShockGrenade,
            new Matrix[projectileModels[WeaponKind.XYZ_ShockGrenade].Bones.Count]);
        projectileModels[WeaponKind.XYZ_ShockGrenade].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_ShockGrenade]);
        boneTransforms.Add(
            WeaponKind.XYZ_IceGrenade,
            new Matrix[projectileModels[WeaponKind.XYZ_IceGrenade].Bones.Count]);
        projectileModels[WeaponKind.XYZ_IceGrenade].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_IceGrenade]);
        boneTransforms.Add(
            WeaponKind.XYZ_BouncingBetty,
            new Matrix[projectileModels[WeaponKind.XYZ_BouncingBetty].Bones.Count]);
        projectileModels[WeaponKind.XYZ_BouncingBetty].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_BouncingBetty]);
        boneTransforms.Add(WeaponKind.XYZ_C4, new Matrix[projectileModels[WeaponKind.XYZ_C4].Bones.Count]);
        projectileModels[WeaponKind.XYZ_C4].CopyAbsoluteBoneTransformsTo(boneTransforms[WeaponKind.XYZ_C4]);
        boneTransforms.Add(
            WeaponKind.XYZ_SmokeBomb,
            new Matrix[projectileModels[WeaponKind.XYZ_SmokeBomb].Bones.Count]);
        projectileModels[WeaponKind.XYZ_SmokeBomb].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_SmokeBomb]);
        boneTransforms.Add(
            WeaponKind.XYZ_GlueGrenade,
            new Matrix[projectileModels[WeaponKind.XYZ_GlueGrenade].Bones.Count]);
        projectileModels[WeaponKind.XYZ_GlueGrenade].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_GlueGrenade]);
        boneTransforms.Add(
            WeaponKind.XYZ_GunkGrenade,
            new Matrix[projectileModels[WeaponKind.XYZ_GunkGrenade].Bones.Count]);
        projectileModels[WeaponKind.XYZ_GunkGrenade].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_GunkGrenade]);
        boneTransforms.Add(
            WeaponKind.XYZ_FragGrenade,
            new Matrix[projectileModels[WeaponKind.XYZ_FragGrenade].Bones.Count]);
        projectileModels[WeaponKind.XYZ_FragGrenade].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_FragGrenade]);

        boneTransforms.Add(WeaponKind.XYZ_Cannon, new Matrix[projectileModels[WeaponKind.XYZ_Cannon].Bones.Count]);
        projectileModels[WeaponKind.XYZ_Cannon].CopyAbsoluteBoneTransformsTo(boneTransforms[WeaponKind.XYZ_Cannon]);
        boneTransforms.Add(
            WeaponKind.XYZ_PlasmaBullet,
            new Matrix[projectileModels[WeaponKind.XYZ_PlasmaBullet].Bones.Count]);
        projectileModels[WeaponKind.XYZ_PlasmaBullet].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_PlasmaBullet]);

        boneTransforms.Add(WeaponKind.XYZ_HookShot, new Matrix[projectileModels[WeaponKind.XYZ_HookShot].Bones.Count]);
        projectileModels[WeaponKind.XYZ_HookShot].CopyAbsoluteBoneTransformsTo(boneTransforms[WeaponKind.XYZ_HookShot]);

        boneTransforms.Add(WeaponKind.XYZ_AC1337Bot, new Matrix[projectileModels[WeaponKind.XYZ_AC1337Bot].Bones.Count]);
        projectileModels[WeaponKind.XYZ_AC1337Bot].CopyAbsoluteBoneTransformsTo(
            boneTransforms[WeaponKind.XYZ_AC1337Bot]);
        // The weapons whose projectile is drawn as a model that none of the above is (the block buster's rocket): a blank model.
        foreach (ItemDefinition weapon in GameState2.WeaponDefinitions.Values) {
            // This condition matches the one that guards model drawing in DrawProjectiles, so
            // every kind that reaches that mesh loop has a key. The empty model has no meshes and
            // draws nothing, and its bone array is empty to match.
            if (!weapon.Model.isVisible && !weapon.Effects.DrawsSphere && !projectileModels.ContainsKey(weapon.Kind)) {
                projectileModels.Add(weapon.Kind, new Model(GameContext.GetDevice(), new List<ModelBone>(), new List<ModelMesh>()));
                boneTransforms.Add(weapon.Kind, new Matrix[0]);
            }
        }

        // 3600 vertices is 100 cubes of 36. DrawProjectiles uploads at most this many.
        sphereVertexBuffer = new VertexBuffer(
            GameContext.GetDevice(),
            typeof(VertexPositionColor),
            3600,
            BufferUsage.WriteOnly);

        sphereEffect = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474040602));
    }

    /// <summary>
    /// Queues a cube centered at center whose edge length is size; the identity matrix is ignored
    /// on this path.
    /// </summary>
    internal static void QueueSphere(Vector3 center, float size, Color color) {
        QueueSphereVertices(center, size, color, false, Matrix.Identity);
    }

    /// <summary>
    /// The unit cube's corners at plus or minus 1 are run through transform, so the matrix scale is
    /// the half-extent on each axis and its translation is the center.
    /// </summary>
    internal static void QueueSphereWithMatrix(Color color, Matrix transform) {
        QueueSphereVertices(Vector3.Zero, 1f, color, true, transform);
    }

    /// <summary>
    /// For each face normal n, side is n with its components rotated and up is n crossed with side.
    /// That gives two axes lying in the face, and n plus or minus side plus or minus up reaches its
    /// four corners. The six vertices added per face form two triangles that share one diagonal.
    /// </summary>
    internal static void QueueSphereVertices(
        Vector3 center,
        float size,
        Color color,
        bool useTransform,
        Matrix transform) {
        var array = cubeFaces;
        for (int i = 0; i < array.Length; i++) {
            var face = array[i];
            // For n = (0,0,1), side = (0,1,0) and up = (-1,0,0), so the corners are (plus or minus
            // 1, plus or minus 1, 1), which is the +Z face.
            var side = new Vector3(
                face.Y,
                face.Z,
                face.X);
            var up = Vector3.Cross(face, side);
            AddSphereVertex(center, face - side - up, size, color, useTransform, ref transform);
            AddSphereVertex(center, face - side + up, size, color, useTransform, ref transform);
            AddSphereVertex(center, face + side + up, size, color, useTransform, ref transform);
            AddSphereVertex(center, face - side - up, size, color, useTransform, ref transform);
            AddSphereVertex(center, face + side + up, size, color, useTransform, ref transform);
            AddSphereVertex(center, face + side - up, size, color, useTransform, ref transform);
        }
    }

    /// <summary>
    /// Appends one vertex to sphereVertices. Nothing here limits the count; DrawProjectiles applies
    /// the 3600 cap.
    /// </summary>
    private static void AddSphereVertex(
        Vector3 center,
        Vector3 corner,
        float size,
        Color color,
        bool useTransform,
        ref Matrix transform) {
        Vector3 vector;
        if (useTransform) {
            vector = Vector3.Transform(corner, transform);
        } else {
            // Corners lie at plus or minus 1, so halving and scaling by size puts them at plus or
            // minus size/2 around center; size 1 gives a unit cube.
            vector = center + (corner * size) / 2f;
        }

        sphereVertices.Add(new VertexPositionColor(vector, color));
    }

    /// <summary>
    /// Applies the kind-specific effect of a detonation at a block position and then, except for
    /// glue, the generic burst through ApplyExplosionDamage.
    /// </summary>
    internal static void ApplyGrenadeDetonation(
        int x,
        int y,
        int z,
        byte ownerSlot,
        byte radius,
        WeaponKind kind,
        ushort sourceId,
        ushort shotIndex,
        float time) {
        var center = new Vector3(x, y, z);
        if (kind == WeaponKind.XYZ_SmokeBomb) {
            GameContext.Session.GetBootstrapper().AddEffect(new VoxelCluster(smokeEffect, center, radius, 0f));
        } else if (kind == WeaponKind.XYZ_C4) {
            // For C4, the owner's first charge is flagged for removal.
            DetonateChargesOfOwner(ownerSlot);
        } else if (kind == WeaponKind.XYZ_GlueGrenade) {
            // Glue tests every non-spectator player who is active, not eliminated and not paused,
            // and skips anyone whose position is in the spawn safe zone relative to the blast.
            foreach (PlayerCharacter player in GameContext.Session.Players.Values) {
                if (player.Team == Team.XYZ_Spectator) {
                    continue;
                }

                if (!player.IsEliminated && !player.IsPaused && player.IsActive) {
                    if (Projectile.IsInSpawnSafeZone(center, player.Position)) {
                        continue;
                    }

                    // nearest is the gap from the blast center to the closest hitbox surface. A
                    // hitbox whose center is 3 away with radius 0.5 gives 2.5, which is under a
                    // radius of 3, so that player is glued. An empty hitbox array leaves MaxValue,
                    // so nothing happens.
                    var hitboxes = player.QueryNearby(time);
                    float nearest = float.MaxValue;
                    for (int i = 0; i < hitboxes.Length; i++) {
                        var hitbox = hitboxes[i];
                        nearest = Math.Min(
                            Vector3.Distance(
                                hitbox.Sphere.Center,
                                center)
                            - hitbox.Sphere.Radius,
                            nearest);
                    }

                    if (nearest < radius) {
                        player.SetGlued(true);
                    }
                }
            }

            // The glue branch returns early, so glue never reaches the generic explosion call at
            // the end.
            return;
        } else if (kind == WeaponKind.XYZ_GunkGrenade) {
            // Gunk measures only the local player's hitboxes, using the same surface-gap rule as
            // glue.
            var hitboxes = GameContext.Session.GetLocalPlayer().QueryNearby(time);
            float nearest = float.MaxValue;
            for (int j = 0; j < hitboxes.Length; j++) {
                var hitbox = hitboxes[j];
                nearest = Math.Min(
                    Vector3.Distance(
                        hitbox.Sphere.Center,
                        center)
                    - hitbox.Sphere.Radius,
                    nearest);
            }

            if (nearest < radius) {
                GameContext.Session.GetLocalPlayer().SetGunked(true);
            }
        } else if (kind == WeaponKind.XYZ_Meteor || kind == WeaponKind.XYZ_SuperMeteor) {
            GameContext.Session.GetLocalPlayer().RestoreStock(1u, false);
        }

        // WeaponDefinitions is indexed directly, so kind must have an entry or this throws.
        ApplyExplosionDamage(center, ownerSlot, radius, GameState2.WeaponDefinitions[kind], sourceId, shotIndex, time);
    }

    /// <summary>
    /// Resolves a skin package by id to get its item profile and falls back to the Cannon
    /// definition when no package matches.
    /// </summary>
    internal static void ApplyExplosionAt(
        int x,
        int y,
        int z,
        byte ownerSlot,
        byte radius,
        uint skinId,
        ushort sourceId,
        ushort shotIndex,
        float time) {
        var skin = GameState2.SkinPackages.Find(skinId);
        ItemDefinition item;
        if (skin == null) {
            item = GameState2.WeaponDefinitions[WeaponKind.XYZ_Cannon];
        } else {
            item = skin.Profile;
        }

        ApplyExplosionDamage(new Vector3(x, y, z), ownerSlot, radius, item, sourceId, shotIndex, time);
    }

    /// <summary>
    /// Two particles go to the lobby emitter at the center, then one goes to the options emitter
    /// per cell of a cube around it, and a sound plays at the center. No block or player state
    /// changes here.
    /// </summary>
    internal static void ApplyExplosionDamage(
        Vector3 center,
        byte ownerSlot,
        byte radius,
        ItemDefinition item,
        ushort sourceId,
        ushort shotIndex,
        float time) {
        for (int i = 1; i < 3; i++) {
            GameContext.Session.Lobby.AddParticle(center, Vector3.Zero);
        }

        // Each axis covers (int)center - radius + 1 up to, but not including, center + radius.
        // With center 10 and radius 3 that is 8 through 12, so 5 cells per axis and 125 particles.
        // A radius of 0 gives no cells.
        for (int x = (int)center.X - radius + 1; x < center.X + radius; x++) {
            for (int y = (int)center.Y - radius + 1; y < center.Y + radius; y++) {
                for (int z = (int)center.Z - radius + 1; z < center.Z + radius; z++) {
                    for (int m = 1; m < 2; m++) {
                        GameContext.Session.Options.AddParticle(
                            new Vector3(
                                x,
                                y,
                                z),
                            Vector3.Zero);
                    }
                }
            }
        }

        GameContext.Session.GetLocalPlayer().Batcher.PlaySwingSound(center);
    }

    /// <summary>
    /// Acts only when health has reached zero or below and the owner has a slot array. The block is
    /// set to empty, and the owner's round score rises only when awardScore is true.
    /// </summary>
    private static void CheckBlockDestroyed(BlockDamage damage, bool awardScore, byte ownerSlot) {
        if (damage.RemainingHealth <= 0f) {
            if (blockDamage.ContainsKey(ownerSlot)) {
                var emptyBlock = BlockState.Empty;
                // Finds the slot by reference. The block change is still recorded if no slot
                // matches.
                for (int i = 0; i < blockDamage[ownerSlot].Length; i++) {
                    if (blockDamage[ownerSlot][i] == damage) {
                        blockDamage[ownerSlot][i] = null;
                        break;
                    }
                }

                GameState.CurrentInput.RecordBlockChange(emptyBlock, damage.Target);
                if (awardScore) {
                    GameState.CurrentInput.roundManager.players[ownerSlot].RoundScore++;
                }
            }
        }
    }

    /// <summary>
    /// Walks voxel cells from the ray origin to end. It returns true at the first cell that stops
    /// the shot and sets distance to that cell's minimum corner, so distance may be slightly
    /// shorter than the real impact. On the host it also charges damage to the block.
    /// </summary>
    private static bool TraceBlocks(
        ItemDefinition item,
        Ray ray,
        Vector3 end,
        SceneObject source,
        bool isServer,
        ref float distance) {
        PlayerCharacter player = source as PlayerCharacter;
        RemotePlayer remote = source as RemotePlayer;
        var start = ray.Position;
        var delta = end - start;
        // A segment that starts and ends in the same cell crosses no block boundary, so it is
        // treated as a clear shot.
        if (new GridPoint(start) == new GridPoint(end)) {
            return false;
        }

        foreach (var current in WorldManager.EnumerateRayCells(start, end)) {
            var cell = current.Model;
            var block = current.Target;
            // While the host round is ending, or while the client flag is set, the team-anchor
            // plane along the boundary axis blocks shots in every mode except Onslaught.
            if ((isServer && GameState.CurrentInput.roundManager.IsEnding)
                || (!isServer && GameContext.Session.EnableBlur)) {
                if (GameState.Session.Mode != GameMode.Onslaught) {
                    if (WorldManager.BoundaryAxes == WorldManager.AxisFlags.Z && cell.Z == WorldManager.TeamAnchor.Z) {
                        distance = Vector3.Distance(
                            cell.ToVector3(),
                            start);
                        return true;
                    }

                    if (WorldManager.BoundaryAxes == WorldManager.AxisFlags.X && cell.X == WorldManager.TeamAnchor.X) {
                        distance = Vector3.Distance(
                            cell.ToVector3(),
                            start);
                        return true;
                    }
                }
            }

            // Only tiles with ShowBorders set stop the trace; other cells are passed through.
            if (TileTable.Tiles[(int)(byte)block.Type].ShowBorders) {
                float tx = Math.Min(
                    ((cell.X - start.X) / delta.X),
                    ((cell.X + 1u - start.X) / delta.X));
                float ty = Math.Min(
                    ((cell.Y - start.Y) / delta.Y),
                    ((cell.Y + 1u - start.Y) / delta.Y));
                float tz = Math.Min(
                    ((cell.Z - start.Z) / delta.Z),
                    ((cell.Z + 1u - start.Z) / delta.Z));
                // The slab method gives the entry point. For each axis, take the earlier of the
                // two face crossings; the latest of those is where the ray enters the cell. Start
                // (0.5,0.5,0.5) to (3.5,0.5,0.5) against cell (2,0,0) gives tx = 0.5, while Y and
                // Z give minus infinity. Subtracting 0.0001 keeps the impact just outside the
                // block, at about x = 1.9997.
                float t = Math.Max(tx, Math.Max(ty, tz)) - 0.0001f;
                var impact = new Vector3(
                    start.X + delta.X * t,
                    start.Y + delta.Y * t,
                    start.Z + delta.Z * t);
                // Three jittered particles at the impact, using the shockwave emitter for open
                // blocks and the impact emitter for others; each velocity is four times its
                // offset.
                for (int i = 0; i < 3; i++) {
                    var jitter = RandomExtensions.NextVector3(
                        GameState2.RandomSource,
                        -0.2f,
                        0.2f);
                    if (block.IsOpen()) {
                        shockwaveEmitter.AddParticle(impact + jitter, jitter * 4f);
                    } else {
                        impactEmitter.AddParticle(impact + jitter, jitter * 4f);
                    }
                }

                // With destruction off, or with an open block, the shot stops without any block
                // damage.
                if (!GameState.Session.DestructionEnabled || block.IsOpen()) {
                    for (int i = 0; i < 3; i++) {
                        var jitter = RandomExtensions.NextVector3(
                            GameState2.RandomSource,
                            -0.2f,
                            0.2f);
                        shockwaveEmitter.AddParticle(impact + jitter, jitter * 4f);
                    }

                    distance = Vector3.Distance(
                        cell.ToVector3(),
                        start);
                    return true;
                }

                for (int i = 0; i < 3; i++) {
                    var jitter = RandomExtensions.NextVector3(
                        GameSession2.rng,
                        -0.2f,
                        0.2f);
                    impactEmitter.AddParticle(impact + jitter, jitter * 4f);
                }

                // Takes the owner slot from the shooter cast that is not null.
                byte ownerSlot;
                if (player != null) {
                    ownerSlot = player.PlayerId;
                } else {
                    ownerSlot = remote.PlayerId;
                }

                // Slot choice: a slot already holding this cell wins at once. Otherwise an empty
                // slot wins, and setting oldest to MaxValue keeps any occupied slot from replacing
                // it, though a later empty slot does. With no empty slot, the slot with the
                // largest SecondsSinceHit is used. If all five sit at zero, the comparison stays
                // false and slot 0 is used.
                if (isServer) {
                    float oldest = 0f;
                    int slot = 0;
                    if (!blockDamage.ContainsKey(ownerSlot)) {
                        blockDamage.Add(ownerSlot, new BlockDamage[5]);
                    }

                    for (int i = 0; i < blockDamage[ownerSlot].Length; i++) {
                        if (blockDamage[ownerSlot][i] == null) {
                            slot = i;
                            oldest = float.MaxValue;
                        } else {
                            if (blockDamage[ownerSlot][i].Target == cell) {
                                slot = i;
                                break;
                            }

                            if (blockDamage[ownerSlot][i].SecondsSinceHit > oldest) {
                                oldest = blockDamage[ownerSlot][i].SecondsSinceHit;
                                slot = i;
                            }
                        }
                    }

                    // A new record replaces an empty slot or one tracking another cell, which
                    // evicts the older block's progress.
                    if (blockDamage[ownerSlot][slot] == null || blockDamage[ownerSlot][slot].Target != cell) {
                        blockDamage[ownerSlot][slot] = new BlockDamage(
                            TileTable.Tiles[(int)(byte)block.Type].Durability * GameState.Session.BlockStrengthModifier,
                            cell);
                    }

                    // Force is Stats.delay scaled by the shooter's combined rate for piercing
                    // weapons and by the combined scale otherwise; delay 10 at scale 1.5 removes
                    // 15 health.
                    var force = item.Stats.delay;
                    if (item.Stats.IsPiercing) {
                        force *= remote.Body.GetCombinedRate();
                    } else {
                        force *= remote.Body.GetCombinedScale();
                    }

                    blockDamage[ownerSlot][slot].RemainingHealth -= force;
                    blockDamage[ownerSlot][slot].SecondsSinceHit = 0f;
                    // Score is awarded only when the weapon kind passes IsNeutralHazard.
                    CheckBlockDestroyed(
                        blockDamage[ownerSlot][slot],
                        GameState2.IsNeutralHazard(item.Kind),
                        ownerSlot);
                }

                distance = Vector3.Distance(
                    cell.ToVector3(),
                    start);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Host resolution of a shot that lands on its first update. It finds the nearest hit player or
    /// monster within Stats.Level, lets an earlier block cut it short, adjusts the visual target's
    /// lifetime to the endpoint and then records the hit.
    /// </summary>
    private static void ResolveServerHitscan(Projectile projectile, GameTime gameTime) {
        SceneObject hit = null;
        Vector3 origin = projectile.Position;
        Vector3 direction = projectile.Direction;
        // closest starts at the weapon's range, so only hits nearer than Stats.Level count.
        float closest = projectile.Definition.Stats.Level;

        byte hitIndex = 255;
        var ray = new Ray(
            origin,
            Vector3.Normalize(direction));
        RemotePlayer shooter = GameState.CurrentInput.roundManager.players[projectile.OwnerSlot];
        // TestHitTarget returns true only when it shrank closest, so the last candidate to return
        // true is the nearest overall, and hitIndex is that target's hitbox index.
        foreach (var candidate in GameState.CurrentInput.roundManager.players.Values) {
            if (TestHitTarget(projectile, candidate, shooter, ref closest, ref hitIndex)) {
                hit = candidate;
            }
        }

        foreach (var monster in GameState.CurrentInput.roundManager.Ticker.Values) {
            if (TestHitTarget(projectile, monster, shooter, ref closest, ref hitIndex)) {
                hit = monster;
            }
        }

        float distance = projectile.Definition.Stats.Level;
        if (hit != null) {
            distance = closest;
        }

        // A spectator-gun shot that already hit something skips the block trace and so is not
        // stopped by walls.
        if (projectile.Definition.Kind != WeaponKind.XYZ_SpectatorGun || hit == null) {
            if (TraceBlocks(projectile.Definition, ray, ray.Position + ray.Direction * distance, shooter, true, ref distance)) {
                // TimeToLive is the distance from the target's position to the endpoint divided by
                // its speed: 30 units at speed 300 gives 0.1 seconds, so the visual ends where the
                // shot does.
                if (projectile.Target != null) {
                    var endpoint = projectile.Position
                                 + Vector3.Normalize(projectile.Direction)
                                 * distance;
                    var offset = endpoint - projectile.Target.Position;
                    var scaleFactor = offset.Length();
                    projectile.Target.TimeToLive = scaleFactor / projectile.Target.Velocity.Length();
                }

                return;
            }
        }

        if (projectile.Target != null) {
            var endpoint = projectile.Position
                           + Vector3.Normalize(projectile.Direction)
                           * distance;
            float scaleFactor2 = (endpoint - projectile.Target.Position).Length();
            projectile.Target.TimeToLive = scaleFactor2 / projectile.Target.Velocity.Length();
        }

        // The hit is recorded for any non-player target. A RemotePlayer counts only once its
        // respawn time has passed and while it has no radar.
        if (hit != null) {
            if (!(hit is RemotePlayer)
                || (((RemotePlayer)hit).RespawnTime < gameTime.TotalGameTime.TotalSeconds
                    && !((RemotePlayer)hit).HasRadar)) {
                GameState.CurrentInput.AddRecord(hit, hitIndex, projectile);
            }
        }
    }

    /// <summary>
    /// Returns true only if some hitbox of an eligible candidate is strictly nearer than closest.
    /// It then updates closest and the hitbox index, so callers can chain it across many candidates
    /// to find the nearest.
    /// </summary>
    internal static bool TestHitTarget(
        Projectile projectile,
        SceneObject candidate,
        SceneObject shooter,
        ref float closest,
        ref byte hitIndex) {
        if (!CanHitTarget(candidate, projectile.Definition, shooter)) {
            return false;
        }

        // Hitboxes come from QueryNearby with the projectile's Weight, which CreateProjectile set
        // from its weight argument.
        Hitbox[] hitboxes = candidate.QueryNearby(projectile.Weight);
        bool result = false;
        for (int i = 0; i < hitboxes.Length; i++) {
            var hitbox = hitboxes[i];
            var sphere = hitbox.Sphere;
            float? num;
            // Melee tools test a cone in front of the shooter; everything else tests the aim ray.
            if (GameState2.IsMeleeTool(projectile.Definition.Kind)) {
                num = IntersectSphereCone(
                    projectile.Position,
                    projectile.Direction,
                    sphere,
                    closest);
            } else {
                num = IntersectRay(projectile, sphere, closest);
            }

            // The comparison is strict, so on a tie the earlier hitbox keeps the index.
            if (num.HasValue && num.Value < closest) {
                closest = num.Value;
                hitIndex = (byte)i;
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Client counterpart of ResolveServerHitscan. It tests the same way but traces blocks with
    /// isServer false, so no block damage is charged. Its only effect on a hit is particles on
    /// another player.
    /// </summary>
    internal static void HandleGlueHit(Projectile projectile) {
        SceneObject hit = null;
        Vector3 position = projectile.Position;
        float closest = projectile.Definition.Stats.Level;
        Vector3 value = projectile.Direction;
        var ray = new Ray(
            position,
            Vector3.Normalize(value));

        byte hitIndex = 255;
        // The session player for OwnerSlot must exist, because indexing a missing key throws.
        PlayerCharacter shooter = GameContext.Session.Players[projectile.OwnerSlot];
        foreach (SceneObject current in GameContext.Session.Projectiles) {
            if (TestHitTarget(projectile, current, shooter, ref closest, ref hitIndex)) {
                hit = current;
            }
        }

        float distance = projectile.Definition.Stats.Level;
        if (hit != null) {
            distance = closest;
        }

        if (projectile.Definition.Kind != WeaponKind.XYZ_SpectatorGun || hit == null) {
            if (TraceBlocks(projectile.Definition, ray, ray.Position + ray.Direction * distance, shooter, false, ref distance)) {
                if (projectile.Target != null) {
                    var endpoint = projectile.Position
                                 + Vector3.Normalize(projectile.Direction)
                                 * distance;
                    var offset = endpoint - projectile.Target.Position;
                    var scaleFactor = offset.Length();
                    projectile.Target.TimeToLive = scaleFactor / projectile.Target.Velocity.Length();
                }

                return;
            }
        }

        if (projectile.Target != null) {
            var endpoint = projectile.Position
                           + Vector3.Normalize(projectile.Direction) * distance;
            float scaleFactor2 = (endpoint - projectile.Target.Position).Length();
            projectile.Target.TimeToLive = scaleFactor2 / projectile.Target.Velocity.Length();
        }

        // Three particles burst at the ray's end distance when the hit is a player other than the
        // local one.
        if (hit != null) {
            PlayerCharacter hitPlayer = hit as PlayerCharacter;
            if (hitPlayer != null && hitPlayer != GameContext.Session.GetLocalPlayer()) {
                var impact = ray.Position + ray.Direction * distance;
                for (int i = 0; i < 3; i++) {
                    var jitter = RandomExtensions.NextVector3(
                        GameSession2.rng,
                        -0.2f,
                        0.2f);
                    playerHitEmitter.AddParticle(impact + jitter, jitter * 4f);
                }
            }
        }
    }

    /// <summary>
    /// Returns false for targets a weapon must not affect. First come player rules (local players,
    /// or remote players when both sides are remote), then seated monsters, then vehicles, and last
    /// what hostile-threat kinds may not hit.
    /// </summary>
    internal static bool CanHitTarget(SceneObject candidate, ItemDefinition item, SceneObject shooter) {
        PlayerCharacter shooterPlayer = shooter as PlayerCharacter;
        RemotePlayer shooterRemote = shooter as RemotePlayer;
        PlayerCharacter targetPlayer = candidate as PlayerCharacter;
        RemotePlayer targetRemote = candidate as RemotePlayer;
        // A local player is out if dead, spectating, paused, eliminated, in a Crate or TankUnit,
        // or already in a death animation when hit by a meteor.
        if (targetPlayer != null) {
            if (targetPlayer.IsDeadState
                || targetPlayer.Team == Team.XYZ_Spectator
                || targetPlayer.IsPaused
                || targetPlayer.IsEliminated
                || targetPlayer.Vehicle is Crate || targetPlayer.Vehicle is TankUnit
                || (WeaponModel.IsDeathState(
                        targetPlayer.Animator.GetMotionState())
                    && (item.Kind == WeaponKind.XYZ_Meteor
                        || item.Kind == WeaponKind.XYZ_SuperMeteor))) {
                return false;
            }

            // Friendly-fire rules apply only to kinds that are not hostile threats. Onslaught
            // excludes every player; otherwise the shooter is excluded, teammates are excluded
            // when the team setting is on, and in Race so are same nonzero team index and
            // hover-drone riders.
            if (!GameState2.IsHostileThreat(item.Kind)) {
                if (GameState.Session.Mode == GameMode.Onslaught) {
                    return false;
                }

                if (shooterPlayer == targetPlayer) {
                    return false;
                }

                if (GameState.Session.IsEnabledForMode() && shooterPlayer.Team == targetPlayer.Team) {
                    return false;
                }

                if (GameState.Session.Mode == GameMode.Race && targetPlayer.TeamIndex != 0
                    && (shooterPlayer.TeamIndex == targetPlayer.TeamIndex
                        || targetPlayer.Vehicle is HoverDroneVehicle)) {
                    return false;
                }
            }
        } else if (shooterRemote != null && targetRemote != null) {
            // A remote target is out if it is respawning, spectating or disconnected, or if its
            // sequence number maps to a ticker entry of kind 0 or Tank. It is also out if the
            // shooter is respawning and firing a meteor, or if the shooter has not chosen an
            // initial class.
            if (targetRemote.RespawnPending
                || targetRemote.CurrentTeam == Team.XYZ_Spectator
                || !targetRemote.StillConnected
                || (GameState.CurrentInput.roundManager.Ticker.ContainsKey(targetRemote.SequenceNumber)
                    && (GameState.CurrentInput.roundManager.Ticker[targetRemote.SequenceNumber].Kind == 0
                        || GameState.CurrentInput.roundManager.Ticker[targetRemote.SequenceNumber].Kind == CreatureKind.XYZ_Tank))
                || (shooterRemote.RespawnPending
                    && (item.Kind == WeaponKind.XYZ_Meteor
                        || item.Kind == WeaponKind.XYZ_SuperMeteor))
                || !shooterRemote.ChooseInitialClass) {
                return false;
            }

            // The same friendly-fire rules as for local players, using CurrentTeam and Loadout; a
            // ticker entry of kind HoverDrone stands in for the vehicle test.
            if (!GameState2.IsHostileThreat(item.Kind)) {
                if (GameState.Session.Mode == GameMode.Onslaught) {
                    return false;
                }

                if (shooterRemote == targetRemote) {
                    return false;
                }

                if (GameState.Session.IsEnabledForMode() && shooterRemote.CurrentTeam == targetRemote.CurrentTeam) {
                    return false;
                }

                if (GameState.Session.Mode == GameMode.Race && targetRemote.Loadout != 0
                    && (shooterRemote.Loadout == targetRemote.Loadout
                        || (GameState.CurrentInput.roundManager.Ticker.ContainsKey(targetRemote.SequenceNumber)
                            && GameState.CurrentInput.roundManager.Ticker[targetRemote.SequenceNumber].Kind == CreatureKind.XYZ_HoverDrone))) {
                    return false;
                }
            }
        }

        MonsterActor monster = candidate as MonsterActor;
        if (monster != null) {
            // These seat filters are skipped only for a hostile kind in Onslaught. Otherwise the
            // shooter's own monster, a monster they wait for, a teammate's or same-loadout monster
            // in Race, any seated monster in Onslaught, or an AC1337 in HideAndACeek cannot be
            // hit.
            if (!GameState2.IsHostileThreat(item.Kind) || GameState.Session.Mode != GameMode.Onslaught) {
                if (shooterRemote.PlayerId == monster.Seat || monster.WaitingSeats.Contains(shooterRemote.PlayerId)
                    || (GameState.CurrentInput.roundManager.players.ContainsKey(monster.Seat) && GameState.Session.IsEnabledForMode()
                        && shooterRemote.CurrentTeam
                        == GameState.CurrentInput.roundManager.players[monster.Seat].CurrentTeam)
                    || (GameState.CurrentInput.roundManager.players.ContainsKey(monster.Seat)
                        && GameState.Session.Mode
                        == GameMode.Race && GameState.CurrentInput.roundManager.players[monster.Seat].Loadout == shooterRemote.Loadout
                        && shooterRemote.Loadout != 0)
                    || (GameState.CurrentInput.roundManager.players.ContainsKey(monster.Seat)
                        && GameState.Session.Mode
                        == GameMode.Onslaught)
                    || (GameState.Session.Mode == GameMode.HideAndACeek
                        && monster.Kind == CreatureKind.XYZ_AC1337)) {
                    return false;
                }
            }
        }

        // Vehicles follow the same pattern, keyed on the driver: the shooter's own vehicle, one
        // they ride in, or a teammate's is excluded, as is a driven vehicle in Onslaught or a
        // turret in HideAndACeek.
        Vehicle vehicle = candidate as Vehicle;
        if (vehicle != null) {
            if (!GameState2.IsHostileThreat(item.Kind) || GameState.Session.Mode != GameMode.Onslaught) {
                if (shooterPlayer == vehicle.GetDriver() || vehicle.IsPassenger(shooterPlayer)
                    || (vehicle.GetDriver() != null
                        && GameState.Session.IsEnabledForMode()
                        && shooterPlayer.Team == vehicle.GetDriver().Team)
                    || (vehicle.GetDriver() != null && GameState.Session.Mode == GameMode.Race
                        && vehicle.GetDriver().TeamIndex == shooterPlayer.TeamIndex && shooterPlayer.TeamIndex != 0)
                    || (vehicle.GetDriver() != null && GameState.Session.Mode == GameMode.Onslaught)
                    || (GameState.Session.Mode == GameMode.HideAndACeek && vehicle is RotatingTurret)) {
                    return false;
                }
            }
        }

        // Hostile-threat kinds cannot hit path walkers, bosses or the listed AI monster kinds, so
        // they only affect players and other units.
        if (GameState2.IsHostileThreat(item.Kind)) {
            if (candidate is PathWalker || candidate is BossEnemy) {
                return false;
            }

            if (monster != null) {
                if (monster.Kind == CreatureKind.XYZ_GroundAIEnemy
                    || monster.Kind == CreatureKind.XYZ_AerialAIEnemy
                    || monster.Kind == CreatureKind.XYZ_BazookaSoldierAIEnemy
                    || monster.Kind == CreatureKind.XYZ_BossAIEnemy
                    || monster.Kind == CreatureKind.XYZ_GraboidBoss
                    || monster.Kind == CreatureKind.XYZ_GroundAIEnemy
                    || monster.Kind == CreatureKind.XYZ_MiniGraboid
                    || monster.Kind == CreatureKind.XYZ_RifleSoldierAIEnemy
                    || monster.Kind == CreatureKind.XYZ_SniperSoldierAIEnemy
                    || monster.Kind == CreatureKind.XYZ_SoldierAIEnemy) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns null when the sphere center is farther than Stats.Level from the projectile;
    /// otherwise it returns the distance along the normalized aim ray at which the ray meets the
    /// sphere, or null on a miss.
    /// </summary>
    private static float? IntersectRay(
        Projectile projectile,
        BoundingSphere boundingSphere,
        float range) {
        return (boundingSphere.Center - projectile.Position).Length() > projectile.Definition.Stats.Level
            ? (float?)null
            : boundingSphere.Intersects(
                new Ray(
                    projectile.Position,
                    Vector3.Normalize(projectile.Direction)));
    }

    /// <summary>
    /// Returns the gap from position to the sphere surface when the target lies within range and
    /// inside a cone around direction; otherwise it returns null.
    /// </summary>
    internal static float? IntersectSphereCone(
        Vector3 position,
        Vector3 direction,
        BoundingSphere target,
        float range) {
        var vector = target.Center - position;
        // For unit vectors the dot product is the cosine of the angle, and 0.809017 is the cosine
        // of 36 degrees, so the center must lie within about 36 degrees of the aim. A center 2
        // ahead with radius 0.5 returns 1.5.
        return vector.Length() - target.Radius > range
               || Vector3.Dot(
                   Vector3.Normalize(vector),
                   Vector3.Normalize(direction))
               < 0.809017f
               ? (float?)null
               : (vector.Length() - target.Radius);
    }

    /// <summary>
    /// Returns true only when it removed the projectile. A hook shot out of range is turned back
    /// instead and returns false, so the caller keeps updating it.
    /// </summary>
    private static bool CheckOutOfRange(Projectile projectile, SceneObject owner, Vector3 offset) {
        RemotePlayer remote = owner as RemotePlayer;
        PlayerCharacter player = owner as PlayerCharacter;
        // Out of range means either leaving the world (not loaded, moving outward and more than 16
        // units past the bounds) or being farther from the owner than Stats.Level.
        if ((!WorldManager.IsPositionLoaded((uint)projectile.Position.X, (uint)projectile.Position.Y, (uint)projectile.Position.Z)
                && WorldManager.IsMovingOutward(projectile.Position, projectile.Direction)
                && WorldManager.DistanceOutsideBounds(projectile.Position) > 16f)
                || offset.Length()
                > projectile.Definition.Stats.Level) {
            // The first time, the hook reverses and doubles its velocity, turning (0,0,10) into
            // (0,0,-20), and the owner is switched to the returning state. That state stops the
            // reversal from repeating on later frames.
            if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
                if (remote != null && remote.Model != PlayerModel.XYZ_Returning) {
                    projectile.Direction *= -2f;
                    remote.Model = PlayerModel.XYZ_Returning;
                    GameContext.Session.Players[projectile.OwnerSlot].CarriedObjectState = PlayerModel.XYZ_Returning;
                } else if (player != null && player.CarriedObjectState != PlayerModel.XYZ_Returning) {
                    projectile.Direction *= -2f;
                    player.CarriedObjectState = PlayerModel.XYZ_Returning;
                }
            } else {
                MarkForRemoval(projectile);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Steps the ray cell by cell and returns true at the first cell where HandleBlockCollision
    /// reports a stop, or false once the ray is finished; the cell returned together with Finished
    /// is not tested.
    /// </summary>
    private static bool TraceCells(
        Projectile projectile,
        GameTime gameTime,
        WorldManager.RayState state,
        bool isServer) {
        while (true) {
            GridPoint cell = WorldManager.StepRay(ref state);
            if (state.Finished) {
                return false;
            }

            // A cannon sweeps a cube of cells around each stepped cell. Speed 2 at X 10 covers X 9
            // and 10, which is 8 cells; Speed 3 covers X 8 to 11, which is 64 cells.
            if (projectile.Definition.Kind == WeaponKind.XYZ_Cannon) {
                for (float x = (float)Math.Floor(cell.X + (-projectile.Speed / 2));
                     x < Math.Ceiling(cell.X + (projectile.Speed / 2));
                     x += 1f) {
                    for (
                        float y =
                            (float)
                            Math.Floor(
                                cell.Y + (-projectile.Speed / 2));
                        y < Math.Ceiling(cell.Y + (projectile.Speed / 2));
                        y += 1f) {
                        for (
                            float z =
                                (float)
                                Math.Floor(
                                    cell.Z + (-projectile.Speed / 2));
                            z < Math.Ceiling(cell.Z + (projectile.Speed / 2));
                            z += 1f) {
                            var vector = new Vector3(
                                x,
                                y,
                                z);
                            if (HandleBlockCollision(
                                projectile,
                                vector,
                                (float)gameTime.ElapsedGameTime.TotalSeconds,
                                isServer, gameTime)) {
                                return true;
                            }
                        }
                    }
                }
            } else if (HandleBlockCollision(projectile, cell.ToVector3(), (float)gameTime.ElapsedGameTime.TotalSeconds, isServer, gameTime)) {
                return true;
            }
        }
    }

    /// <summary>
    /// Returns true with the first primitive of candidate that touches the projectile. Sticky
    /// projectiles instead attach to the candidate and return false, so callers record no hit for
    /// them.
    /// </summary>
    private static bool IntersectsHitboxes(
        Projectile projectile,
        SceneObject candidate,
        Ray ray,
        GameTime gameTime,
        ref Hitbox hitbox) {
        // The projectile is treated as a sphere of radius Stats.weight / 2 at its current
        // position.
        var bounds = new BoundingSphere(
            projectile.Position,
            projectile.Definition.Stats.weight / 2f);
        var matrix = candidate.GetWorldMatrix();
        foreach (var box in candidate.Primitives) {
            var sphere = box.Sphere.Transform(matrix);
            bool intersects;
            // A tank gun instead casts the ray built by the caller, from the previous position
            // along this frame's displacement, and accepts an intersection value of at most 1.
            if (projectile.Definition.Kind == WeaponKind.XYZ_TankGun) {
                float? num = ray.Intersects(sphere);
                intersects = num.HasValue && num.Value <= 1f;
            } else {
                intersects = sphere.Intersects(bounds);
            }

            if (intersects) {
                // The contact point is stored in the candidate's local space together with its
                // yaw, so the sticky can follow the candidate afterwards. Movement and gravity are
                // switched off, and spinAngle takes the total game time.
                if (projectile is TargetAttachment) {
                    var sticky = projectile as TargetAttachment;
                    var inverse = Matrix.Invert(candidate.GetWorldMatrix());
                    var offset = Vector3.Transform(
                        sticky.Position,
                        inverse);
                    sticky.Direction = Vector3.Zero;

                    sticky.IsTriggered = true;
                    sticky.IsEnabled = false;

                    sticky.spinAngle = (float)gameTime.TotalGameTime.TotalSeconds;
                    // Players are identified by PlayerId with isEntity true, and monsters by Slot
                    // with isEntity false. Any other candidate must be a Unit, or the cast throws.
                    bool isEntity;
                    short targetId;
                    if (candidate is RemotePlayer) {
                        isEntity = true;
                        targetId = ((RemotePlayer)candidate).PlayerId;
                    } else if (candidate is MonsterActor) {
                        isEntity = false;
                        targetId = ((MonsterActor)candidate).Slot;
                    } else if (candidate is PlayerCharacter) {
                        isEntity = true;
                        targetId = ((PlayerCharacter)candidate).PlayerId;
                    } else {
                        isEntity = false;
                        targetId = ((Unit)candidate).ObjectId;
                    }

                    sticky.attachment = new TargetAttachment.AttachmentInfo
                                 {
                                     isEntity = isEntity,
                                     targetId = targetId,
                                     offset = offset,
                                     yawOffset = candidate.Yaw
                                 };
                    return false;
                }

                hitbox = box;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Host step for a moving projectile, run after it has moved. The order is range check,
    /// hook-return completion, NaN logging, block trace and, for automatic, sticky or mine
    /// projectiles, an entity hit test.
    /// </summary>
    private static void UpdateServerProjectile(Projectile projectile, GameTime gameTime) {
        RemotePlayer shooter = GameState.CurrentInput.roundManager.players[projectile.OwnerSlot];
        var offset = projectile.Position - shooter.Position;
        if (CheckOutOfRange(projectile, shooter, offset)) {
            return;
        }

        // A returning hook within 2 units of its owner ends grappling and is not traced further
        // this frame.
        if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot && shooter.Model == PlayerModel.XYZ_Returning
            && offset.Length() < 2f) {
            shooter.Model = PlayerModel.XYZ_None;
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040627));
            GameContext.Session.Players[projectile.OwnerSlot].SetGrappling(false);
            return;
        }

        // NaN values are logged, and the update still goes on with them.
        if (float.IsNaN(projectile.Velocity.X) || float.IsNaN(projectile.Velocity.Y)
            || float.IsNaN(projectile.Velocity.Z) || float.IsNaN(projectile.Position.X)
            || float.IsNaN(projectile.Position.Y) || float.IsNaN(projectile.Position.Z)) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040556));
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040480) + projectile.Position);
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040507) + projectile.Velocity);
        }

        var state = new WorldManager.RayState(
            projectile.Velocity,
            projectile.Position);

        // A block stop ends the step here, so a projectile that hits a block this frame is not
        // also tested against players.
        if (TraceCells(projectile, gameTime, state, true)) {
            return;
        }

        if (projectile.Definition.Stats.IsAutomatic || projectile is TargetAttachment || projectile is Mine) {
            SceneObject hit = null;
            Hitbox hitbox = null;
            // The ray starts at Velocity, which the update pass set to the position from before
            // this frame's move, and points along the move.
            var ray = new Ray(
                projectile.Velocity,
                projectile.Position - projectile.Velocity);

            // Stops at the first eligible player whose hitboxes touch. Hostile threats skip the
            // shooter, team and Race loadout filters.
            foreach (var candidate in GameState.CurrentInput.roundManager.players.Values) {
                if (candidate.RespawnPending) {
                    continue;
                }

                if (candidate.CurrentTeam != Team.XYZ_Spectator && candidate.StillConnected
                    && (!candidate.RespawnPending
                        || (projectile.Definition.Kind != WeaponKind.XYZ_Meteor
                            && projectile.Definition.Kind
                            != WeaponKind.XYZ_SuperMeteor))
                    && (GameState2.IsHostileThreat(projectile.Definition.Kind) || (shooter != candidate
                            && (!GameState.Session.IsEnabledForMode()
                                || shooter.CurrentTeam != candidate.CurrentTeam)
                            && (GameState.Session.Mode != GameMode.Race || candidate.Loadout != shooter.Loadout || candidate.Loadout == 0))) && IntersectsHitboxes(projectile, candidate, ray, gameTime, ref hitbox)) {
                    hit = candidate;
                    break;
                }
            }

            foreach (var monster in GameState.CurrentInput.roundManager.Ticker.Values) {
                if (!GameState2.IsHostileThreat(projectile.Definition.Kind)) {
                    // A Seat of 255 skips the lookups into the players table. The filters
                    // otherwise match CanHitTarget's seat rules.
                    if (shooter.PlayerId == monster.Seat || monster.WaitingSeats.Contains(shooter.PlayerId)
                        || (monster.Seat != 255 && GameState.Session.IsEnabledForMode()
                            && shooter.CurrentTeam
                            == GameState.CurrentInput.roundManager.players[monster.Seat].CurrentTeam)
                        || (monster.Seat != 255 && GameState.Session.Mode
                            == GameMode.Race
                            && GameState.CurrentInput.roundManager.players[monster.Seat].Loadout == shooter.Loadout
                            && shooter.Loadout != 0)
                        || (monster.Seat != 255 && GameState.Session.Mode == GameMode.Onslaught)
                        || (GameState.Session.Mode == GameMode.HideAndACeek
                            && monster.Kind == CreatureKind.XYZ_AC1337)) {
                        continue;
                    }
                } else if (monster.Kind == CreatureKind.XYZ_AerialAIEnemy
                           || monster.Kind == CreatureKind.XYZ_BazookaSoldierAIEnemy
                           || monster.Kind == CreatureKind.XYZ_BossAIEnemy
                           || monster.Kind == CreatureKind.XYZ_GraboidBoss
                           || monster.Kind == CreatureKind.XYZ_GroundAIEnemy
                           || monster.Kind == CreatureKind.XYZ_MiniGraboid
                           || monster.Kind == CreatureKind.XYZ_RifleSoldierAIEnemy
                           || monster.Kind == CreatureKind.XYZ_SniperSoldierAIEnemy
                           || monster.Kind == CreatureKind.XYZ_SoldierAIEnemy) {
                    continue;
                }

                if (IntersectsHitboxes(projectile, monster, ray, gameTime, ref hitbox)) {
                    hit = monster;
                }

                if (hit != null) {
                    break;
                }
            }

            // On a hit, the boss spawner spawns enemies, piercing weapons detonate and others
            // record a hit with hitbox index 0. The projectile is removed in every case.
            if (hit != null) {
                if (projectile.Definition.Kind == WeaponKind.XYZ_BossGroundSpawner) {
                    SpawnBossGroundEnemies(projectile);
                } else if (projectile.Definition.Stats.IsPiercing) {
                    projectile.Detonate(true, gameTime);
                } else {
                    GameState.CurrentInput.AddRecord(hit, 0, projectile);
                }

                MarkForRemoval(projectile);
            }
        }
    }

    /// <summary>
    /// Registers new monsters at the projectile position, stored relative to WorldCenter as
    /// half-precision packed values. Half precision holds integers exactly only up to 2048, so
    /// larger offsets are rounded.
    /// </summary>
    private static void SpawnBossGroundEnemies(Projectile projectile) {
        // Half the time one mini enemy spawns at the position; otherwise three ground enemies
        // spawn, one unit along +X, -X and +Z.
        if (random.Next(2) == 0) {
            GameState.CurrentInput.roundManager.Ticker.Register(
                new MonsterActor(
                    GameState.CurrentStage,
                    new HalfSingle(projectile.Position.X - WorldManager.WorldCenter.X).
                        PackedValue,
                    new HalfSingle(projectile.Position.Y - WorldManager.WorldCenter.Y).
                        PackedValue,
                    new HalfSingle(projectile.Position.Z - WorldManager.WorldCenter.Z).
                        PackedValue,
                    CreatureKind.XYZ_MiniGraboid,
                    GameState.CurrentInput));
        } else {
            GameState.CurrentInput.roundManager.Ticker.Register(
                new MonsterActor(
                    GameState.CurrentStage,
                    new HalfSingle(
                        projectile.Position.X - WorldManager.WorldCenter.X + 1f).PackedValue,
                    new HalfSingle(projectile.Position.Y - WorldManager.WorldCenter.Y).
                        PackedValue,
                    new HalfSingle(projectile.Position.Z - WorldManager.WorldCenter.Z).
                        PackedValue,
                    CreatureKind.XYZ_GroundAIEnemy,
                    GameState.CurrentInput));
            GameState.CurrentInput.roundManager.Ticker.Register(
                new MonsterActor(
                    GameState.CurrentStage,
                    new HalfSingle(
                        projectile.Position.X - WorldManager.WorldCenter.X - 1f).PackedValue,
                    new HalfSingle(projectile.Position.Y - WorldManager.WorldCenter.Y).
                        PackedValue,
                    new HalfSingle(projectile.Position.Z - WorldManager.WorldCenter.Z).
                        PackedValue,
                    CreatureKind.XYZ_GroundAIEnemy,
                    GameState.CurrentInput));
            GameState.CurrentInput.roundManager.Ticker.Register(
                new MonsterActor(
                    GameState.CurrentStage,
                    new HalfSingle(projectile.Position.X - WorldManager.WorldCenter.X).
                        PackedValue,
                    new HalfSingle(projectile.Position.Y - WorldManager.WorldCenter.Y).
                        PackedValue,
                    new HalfSingle(
                        projectile.Position.Z - WorldManager.WorldCenter.Z + 1f).PackedValue,
                    CreatureKind.XYZ_GroundAIEnemy,
                    GameState.CurrentInput));
        }
    }

    /// <summary>
    /// Client step for a moving projectile with the same order as UpdateServerProjectile, using
    /// session players and the CarriedObjectState owner state. Its entity pass matters mainly
    /// through IntersectsHitboxes, which attaches sticky projectiles on contact.
    /// </summary>
    private static void UpdateClientProjectile(Projectile projectile, GameTime gameTime) {
        PlayerCharacter shooter = GameContext.Session.Players[projectile.OwnerSlot];
        var offset = projectile.Position - shooter.Position;
        if (CheckOutOfRange(projectile, shooter, offset)) {
            return;
        }

        if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot && shooter.CarriedObjectState == PlayerModel.XYZ_Returning && offset.Length() < 2f) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040627));
            shooter.SetGrappling(false);
            return;
        }

        if (float.IsNaN(projectile.Velocity.X) || float.IsNaN(projectile.Velocity.Y)
            || float.IsNaN(projectile.Velocity.Z) || float.IsNaN(projectile.Position.X)
            || float.IsNaN(projectile.Position.Y) || float.IsNaN(projectile.Position.Z)) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040556));
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040480) + projectile.Position);
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040507) + projectile.Velocity);
        }

        var state = new WorldManager.RayState(
            projectile.Velocity,
            projectile.Position);

        if (TraceCells(projectile, gameTime, state, false)) {
            return;
        }

        // The player filter mirrors the host pass but uses team index, the death animation,
        // eliminated and paused flags.
        if (projectile.Definition.Stats.IsAutomatic || projectile is TargetAttachment || projectile is Mine) {
            SceneObject hit = null;
            Hitbox hitbox = null;
            var ray = new Ray(
                projectile.Velocity,
                projectile.Position - projectile.Velocity);

            foreach (var candidate in GameContext.Session.Players.Values) {
                if (candidate.IsDeadState) {
                    continue;
                }

                if (candidate.Team != Team.XYZ_Spectator && !candidate.IsEliminated && !candidate.IsPaused
                    && (!WeaponModel.IsDeathState(
                            candidate.Animator.GetMotionState())
                        || (projectile.Definition.Kind != WeaponKind.XYZ_Meteor
                            && projectile.Definition.Kind
                            != WeaponKind.XYZ_SuperMeteor))
                    && (GameState2.IsHostileThreat(projectile.Definition.Kind) || (shooter != candidate
                            && (!GameState.Session.IsEnabledForMode()
                                || shooter.Team != candidate.Team)
                            && (GameState.Session.Mode != GameMode.Race || candidate.TeamIndex != shooter.TeamIndex || candidate.TeamIndex == 0))) && IntersectsHitboxes(projectile, candidate, ray, gameTime, ref hitbox)) {
                    hit = candidate;
                    break;
                }
            }

            // Only units that are Vehicles are filtered by the friendly rules here. Hostile
            // threats skip the listed AI kinds.
            foreach (var unit in GameContext.Session.Camera2.Values) {
                var vehicle = unit as Vehicle;
                if (!GameState2.IsHostileThreat(projectile.Definition.Kind)) {
                    if (vehicle != null && (shooter == vehicle.GetDriver() || vehicle.IsPassenger(shooter)
                            || (vehicle.GetDriver() != null
                                && GameState.Session.IsEnabledForMode()
                                && shooter.Team == vehicle.GetDriver().Team)
                            || (GameState.Session.Mode == GameMode.Race && vehicle.GetDriver() != null
                                && vehicle.GetDriver().TeamIndex == shooter.TeamIndex && shooter.TeamIndex != 0) || (vehicle.GetDriver() != null && GameState.Session.Mode == GameMode.Onslaught)
                            || (GameState.Session.Mode == GameMode.HideAndACeek
                                && unit.Kind == CreatureKind.XYZ_AC1337))) {
                        continue;
                    }
                } else if (unit.Kind == CreatureKind.XYZ_AerialAIEnemy
                           || unit.Kind == CreatureKind.XYZ_BazookaSoldierAIEnemy
                           || unit.Kind == CreatureKind.XYZ_BossAIEnemy
                           || unit.Kind == CreatureKind.XYZ_GraboidBoss
                           || unit.Kind == CreatureKind.XYZ_GroundAIEnemy
                           || unit.Kind == CreatureKind.XYZ_MiniGraboid
                           || unit.Kind == CreatureKind.XYZ_RifleSoldierAIEnemy
                           || unit.Kind == CreatureKind.XYZ_SniperSoldierAIEnemy
                           || unit.Kind == CreatureKind.XYZ_SoldierAIEnemy) {
                    continue;
                }

                if (IntersectsHitboxes(projectile, unit, ray, gameTime, ref hitbox)) {
                    hit = unit;
                }

                if (hit != null) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Finds where a grenade-style projectile touched the unit block at collisionPoint and reflects
    /// or parks it there. It returns false when there was no contact, and nearestPoint is then
    /// zero.
    /// </summary>
    private static bool ResolveBlockBounce(
        Projectile projectile,
        Vector3 collisionPoint,
        out Vector3 nearestPoint) {
        // A mine that has already sprung takes no further contacts.
        if (projectile is Mine && ((Mine)projectile).IsSprung) {
            nearestPoint = Vector3.Zero;
            return false;
        }

        nearestPoint = Vector3.Zero;
        var boundingBox = new BoundingBox(
            collisionPoint,
            collisionPoint + Vector3.One);

        var bounce = projectile.Direction;
        bool result = false;
        // Velocity equal to Position means the projectile did not move this frame, so contact
        // counts only if it already sits inside the block.
        if (projectile.Position == projectile.Velocity) {
            if (boundingBox.Contains(projectile.Position)
                == ContainmentType.Contains) {
                nearestPoint = projectile.Position;
                result = true;
            }
        } else {
            // Fire trace along direction of the grenade to find where we touched.
            var vector = projectile.Position - projectile.Velocity;
            var ray = new Ray(
                projectile.Velocity,
                Vector3.Normalize(vector));

            float? num;
            boundingBox.Intersects(ref ray, out num);
            if (num.HasValue) {
                nearestPoint = ray.Position + num.Value * ray.Direction;
                result = true;
            }
        }

        // The face is found by which box face the point lies on, within 1e-5, checking bottom,
        // top, min X, max X, min Z and max Z in that order; an edge or corner takes the first
        // match. If none matches, the normal stays zero and the direction is unchanged.
        if (result) {
            var normal = Vector3.Zero;
            // Floor and ceiling hits keep 70% of horizontal speed and reverse 30% of vertical
            // speed, so (4,-10,2) becomes (2.8,3,1.4).
            if (Math.Abs(nearestPoint.Y - collisionPoint.Y) < 1E-05f) {
                normal = Vector3.Down;
                bounce = new Vector3(
                    bounce.X * 0.7f,
                    -bounce.Y * 0.3f,
                    bounce.Z * 0.7f);
            } else if (Math.Abs(nearestPoint.Y - (collisionPoint.Y + 1f)) < 1E-05f) {
                normal = Vector3.Up;
                bounce = new Vector3(
                    bounce.X * 0.7f,
                    -bounce.Y * 0.3f,
                    bounce.Z * 0.7f);
            } else if (Math.Abs(nearestPoint.X - collisionPoint.X) < 1E-05f) {
                // Side hits reverse and keep 30% of that axis and leave the other two axes
                // unchanged.
                normal = Vector3.Left;
                bounce = new Vector3(
                    -bounce.X * 0.3f,
                    bounce.Y,
                    bounce.Z);
            } else if (Math.Abs(nearestPoint.X - (collisionPoint.X + 1f)) < 1E-05f) {
                normal = Vector3.Right;
                bounce = new Vector3(
                    -bounce.X * 0.3f,
                    bounce.Y,
                    bounce.Z);
            } else if (Math.Abs(nearestPoint.Z - collisionPoint.Z) < 1E-05f) {
                normal = Vector3.Forward;
                bounce = new Vector3(
                    bounce.X,
                    bounce.Y,
                    -bounce.Z * 0.3f);
            } else if (Math.Abs(nearestPoint.Z - (collisionPoint.Z + 1f)) < 1E-05f) {
                normal = Vector3.Backward;
                bounce = new Vector3(
                    bounce.X,
                    bounce.Y,
                    -bounce.Z * 0.3f);
            }

            // Mines stop, switch off gravity, move 0.001 against the outward normal (into the
            // block) and store that normal for HandleBlockCollision.
            if (projectile is Mine) {
                projectile.IsTriggered = true;
                projectile.Direction = Vector3.Zero;
                projectile.IsEnabled = false;
                nearestPoint -= (normal * 0.001f);
                projectile.Position = nearestPoint;
                ((Mine)projectile).SurfaceNormal = normal;
            } else {
                // Hook shots and stickies are placed 0.001 inside the face. Other bouncers move
                // 0.001 along the new direction, so the next trace starts clear of the face.
                if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot || projectile is TargetAttachment) {
                    projectile.IsTriggered = true;
                    nearestPoint -= (normal * 0.001f);
                    projectile.Position = nearestPoint;
                } else {
                    projectile.Direction = bounce;
                    projectile.Position = nearestPoint + bounce * 0.001f;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Queues cubes, ropes and trail particles, marks detector highlights, draws visible models or
    /// defers those stuck to the local player, and finally uploads and draws all queued cubes in
    /// one call. Everything happens under the active-list lock.
    /// </summary>
    internal static void DrawProjectiles(GameTime gameTime) {
        lock (activeProjectiles) {
            sphereVertices.Clear();
            pendingDraws.Clear();

            // Sets culling and depth explicitly because the state left by earlier draws is unknown
            // here.
            GameContext.GetDevice().RasterizerState = RasterizerState.CullCounterClockwise;
            GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
            foreach (var projectile in activeProjectiles) {
                // Removed projectiles are skipped for cubes but still emit trail particles until
                // the sweep takes them out.
                if (!projectile.IsRemoved && projectile.Definition.Effects.DrawsSphere) {
                    QueueSphere(projectile.Position, projectile.Speed, projectile.Tint);
                }

                if (projectile.Definition.Effects.LeavesTrail) {
                    bulletTrailEmitter.AddParticle(projectile.Position, Vector3.Zero);
                }

                // The rope runs from 0.8 below the owner's position to the projectile. Since the
                // cube spans plus or minus 1, scaling by 0.005 and half the span gives a rope 0.01
                // thick and exactly span long, centered at the midpoint.
                if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
                    var anchor = GameContext.Session.Players[projectile.OwnerSlot].Position
                                - new Vector3(0f, 0.8f, 0f);
                    var middle = (projectile.Position + anchor) / 2f;
                    var span = projectile.Position - anchor;
                    // Yaw is atan2(x, z) and pitch is atan2(-y, horizontal length), which turns
                    // the cube's Z axis onto the span.
                    QueueSphereWithMatrix(
                        Color.Navy,
                        Matrix.CreateScale(
                            0.005f,
                            0.005f,
                            span.Length() / 2f) * Matrix.CreateFromYawPitchRoll(
                            (float)Math.Atan2(span.X, span.Z),
                            (float)Math.Atan2(-span.Y, Math.Sqrt(span.X * span.X + span.Z * span.Z)),
                            0.0f) * Matrix.CreateTranslation(middle));
                }

                // The radius is a quarter of world width plus depth, divided by the number of
                // active players. A 128 by 128 world gives 64; with 4 players that is 16, so the
                // squared range is 256.
                if (projectile.Definition.Kind == WeaponKind.XYZ_AC1337PlayerDetector) {
                    float radius = (WorldManager.WorldBounds.Max.X - WorldManager.WorldBounds.Min.X
                                + (WorldManager.WorldBounds.Max.Z - WorldManager.WorldBounds.Min.Z)) / 4f;
                    float scaleFactor = radius / GameContext.Session.CountActivePlayers();
                    float rangeSquared = scaleFactor * scaleFactor;
                    foreach (var player in GameContext.Session.Players.Values) {
                        if (Vector3.DistanceSquared(player.Position, projectile.Position) <= rangeSquared
                            && !player.IsEliminated && !player.IsPaused
                            && !WeaponModel.IsDeathState(
                                player.Animator.GetMotionState())) {
                            highlightedPlayers.Add(player);
                        }
                    }
                }

                // This condition matches the one LoadModels uses to add placeholder models, so the
                // lookups below always find an entry.
                if (!projectile.Definition.Model.isVisible && !projectile.Definition.Effects.DrawsSphere) {
                    // A sticky attached to the local id's entity is deferred to
                    // DrawPendingProjectiles rather than drawn here.
                    TargetAttachment sticky = projectile as TargetAttachment;
                    if (sticky != null && sticky.attachment.HasValue && sticky.attachment.Value.isEntity
                            && sticky.attachment.Value.targetId == GameContext.Session.GetLocalTeamId()) {
                        pendingDraws.Add(projectile);
                    } else if (GameContext.Session.Camera.Frustum.Intersects(
                            new BoundingSphere(
                                projectile.Position,
                                1f))) {
                        // Only projectiles whose unit sphere touches the camera frustum are drawn;
                        // the tint from GetRenderScale becomes both ambient and diffuse color.
                        var color = projectile.GetRenderScale();

                        foreach (
                            var mesh in
                                projectileModels[projectile.Definition.Kind].Meshes) {
                            foreach (var effect in mesh.Effects) {
                                // The cast throws InvalidCastException unless every mesh effect of
                                // these models is a SkinnedEffect.
                                var skinnedEffect =
                                    (SkinnedEffect)
                                    effect;
                                skinnedEffect.SetBoneTransforms(
                                    boneTransforms[projectile.Definition.Kind]);
                                skinnedEffect.World =
                                    projectile.GetWorldMatrix(
                                        gameTime);
                                skinnedEffect.View =
                                    GameContext.Session.Camera.GetView();
                                skinnedEffect.Projection =
                                    GameContext.Session.Camera.GetProjection();
                                skinnedEffect.Alpha = 1f;
                                skinnedEffect.EnableDefaultLighting();
                                skinnedEffect.DirectionalLight0.
                                    SpecularColor =
                                    Vector3.Zero;
                                skinnedEffect.DirectionalLight1.
                                    DiffuseColor =
                                    Vector3.Zero;
                                skinnedEffect.EmissiveColor = Vector3.Zero;
                                skinnedEffect.PreferPerPixelLighting = true;
                                skinnedEffect.SpecularPower = 20f;
                                skinnedEffect.AmbientLightColor = color;
                                skinnedEffect.DiffuseColor = color;
                            }

                            mesh.Draw();
                        }
                    }
                }
            }

            if (sphereVertices.Count > 0) {
                GameContext.GetDevice().SetVertexBuffer(null);
                // Caps the upload to the buffer's 3600 vertices, so cubes beyond the hundredth are
                // not drawn.
                int count = sphereVertices.Count > 3600 ? 3600 : sphereVertices.Count;
                // The list's own array is read by a field name that is a hidden string; ToArray gives the same items.
                var items = sphereVertices.ToArray();
                sphereVertexBuffer.SetData(
                    items,
                    0,
                    count);
                GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
                GameContext.GetDevice().BlendState = BlendState.Opaque;
                sphereEffect.Parameters[ResourceStrings.ResolveString(474067592)].
                    SetValue(Matrix.Identity);
                sphereEffect.Parameters[ResourceStrings.ResolveString(474084930)].SetValue(
                    GameContext.Session.Camera.GetView());
                sphereEffect.Parameters[ResourceStrings.ResolveString(474084949)].SetValue(GameContext.Session.Camera.GetProjection());
                sphereEffect.CurrentTechnique.Passes[0].Apply();
                GameContext.GetDevice().SetVertexBuffer(sphereVertexBuffer);
                // Each triangle uses three vertices, so count / 3 triangles are drawn; 3600
                // vertices gives 1200.
                GameContext.GetDevice().DrawPrimitives(PrimitiveType.TriangleList, 0, count / 3);
            }
        }
    }

    /// <summary>
    /// Draws the models DrawProjectiles set aside, with fixed gray lighting in place of each
    /// projectile's tint. It must follow DrawProjectiles in the same frame, because that call
    /// rebuilds pendingDraws.
    /// </summary>
    internal static void DrawPendingProjectiles(GameTime gameTime) {
        lock (activeProjectiles) {
            foreach (var projectile in pendingDraws) {
                foreach (
                    var mesh in
                        projectileModels[projectile.Definition.Kind].Meshes) {
                    foreach (var effect in mesh.Effects) {
                        var skinnedEffect = (SkinnedEffect)effect;
                        skinnedEffect.SetBoneTransforms(
                            boneTransforms[projectile.Definition.Kind]);
                        skinnedEffect.World =
                            projectile.GetWorldMatrix(
                                gameTime);
                        skinnedEffect.View =
                            GameContext.Session.Camera.GetView();
                        skinnedEffect.Projection =
                            GameContext.Session.Camera.GetProjection();
                        skinnedEffect.Alpha = 1f;
                        skinnedEffect.EnableDefaultLighting();
                        skinnedEffect.DirectionalLight0.SpecularColor =
                            Color.DimGray.ToVector3();
                        skinnedEffect.DirectionalLight1.DiffuseColor =
                            Color.DimGray.ToVector3();
                        skinnedEffect.PreferPerPixelLighting = true;
                        skinnedEffect.SpecularPower = 20f;
                        skinnedEffect.AmbientLightColor =
                            Color.Gray.ToVector3();
                        skinnedEffect.DiffuseColor = Color.Gray.ToVector3();
                    }

                    mesh.Draw();
                }
            }
        }
    }

    /// <summary>
    /// Runs without the lock. It calls OnAnimate with the camera distance divided by 10, clamped
    /// between 1 and 10, so 35 units gives 3.5, 5 gives 1 and 200 gives 10. It then clears the
    /// list, so a highlight lasts for one draw only.
    /// </summary>
    internal static void UpdatePlayerHighlights() {
        foreach (var player in highlightedPlayers) {
            var offset = player.Position - GameContext.Session.Camera.GetPosition();
            float distance = offset.Length();
            player.OnAnimate(
                Math.Min(10f, Math.Max(1f, distance / 10f)));
        }

        highlightedPlayers.Clear();
    }

    /// <summary>
    /// Returns the number of registered pool types, six after the static constructor, not the
    /// number of pooled instances.
    /// </summary>
    internal static int GetPoolCount() {
        return pools.Count;
    }

    /// <summary>
    /// Detonates at once and flags the projectile; it leaves the list at the next sweep.
    /// </summary>
    internal static void DetonateProjectile(Projectile projectile, bool isServer, GameTime gameTime) {
        projectile.Detonate(isServer, gameTime);
        MarkForRemoval(projectile);
    }

    /// <summary>
    /// Flags only the first matching charge and does not call Detonate, so one charge disappears
    /// per call with no explosion from here.
    /// </summary>
    internal static void DetonateChargesOfOwner(byte ownerSlot) {
        lock (activeProjectiles) {
            foreach (var projectile in activeProjectiles) {
                if (projectile is RotatingBody && projectile.OwnerSlot == ownerSlot) {
                    MarkForRemoval(projectile);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Explodes the owner's first charge with parameters from the event, then flags it for removal.
    /// </summary>
    internal static void DetonateChargeWithEffect(byte ownerSlot, GameHost2.ExplosionEvent explosion, GameTime gameTime) {
        lock (activeProjectiles) {
            foreach (var projectile in activeProjectiles) {
                if (projectile is RotatingBody && projectile.OwnerSlot == ownerSlot) {
                    Projectile.Explode(
                        projectile.Position, ownerSlot, explosion.Rotation, projectile.Definition, explosion.Left, explosion.Top, explosion.Right, explosion.Count,
                        explosion.Count, explosion.Scale, true, false, gameTime);
                    MarkForRemoval(projectile);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Decides what happens when a projectile enters cell and returns true when the trace must
    /// stop. The cases are the team-anchor plane, bouncing or sticking for grenades and hooks, and
    /// spending Count to break through blocks for other shots.
    /// </summary>
    private static bool HandleBlockCollision(
        Projectile projectile,
        Vector3 cell,
        float elapsed,
        bool isServer,
        GameTime gameTime) {
        // remote exists only on the host, so hook model updates for it are skipped on clients. The
        // session player for OwnerSlot must exist on both sides.
        RemotePlayer remote = (!isServer) ? null : GameState.CurrentInput.roundManager.players[projectile.OwnerSlot];
        PlayerCharacter player = GameContext.Session.Players[projectile.OwnerSlot];

        // On the anchor plane the projectile detonates. A hook shot ends grappling instead of
        // being flagged.
        if (isServer && GameState.CurrentInput.roundManager.IsEnding || !isServer && GameContext.Session.EnableBlur) {
            if (WorldManager.BoundaryAxes == WorldManager.AxisFlags.Z && (uint)cell.Z == WorldManager.TeamAnchor.Z
                || WorldManager.BoundaryAxes == WorldManager.AxisFlags.X && (uint)cell.X == WorldManager.TeamAnchor.X) {
                projectile.Detonate(isServer, gameTime);
                if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474040422));
                    if (remote != null) {
                        remote.Model = PlayerModel.XYZ_None;
                    }

                    player.SetGrappling(false);
                } else {
                    MarkForRemoval(projectile);
                }

                return true;
            }
        }

        var block = WorldManager.GetBlockAt(cell);
        // Cells that are not solid return false, and the trace continues.
        if (TileTable.Tiles[(int)(byte)block.Type].IsSolid) {
            if (projectile.Definition.Sound == FireMode.XYZ_Grenade
                || projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
                Vector3 contact;
                // A contact always stops the trace for this frame, even for a plain bounce.
                // Without a contact the projectile passes through the cell.
                if (ResolveBlockBounce(projectile, cell, out contact)) {
                    projectile.Offset = contact;
                    if (projectile is TargetAttachment) {
                        var sticky = projectile as TargetAttachment;
                        sticky.Direction = Vector3.Zero;
                        sticky.IsTriggered = true;
                        sticky.spinAngle = elapsed;
                        sticky.attachment = null;

                        sticky.IsEnabled = false;
                    } else if (projectile is Mine) {
                        // The mine sinks 0.35 against the surface normal stored by
                        // ResolveBlockBounce.
                        projectile.Position = projectile.Position - ((Mine)projectile).SurfaceNormal * 0.35f;
                        projectile.Offset = contact;
                    } else if (projectile.Definition.Kind == WeaponKind.XYZ_GunkGrenade
                        || projectile.Definition.Kind == WeaponKind.XYZ_GlueGrenade) {
                        projectile.Detonate(isServer, gameTime);
                        MarkForRemoval(projectile);
                    } else if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
                        projectile.Offset = contact;
                        projectile.IsTriggered = true;

                        if (remote != null) {
                            remote.Model = PlayerModel.XYZ_Retracting;
                        }

                        projectile.Position = contact;
                        player.CarriedObjectState = PlayerModel.XYZ_Retracting;
                        player.SetDeadState(false);
                        player.Velocity.Y = 0f;
                        player.ElapsedMilliseconds = 0.0;
                    }

                    return true;
                }
            } else {
                // Count works as a budget against durability, truncated to int. Count 5 through a
                // durability-2 block leaves 3, so the shot continues; a later durability-4 block
                // leaves -1 and removes it. An open block zeroes the budget.
                projectile.Count -= (int)TileTable.Tiles[(int)(byte)block.Type].Durability;
                if (block.IsOpen()) {
                    projectile.Count = 0;
                }

                // On the host, with destruction on, every non-open block the shot passes through
                // is set to empty, even when the shot carries on.
                if (!block.IsOpen() && GameState.Session.DestructionEnabled) {
                    if (isServer) {
                        GameState.CurrentInput.RecordBlockChange(BlockState.Empty, new GridPoint(cell));
                    }
                }

                if (projectile.Count <= 0) {
                    MarkForRemoval(projectile);
                    if (projectile.Definition.Stats.IsPiercing) {
                        if (isServer) {
                            // On the host, a meteor detonates 2 units lower when a connected,
                            // non-spectating, non-respawning player is more than 3 below it and
                            // within 4 on both X and Z.
                            if (projectile.Definition.Kind == WeaponKind.XYZ_Meteor
                                || projectile.Definition.Kind == WeaponKind.XYZ_SuperMeteor) {
                                foreach (
                                    var candidate in
                                        GameState.CurrentInput
                                          .roundManager.players.Values) {
                                    if (candidate.CurrentTeam != Team.XYZ_Spectator
                                        && candidate.StillConnected && !candidate.RespawnPending
                                        && candidate.Position.Y < projectile.Position.Y - 3f
                                        && Math.Abs(
                                            candidate.Position.X - projectile.Position.X
                                        ) <= 4f
                                        && Math.Abs(
                                            candidate.Position.Z - projectile.Position.Z
                                        ) <= 4f) {
                                        cell.Y -= 2f;
                                        break;
                                    }
                                }
                            }
                        }

                        projectile.Position = cell;
                        projectile.Detonate(isServer, gameTime);
                        if (isServer && projectile.Definition.Kind == WeaponKind.XYZ_BossGroundSpawner) {
                            SpawnBossGroundEnemies(projectile);
                        }
                    }

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Flags every active projectile. They are returned to pools by the next update sweep, and
    /// local hook shots send their message as they are flagged.
    /// </summary>
    internal static void SyncProjectileStates() {
        lock (activeProjectiles) {
            for (int i = 0; i < activeProjectiles.Count; i++) {
                if (!activeProjectiles[i].IsRemoved) {
                    MarkForRemoval(activeProjectiles[i]);
                }
            }
        }
    }

    /// <summary>
    /// Resets the projectile id counter and then clears the active list.
    /// </summary>
    internal static void ResetProjectiles() {
        Projectile.IdCounter = 0;
        ClearProjectiles();
    }

    /// <summary>
    /// Returns every projectile to its pool right away, flagged or not, and empties the list
    /// without waiting for a sweep.
    /// </summary>
    internal static void ClearProjectiles() {
        lock (activeProjectiles) {
            foreach (var projectile in activeProjectiles) {
                ReturnToPool(projectile);
            }

            activeProjectiles.Clear();
        }
    }

    /// <summary>
    /// Keeps each owner key and empties its list.
    /// </summary>
    internal static void ClearShotHistory() {
        foreach (var list in recentShotIds.Values) {
            list.Clear();
        }
    }

    /// <summary>
    /// Client pass: it moves each live projectile, runs its client step, then sweeps flagged ones
    /// back to their pools and clears shot history. Nothing called inside the foreach may add to or
    /// remove from activeProjectiles, or the enumeration throws.
    /// </summary>
    internal static void UpdateProjectiles(GameTime gameTime) {
        lock (activeProjectiles) {
            foreach (var projectile in activeProjectiles) {
                if (projectile.UpdateLifetime(gameTime, false)) {
                    // A shot index listed under its owner is dropped without being processed
                    // further.
                    if (recentShotIds.ContainsKey(projectile.OwnerSlot) && recentShotIds[projectile.OwnerSlot].Contains(projectile.Index)) {
                        MarkForRemoval(projectile);
                        continue;
                    }

                    // Visible-model shots resolve on their first update and are flagged at once.
                    if (projectile.Definition.Model.isVisible) {
                        HandleGlueHit(projectile);
                        MarkForRemoval(projectile);
                    } else {
                        if (projectile.Definition.Effects.LeavesTrail) {
                            bulletTrailEmitter.AddParticle(projectile.Position, Vector3.Zero);
                        }

                        if (!projectile.IsTriggered) {
                            // Velocity is set to the position before moving; the ray code and the
                            // bounce code read it as the previous position.
                            projectile.Velocity = projectile.Position;
                            if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
                                if (GameContext.Session.Players.ContainsKey(projectile.OwnerSlot) && GameContext.Session.Players[projectile.OwnerSlot].CarriedObjectState == PlayerModel.XYZ_Returning) {
                                    PlayerCharacter owner = GameContext.Session.Players[projectile.OwnerSlot];
                                    var offset = projectile.Position - owner.Position;
                                    // A returning hook moves toward its owner at GetScaledSize
                                    // units per second until it is within 1 unit, then snaps onto
                                    // the owner.
                                    if (offset.LengthSquared() > 1f) {
                                        projectile.Position -= (float)gameTime.ElapsedGameTime.TotalSeconds * projectile.Definition.Stats.GetScaledSize() * Vector3.Normalize(offset);
                                    } else {
                                        projectile.Position = owner.Position;
                                    }
                                } else {
                                    projectile.Position += projectile.Direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
                                }
                            } else {
                                projectile.Position += projectile.Direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            }

                            if (projectile.IsEnabled) {
                                // Gravity is applied after the move: each frame adds -9.8 times
                                // the frame seconds times GravityScale to the velocity, which is
                                // about -0.157 at 0.016 s and scale 1.
                                projectile.Direction += new Vector3(0f, -9.8f * (float)gameTime.ElapsedGameTime.TotalSeconds * GameState.Session.GravityScale, 0f);
                            }

                            UpdateClientProjectile(projectile, gameTime);
                        }
                    }
                } else {
                    MarkForRemoval(projectile);
                }
            }

            // The sweep walks backwards and swaps each flagged item with the last before RemoveAt,
            // so removal costs O(1). Items after i were already kept, so swapping one into i skips
            // nothing, though list order changes.
            for (int i = activeProjectiles.Count - 1; i >= 0; i--) {
                var projectile = activeProjectiles[i];
                if (projectile.IsRemoved) {
                    ReturnToPool(projectile);
                    if (i != activeProjectiles.Count - 1) {
                        var last = activeProjectiles[activeProjectiles.Count - 1];
                        activeProjectiles[activeProjectiles.Count - 1] = activeProjectiles[i];
                        activeProjectiles[i] = last;
                    }

                    activeProjectiles.RemoveAt(activeProjectiles.Count - 1);
                    GameState2.Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474040344), projectile.Definition.Kind, ResourceStrings.ResolveString(474040379), projectile.OwnerSlot, ResourceStrings.ResolveString(474075632), GameContext.Session.Players[projectile.OwnerSlot].Profile.Name, ResourceStrings.ResolveString(474071202)));
                }
            }
        }

        // Runs after the lock is released, so shot indices only affect the update that just ran.
        ClearShotHistory();
    }

    /// <summary>
    /// Host pass: the same movement as UpdateProjectiles, but with host resolution and host steps.
    /// It also ages block-damage records and then sweeps flagged projectiles; shot history is not
    /// cleared here.
    /// </summary>
    internal static void UpdateHitscanProjectiles(GameTime gameTime) {
        lock (activeProjectiles) {
            foreach (var projectile in activeProjectiles) {
                if (projectile.UpdateLifetime(gameTime, true)) {
                    if (projectile.Definition.Model.isVisible) {
                        ResolveServerHitscan(projectile, gameTime);
                        MarkForRemoval(projectile);
                    } else if (!projectile.IsTriggered) {
                        projectile.Velocity = projectile.Position;
                        if (projectile.Definition.Kind == WeaponKind.XYZ_HookShot) {
                            if (GameState.CurrentInput.roundManager.players.ContainsKey(projectile.OwnerSlot) && GameState.CurrentInput.roundManager.players[projectile.OwnerSlot].Model == PlayerModel.XYZ_Returning) {
                                var owner = GameState.CurrentInput.roundManager.players[projectile.OwnerSlot];
                                Vector3 offset = projectile.Position - owner.Position;
                                if (offset.LengthSquared() > 1f) {
                                    projectile.Position -= (float)gameTime.ElapsedGameTime.TotalSeconds * projectile.Definition.Stats.GetScaledSize() * Vector3.Normalize(offset);
                                } else {
                                    projectile.Position = owner.Position;
                                }
                            } else {
                                projectile.Position += projectile.Direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            }
                        } else {
                            projectile.Position += projectile.Direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }

                        if (projectile.IsEnabled) {
                            projectile.Direction += new Vector3(0f, -9.8f * (float)gameTime.ElapsedGameTime.TotalSeconds * GameState.Session.GravityScale, 0f);
                        }

                        UpdateServerProjectile(projectile, gameTime);
                    }
                } else {
                    MarkForRemoval(projectile);
                }
            }

            // Drops records whose cell no longer holds the block type first hit (destroyed or
            // replaced) and ages the rest, which feeds the eviction rule in TraceBlocks.
            foreach (var array in blockDamage.Values) {
                for (int i = 0; i < array.Length; i++) {
                    if (array[i] != null) {
                        if (WorldManager.GetBlock(array[i].Target.X, array[i].Target.Y, array[i].Target.Z).Type != array[i].BlockType) {
                            array[i] = null;
                        } else {
                            array[i].SecondsSinceHit += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }
                    }
                }
            }

            for (int i = activeProjectiles.Count - 1; i >= 0; i--) {
                var projectile = activeProjectiles[i];
                if (projectile.IsRemoved) {
                    ReturnToPool(projectile);
                    if (i != activeProjectiles.Count - 1) {
                        var last = activeProjectiles[activeProjectiles.Count - 1];
                        activeProjectiles[activeProjectiles.Count - 1] = activeProjectiles[i];
                        activeProjectiles[i] = last;
                    }

                    activeProjectiles.RemoveAt(activeProjectiles.Count - 1);
                    GameState2.Log.BufferInfo(
                        string.Concat(
                            ResourceStrings.ResolveString(
                                474040344), projectile.Definition.Kind,
                            ResourceStrings.ResolveString(474040379), projectile.OwnerSlot,
                            ResourceStrings.ResolveString(474075632),
                            GameContext.Session.Players[projectile.OwnerSlot].Profile.Name,
                            ResourceStrings.ResolveString(474071202)));
                }
            }
        }
    }

    /// <summary>
    /// Re-links a player to their hook shot by Index and owner and sets the shooting state; with no
    /// match nothing changes.
    /// </summary>
    internal static void AssignHookShotTarget(PlayerCharacter player, ushort index) {
        lock (activeProjectiles) {
            foreach (var projectile in activeProjectiles) {
                if (projectile.Index == index && projectile.OwnerSlot == player.PlayerId) {
                    player.CarriedObjectState = PlayerModel.XYZ_Shooting;
                    player.Grapple = projectile;
                    break;
                }
            }
        }
    }
}
