/// <summary>
/// A pickup that, when the local player collects it, rolls a weighted random item kind, then after
/// a five-second countdown replaces the weapon slot holding the Pandora's box with that item.
/// SendPickupRequest rolls and arms the countdown, Update runs it while cycleIndex steps through
/// the items table each frame, and OnDeployed clears the roll and timer. NeedThisFK holds the
/// rolled kind and oilAnd marks a roll not yet delivered.
/// </summary>
internal sealed class PandorasBoxEffect : Entity
{

    private VehicleKind NeedThisFK;

    /// <summary>
    /// Fourteen kinds the box can produce, in the order cycleIndex steps through them.
    /// </summary>
    internal static VehicleKind[] items;

    internal int cycleIndex;
    private float timeLeft;

    private bool oilAnd;

    internal PandorasBoxEffect(VehicleKind itemKind, string gunName, int dist, string tr, bool lop)
        : base(itemKind, gunName, dist, tr, lop)
    {
        timeLeft = 5f;
        cycleIndex = 0;

        oilAnd = false;
        maxStock = 250u;
    }

    static PandorasBoxEffect()
    {
        items = new VehicleKind[14];

        items[0] = VehicleKind.XYZ_PredatorMode;
        items[1] = VehicleKind.XYZ_RadarJammer;
        items[2] = VehicleKind.XYZ_ArmorPack;
        items[3] = VehicleKind.XYZ_BunkerBuster;
        items[4] = VehicleKind.XYZ_HoverDrone;
        items[5] = VehicleKind.XYZ_MegaBloxSuit;
        items[6] = VehicleKind.XYZ_AC1337;
        items[7] = VehicleKind.XYZ_MannedStationaryTurret;
        items[8] = VehicleKind.XYZ_AiSamSite;
        items[9] = VehicleKind.XYZ_AiStationaryTurret;
        items[10] = VehicleKind.XYZ_Helicopter;
        items[11] = VehicleKind.XYZ_Jetpack;
        items[12] = VehicleKind.XYZ_JavelinMissileLauncher;
        items[13] = VehicleKind.XYZ_FullAmmo;
    }

    internal override void SendPickupRequest(PlayerCharacter player, bool me)
    {
        if (player == GameContext.Session.GetLocalPlayer())
        {
            timeLeft = 5f;

            // Rerolls while the result matches an item already in slots 0 to 2, or, with friendly
            // fire on, while it is not deployable; at least three weapon slots are required.
            do
            {
                SetCorrectGun();
            } while (player.WeaponSlots[0].Item.ItemType == NeedThisFK || player.WeaponSlots[1].Item.ItemType == NeedThisFK || player.WeaponSlots[2].Item.ItemType == NeedThisFK || (GameState.Session.FriendlyFire && !Entity.IsDeployable(NeedThisFK)));

            oilAnd = true;
        }

        base.SendPickupRequest(player, me);
    }

    /// <summary>
    /// Picks a kind from cumulative thresholds on one random value: 0.1 lands in [0.04, 0.14) and
    /// gives PredatorMode, and anything from 0.77 up gives FullAmmo, the widest band at 23 percent.
    /// </summary>
    private void SetCorrectGun()
    {
        float value = RandomExtensions.NextFloat01(GameSession2.rng);
        if (value < 0.02f)
        {
            NeedThisFK = VehicleKind.XYZ_AC1337;
        }
        else if (value < 0.04f)
        {
            NeedThisFK = VehicleKind.XYZ_MegaBloxSuit;
        }
        else if (value < 0.14f)
        {
            NeedThisFK = VehicleKind.XYZ_PredatorMode;
        }
        else if (value < 0.22f)
        {
            NeedThisFK = VehicleKind.XYZ_RadarJammer;
        }
        else if (value < 0.3f)
        {
            NeedThisFK = VehicleKind.XYZ_ArmorPack;
        }
        else if (value < 0.35f)
        {
            NeedThisFK = VehicleKind.XYZ_BunkerBuster;
        }
        else if (value < 0.38f)
        {
            NeedThisFK = VehicleKind.XYZ_HoverDrone;
        }
        else if (value < 0.46f)
        {
            NeedThisFK = VehicleKind.XYZ_MannedStationaryTurret;
        }
        else if (value < 0.51f)
        {
            NeedThisFK = VehicleKind.XYZ_AiSamSite;
        }
        else if (value < 0.56f)
        {
            NeedThisFK = VehicleKind.XYZ_AiStationaryTurret;
        }
        else if (value < 0.63f)
        {
            NeedThisFK = VehicleKind.XYZ_Helicopter;
        }
        else if (value < 0.71f)
        {
            NeedThisFK = VehicleKind.XYZ_JavelinMissileLauncher;
        }
        else if (value < 0.77f)
        {
            NeedThisFK = VehicleKind.XYZ_Jetpack;
        }
        else
        {
            NeedThisFK = VehicleKind.XYZ_FullAmmo;
        }
    }

    internal override void Update(Microsoft.Xna.Framework.GameTime gameTime)
    {
        if (!oilAnd)
        {
            return;
        }

        int boxSlot = -1;

        // Finds the first slot still holding the box; with none, the timer does not advance.
        for (int slot = 0; slot < GameContext.Session.GetLocalPlayer().WeaponSlots.Length; slot++)
        {
            if (GameContext.Session.GetLocalPlayer().WeaponSlots[slot].Item.ItemType == VehicleKind.XYZ_PandorasBox)
            {
                boxSlot = slot;
                break;
            }
        }

        if (boxSlot != -1)
        {
            GameContext.Session.GetLocalPlayer().WeaponSlots[boxSlot].IsOwned = true;

            // At 60 frames per second the five seconds last about 300 frames, and cycleIndex wraps
            // from 13 back to 0.
            timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            cycleIndex = (cycleIndex + 1) % items.Length;

            // On expiry the slot receives the rolled item, inactive, owned and with no cooldown,
            // and clearing oilAnd makes this happen once.
            if (timeLeft < 0f)
            {
                GameContext.Session.GetLocalPlayer().WeaponSlots[boxSlot].Item = Entity.CreateItem(NeedThisFK);
                GameContext.Session.GetLocalPlayer().WeaponSlots[boxSlot].IsActive = false;
                GameContext.Session.GetLocalPlayer().WeaponSlots[boxSlot].IsOwned = true;
                GameContext.Session.GetLocalPlayer().WeaponSlots[boxSlot].Cooldown = 0.0;

                oilAnd = false;
            }

        }
    }

    internal override void OnDeployed()
    {
        // Returns the timer, cycle and pending flag to their starting values and clears the rolled
        // kind.
        this.NeedThisFK = VehicleKind.XYZ_None;
        timeLeft = 5f;
        cycleIndex = 0;
        oilAnd = false;

    }

}
