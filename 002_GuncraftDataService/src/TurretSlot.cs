#pragma warning disable 105
using Microsoft.Xna.Framework;
#pragma warning restore 105

/// <summary>
/// A pickup that deploys a turret for the player who takes it
/// </summary>
internal sealed class TurretSlot : Entity
{
    internal RotatingTurret turret;

    internal TurretSlot(VehicleKind kind, string name, int value, string assetName, bool flag)
        : base(kind, name, value, assetName, flag)
    {
        SetEnabled(false);
        maxStock = 1000u;
    }

    /// <summary>
    /// Spawns a turret for the local player, unless one is already in the world.
    /// </summary>
    internal override void SendPickupRequest(PlayerCharacter player, bool flag)
    {
        foreach (Unit unit in GameContext.Session.Camera2.Values)
        {
            if (unit is RotatingTurret)
            {
                return;
            }
        }

        if (player == GameContext.Session.GetLocalPlayer())
        {
            VehicleSelector.SendSpawnMessage(CreatureKind.XYZ_AC1337, 0f, 0f, 0f, 0, Vector3.UnitX, player,
                Unit.GetSeatCount(CreatureKind.XYZ_AC1337), Unit.GetPassengerCount(CreatureKind.XYZ_AC1337), player.Team, false);
            player.GetWeapons().InitializeSlots();
        }
        base.SendPickupRequest(player, flag);
    }

    /// <summary>
    /// Removes the local player's turret when the pickup is dropped.
    /// </summary>
    internal override void SendDropRequest(PlayerCharacter player)
    {
        if (player == GameContext.Session.GetLocalPlayer() && turret != null)
        {
            turret.RemainingLife = 0;
            turret = null;
        }
        base.SendDropRequest(player);
    }

    internal override void OnDeployed()
    {
        turret = null;
    }
}
