using WeldaVo.GunCraft.SkinnedAnimation;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

internal sealed class ProximityTracker : Unit
{
  private List<PlayerCharacter> targets = new List<PlayerCharacter>();
  private float lifetime = 60f;

  internal ProximityTracker(byte characterId, short characterModelId, bool calculateBounds = false)
    : base(characterId, characterModelId, calculateBounds, CreatureKind.XYZ_ArmorPack)
  {
    this.AddSlot("Scale", Loop.No);
    this.SetBehaviour(new CooldownResetter(this));
    this.InitialLife = int.MaxValue;
    this.RemainingLife = int.MaxValue;
    if (GameContext.Session.Players.ContainsKey(characterId))
    {
      this.SetMode(GameContext.Session.Players[characterId].Team);
      if (this.GetMode() != Team.XYZ_Spectator)
        return;
      this.SetMode(Team.XYZ_Solo);
    }
    else
      this.SetMode(Team.XYZ_Solo);
  }

  protected internal override List<Vector3> GetPositions()
  {
    return (List<Vector3>) null;
  }

  protected internal override void UpdateSpatialIndex(GameTime gameTime)
  {
    this.lifetime -= (float) gameTime.ElapsedGameTime.TotalSeconds;
    if ((double) this.lifetime <= 0.0 || this.targets.Count == 0)
      this.RemainingLife = 0;
    for (int index = 0; index < this.targets.Count;)
    {
      if (this.targets[index].Team != this.GetMode() || this.targets[index].IsEliminated)
        this.targets.RemoveAt(index);
      else if ((this.Position - this.targets[index].Position).LengthSquared() <= 9.0)
      {
        this.targets[index].RemainingLife = System.Math.Max(35, this.targets[index].RemainingLife);
        this.targets[index].HealthChanged = true;
        this.targets[index].Batcher.AddEffect(this.Position);
        this.targets.RemoveAt(index);
      }
      else
        ++index;
    }
    GameContext.Session.Players[this.SpawnOwnerId].Animator.Play("Plus");
    base.UpdateSpatialIndex(gameTime);
  }

  internal override void ApplyNetworkUpdate(NetIncomingMessage incomingMessage, bool first, byte loadingMode)
  {
    base.ApplyNetworkUpdate(incomingMessage, first, loadingMode);
    if (!first)
      return;
    if (GameState.Session.IsEnabledForMode())
    {
      foreach (PlayerCharacter characterController in GameContext.Session.Players.Values)
      {
        if (characterController.Team == this.GetMode())
          this.targets.Add(characterController);
      }
    }
    else if (GameState.Session.Mode == GameMode.Onslaught)
      this.targets.AddRange((System.Collections.Generic.IEnumerable<PlayerCharacter>) GameContext.Session.Players.Values);
    else
      this.targets.Add(GameContext.Session.Players[this.SpawnOwnerId]);
  }

  internal override Vector4 GetTint()
  {
    PlayerCharacter characterController;
    if (!GameContext.Session.Players.TryGetValue(this.OwnerId, out characterController))
      return base.GetTint();
    if (GameState.Session.Mode == GameMode.Race)
    {
      Color color = characterController.GetRaceColor();
      return color.ToVector4();
    }
    return characterController.Team == default (Team) ? base.GetTint() : characterController.GetNameColor().ToVector4();
  }
}
