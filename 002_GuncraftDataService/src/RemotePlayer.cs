/*
 * Server-side record of one remote player: it holds identity, team, class, loadout flags, score,
 * spawn timing and the per-class hitbox spheres, and it writes that state into Lidgren messages
 * through the owning host's server. The constructor installs the first hitbox set and SetClass
 * swaps sets when the class changes. The Send methods each build a complete message that starts
 * with a MessageType byte and then PlayerId, and route it through SendMessage, which either
 * broadcasts or targets one connection. WriteExtendedState and WriteScoreData only append fields
 * to a message the caller owns, with no type byte. Several flags (SkinChangePending,
 * SendExtendedInfo, SendClassData, SendWeaponData) decide which fields or messages go out, so
 * whatever sets them controls what peers receive.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

/// <summary>
/// A UnitBase subclass whose Primitives list is filled with hitboxes from ClassHitboxes, so hit
/// tests made through the base class follow the player's current class. The class is sealed, so
/// nothing overrides GetWorldMatrix beyond this point.
/// </summary>
sealed class RemotePlayer : UnitBase {
    /// <summary>
    /// A table of hitbox sets indexed by class index, as read by SetClass and the constructor. Each
    /// set holds exactly three entries in the order Head, Body, Legs, each a bounding sphere in
    /// model space plus a third constructor value that is 2, 1 and 0.5 in every set. Many rows
    /// repeat earlier rows exactly, so several indices share identical geometry. The array is
    /// static and readonly, but only the outer reference is readonly: the inner arrays are shared
    /// by every instance and are passed to AddRange rather than cloned.
    /// </summary>
    static readonly Hitbox[][] ClassHitboxes = new Hitbox[][] {
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-0.08992645f, 1.800779f, -0.1211435f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-0.04201753f, 1.157328f, -0.04935206f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.1051221f, 1.709999f, -0.486345f), 0.4796544f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.04918637f, 1.145221f, -0.2042711f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(2.617587e-16f, 0.4473246f, -2.839617e-08f), 0.4970274f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(6.209002e-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04172421f, 1.633038f, -0.1360778f), 0.4796543f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469718f, 0.9885471f, -0.05484884f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(1.014643e-15f, 0.3332553f, -2.658324e-08f), 0.3702837f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.06170896f, 1.83268f, -0.2315844f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01890184f, 1.202762f, -0.07426955f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(2.940472e-16f, 0.4424325f, -2.831842e-08f), 0.4915917f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.08013935f, 1.540869f, -0.6592051f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.03904805f, 1.052051f, -0.2521363f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.173028e-16f, 0.4237581f, -2.802162e-08f), 0.4708424f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-0.02453645f, 1.496713f, -0.3322344f), 0.4796544f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-0.01521287f, 0.8820616f, -0.1396381f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(1.277822e-15f, 0.2933811f, -2.594951e-08f), 0.325979f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-0.05229128f, 1.384243f, 0.1207192f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-0.01469731f, 0.7815243f, -0.09387302f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(2.295043e-15f, 0.2297439f, -0.0743608f), 0.2683093f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(1.210613f, 1.051631f, -0.9700558f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.879251f, 0.6171486f, -0.6187198f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(0.3510325f, 0.2065212f, -0.2173304f), 0.5129284f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.8554498f, 0.5448739f, 1.141012f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.3964965f, 0.4125158f, 0.7529739f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(0.1172614f, 0.1714953f, 0.2387711f), 0.3516671f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03098969f, 1.80357f, -0.1360942f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469732f, 1.158848f, -0.05484897f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(0f, 0.4184059f, -2.493893e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(3.911758e-16f, 0.4277167f, -2.808454e-08f), 0.4752408f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03098969f, 1.519233f, -0.1360942f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469732f, 0.8745115f, -0.05484897f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(9.38345e-16f, 0.2762375f, -2.267942e-08f), 0.3069305f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.06170894f, 1.50029f, -0.2315844f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01890183f, 0.8703722f, -0.07426953f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(1.390974e-15f, 0.2762375f, -2.567704e-08f), 0.3069305f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.07877482f, 1.884295f, -0.01151063f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.02244278f, 1.276732f, 0.1321414f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-9.029889e-09f, 0.47537f, 0.05980222f), 0.532352f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(3.911758e-16f, 0.4277167f, -2.808454e-08f), 0.4752408f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-1.577611e-06f, 2.057868f, 0.2429088f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-4.677467e-08f, 1.467467f, 0.4586893f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-2.842171e-14f, 0.5998005f, 0.3231257f), 0.757001f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-1.249889e-06f, 1.754259f, -0.3086924f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-8.110056e-08f, 1.135357f, -0.1422761f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-1.55045e-09f, 0.4194953f, -0.002039045f), 0.4661114f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-6.325062e-08f, 1.904444f, -0.08929698f), 0.4796544f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-1.836e-08f, 1.256149f, -0.03257843f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-1.55045e-09f, 0.4651946f, -0.002039046f), 0.5168878f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03098969f, 1.812742f, -0.1360942f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469732f, 1.168021f, -0.05484897f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-3.027024e-17f, 0.4229921f, -2.501182e-08f), 0.4699912f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(6.209002e-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-0.08992645f, 1.800779f, -0.1211435f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-0.04201753f, 1.157328f, -0.04935206f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.1051221f, 1.709999f, -0.486345f), 0.4796544f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.04918637f, 1.145221f, -0.2042711f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(2.617587e-16f, 0.4473246f, -2.839617e-08f), 0.4970274f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(6.209002e-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04172421f, 1.633038f, -0.1360778f), 0.4796543f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469718f, 0.9885471f, -0.05484884f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(1.014643e-15f, 0.3332553f, -2.658324e-08f), 0.3702837f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.06170896f, 1.83268f, -0.2315844f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01890184f, 1.202762f, -0.07426955f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(2.940472e-16f, 0.4424325f, -2.831842e-08f), 0.4915917f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.08013935f, 1.540869f, -0.6592051f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.03904805f, 1.052051f, -0.2521363f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.173028e-16f, 0.4237581f, -2.802162e-08f), 0.4708424f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-0.02453645f, 1.496713f, -0.3322344f), 0.4796544f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-0.01521287f, 0.8820616f, -0.1396381f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(1.277822e-15f, 0.2933811f, -2.594951e-08f), 0.325979f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-0.05229128f, 1.384243f, 0.1207192f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-0.01469731f, 0.7815243f, -0.09387302f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(2.295043e-15f, 0.2297439f, -0.0743608f), 0.2683093f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(1.210613f, 1.051631f, -0.9700558f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.879251f, 0.6171486f, -0.6187198f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(0.3510325f, 0.2065212f, -0.2173304f), 0.5129284f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.8554498f, 0.5448739f, 1.141012f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.3964965f, 0.4125158f, 0.7529739f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(0.1172614f, 0.1714953f, 0.2387711f), 0.3516671f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03098969f, 1.80357f, -0.1360942f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469732f, 1.158848f, -0.05484897f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(0f, 0.4184059f, -2.493893e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(3.911758e-16f, 0.4277167f, -2.808454e-08f), 0.4752408f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03098969f, 1.519233f, -0.1360942f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469732f, 0.8745115f, -0.05484897f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(9.38345e-16f, 0.2762375f, -2.267942e-08f), 0.3069305f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.06170894f, 1.50029f, -0.2315844f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01890183f, 0.8703722f, -0.07426953f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(1.390974e-15f, 0.2762375f, -2.567704e-08f), 0.3069305f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.07877482f, 1.884295f, -0.01151063f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.02244278f, 1.276732f, 0.1321414f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-9.029889e-09f, 0.47537f, 0.05980222f), 0.532352f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(3.911758e-16f, 0.4277167f, -2.808454e-08f), 0.4752408f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-1.577611e-06f, 2.057868f, 0.2429088f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-4.677467e-08f, 1.467467f, 0.4586893f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-2.842171e-14f, 0.5998005f, 0.3231257f), 0.757001f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-1.249889e-06f, 1.754259f, -0.3086924f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-8.110056e-08f, 1.135357f, -0.1422761f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-1.55045e-09f, 0.4194953f, -0.002039045f), 0.4661114f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(-6.325062e-08f, 1.904444f, -0.08929698f), 0.4796544f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(-1.836e-08f, 1.256149f, -0.03257843f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-1.55045e-09f, 0.4651946f, -0.002039046f), 0.5168878f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03098969f, 1.812742f, -0.1360942f), 0.4796545f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469732f, 1.168021f, -0.05484897f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(-3.027024e-17f, 0.4229921f, -2.501182e-08f), 0.4699912f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(6.209002e-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.52629e-16f, 0.4184059f, -2.793656e-08f), 0.4648955f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f)},
        new Hitbox[] {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f)}};
    /// <summary>
    /// Set once in the constructor. It is the first field written after the type byte in every
    /// per-player message here, so receivers use it to tell which player the data belongs to.
    /// </summary>
    internal readonly byte PlayerId;
    /// <summary>
    /// Written by WriteExtendedState in place of AmmoOverride when HasAmmoOverride is false, so it
    /// shares a slot in the weapon section with that value.
    /// </summary>
    internal byte TeamSlot;
    /// <summary>
    /// Private, so callers read it through GetClassIndex and change it only through SetClass, which
    /// keeps it in step with the hitboxes in Primitives.
    /// </summary>
    byte classIndex = 0;
    internal byte Rank2;
    /// <summary>
    /// Sent by SendSkinChange only while HasCustomSkin is false. Otherwise CustomSkinId is sent in
    /// its place.
    /// </summary>
    internal byte SkinId;
    internal bool HasCustomSkin = false;
    internal uint CustomSkinId = 0;
    internal bool ChooseInitialClass = false;
    internal bool StillConnected = false;
    /// <summary>
    /// Initialised to the Lidgren clock at construction, so a fresh player starts with the creation
    /// time rather than zero.
    /// </summary>
    internal double LastUpdateTime = NetTime.Now;
    /// <summary>
    /// The one peer this player's private messages go to: Respawn sends to it directly, and
    /// SendGameSummary passes it as the recipient.
    /// </summary>
    internal NetConnection Connection = null;
    internal string Name;
    internal Team CurrentTeam;
    /// <summary>
    /// Compared with CurrentTeam in Respawn and copied over it there. Until a respawn happens, a
    /// team change stays pending.
    /// </summary>
    internal Team PendingTeam;
    /// <summary>
    /// When true, WriteExtendedState includes the level, tier, rank, flags and facing section even
    /// without force. Nothing in this class clears it.
    /// </summary>
    internal bool SendExtendedInfo;
    internal bool SendClassData;
    internal bool SendWeaponData;
    /// <summary>
    /// Set elsewhere and cleared by SendSkinChange right after the message is handed off, so each
    /// change is sent at most once per set.
    /// </summary>
    internal bool SkinChangePending = false;
    /// <summary>
    /// Perks are kept in queue order. SendPerks sends one message per entry without removing any,
    /// and ResetState is the only place here that empties the list.
    /// </summary>
    internal List<byte> PerkQueue = new List<byte>();
    internal short Score = 0;
    internal short Kills = 0;
    internal short Deaths = 0;
    internal int ScoreStreak = 0;
    internal int ObjectiveCount = 0;
    /// <summary>
    /// These seven flags are written as consecutive booleans by SendState, in this field order.
    /// Reordering them changes the wire layout.
    /// </summary>
    internal bool HasJetpack = false;
    internal bool HasShield = false;
    internal bool HasRadar = false;
    internal bool HasNightVision = false;
    internal bool HasArmor = false;
    internal bool HasMedkit = false;
    internal bool HasExtraAmmo = false;
    internal bool IsFrozen = false;
    internal bool IsSprinting = false;
    internal bool IsAiming = false;
    internal bool IsPerkActive = false;
    /// <summary>
    /// Starts at -1, as does SequenceNumber below. Neither is read or written anywhere else in this
    /// class.
    /// </summary>
    internal short PendingAckId = -1;
    internal bool DataIsSyncd = false;
    internal bool GunsSyncd = false;
    internal short Cooldown;
    internal bool IsVisible = false;
    /// <summary>
    /// Selects the branch in the weapon section of WriteExtendedState: true writes the uint
    /// AmmoOverride, false writes the byte TeamSlot.
    /// </summary>
    internal bool HasAmmoOverride = false;
    internal uint AmmoOverride = 0;
    /// <summary>
    /// The game host, used for CreateMessage, Broadcast, SendTo, spawn selection and the
    /// TeamsAssigned flag. It is readonly and set once in the constructor.
    /// </summary>
    readonly GameHost2 host;
    /// <summary>
    /// The spawn-related fields from here to IsSpawnQueued are all zeroed or cleared by ResetState.
    /// Loadout and SpawnPointIndex are not.
    /// </summary>
    internal bool IsRespawning = false;
    internal int SpawnTimerTicks = 0;
    internal int SpawnDelayTicks = 0;
    internal float SpawnTimer = 0;
    internal bool IsSpawnQueued = false;
    internal LoadoutData Loadout;
    internal int SpawnPointIndex;
    /// <summary>
    /// Stores the id and host, then loads hitbox set 0 so the player has collision shapes before
    /// any SetClass call. classIndex already defaults to 0, so GetClassIndex agrees with the
    /// installed set. Render is then called once with the current network time cast to float.
    /// </summary>
    internal RemotePlayer(byte client, GameHost2 gameHost) {
        PlayerId = client;
        host = gameHost;
        ScoreStreak = 0;
        // AddRange appends rather than replaces. The constructor runs on a fresh Primitives, while
        // SetClass clears first to avoid stacking two sets.
        Primitives.AddRange(ClassHitboxes[0]);
        Render((float)NetTime.Now);
    }
    internal byte GetClassIndex() {
        return classIndex;
    }
    /// <summary>
    /// Replaces the hitboxes with the set at classId. The list is cleared before the new set is
    /// added, so Primitives holds exactly three spheres afterwards. There is no range check: a
    /// classId at or past the table length throws IndexOutOfRangeException from the array access,
    /// after classIndex has already been set and Primitives cleared.
    /// </summary>
    internal void SetClass(byte classId) {
        classIndex = classId;
        Primitives.Clear();
        Primitives.AddRange(ClassHitboxes[classIndex]);
    }
    /// <summary>
    /// Sends the seven equipment flags as one Flags message on channel 28. The layout is type byte,
    /// PlayerId, then HasJetpack, HasShield, HasRadar, HasNightVision, HasArmor, HasMedkit,
    /// HasExtraAmmo. A null recipient broadcasts to every server connection; otherwise only that
    /// connection receives it.
    /// </summary>
    internal void SendState(NetDeliveryMethod deliveryMethod, NetConnection recipient) {
        NetOutgoingMessage outgoing = host.Server.CreateMessage();
        outgoing.Write((byte)MessageType.Flags);
        outgoing.Write(PlayerId);
        outgoing.Write(HasJetpack);
        outgoing.Write(HasShield);
        outgoing.Write(HasRadar);
        outgoing.Write(HasNightVision);
        outgoing.Write(HasArmor);
        outgoing.Write(HasMedkit);
        outgoing.Write(HasExtraAmmo);
        SendMessage(MessageType.Flags, outgoing, deliveryMethod, 28, recipient);
    }
    /// <summary>
    /// Sends one ActivatePerk message per queued perk on channel 16, each carrying PlayerId and the
    /// perk byte. An empty queue sends nothing. The queue is left intact, so calling this again
    /// resends every perk. Example: a queue of [3, 7] produces two messages, the first with perk 3
    /// and the second with perk 7.
    /// </summary>
    internal void SendPerks(NetDeliveryMethod deliveryMethod, NetConnection recipient) {
        foreach (byte perk in this.PerkQueue) {
            NetOutgoingMessage perkMessage = host.Server.CreateMessage();
            perkMessage.Write((byte)MessageType.ActivatePerk);
            perkMessage.Write(PlayerId);
            perkMessage.Write(perk);
            SendMessage(MessageType.ActivatePerk, perkMessage, deliveryMethod, 16, recipient);
        }
    }
    /// <summary>
    /// Appends this player's state to a message the caller builds. After PlayerId come three
    /// sections, each led by a boolean that tells the reader whether the section follows, so the
    /// reader must mirror this exact order. force writes all three sections whatever the flags say,
    /// for example for a newly joined peer. The Send flags are not cleared here, so they stay set
    /// for later writes.
    /// </summary>
    internal void WriteExtendedState(NetOutgoingMessage outgoing, bool force) {
        outgoing.Write(PlayerId);
        outgoing.Write(SendExtendedInfo || force);
        if (SendExtendedInfo || force) {
            // Level, Tier, Rank, Flags and Facing come from UnitBase. The reader must consume them
            // in this order with their declared types.
            outgoing.Write(Level);
            outgoing.Write(Tier);
            outgoing.Write(Rank);
            outgoing.Write(Flags);
            outgoing.Write(Facing);
        }
        outgoing.Write(SendClassData || force);
        if (SendClassData || force) {
            // Writes the class index together with Rank2 as one section.
            outgoing.Write(GetClassIndex());
            outgoing.Write(Rank2);
        }
        outgoing.Write(SendWeaponData || force);
        if (SendWeaponData || force) {
            // A variant field: the reader has to check this boolean to know whether a uint
            // (AmmoOverride) or a byte (TeamSlot) follows. For example, HasAmmoOverride false
            // writes false and then one byte; true writes true and then four bytes.
            outgoing.Write(HasAmmoOverride);
            if (HasAmmoOverride) {
                outgoing.Write(AmmoOverride);
            } else {
                outgoing.Write(TeamSlot);
            }
        }
    }
    /// <summary>
    /// Sends a SkinChange only while SkinChangePending is set, then clears the flag. The channel
    /// passed is PlayerId, so each player's skin messages use their own channel number. Because the
    /// flag is cleared after the first send, a later call for another recipient sends nothing until
    /// the flag is set again. Example: one broadcast call with a null recipient reaches all
    /// connections, and a second call does nothing.
    /// </summary>
    internal void SendSkinChange(NetDeliveryMethod deliveryMethod, NetConnection recipient) {
        if (SkinChangePending) {
            NetOutgoingMessage skinMessage = host.Server.CreateMessage();
            skinMessage.Write((byte)MessageType.SkinChange);
            skinMessage.Write(PlayerId);
            skinMessage.Write(HasCustomSkin);
            // The same boolean-then-variant layout as the weapon section: true is followed by the
            // uint CustomSkinId, false by the byte SkinId.
            if (HasCustomSkin) {
                skinMessage.Write(CustomSkinId);
            } else {
                skinMessage.Write(SkinId);
            }
            SendMessage(MessageType.SkinChange, skinMessage, deliveryMethod, PlayerId, recipient);
            SkinChangePending = false;
        }
    }
    /// <summary>
    /// Routes every message this class builds. A null recipient fans out to host.Server.Connections
    /// through Broadcast; anything else goes to that one connection through SendTo. The message
    /// type and channel are passed through unchanged.
    /// </summary>
    void SendMessage(MessageType type, NetOutgoingMessage message, NetDeliveryMethod method, int channel, NetConnection recipient) {
        if (recipient == null) {
            host.Broadcast(type, message, host.Server.Connections, method, channel);
            return;
        }
        host.SendTo(type, message, recipient, method, channel);
    }
    /// <summary>
    /// Appends PlayerId, Score, Kills and Deaths, then ObjectiveCount only in Onslaught, Spleef and
    /// MeteorSurvival. The reader has to apply the same mode test to know whether the extra int is
    /// present. Example: in Onslaught the record is byte, short, short, short, int; in any other
    /// mode it stops after Deaths.
    /// </summary>
    internal void WriteScoreData(NetOutgoingMessage outgoing) {
        outgoing.Write(PlayerId);
        outgoing.Write(Score);
        outgoing.Write(Kills);
        outgoing.Write(Deaths);
        if (GameState.Session.Mode == GameMode.Onslaught || GameState.Session.Mode == GameMode.Spleef || GameState.Session.Mode == GameMode.MeteorSurvival) {
            outgoing.Write(ObjectiveCount);
        }
    }
    /// <summary>
    /// Clears round statistics, the perk queue and spawn timing. Team, class, skin, the equipment
    /// flags, Health and RoundScore are left untouched. ScoreStreak is zeroed here as well as in
    /// the constructor.
    /// </summary>
    internal void ResetState() {
        Score = 0;
        Kills = 0;
        Deaths = 0;
        ObjectiveCount = 0;
        ScoreStreak = 0;
        IsPerkActive = false;
        IsRespawning = false;
        PerkQueue.Clear();
        SpawnTimerTicks = 0;
        SpawnDelayTicks = 0;
        SpawnTimer = 0;
        IsSpawnQueued = false;
    }
    /// <summary>
    /// Finishes a respawn for this player. It clears RespawnPending and commits any pending team
    /// switch, raising host.TeamsAssigned only when the team actually changes. It then takes a
    /// position from the host and sends the team, SpawnPointIndex and position to this player's own
    /// connection, reliable and ordered on channel 20. The position is chosen before the message is
    /// built because its X, Y and Z are written into it.
    /// </summary>
    internal void Respawn(float now) {
        RespawnPending = false;
        if (PendingTeam != CurrentTeam) {
            CurrentTeam = PendingTeam;
            host.TeamsAssigned = true;
        }
        Position = host.ChooseSpawnPosition(this);
        NetOutgoingMessage outgoing = host.Server.CreateMessage();
        outgoing.Write((byte)MessageType.Respawn);
        // CurrentTeam is written here after the pending switch above, so the client receives the
        // team it is spawning into, not the old one.
        outgoing.Write((byte)CurrentTeam);
        outgoing.Write(SpawnPointIndex);
        outgoing.Write(Position.X);
        outgoing.Write(Position.Y);
        outgoing.Write(Position.Z);
        host.SendTo(MessageType.Respawn, outgoing, Connection, NetDeliveryMethod.ReliableOrdered, 20);
        // Sets the end of the post-spawn window from the caller's clock. Example: now 100 and
        // InvincibilityTime 3 give a RespawnTime of 103. The message above has already been sent
        // by this point.
        RespawnTime = now + GameState.Session.InvincibilityTime;
    }
    internal int TargetIndex = -1;
    internal float Health;
    /// <summary>
    /// Rotates by Yaw around the Y axis, then translates to Position lowered by 1.5 units, so the
    /// model-space hitbox spheres are placed relative to a point 1.5 below Position. With XNA's
    /// row-vector order the rotation applies first. Example: Position (10, 2, 5) with Yaw 0 puts
    /// the model origin at (10, 0.5, 5).
    /// </summary>
    protected internal override Matrix GetWorldMatrix() {
        return Matrix.CreateRotationY(Yaw) * Matrix.CreateTranslation(Position - new Vector3(0, 1.5f, 0));
    }
    /// <summary>
    /// Cleared at the start of Respawn. Nothing else in this class sets it.
    /// </summary>
    internal bool RespawnPending = false;
    internal ModifierSet Body;
    internal WeaponPartSet Skeleton;
    internal PlayerModel Model;
    internal short SequenceNumber = -1;
    /// <summary>
    /// Sent by SendGameSummary. ResetState does not clear it.
    /// </summary>
    internal int RoundScore;
    internal float RespawnTime;
    /// <summary>
    /// Sends RoundScore in a GameSummary message, reliable and ordered on channel 6, addressed to
    /// Connection. If Connection is null, SendMessage treats that as a broadcast and the summary
    /// goes to every server connection.
    /// </summary>
    internal void SendGameSummary() {
        NetOutgoingMessage outgoing = host.Server.CreateMessage();
        outgoing.Write((byte)MessageType.GameSummary);
        outgoing.Write(RoundScore);
        SendMessage(MessageType.GameSummary, outgoing, NetDeliveryMethod.ReliableOrdered, 6, Connection);
    }
}
