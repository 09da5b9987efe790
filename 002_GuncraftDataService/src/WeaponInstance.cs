/*
 * Runtime state of one weapon for its owner, built from an ItemDefinition picked by weapon kind,
 * grenade kind or skin id. Initialize resets the counters from the definition. Update advances
 * three millisecond timers and moves Ammo between rule bounds, depending on zoom and the auto-fire
 * binding. Two static helpers test weapon kinds against fixed lists.
 */
using System;
using Microsoft.Xna.Framework;

sealed class WeaponInstance
{
    internal readonly ItemDefinition Data;
    internal int Columns;
    internal int Rows;
    internal int Capacity;
    internal float Cooldown;
    internal float Elapsed;
    internal int Ammo;
    internal int Burst;
    internal float ReloadTime;
    internal PlayerCharacter   Owner;

    internal WeaponInstance(WeaponKind kind, PlayerCharacter owner)
    {
        Data = GameState2.WeaponDefinitions[kind];
        Owner = owner;
        Initialize();
    }

    /// <summary>
    /// A grenade maps to its weapon kind and reuses the weapon-kind constructor.
    /// </summary>
    internal WeaponInstance(GrenadeKind grenade, PlayerCharacter owner)
        : this(GameState2.GrenadeDefinitions[grenade].Weapon, owner)
    {
    }

    internal WeaponInstance(uint skinId, PlayerCharacter owner)
    {
        Data = GameState2.SkinPackages.GetById(skinId).Profile;
        Owner = owner;
        Initialize();
    }

    internal void Initialize()
    {
        Columns = Data.Model.ColumnCount;
        Rows = Data.Model.RowCount;
        // Rows times columns minus one row; for example, 4 rows and 6 columns give 20.
        Capacity = Data.Model.RowCount * Data.Model.ColumnCount - Data.Model.RowCount;
        Cooldown = Data.SpawnInfo.InitialCooldown;
        Ammo = Data.Rules.DefaultValue;
        Burst = 0;
        ReloadTime = Data.SpawnInfo.Offset;
    }

    internal void Update(GameTime gameTime)
    {
        TimeSpan               cooldownStep = gameTime.ElapsedGameTime;
        TimeSpan elapsedStep = gameTime.ElapsedGameTime;
        TimeSpan reloadStep = gameTime.ElapsedGameTime;
        // All three timers accumulate elapsed milliseconds.
        Cooldown += (float)cooldownStep.TotalMilliseconds;
        Elapsed += (float)elapsedStep.TotalMilliseconds;
        ReloadTime += (float)reloadStep.TotalMilliseconds;
        // The decay logic runs when the auto-fire binding is inactive, or always when Rows is
        // zero.
        if (!InputBindings.IsBinding13Active(Data.Model.AutoFire) || Rows == 0)
        {
            // Every DecayInterval ms, Ammo drops by DecayStep, but not below AimedMinimum when
            // aiming or DefaultValue otherwise. For example, from 10 with step 3 and default 5, it
            // goes to 7, then to 5.
            if (Elapsed >= Data.Rules.DecayInterval)
            {
                if (Data.Rules.SupportsAim && Owner.GetWeapons().IsZoomed)
                {
                    Ammo = Math.Max(Ammo - Data.Rules.DecayStep, Data.Rules.AimedMinimum);
                }
                else
                {
                    Ammo = Math.Max(Ammo - Data.Rules.DecayStep, Data.Rules.DefaultValue);
                }
                // Resets to zero, so any overshoot past the interval is dropped.
                Elapsed -= Elapsed;
            }
            // A zero interval instead clamps Ammo down to the aimed or normal maximum, depending
            // on zoom.
            if (Data.Rules.DecayInterval == 0f)
            {
                Ammo = Math.Min(Owner.GetWeapons().IsZoomed ? Data.Rules.AimedMaximum : Data.Rules.Maximum, Ammo);
            }
        }
        // When not zoomed, Ammo below the default recovers by RecoveryStep, without passing
        // DefaultValue.
        if (!Owner.GetWeapons().IsZoomed && Ammo < Data.Rules.DefaultValue)
        {
            Ammo = Math.Min(Ammo + Data.Rules.RecoveryStep, Data.Rules.DefaultValue);
        }
        // While zoomed on an aim-capable weapon, Ammo never exceeds AimedMaximum.
        if (Data.Rules.SupportsAim && Owner.GetWeapons().IsZoomed && Ammo > Data.Rules.AimedMaximum)
        {
            Ammo = Data.Rules.AimedMaximum;
        }
    }

    /// <summary>
    /// True for exactly the ten listed kinds.
    /// </summary>
    internal static bool IsTurretWeapon(WeaponKind kind) => kind == WeaponKind.XYZ_Turret
        || kind == WeaponKind.XYZ_AC1337MachineGun
        || kind == WeaponKind.XYZ_AC1337MassiveExplosion
        || kind == WeaponKind.XYZ_AC1337RapidFireBazooka
        || kind == WeaponKind.XYZ_Cannon
        || kind == WeaponKind.XYZ_Catapult
        || kind == WeaponKind.XYZ_HelicopterGun
        || kind == WeaponKind.XYZ_HelicopterMissile
        || kind == WeaponKind.XYZ_AttackBikeGun
        || kind == WeaponKind.XYZ_TankGun;

    /// <summary>
    /// False only for the three listed kinds, and true for every other kind.
    /// </summary>
    internal static bool IsFallingHazard(WeaponKind kind) => kind != WeaponKind.XYZ_ArrowTrap
        && kind != WeaponKind.XYZ_Meteor
        && kind != WeaponKind.XYZ_SuperMeteor;
}
