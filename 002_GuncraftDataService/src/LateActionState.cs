using Microsoft.Xna.Framework;

/// <summary>
/// Represents a pickup that lets the local player equip or drop a turret.
/// </summary>
internal sealed class LateActionState : Entity
{
   #region Constructors

   /// <summary>
   /// Internal constructor.
   /// </summary>
   /// <param name="kind">The kind of the entity.</param>
   /// <param name="name">The name of the entity.</param>
   /// <param name="id">The id of the entity.</param>
   /// <param name="scriptKey">The key of the behaviour script.</param>
   /// <param name="isRemote">If set to <see langword="true" />, this entity is representing a remote
   /// entity.</param>
   internal LateActionState(VehicleKind kind, string name, int id, string scriptKey, bool isRemote) :
      base(kind, name, id, scriptKey, isRemote)
   {
      this.maxStock = 500u;
   }

   #endregion

   internal override void SendPickupRequest(PlayerCharacter player, bool notify)
   {
      if (GameContext.Session.GetLocalPlayer() != player)
         return;
      if (!(player.RangedAbility.GetCurrentVehicle() is Turret))
      {
         Turret turret = new Turret(player.PlayerId, 0, true);
         turret.SetMode(player.Team);
         player.EquipItem(turret, 0);
         if (GameContext.Session.GetCurrentMatch().UsesStock && notify)
            player.ConsumeStock(maxStock);
      }
      else
      {
         player.EquipItem(null, 0);
         if (GameContext.Session.GetCurrentMatch().UsesStock && notify)
            player.RestoreStock(maxStock, false);
      }
   }
}
