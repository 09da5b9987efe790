/*
 * Loads a shared set of weapon, movement and ambient sound effects once, then plays and stops them
 * for one scene object (the owner) through the GraphicsSettings play/stop helpers. Each one-shot
 * plays either at a world position or from a scene object, with the session's local player passed
 * as the listener. Held sounds come in Begin/End pairs; when the owner is the local player, those
 * pairs also send a small reliable message so other peers can mirror them. On receipt,
 * DispatchItemEvent turns that event back into the matching Begin/End call. All sound assets are
 * static and shared by every instance, so LoadSounds must run before any Play method has something
 * to play; the cycle position and random generator are per instance.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Each instance is bound to one SceneObject for its whole life; all effect fields are static, so
/// loading through any instance fills them for every instance.
/// </summary>
internal sealed class WeaponSoundPlayer
{
    /// <summary>
    /// The owner is both the emitter for owner-relative sounds and the identity checked against the
    /// local player before any network message is sent.
    /// </summary>
    internal WeaponSoundPlayer(SceneObject owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Sizes the fixed-length arrays up front so LoadSounds can fill them in place: six random
    /// sounds and two slots for each fire, ricochet and debris set. cycleSounds is not created here
    /// and stays null until LoadSounds builds it.
    /// </summary>
    static WeaponSoundPlayer()
    {
        // Six slots, so PlayRandomSound picks an index from 0 to 5.
        WeaponSoundPlayer.randomSounds = new SoundEffect[]
        {
            null, 
            null, 
            null, 
            null, 
            null, 
            null
        };
        // Each fire array holds two entries; PlayWeaponFire uses both only when both are non-null.
        WeaponSoundPlayer.assaultRifleFireSounds = new SoundEffect[]
        {
            null, 
            null
        };
        // These readonly arrays can't be reassigned, so LoadSounds writes into their two slots
        // instead of replacing them.
        WeaponSoundPlayer.lightMachineGunFireSounds = new SoundEffect[2];
        WeaponSoundPlayer.pistolFireSounds = new SoundEffect[2];
        WeaponSoundPlayer.shotgunFireSounds = new SoundEffect[2];
        WeaponSoundPlayer.submachineGunFireSounds = new SoundEffect[2];
        WeaponSoundPlayer.sniperRifleFireSounds = new SoundEffect[2];
        WeaponSoundPlayer.ricochetSounds = new SoundEffect[2];
        WeaponSoundPlayer.debrisSounds = new SoundEffect[2];
    }

    /// <summary>
    /// Loads every effect from the content manager and gives each one a Name, both resolved through
    /// ResourceStrings. The block runs only when GameSession.IsSoundEnabled is false and the
    /// ambience sound is missing or disposed, so a second call while that sound is still alive does
    /// nothing. Until a run succeeds, most static fields stay null and cycleSounds stays null.
    /// </summary>
    internal void LoadSounds()
    {
        // The ambience sound's state is the only check for whether a previous load is still valid;
        // the other fields are not checked one by one.
        if (!GameSession.IsSoundEnabled && (WeaponSoundPlayer.ambienceSound == null || WeaponSoundPlayer.ambienceSound.IsDisposed))
        {
            // Each effect is loaded first and named on the next line; the names use separate
            // resource ids from the asset paths.
            WeaponSoundPlayer.ambienceSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061647));
            WeaponSoundPlayer.ambienceSound.Name = ResourceStrings.ResolveString(474061664);
            WeaponSoundPlayer.randomSounds[0] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061681));
            WeaponSoundPlayer.randomSounds[0].Name = ResourceStrings.ResolveString(474061587);
            WeaponSoundPlayer.randomSounds[1] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061600));
            WeaponSoundPlayer.randomSounds[1].Name = ResourceStrings.ResolveString(474061506);
            WeaponSoundPlayer.randomSounds[2] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061527));
            WeaponSoundPlayer.randomSounds[2].Name = ResourceStrings.ResolveString(474061553);
            WeaponSoundPlayer.randomSounds[3] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061446));
            WeaponSoundPlayer.randomSounds[3].Name = ResourceStrings.ResolveString(474061472);
            WeaponSoundPlayer.randomSounds[4] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061493));
            WeaponSoundPlayer.randomSounds[4].Name = ResourceStrings.ResolveString(474061399);
            WeaponSoundPlayer.randomSounds[5] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061412));
            WeaponSoundPlayer.randomSounds[5].Name = ResourceStrings.ResolveString(474061318);
            WeaponSoundPlayer.chargeSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061323));
            WeaponSoundPlayer.chargeSound.Name = ResourceStrings.ResolveString(474061361);
            WeaponSoundPlayer.startSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474061371));
            WeaponSoundPlayer.startSound.Name = ResourceStrings.ResolveString(474064344);
            // Builds a new 29-entry array that PlayNextCycleSound steps through in order, so the
            // array's order is the order in which the sounds play.
            WeaponSoundPlayer.cycleSounds = new SoundEffect[]
            {
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064361)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064271)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064301)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064195)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064225)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064135)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064165)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064187)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064089)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064127)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064029)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064051)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063953)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063991)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063893)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063915)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064841)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064879)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064781)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064803)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064705)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064743)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064645)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064667)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064697)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064607)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064637)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064531)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064561))
            };
            // Names are set after the whole array exists, index by index, so every entry from 0 to
            // 28 must have loaded for these lines to succeed.
            WeaponSoundPlayer.cycleSounds[0].Name = ResourceStrings.ResolveString(474064471);
            WeaponSoundPlayer.cycleSounds[1].Name = ResourceStrings.ResolveString(474064493);
            WeaponSoundPlayer.cycleSounds[2].Name = ResourceStrings.ResolveString(474064507);
            WeaponSoundPlayer.cycleSounds[3].Name = ResourceStrings.ResolveString(474064401);
            WeaponSoundPlayer.cycleSounds[4].Name = ResourceStrings.ResolveString(474064431);
            WeaponSoundPlayer.cycleSounds[5].Name = ResourceStrings.ResolveString(474063301);
            WeaponSoundPlayer.cycleSounds[6].Name = ResourceStrings.ResolveString(474063315);
            WeaponSoundPlayer.cycleSounds[7].Name = ResourceStrings.ResolveString(474063337);
            WeaponSoundPlayer.cycleSounds[8].Name = ResourceStrings.ResolveString(474063239);
            WeaponSoundPlayer.cycleSounds[9].Name = ResourceStrings.ResolveString(474063261);
            WeaponSoundPlayer.cycleSounds[10].Name = ResourceStrings.ResolveString(474063284);
            WeaponSoundPlayer.cycleSounds[11].Name = ResourceStrings.ResolveString(474063171);
            WeaponSoundPlayer.cycleSounds[12].Name = ResourceStrings.ResolveString(474063194);
            WeaponSoundPlayer.cycleSounds[13].Name = ResourceStrings.ResolveString(474063217);
            WeaponSoundPlayer.cycleSounds[14].Name = ResourceStrings.ResolveString(474063112);
            WeaponSoundPlayer.cycleSounds[15].Name = ResourceStrings.ResolveString(474063143);
            WeaponSoundPlayer.cycleSounds[16].Name = ResourceStrings.ResolveString(474063166);
            WeaponSoundPlayer.cycleSounds[17].Name = ResourceStrings.ResolveString(474063061);
            WeaponSoundPlayer.cycleSounds[18].Name = ResourceStrings.ResolveString(474063084);
            WeaponSoundPlayer.cycleSounds[19].Name = ResourceStrings.ResolveString(474063099);
            WeaponSoundPlayer.cycleSounds[20].Name = ResourceStrings.ResolveString(474062994);
            WeaponSoundPlayer.cycleSounds[21].Name = ResourceStrings.ResolveString(474063017);
            WeaponSoundPlayer.cycleSounds[22].Name = ResourceStrings.ResolveString(474062912);
            WeaponSoundPlayer.cycleSounds[23].Name = ResourceStrings.ResolveString(474062943);
            WeaponSoundPlayer.cycleSounds[24].Name = ResourceStrings.ResolveString(474062966);
            WeaponSoundPlayer.cycleSounds[25].Name = ResourceStrings.ResolveString(474062861);
            WeaponSoundPlayer.cycleSounds[26].Name = ResourceStrings.ResolveString(474062884);
            WeaponSoundPlayer.cycleSounds[27].Name = ResourceStrings.ResolveString(474062899);
            WeaponSoundPlayer.cycleSounds[28].Name = ResourceStrings.ResolveString(474063818);
            // Loads the single effects that the play methods below and GetWeaponSound read
            // directly.
            WeaponSoundPlayer.dropSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063841));
            WeaponSoundPlayer.dropSound.Name = ResourceStrings.ResolveString(474063765);
            WeaponSoundPlayer.toggleOnSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063776));
            WeaponSoundPlayer.toggleOnSound.Name = ResourceStrings.ResolveString(474063682);
            WeaponSoundPlayer.toggleOffSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063697));
            WeaponSoundPlayer.toggleOffSound.Name = ResourceStrings.ResolveString(474063620);
            WeaponSoundPlayer.lightEquipSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063627));
            WeaponSoundPlayer.lightEquipSound.Name = ResourceStrings.ResolveString(474063671);
            WeaponSoundPlayer.heavyEquipSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063565));
            WeaponSoundPlayer.heavyEquipSound.Name = ResourceStrings.ResolveString(474063599);
            WeaponSoundPlayer.missileSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063493));
            WeaponSoundPlayer.missileSound.Name = ResourceStrings.ResolveString(474063512);
            WeaponSoundPlayer.assaultRifleSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063534));
            WeaponSoundPlayer.assaultRifleSound.Name = ResourceStrings.ResolveString(474063433);
            WeaponSoundPlayer.submachineGunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063442));
            WeaponSoundPlayer.submachineGunSound.Name = ResourceStrings.ResolveString(474063478);
            WeaponSoundPlayer.shotgunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063480));
            WeaponSoundPlayer.shotgunSound.Name = ResourceStrings.ResolveString(474063384);
            WeaponSoundPlayer.sniperRifleSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474063406));
            WeaponSoundPlayer.sniperRifleSound.Name = ResourceStrings.ResolveString(474066378);
            WeaponSoundPlayer.pistolSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066399));
            WeaponSoundPlayer.pistolSound.Name = ResourceStrings.ResolveString(474066430);
            WeaponSoundPlayer.machineGunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066307));
            WeaponSoundPlayer.machineGunSound.Name = ResourceStrings.ResolveString(474066343);
            WeaponSoundPlayer.grenadeSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066345));
            WeaponSoundPlayer.grenadeSound.Name = ResourceStrings.ResolveString(474066251);
            WeaponSoundPlayer.hookShotSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066273));
            WeaponSoundPlayer.hookShotSound.Name = ResourceStrings.ResolveString(474066182);
            WeaponSoundPlayer.blockBusterFireSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066197));
            WeaponSoundPlayer.blockBusterFireSound.Name = ResourceStrings.ResolveString(474066230);
            // Fills the two pre-sized slots of each readonly fire array; PlayWeaponFire picks one
            // of these arrays by weapon kind.
            WeaponSoundPlayer.assaultRifleFireSounds[0] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066113));
            WeaponSoundPlayer.assaultRifleFireSounds[0].Name = ResourceStrings.ResolveString(474066154);
            WeaponSoundPlayer.assaultRifleFireSounds[1] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066050));
            WeaponSoundPlayer.assaultRifleFireSounds[1].Name = ResourceStrings.ResolveString(474066091);
            WeaponSoundPlayer.lightMachineGunFireSounds[0] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065987));
            WeaponSoundPlayer.lightMachineGunFireSounds[0].Name = ResourceStrings.ResolveString(474066046);
            WeaponSoundPlayer.lightMachineGunFireSounds[1] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065930));
            WeaponSoundPlayer.lightMachineGunFireSounds[1].Name = ResourceStrings.ResolveString(474065975);
            WeaponSoundPlayer.pistolFireSounds[0] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066883));
            WeaponSoundPlayer.pistolFireSounds[0].Name = ResourceStrings.ResolveString(474066923);
            WeaponSoundPlayer.pistolFireSounds[1] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066818));
            WeaponSoundPlayer.pistolFireSounds[1].Name = ResourceStrings.ResolveString(474066858);
            WeaponSoundPlayer.shotgunFireSounds[0] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066753));
            WeaponSoundPlayer.shotgunFireSounds[0].Name = ResourceStrings.ResolveString(474066810);
            WeaponSoundPlayer.shotgunFireSounds[1] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066706));
            WeaponSoundPlayer.shotgunFireSounds[1].Name = ResourceStrings.ResolveString(474066636);
            WeaponSoundPlayer.submachineGunFireSounds[0] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066660));
            WeaponSoundPlayer.submachineGunFireSounds[0].Name = ResourceStrings.ResolveString(474066561);
            WeaponSoundPlayer.submachineGunFireSounds[1] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066589));
            WeaponSoundPlayer.submachineGunFireSounds[1].Name = ResourceStrings.ResolveString(474066618);
            WeaponSoundPlayer.sniperRifleFireSounds[0] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066518));
            WeaponSoundPlayer.sniperRifleFireSounds[0].Name = ResourceStrings.ResolveString(474066555);
            WeaponSoundPlayer.sniperRifleFireSounds[1] = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474066450));
            WeaponSoundPlayer.sniperRifleFireSounds[1].Name = ResourceStrings.ResolveString(474065351);
            WeaponSoundPlayer.dryFireSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065374));
            WeaponSoundPlayer.dryFireSound.Name = ResourceStrings.ResolveString(474065393);
            WeaponSoundPlayer.launchSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065280));
            WeaponSoundPlayer.launchSound.Name = ResourceStrings.ResolveString(474065318);
            WeaponSoundPlayer.throwSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065328));
            WeaponSoundPlayer.throwSound.Name = ResourceStrings.ResolveString(474065240);
            WeaponSoundPlayer.ac1337MachineGunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065268));
            WeaponSoundPlayer.ac1337MachineGunSound.Name = ResourceStrings.ResolveString(474065175);
            WeaponSoundPlayer.ac1337RapidFireSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065199));
            WeaponSoundPlayer.ac1337RapidFireSound.Name = ResourceStrings.ResolveString(474065105);
            WeaponSoundPlayer.ac1337ExplosionSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065143));
            WeaponSoundPlayer.ac1337ExplosionSound.Name = ResourceStrings.ResolveString(474065043);
            WeaponSoundPlayer.catapultSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065076));
            WeaponSoundPlayer.catapultSound.Name = ResourceStrings.ResolveString(474064971);
            WeaponSoundPlayer.reloadSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064999));
            WeaponSoundPlayer.reloadSound.Name = ResourceStrings.ResolveString(474064897);
            WeaponSoundPlayer.landSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064915));
            WeaponSoundPlayer.landSound.Name = ResourceStrings.ResolveString(474064939);
            WeaponSoundPlayer.slideSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474064955));
            WeaponSoundPlayer.slideSound.Name = ResourceStrings.ResolveString(474065886);
            WeaponSoundPlayer.climbSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065897));
            WeaponSoundPlayer.climbSound.Name = ResourceStrings.ResolveString(474065804);
            WeaponSoundPlayer.swingSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065823));
            WeaponSoundPlayer.swingSound.Name = ResourceStrings.ResolveString(474065850);
            WeaponSoundPlayer.hitWallSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065737));
            WeaponSoundPlayer.hitWallSound.Name = ResourceStrings.ResolveString(474065775);
            WeaponSoundPlayer.bombUseSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065784));
            WeaponSoundPlayer.bombUseSound.Name = ResourceStrings.ResolveString(474077425);
            WeaponSoundPlayer.attackBikeGunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065695));
            WeaponSoundPlayer.attackBikeGunSound.Name = ResourceStrings.ResolveString(474065722);
            WeaponSoundPlayer.meleeUseSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065622));
            WeaponSoundPlayer.meleeUseSound.Name = ResourceStrings.ResolveString(474065652);
            WeaponSoundPlayer.helicopterGunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065540));
            WeaponSoundPlayer.helicopterGunSound.Name = ResourceStrings.ResolveString(474065571);
            WeaponSoundPlayer.kickUseSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065599));
            WeaponSoundPlayer.kickUseSound.Name = ResourceStrings.ResolveString(474077577);
            WeaponSoundPlayer.fragUseSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065511));
            WeaponSoundPlayer.fragUseSound.Name = ResourceStrings.ResolveString(474065416);
            WeaponSoundPlayer.tankMachineGunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474065439));
            WeaponSoundPlayer.tankMachineGunSound.Name = ResourceStrings.ResolveString(474068430);
            WeaponSoundPlayer.tankGunSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474068443));
            WeaponSoundPlayer.tankGunSound.Name = ResourceStrings.ResolveString(474068359);
            WeaponSoundPlayer.stickyUseSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474068373));
            WeaponSoundPlayer.stickyUseSound.Name = ResourceStrings.ResolveString(474068408);
            WeaponSoundPlayer.projectileSound = GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474068297));
            WeaponSoundPlayer.projectileSound.Name = ResourceStrings.ResolveString(474068224);
            // Unlike the readonly fire arrays, ricochet and debris get new two-element arrays,
            // which replace the empty ones made by the static constructor.
            WeaponSoundPlayer.ricochetSounds = new SoundEffect[]
            {
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474068250)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474068163))
            };
            WeaponSoundPlayer.ricochetSounds[0].Name = ResourceStrings.ResolveString(474068212);
            WeaponSoundPlayer.ricochetSounds[1].Name = ResourceStrings.ResolveString(474068102);
            WeaponSoundPlayer.debrisSounds = new SoundEffect[]
            {
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474068112)), 
                GameContext.GetContent().Load<SoundEffect>(ResourceStrings.ResolveString(474068036))
            };
            WeaponSoundPlayer.debrisSounds[0].Name = ResourceStrings.ResolveString(474068072);
            WeaponSoundPlayer.debrisSounds[1].Name = ResourceStrings.ResolveString(474067973);
        }
    }

    /// <summary>
    /// A one-shot heard by the local player and emitted from the owner; StopDryFire can end it
    /// early.
    /// </summary>
    internal void PlayDryFire()
    {
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.dryFireSound, GameContext.Session.GetLocalPlayer(), this.owner, false, 0.5f, false);
    }

    /// <summary>
    /// Stops the dry-fire sound only where the owner emits it.
    /// </summary>
    internal void StopDryFire()
    {
        GraphicsSettings.StopFrom(WeaponSoundPlayer.dryFireSound, this.owner);
    }

    /// <summary>
    /// Sends the start event before starting the sound locally. The fourth argument is true, as in
    /// every Begin method that has a matching Stop, and the sound stays emitted from the owner
    /// until EndFragUse.
    /// </summary>
    internal void BeginFragUse()
    {
        this.SendSoundEvent(NetEvent.BX_MiniGun, true);
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.fragUseSound, GameContext.Session.GetLocalPlayer(), this.owner, true, 0.5f, false);
    }

    /// <summary>
    /// Mirrors BeginFragUse with the same event value and started = false, so peers receive a
    /// matching stop.
    /// </summary>
    public void EndFragUse()
    {
        this.SendSoundEvent(NetEvent.BX_MiniGun, false);
        GraphicsSettings.StopFrom(WeaponSoundPlayer.fragUseSound, this.owner);
    }

    /// <summary>
    /// Builds and sends a sound-state message, but only when the owner is the local player. Remote
    /// copies that replay an event through DispatchItemEvent call Begin/End with a non-local owner,
    /// so they never send the event again. The message is: a leading byte 59, the local team id,
    /// the event as one byte, then the started flag.
    /// </summary>
    private void SendSoundEvent(NetEvent netEvent, bool started)
    {
        // Reference comparison with the session's local player; any other owner, including null,
        // sends nothing.
        if (this.owner == GameContext.Session.GetLocalPlayer())
        {
            NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
            // Writing order defines the wire layout the receiver must read in the same order; the
            // event is cut to a byte, so its value must fit in 0 to 255.
            message.Write((byte)59);
            message.Write(GameContext.Session.GetLocalTeamId());
            message.Write((byte)netEvent);
            message.Write(started);
            // Reliable ordered delivery on channel 21 keeps a start and its later stop in order
            // for the receiver.
            GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 21);
        }
    }

    /// <summary>
    /// Same pattern as BeginFragUse, using the BX_MiniGun28mm event and the sticky-use sound.
    /// </summary>
    internal void BeginStickyUse()
    {
        this.SendSoundEvent(NetEvent.BX_MiniGun28mm, true);
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.stickyUseSound, GameContext.Session.GetLocalPlayer(), this.owner, true, 0.5f, false);
    }

    public void EndStickyUse()
    {
        this.SendSoundEvent(NetEvent.BX_MiniGun28mm, false);
        GraphicsSettings.StopFrom(WeaponSoundPlayer.stickyUseSound, this.owner);
    }

    /// <summary>
    /// Pairs the BX_Blowtorch event with the kick-use sound; EndKickUse sends the same value with
    /// started = false.
    /// </summary>
    internal void BeginKickUse()
    {
        this.SendSoundEvent(NetEvent.BX_Blowtorch, true);
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.kickUseSound, GameContext.Session.GetLocalPlayer(), this.owner, true, 0.5f, false);
    }

    public void EndKickUse()
    {
        this.SendSoundEvent(NetEvent.BX_Blowtorch, false);
        GraphicsSettings.StopFrom(WeaponSoundPlayer.kickUseSound, this.owner);
    }

    /// <summary>
    /// Pairs the BX_IronCannon event with the bomb-use sound; DispatchItemEvent routes that event
    /// back here.
    /// </summary>
    public void BeginBombUse()
    {
        this.SendSoundEvent(NetEvent.BX_IronCannon, true);
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.bombUseSound, GameContext.Session.GetLocalPlayer(), this.owner, true, 0.5f, false);
    }

    public void EndBombUse()
    {
        this.SendSoundEvent(NetEvent.BX_IronCannon, false);
        GraphicsSettings.StopFrom(WeaponSoundPlayer.bombUseSound, this.owner);
    }

    /// <summary>
    /// Pairs the BX_Incinerator event with the melee-use sound.
    /// </summary>
    public void BeginMeleeUse()
    {
        this.SendSoundEvent(NetEvent.BX_Incinerator, true);
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.meleeUseSound, GameContext.Session.GetLocalPlayer(), this.owner, true, 0.5f, false);
    }

    public void EndMeleeUse()
    {
        this.SendSoundEvent(NetEvent.BX_Incinerator, false);
        GraphicsSettings.StopFrom(WeaponSoundPlayer.meleeUseSound, this.owner);
    }

    /// <summary>
    /// Plays the throw sound from the vehicle. The listener depends on who is driving, so the
    /// driver hears it relative to the vehicle and everyone else hears it relative to their own
    /// player.
    /// </summary>
    internal void PlayThrowSound(BunkerBusterVehicle vehicle)
    {
        // When the local player is the driver, the vehicle itself is passed as both listener and
        // emitter.
        if (GameContext.Session.GetLocalPlayer() == vehicle.GetDriver())
        {
            GraphicsSettings.PlayFrom(WeaponSoundPlayer.throwSound, vehicle, vehicle, false, 0.5f, false);
            return;
        }
        // For any other viewer, including when the vehicle has no driver, the local player is the
        // listener.
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.throwSound, GameContext.Session.GetLocalPlayer(), vehicle, false, 0.5f, false);
    }

    internal void StopThrowSound(BunkerBusterVehicle vehicle)
    {
        GraphicsSettings.StopFrom(WeaponSoundPlayer.throwSound, vehicle);
    }

    /// <summary>
    /// A one-shot at a fixed world position, which does not follow any object.
    /// </summary>
    internal void PlayLaunchSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.launchSound, GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    /// <summary>
    /// Picks the off sound when enabled is false and the on sound otherwise, and plays it at the
    /// owner's position at the moment of the call.
    /// </summary>
    internal void PlayToggleSound(bool enabled)
    {
        GraphicsSettings.PlayAt((!enabled) ? WeaponSoundPlayer.toggleOffSound : WeaponSoundPlayer.toggleOnSound, GameContext.Session.GetLocalPlayer(), this.owner.Position, false, 0.5f, true);
    }

    /// <summary>
    /// Plays at a snapshot of the owner's position, so the sound does not follow the owner if it
    /// moves afterwards.
    /// </summary>
    internal void PlayAmbience()
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.ambienceSound, GameContext.Session.GetLocalPlayer(), this.owner.Position, false, 0.5f, true);
    }

    /// <summary>
    /// Chooses one of the six random sounds with this instance's own generator and plays it at the
    /// owner's position.
    /// </summary>
    internal void PlayRandomSound()
    {
        // The upper bound of Random.Next is exclusive, so with a length of 6 the index is 0 to 5.
        int num = this.NextRandom(0, WeaponSoundPlayer.randomSounds.Length);
        GraphicsSettings.PlayAt(WeaponSoundPlayer.randomSounds[num], GameContext.Session.GetLocalPlayer(), this.owner.Position, false, 0.5f, true);
    }

    /// <summary>
    /// A one-shot at the owner's current position.
    /// </summary>
    internal void PlayChargeSound()
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.chargeSound, GameContext.Session.GetLocalPlayer(), this.owner.Position, false, 0.5f, true);
    }

    /// <summary>
    /// Plays the 29 cycle sounds in round-robin order, one per call, at a quarter volume (0.25)
    /// instead of the 0.5 used by most sounds.
    /// </summary>
    internal void PlayNextCycleSound()
    {
        // cycleSounds is null until LoadSounds has run, and this guard makes the call a no-op
        // then; the other play methods have no such guard.
        if (WeaponSoundPlayer.cycleSounds != null)
        {
            GraphicsSettings.PlayAt(WeaponSoundPlayer.cycleSounds[this.cycleIndex], GameContext.Session.GetLocalPlayer(), this.owner.Position, false, 0.25f, true);
            // Wraps around after the last entry: at index 28 with 29 sounds, (28 + 1) % 29 = 0.
            // The index is per instance, so two owners keep separate positions.
            this.cycleIndex = (this.cycleIndex + 1) % WeaponSoundPlayer.cycleSounds.Length;
        }
    }

    /// <summary>
    /// Uses the local player as both listener and position, so the owner plays no part.
    /// </summary>
    internal void PlayStartSound()
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.startSound, GameContext.Session.GetLocalPlayer(), GameContext.Session.GetLocalPlayer().Position, false, 0.5f, true);
    }

    /// <summary>
    /// Landing, slide, climb and swing are one-shots at a given world position with the standard
    /// 0.5 volume.
    /// </summary>
    internal void PlayLandSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.landSound, GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    internal void PlaySlideSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.slideSound, GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    internal void PlayClimbSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.climbSound, GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    internal void PlaySwingSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.swingSound, GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    /// <summary>
    /// Sends stop events for the BX_Empty, BX_Unknown, BX_Other, BX_MiniGun28mm, BX_IronCannon and
    /// BX_Incinerator values. It then stops everything emitted from the owner and runs the End
    /// methods for the kick, melee, frag and sticky sounds and StopDropSound. The End methods send
    /// their own stop events as well, so some values go out twice.
    /// </summary>
    internal void StopAllSounds()
    {
        // These go through SendSoundEvent, so they are only sent when the owner is the local
        // player.
        this.SendSoundEvent(NetEvent.BX_Empty, false);
        this.SendSoundEvent(NetEvent.BX_Unknown, false);
        this.SendSoundEvent(NetEvent.BX_Other, false);
        this.SendSoundEvent(NetEvent.BX_MiniGun28mm, false);
        this.SendSoundEvent(NetEvent.BX_IronCannon, false);
        this.SendSoundEvent(NetEvent.BX_Incinerator, false);
        // Stops every sound emitted from the owner in one call, before the individual End methods
        // stop their specific effects.
        GraphicsSettings.StopAllFrom(this.owner);
        // Each End method both sends its event and stops its sound, which keeps peers in line with
        // the local stop.
        this.EndKickUse();
        this.EndMeleeUse();
        this.EndFragUse();
        this.EndStickyUse();
        this.StopDropSound();
    }

    /// <summary>
    /// Chooses a two-element fire array by weapon kind. When both entries are loaded it plays them
    /// together through PlayShot at the owner's first position, offset by the weapon's spawn
    /// offset. With only the first entry it falls back to one PlayAt, and a kind the switch doesn't
    /// list plays nothing because the array stays all null.
    /// </summary>
    internal void PlayWeaponFire(WeaponKind weapon)
    {
        // A fresh local array of two nulls is the default, so unlisted weapons fail both checks
        // below and play nothing.
        SoundEffect[] array = new SoundEffect[2];
        // Revolver shares the pistol set, AK1337 the assault rifle set and RCP9000 the submachine
        // gun set.
        switch (weapon)
        {
        case WeaponKind.XYZ_Pistol:
        case WeaponKind.XYZ_Revolver:
            array = WeaponSoundPlayer.pistolFireSounds;
            break;
        case WeaponKind.XYZ_AssaultRifle:
        case WeaponKind.XYZ_AK1337:
            array = WeaponSoundPlayer.assaultRifleFireSounds;
            break;
        case WeaponKind.XYZ_LightMachineGun:
            array = WeaponSoundPlayer.lightMachineGunFireSounds;
            break;
        // Block buster writes only slot 0 of the local array, so it always takes the single-sound
        // PlayAt path below.
        case WeaponKind.XYZ_BlockBuster:
            array[0] = WeaponSoundPlayer.blockBusterFireSound;
            break;
        case WeaponKind.XYZ_Shotgun:
            array = WeaponSoundPlayer.shotgunFireSounds;
            break;
        case WeaponKind.XYZ_SubmachineGun:
        case WeaponKind.XYZ_RCP9000:
            array = WeaponSoundPlayer.submachineGunFireSounds;
            break;
        case WeaponKind.XYZ_SniperRifle:
            array = WeaponSoundPlayer.sniperRifleFireSounds;
            break;
        }
        // A null position list ends the call silently; the list is fetched again for the play call
        // itself.
        List<Vector3> list = this.owner.GetPositions();
        if (list == null)
        {
            return;
        }
        // The weapon's definition must exist in WeaponDefinitions; its spawn offset is passed only
        // to the two-sound PlayShot path.
        int offset = GameState2.WeaponDefinitions[weapon].SpawnInfo.Offset;
        // Both fire variants must be loaded to use PlayShot; before LoadSounds both are null and
        // nothing plays.
        if (array[0] != null && array[1] != null)
        {
            GraphicsSettings.PlayShot(array[0], array[1], GameContext.Session.GetLocalPlayer(), this.owner.GetPositions()[0], offset);
            return;
        }
        // Reached by block buster, or when only slot 0 of a fire set is loaded.
        if (array[0] != null)
        {
            GraphicsSettings.PlayAt(array[0], GameContext.Session.GetLocalPlayer(), this.owner.GetPositions()[0], false, 0.5f, true);
        }
    }

    /// <summary>
    /// Plays a light equip sound for pistol and submachine gun and a heavy one for any other kind
    /// except flag carry, hook shot and empty, which are silent. The sound plays at the owner's
    /// first position.
    /// </summary>
    internal void PlayEquipSound(WeaponKind weapon)
    {
        // These four checks only write a log line; none of them returns, so the switch below still
        // runs.
        if (WeaponSoundPlayer.heavyEquipSound == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474067986));
        }
        if (WeaponSoundPlayer.lightEquipSound == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474068016));
        }
        if (this.owner == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474068950));
        }
        if (GameContext.Session.GetLocalPlayer() == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474068979));
        }
        // Only the kinds listed before default get special handling; every other value, including
        // vehicle weapons, gets the heavy equip sound.
        switch (weapon)
        {
        // These three kinds return before any position is read, so they need no owner positions.
        case WeaponKind.XYZ_FlagCarry:
        case WeaponKind.XYZ_HookShot:
        case WeaponKind.XYZ_Empty:
            return;
        // Pistol and submachine gun use the light equip sound; revolver and RCP9000 are not
        // listed, so they fall to the heavy sound.
        case WeaponKind.XYZ_Pistol:
        case WeaponKind.XYZ_SubmachineGun:
            {
                List<Vector3> list = this.owner.GetPositions();
                if (list == null)
                {
                    return;
                }
                // An empty list is logged with the weapon kind appended and no sound plays; a null
                // list returns without logging.
                if (list.Count == 0)
                {
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474068900) + weapon);
                    return;
                }
                GraphicsSettings.PlayAt(WeaponSoundPlayer.lightEquipSound, GameContext.Session.GetLocalPlayer(), list[0], false, 0.5f, true);
                break;
            }
        // Same position checks as the light branch, with a separate log message for the empty
        // case.
        default:
            {
                List<Vector3> list = this.owner.GetPositions();
                if (list == null)
                {
                    return;
                }
                if (list.Count == 0)
                {
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474068814) + weapon);
                    return;
                }
                GraphicsSettings.PlayAt(WeaponSoundPlayer.heavyEquipSound, GameContext.Session.GetLocalPlayer(), list[0], false, 0.5f, true);
                break;
            }
        }
    }

    /// <summary>
    /// Looks up the weapon's use sound and plays it once; a kind with no mapped sound does nothing.
    /// </summary>
    internal void PlayWeaponSound(WeaponKind weapon, Vector3? position)
    {
        SoundEffect sfx = WeaponSoundPlayer.GetWeaponSound(weapon);
        if (sfx != null)
        {
            // A null position falls back to the owner's position at the moment of the call.
            GraphicsSettings.PlayAt(sfx, GameContext.Session.GetLocalPlayer(), (!position.HasValue) ? this.owner.Position : position.Value, false, 0.5f, true);
        }
    }

    /// <summary>
    /// Starts a weapon's held use sound on the target and announces it. When GetWeaponSound returns
    /// null, neither the event nor the sound happens, which keeps sends and plays in step.
    /// </summary>
    internal void BeginWeaponUse(WeaponKind weapon, SceneObject target)
    {
        SoundEffect sfx = WeaponSoundPlayer.GetWeaponSound(weapon);
        if (sfx != null)
        {
            // Casts the weapon kind straight to NetEvent, so it relies on the two enums sharing
            // numeric values; DispatchItemEvent casts back the same way.
            this.SendSoundEvent((NetEvent)weapon, true);
            GraphicsSettings.PlayFrom(sfx, GameContext.Session.GetLocalPlayer(), target, true, 0.5f, true);
        }
    }

    /// <summary>
    /// Stops the sound on the same target that BeginWeaponUse used; the stop is keyed by the effect
    /// and the emitter.
    /// </summary>
    internal void EndWeaponUse(WeaponKind weapon, SceneObject target)
    {
        SoundEffect sfx = WeaponSoundPlayer.GetWeaponSound(weapon);
        if (sfx != null)
        {
            this.SendSoundEvent((NetEvent)weapon, false);
            GraphicsSettings.StopFrom(sfx, target);
        }
    }

    /// <summary>
    /// Maps weapon kinds to their shared use sound, with several kinds sharing one effect (for
    /// example turret with machine gun, spectator gun with sniper rifle, and six grenade types with
    /// one grenade sound). Returns null for any other kind and, before LoadSounds, for every kind.
    /// </summary>
    private static SoundEffect GetWeaponSound(WeaponKind weapon)
    {
        switch (weapon)
        {
        case WeaponKind.XYZ_Pistol:
        case WeaponKind.XYZ_Revolver:
            return WeaponSoundPlayer.pistolSound;
        case WeaponKind.XYZ_AssaultRifle:
        case WeaponKind.XYZ_AK1337:
            return WeaponSoundPlayer.assaultRifleSound;
        case WeaponKind.XYZ_LightMachineGun:
        case WeaponKind.XYZ_Turret:
            return WeaponSoundPlayer.machineGunSound;
        case WeaponKind.XYZ_Shotgun:
            return WeaponSoundPlayer.shotgunSound;
        case WeaponKind.XYZ_SubmachineGun:
        case WeaponKind.XYZ_RCP9000:
            return WeaponSoundPlayer.submachineGunSound;
        case WeaponKind.XYZ_SniperRifle:
        case WeaponKind.XYZ_SpectatorGun:
            return WeaponSoundPlayer.sniperRifleSound;
        case WeaponKind.XYZ_FragGrenade:
        case WeaponKind.XYZ_StickyGrenade:
        case WeaponKind.XYZ_BouncingBetty:
        case WeaponKind.XYZ_GunkGrenade:
        case WeaponKind.XYZ_SmokeBomb:
        case WeaponKind.XYZ_GlueGrenade:
            return WeaponSoundPlayer.grenadeSound;
        case WeaponKind.XYZ_BlockBuster:
        case WeaponKind.XYZ_HelicopterMissile:
            return WeaponSoundPlayer.missileSound;
        case WeaponKind.XYZ_Catapult:
            return WeaponSoundPlayer.catapultSound;
        case WeaponKind.XYZ_AC1337RapidFireBazooka:
            return WeaponSoundPlayer.ac1337RapidFireSound;
        case WeaponKind.XYZ_AC1337MassiveExplosion:
            return WeaponSoundPlayer.ac1337ExplosionSound;
        case WeaponKind.XYZ_AC1337MachineGun:
            return WeaponSoundPlayer.ac1337MachineGunSound;
        case WeaponKind.XYZ_HelicopterGun:
            return WeaponSoundPlayer.helicopterGunSound;
        case WeaponKind.XYZ_AttackBikeGun:
            return WeaponSoundPlayer.attackBikeGunSound;
        case WeaponKind.XYZ_TankMachineGun:
            return WeaponSoundPlayer.tankMachineGunSound;
        case WeaponKind.XYZ_TankGun:
            return WeaponSoundPlayer.tankGunSound;
        case WeaponKind.XYZ_HookShot:
            return WeaponSoundPlayer.hookShotSound;
        }
        // Unlisted kinds such as flag carry or empty end here, and every caller treats null as
        // "play nothing".
        return null;
    }

    /// <summary>
    /// Unlike the other positional one-shots, this passes true as the fourth argument, full volume
    /// 1.0 and false as the last argument, and StopHitWallSound can end it.
    /// </summary>
    internal void PlayHitWallSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.hitWallSound, GameContext.Session.GetLocalPlayer(), position, true, 1f, false);
    }

    /// <summary>
    /// Stops by effect and position, so the caller must pass the same position given to
    /// PlayHitWallSound.
    /// </summary>
    internal void StopHitWallSound(Vector3 position)
    {
        GraphicsSettings.StopAt(WeaponSoundPlayer.hitWallSound, position);
    }

    /// <summary>
    /// The upper bound is exclusive as in Random.Next: NextRandom(0, 6) returns 0 to 5.
    /// </summary>
    private int NextRandom(int min, int max)
    {
        return this.random.Next(min, max);
    }

    /// <summary>
    /// A one-shot at the given world position.
    /// </summary>
    internal void PlayReloadSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.reloadSound, GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    /// <summary>
    /// Held sound emitted from the worm object, which is not the owner; StopProjectileSound must be
    /// called with the same worm.
    /// </summary>
    internal void PlayProjectileSound(SegmentedWorm worm)
    {
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.projectileSound, GameContext.Session.GetLocalPlayer(), worm, true, 0.5f, false);
    }

    internal void StopProjectileSound(SegmentedWorm worm)
    {
        GraphicsSettings.StopFrom(WeaponSoundPlayer.projectileSound, worm);
    }

    /// <summary>
    /// Picks one of the two ricochet variants with the shared GameState2.RandomSource instead of
    /// this instance's generator; Next(2) returns 0 or 1.
    /// </summary>
    internal void PlayRicochetSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.ricochetSounds[GameState2.RandomSource.Next(WeaponSoundPlayer.ricochetSounds.Length)], GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    internal void PlayDebrisSound(Vector3 position)
    {
        GraphicsSettings.PlayAt(WeaponSoundPlayer.debrisSounds[GameState2.RandomSource.Next(WeaponSoundPlayer.debrisSounds.Length)], GameContext.Session.GetLocalPlayer(), position, false, 0.5f, true);
    }

    /// <summary>
    /// Turns a received sound event back into the Begin or End call it came from, with the owner as
    /// the emitter. Because SendSoundEvent only sends for the local player, replaying here on a
    /// non-local owner plays the sound without sending it again. Any value not listed is ignored.
    /// </summary>
    internal void DispatchItemEvent(NetEvent netEvent, bool started)
    {
        switch (netEvent)
        {
        // These three values are weapon kinds sent by BeginWeaponUse/EndWeaponUse; casting back to
        // WeaponKind recovers the kind, whose sound GetWeaponSound then finds.
        case NetEvent.BX_Empty:
        case NetEvent.BX_Unknown:
        case NetEvent.BX_Other:
            if (started)
            {
                // The owner is both the target passed here and the emitter later stopped by
                // EndWeaponUse.
                this.BeginWeaponUse((WeaponKind)netEvent, this.owner);
                return;
            }
            this.EndWeaponUse((WeaponKind)netEvent, this.owner);
            break;
        // The remaining cases each map one event value to one fixed Begin/End pair, matching the
        // value that pair sends.
        case NetEvent.BX_MiniGun:
            if (started)
            {
                this.BeginFragUse();
                return;
            }
            this.EndFragUse();
            break;
        case NetEvent.BX_MiniGun28mm:
            if (started)
            {
                this.BeginStickyUse();
                return;
            }
            this.EndStickyUse();
            break;
        case NetEvent.BX_Blowtorch:
            if (started)
            {
                this.BeginKickUse();
                return;
            }
            this.EndKickUse();
            break;
        case NetEvent.BX_IronCannon:
            if (started)
            {
                this.BeginBombUse();
                return;
            }
            this.EndBombUse();
            break;
        case NetEvent.BX_Incinerator:
            if (started)
            {
                this.BeginMeleeUse();
                return;
            }
            this.EndMeleeUse();
            break;
        }
    }

    // Callers name these sounds and effects, but no asset for them is in the tree: they play nothing.
    internal void StartBikeSound() { }
    internal void StopBikeSound() { }
    internal void StartEngineSound() { }
    internal void StopEngineSound() { }
    internal void Suspend() { }
    internal void Resume() { }
    internal void Reset() { }
    internal void AddEffect(Vector3 position) { }
    internal void Burst() { }
    internal void PlayDeathSound() { }
    internal void PlayFallSound() { }
    internal void PlayHitSound() { }
    internal void PlayGhostSound() { }
    internal void LoadTeleportParticle() { }
    internal void LoadDagStream() { }
    internal void LoadDagParticle() { }

    /// <summary>
    /// Held drop sound from the owner at a lower volume (0.3); StopAllSounds ends it through
    /// StopDropSound.
    /// </summary>
    internal void PlayDropSound()
    {
        GraphicsSettings.PlayFrom(WeaponSoundPlayer.dropSound, GameContext.Session.GetLocalPlayer(), this.owner, true, 0.3f, false);
    }

    /// <summary>
    /// Stops only the drop sound emitted from the owner.
    /// </summary>
    internal void StopDropSound()
    {
        GraphicsSettings.StopFrom(WeaponSoundPlayer.dropSound, this.owner);
    }

    /// <summary>
    /// Compared by reference with the local player in SendSoundEvent and used as the emitter or
    /// position source by most play methods.
    /// </summary>
    private readonly SceneObject owner;

    /// <summary>
    /// Per-instance generator used only by PlayRandomSound; the ricochet and debris picks use
    /// GameState2.RandomSource instead.
    /// </summary>
    private readonly Random random = new Random();

    /// <summary>
    /// Its null or disposed state is what LoadSounds checks to decide whether to load everything.
    /// </summary>
    private static SoundEffect ambienceSound;

    /// <summary>
    /// Readonly array of six slots, filled in place by LoadSounds.
    /// </summary>
    private static readonly SoundEffect[] randomSounds;

    private static SoundEffect chargeSound;

    private static SoundEffect toggleOnSound;

    private static SoundEffect toggleOffSound;

    private static SoundEffect startSound;

    /// <summary>
    /// Null until LoadSounds creates the 29-entry array; PlayNextCycleSound checks for null before
    /// use.
    /// </summary>
    private static SoundEffect[] cycleSounds;

    private static SoundEffect dropSound;

    /// <summary>
    /// Next index into cycleSounds, always kept below its length by the modulo step; it starts at
    /// 0.
    /// </summary>
    private int cycleIndex;

    /// <summary>
    /// The fire arrays are readonly with two slots each, filled in place by LoadSounds and read as
    /// a pair by PlayWeaponFire.
    /// </summary>
    private static readonly SoundEffect[] assaultRifleFireSounds;

    private static readonly SoundEffect[] lightMachineGunFireSounds;

    private static readonly SoundEffect[] pistolFireSounds;

    private static readonly SoundEffect[] shotgunFireSounds;

    private static readonly SoundEffect[] submachineGunFireSounds;

    private static readonly SoundEffect[] sniperRifleFireSounds;

    private static SoundEffect blockBusterFireSound;

    private static SoundEffect missileSound;

    private static SoundEffect assaultRifleSound;

    private static SoundEffect submachineGunSound;

    private static SoundEffect shotgunSound;

    private static SoundEffect sniperRifleSound;

    private static SoundEffect pistolSound;

    private static SoundEffect machineGunSound;

    private static SoundEffect grenadeSound;

    private static SoundEffect hookShotSound;

    private static SoundEffect lightEquipSound;

    private static SoundEffect heavyEquipSound;

    private static SoundEffect launchSound;

    private static SoundEffect dryFireSound;

    private static SoundEffect throwSound;

    private static SoundEffect ac1337MachineGunSound;

    private static SoundEffect ac1337RapidFireSound;

    private static SoundEffect ac1337ExplosionSound;

    private static SoundEffect catapultSound;

    private static SoundEffect reloadSound;

    private static SoundEffect landSound;

    private static SoundEffect slideSound;

    private static SoundEffect climbSound;

    private static SoundEffect swingSound;

    private static SoundEffect hitWallSound;

    private static SoundEffect bombUseSound;

    private static SoundEffect attackBikeGunSound;

    private static SoundEffect helicopterGunSound;

    private static SoundEffect kickUseSound;

    private static SoundEffect fragUseSound;

    private static SoundEffect tankMachineGunSound;

    private static SoundEffect tankGunSound;

    private static SoundEffect stickyUseSound;

    private static SoundEffect meleeUseSound;

    private static SoundEffect projectileSound;

    /// <summary>
    /// Ricochet and debris arrays are not readonly because LoadSounds replaces them with new
    /// two-element arrays.
    /// </summary>
    private static SoundEffect[] ricochetSounds;

    private static SoundEffect[] debrisSounds;
}
