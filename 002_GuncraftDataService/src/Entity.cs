/*
 * Serves as the base for equippable items that players pick up, drop and hold in weapon slots. The
 * constructor loads localized name and description strings and sets defaults for availability,
 * respawn time and stock. SendPickupRequest and SendDropRequest act only for the local player.
 * Each sends a reliable ordered message with an opcode, the team id and the item type, then
 * updates the player's matching slot locally. ClearSlot removes ownership from a slot. The static
 * CreateItem maps each VehicleKind to a concrete subclass, and IsDeployable classifies kinds by
 * exclusion.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal abstract class Entity
{
	/// <summary>
	/// LoadStrings runs inside the constructor, so the resource manager and culture must already be
	/// available when any item is created.
	/// </summary>
	internal Entity(VehicleKind itemType, string nameKey, int slotId, string descriptionKey, bool isStackable)
	{
		this.ItemType = itemType;
		this.nameKey = nameKey;
		this.slotId = slotId;
		this.descriptionKey = descriptionKey;
		this.LoadStrings();
		this.SetEnabled(true);
		this.SetSelectable(false);
		this.respawnSeconds = 30f;
		this.maxStock = 2147483647u;
		this.isStackable = isStackable;
	}

	internal bool IsEnabled()
	{
		return this.enabled;
	}

	internal void SetEnabled(bool value)
	{
		this.enabled = value;
	}

	internal bool IsSelectable()
	{
		return this.selectable;
	}

	internal void SetSelectable(bool value)
	{
		this.selectable = value;
	}

	internal void LoadStrings()
	{
		this.localizedName = ResourceStrings2.GetResourceManager().GetString(this.nameKey, ResourceStrings2.GetResourceCulture());
		this.localizedDescription = ResourceStrings2.GetResourceManager().GetString(this.descriptionKey, ResourceStrings2.GetResourceCulture());
	}

	internal string GetDisplayName()
	{
		string text = this.localizedName;
		string text2;
		// For any typed item, slotId is shown between two resolved strings. Items of type XYZ_None
		// get only the localized name.
		if (this.ItemType != VehicleKind.XYZ_None)
		{
			string text3 = ResourceStrings.ResolveString(474077232);
			int num = this.slotId;
			text2 = text3 + num + ResourceStrings.ResolveString(474079204);
		}
		else
		{
			text2 = string.Empty;
		}
		return text + text2;
	}

	/// <summary>
	/// The message layout is opcode 20, team id, then ItemType cast to byte, sent on channel 0.
	/// </summary>
	internal virtual void SendPickupRequest(PlayerCharacter player, bool refill)
	{
		bool flag = player == GameContext.Session.GetLocalPlayer();
		if (flag)
		{
			NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
			netOutgoingMessage.Write((byte)20);
			netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
			netOutgoingMessage.Write((byte)this.ItemType);
			GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 0);
			// Only the first three slots are searched. A matching slot that is not owned is
			// skipped unless GameSession.IsPrerelease is set, and the search stops at the first
			// slot that qualifies.
			for (int i = 0; i < 3; i++)
			{
				bool flag2 = player.WeaponSlots[i].Item.ItemType == this.ItemType;
				if (flag2)
				{
					if (player.WeaponSlots[i].IsOwned || GameSession.IsPrerelease)
					{
						// The slot's cooldown starts at this item's respawnSeconds, which is 30
						// unless changed.
						player.WeaponSlots[i].Cooldown = player.WeaponSlots[i].Item.respawnSeconds;
						player.WeaponSlots[i].IsActive = true;
						break;
					}
				}
			}
			// On refill, maxStock is passed to ConsumeStock, but only in matches that use stock.
			// Ownership of a slot does not affect this step.
			if (GameContext.Session.GetCurrentMatch().UsesStock)
			{
				bool flag3 = refill;
				if (flag3)
				{
					player.ConsumeStock(this.maxStock);
				}
			}
		}
	}

	/// <summary>
	/// Drop mirrors pickup with opcode 21. The first matching slot among the first three is
	/// deactivated whether or not it is owned.
	/// </summary>
	internal virtual void SendDropRequest(PlayerCharacter player)
	{
		bool flag = player == GameContext.Session.GetLocalPlayer();
		if (flag)
		{
			NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
			netOutgoingMessage.Write((byte)21);
			netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
			netOutgoingMessage.Write((byte)this.ItemType);
			GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 0);
			for (int i = 0; i < 3; i++)
			{
				bool flag2 = player.WeaponSlots[i].Item.ItemType == this.ItemType;
				if (flag2)
				{
					player.WeaponSlots[i].IsActive = false;
					break;
				}
			}
		}
	}

	internal virtual void Update(GameTime gameTime)
	{
	}

	/// <summary>
	/// Unlike pickup and drop, this scans every slot, indexing CurrentClass.Equipment with the same
	/// index. Only the first owned matching slot is cleared. If the class equips a Pandora's Box in
	/// that position, the slot is replaced by a fresh inactive, unowned occupant holding
	/// GameSession.Equipments[4].
	/// </summary>
	internal void ClearSlot(PlayerCharacter player)
	{
		bool flag = player == GameContext.Session.GetLocalPlayer();
		if (flag)
		{
			for (int i = 0; i < player.WeaponSlots.Length; i++)
			{
				bool flag2 = player.WeaponSlots[i].Item.ItemType == this.ItemType;
				if (flag2)
				{
					if (player.WeaponSlots[i].IsOwned)
					{
						player.WeaponSlots[i].IsOwned = false;
						bool flag3 = player.CurrentClass.Equipment[i].ItemType == VehicleKind.XYZ_PandorasBox;
						if (flag3)
						{
							player.WeaponSlots[i] = new Occupant
							{
								Item = GameSession.Equipments[4],
								IsActive = false,
								IsOwned = false
							};
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Every item is built with empty string keys and slotId int.MaxValue. PandorasBox, Humvee,
	/// Tank, Harrier and any unlisted kind all produce an EmptyItem typed XYZ_None, so the returned
	/// ItemType can differ from the requested kind. Only ArmorPack, FullAmmo, Jetpack,
	/// MegaBloxSuit, PredatorMode and RadarJammer are marked stackable.
	/// </summary>
	internal static Entity CreateItem(VehicleKind kind)
	{
		switch (kind)
		{
		default:
			return new EmptyItem(VehicleKind.XYZ_None, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_AC1337:
			return new TurretSlot(VehicleKind.XYZ_AC1337, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_AiSamSite:
			return new PlayerSeatBehavior(VehicleKind.XYZ_AiSamSite, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_AiStationaryTurret:
			return new LateActionState(VehicleKind.XYZ_AiStationaryTurret, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_ArmorPack:
			return new EntityRenderer(VehicleKind.XYZ_ArmorPack, string.Empty, int.MaxValue, string.Empty, true);
		case VehicleKind.XYZ_BunkerBuster:
			return new PistolSpawnMode(VehicleKind.XYZ_BunkerBuster, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_FullAmmo:
			return new FullAmmoItem(VehicleKind.XYZ_FullAmmo, string.Empty, int.MaxValue, string.Empty, true);
		case VehicleKind.XYZ_Helicopter:
			return new EarlyActionState(VehicleKind.XYZ_Helicopter, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_HoverDrone:
			return new HoverDrone(VehicleKind.XYZ_HoverDrone, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_JavelinMissileLauncher:
			return new HomingMissileAbility(VehicleKind.XYZ_JavelinMissileLauncher, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_Jetpack:
			return new JetpackItem(VehicleKind.XYZ_Jetpack, string.Empty, int.MaxValue, string.Empty, true);
		case VehicleKind.XYZ_MannedStationaryTurret:
			return new MannedStationaryTurretItem(VehicleKind.XYZ_MannedStationaryTurret, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_MegaBloxSuit:
			return new ShotgunSpawnMode(VehicleKind.XYZ_MegaBloxSuit, string.Empty, int.MaxValue, string.Empty, true);
		case VehicleKind.XYZ_PandorasBox:
			return new EmptyItem(VehicleKind.XYZ_None, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_Humvee:
			return new EmptyItem(VehicleKind.XYZ_None, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_Tank:
			return new EmptyItem(VehicleKind.XYZ_None, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_Harrier:
			return new EmptyItem(VehicleKind.XYZ_None, string.Empty, int.MaxValue, string.Empty, false);
		case VehicleKind.XYZ_PredatorMode:
			return new PredatorModeItem(VehicleKind.XYZ_PredatorMode, string.Empty, int.MaxValue, string.Empty, true);
		case VehicleKind.XYZ_RadarJammer:
			return new RadarJammer(VehicleKind.XYZ_RadarJammer, string.Empty, int.MaxValue, string.Empty, true);
		}
	}

	internal virtual void OnDeployed()
	{
	}

	internal static bool IsDeployable(VehicleKind kind)
	{
		// Returns true for every kind outside these thirteen. For example, XYZ_Jetpack gives true
		// and XYZ_Tank gives false.
		bool flag = kind != VehicleKind.XYZ_AC1337 && kind != VehicleKind.XYZ_AiSamSite && kind != VehicleKind.XYZ_AiStationaryTurret && kind != VehicleKind.XYZ_AttackBike && kind != VehicleKind.XYZ_BunkerBuster && kind != VehicleKind.XYZ_Cannon && kind != VehicleKind.XYZ_Catapult && kind != VehicleKind.XYZ_Helicopter && kind != VehicleKind.XYZ_HoverDrone && kind != VehicleKind.XYZ_JavelinMissileLauncher && kind != VehicleKind.XYZ_MannedStationaryTurret && kind != VehicleKind.XYZ_PassengerBike && kind != VehicleKind.XYZ_Tank;
		return flag;
	}

	/// <summary>
	/// This value is cast to a byte when written into pickup and drop messages.
	/// </summary>
	internal readonly VehicleKind ItemType;

	internal string localizedName;

	private readonly string nameKey;

	internal readonly int slotId;

	internal string localizedDescription;

	private readonly string descriptionKey;

	internal float respawnSeconds;

	/// <summary>
	/// Defaults to uint.MaxValue and is the amount handed to ConsumeStock on a refill pickup.
	/// </summary>
	internal uint maxStock;

	internal bool isStackable;

	private bool enabled;

	private bool selectable;
}
