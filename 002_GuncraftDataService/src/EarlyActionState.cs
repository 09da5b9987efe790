using Microsoft.Xna.Framework;

/// <summary>
/// Represents a pickup that lets the local player equip or drop a crate.
/// </summary>
internal sealed class EarlyActionState : Entity
{
   #region Constructors

   /// <summary>
   /// Public constructor.
   /// </summary>
   /// <param name="kind">The kind of the entity.</param>
   /// <param name="name">The name of the entity.</param>
   /// <param name="id">The id of the entity.</param>
   /// <param name="scriptKey">The key of the behaviour script.</param>
   /// <param name="isRemote">If set to <see langword="true" />, this entity is representing a remote
   /// entity.</param>
   public EarlyActionState(VehicleKind kind, string name, int id, string scriptKey, bool isRemote) :
      base(kind, name, id, scriptKey, isRemote)
   {
      this.maxStock = 400u;
   }

   #endregion

   internal override void SendPickupRequest(PlayerCharacter player, bool notify)
   {
      if (GameContext.Session.GetLocalPlayer() != player)
         return;
      if (player.RangedAbility.GetCurrentVehicle() is Crate)
         player.EquipItem(null, 0);
      else
         player.EquipItem(new Crate(player.PlayerId, 0, true), 0);
   }
}
