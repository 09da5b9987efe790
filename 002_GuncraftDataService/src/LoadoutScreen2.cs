/// <summary>
/// Edits one loadout in the profile's list, picked by index, with a name field, one menu row per
/// slot, a 3D weapon preview and a stats panel. Selecting a slot row refills the shared choices
/// list with the options that slot allows, filtered by unlock flags and approved custom content. It
/// then opens a picker, which reports back through ApplyChoice with a HudLayout naming the slot.
/// ApplyChoice writes the chosen id into the loadout, then RefreshItems rebuilds the row texts and
/// the preview re-resolves attachments. The overridden HandleBack drops an unsaved new loadout and
/// reloads saved data, whereas Save and Delete call the base version directly.
/// </summary>
internal sealed class LoadoutScreen2 : MenuScreen3
{
    /// <summary>
    /// Refers to the same object as GameSession.Profile.Loadouts[loadoutIndex], so picker edits
    /// change the profile entry in place. Reset swaps in a new object and reassigns this field.
    /// </summary>
    internal ClassLoadout Loadout;
    private readonly int loadoutIndex;
    private readonly LoadoutListScreen parent;
    private TextInputField nameField;
    private ShadowedLabel skinItem;
    private ShadowedLabel primaryItem;
    private ShadowedLabel secondaryItem;
    private ShadowedLabel meleeItem;
    private ShadowedLabel lethalItem;
    private ShadowedLabel tacticalItem;
    private ShadowedLabel classItem;
    private ShadowedLabel tradeItem;
    private ShadowedLabel equipmentItem;
    /// <summary>
    /// True while the loadout was just added and has not been saved or deleted. While it is set,
    /// the overridden HandleBack removes the entry at loadoutIndex.
    /// </summary>
    private bool isNew;
    /// <summary>
    /// One list reused by every picker: each row handler clears and refills it before handing this
    /// same instance to the screen it opens.
    /// </summary>
    private readonly System.Collections.Generic.List<Hint> choices = new System.Collections.Generic.List<Hint>();
    private readonly WeaponViewModel preview;
    internal WeaponViewModel Preview { get { return this.preview; } }
    private readonly CameraRig2 camera;
    /// <summary>
    /// Identity, so its translation is zero and the camera below ends up 2.25 units along +X.
    /// </summary>
    private readonly Microsoft.Xna.Framework.Matrix previewOrigin = Microsoft.Xna.Framework.Matrix.Identity;
    internal StatusPanel InfoPanel;
    internal LoadoutScreen2(int index, LoadoutListScreen parent, bool isNew) : base(ResourceStrings2.EditLoadoutTitle())
    {
        this.isNew = isNew;
        this.loadoutIndex = index;
        this.parent = parent;
        BufferedLogger log = GameState2.Log;
        // Records the index and the profile's loadout count before the lookup on the next line,
        // followed by each slot of the loaded entry.
        log.BufferInfo(string.Concat(new object[]
        {
            ResourceStrings.ResolveString(474074912),
            index,
            ResourceStrings.ResolveString(474074822),
            GameSession.Profile.Loadouts.Count
        }));
        this.Loadout = GameSession.Profile.Loadouts[index];
        this.InfoPanel = new StatusPanel(this.Loadout, new Microsoft.Xna.Framework.Vector2(50f, 210f));
        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074840) + this.Loadout.Name);
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074870), (object)this.Loadout.PrimaryWeapon));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074765), (object)this.Loadout.SecondaryWeapon));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074790), (object)this.Loadout.MeleeWeapon));
        // Grenades[0] holds the lethal slot and Grenades[1] the tactical slot, matching the
        // indices ApplyChoice writes.
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074803), (object)this.Loadout.Grenades[0]));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074696), (object)this.Loadout.Grenades[1]));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074725), (object)this.Loadout.Gear));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074738), (object)this.Loadout.PlayerClass));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074645), (object)this.Loadout.Skin));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074650), (object)this.Loadout.Equipment[0]));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474074678), (object)this.Loadout.Equipment[1]));
        GameState2.Log.BufferInfo(string.Concat((object)ResourceStrings.ResolveString(474073538), (object)this.Loadout.Equipment[2]));
        this.camera = new CameraRig2();
        this.camera.RefreshAll();
        // The camera is refreshed again after the move, so its state matches the new position
        // before the preview model is built with it.
        this.camera.SetPosition(this.previewOrigin.Translation + Microsoft.Xna.Framework.Vector3.Right * 2.25f);
        this.camera.RefreshAll();
        WeaponViewModel model = new WeaponViewModel(GameSession.Profile.Loadouts[index], this.camera, Animation.XYZ_Idle);
        model.isAiming = false;
        this.preview = model;
        // The name is shown and edited here, but it is copied back into the loadout only by Save.
        // BeginEdit puts the field into editing mode as soon as the screen opens.
        this.nameField = base.AddButton(ResourceStrings2.NameLabel() + ResourceStrings.ResolveString(474071618), this.Loadout.Name, null);
        this.nameField.TextWidth = 168;
        this.nameField.CaretOffsetY = 4;
        this.nameField.VerticalOffset = -10;
        this.nameField.BeginEdit();
        (this.skinItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(ResourceStrings2.SkinLabel(), string.Empty, 0, null))).AddSelected(new System.EventHandler<ClickEventArgs>(this.OnSkinSelected));
        (this.primaryItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(ResourceStrings2.PrimaryLabel(), string.Empty, 0, null))).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            this.choices.Clear();
            foreach (ItemDefinition weapon in GameState2.WeaponDefinitions.Values)
            {
                // Only primary weapons are offered. AK1337 and RCP9000 appear only when UserInfo
                // exists and has the matching unlock. For example, with UserInfo null, the first
                // clause is false, so AK1337 is skipped while every other primary passes.
                if (weapon.Icon != Faction.Primary)
                {
                    continue;
                }
                if ((GameSession.UserInfo != null && GameSession.UserInfo.ak1337_unlock) || weapon.Kind != WeaponKind.XYZ_AK1337)
                {
                    if ((GameSession.UserInfo != null && GameSession.UserInfo.rcp9000_unlock) || weapon.Kind != WeaponKind.XYZ_RCP9000)
                    {
                        Hint hint = default(Hint);
                        hint.Label = weapon.Name;
                        // Built-in weapons use their kind as the id, and ApplyChoice casts it back
                        // through byte. Custom guns below use the package's NetworkId with
                        // IsCustom set, and hashes with no package found are skipped.
                        hint.Id = (byte)weapon.Kind;
                        hint.IsCustom = false;
                        this.choices.Add(hint);
                    }
                }
            }
            foreach (uint hash in GameSession.ApprovedGunHashes)
            {
                WeaponModel2 weaponModel = GameState2.SkinPackages.Find(hash);
                if (weaponModel != null)
                {
                    System.Collections.Generic.List<Hint> list2 = this.choices;
                    Hint item2 = default(Hint);
                    item2.Label = weaponModel.Profile.Name;
                    item2.Id = weaponModel.Profile.NetworkId;
                    item2.IsCustom = true;
                    list2.Add(item2);
                }
            }
            // HudLayout.Primary tells ApplyChoice which slot the returned choice belongs to.
            this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Primary), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
        });
        (this.secondaryItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(ResourceStrings2.SecondaryLabel(), string.Empty, 0, null))).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            this.choices.Clear();
            foreach (ItemDefinition weapon in GameState2.WeaponDefinitions.Values)
            {
                if (weapon.Icon != Faction.Secondary)
                {
                    continue;
                }
                // Secondary weapons are offered only if they are not the revolver, or if UserInfo
                // has revolver_unlock.
                if ((GameSession.UserInfo != null && GameSession.UserInfo.revolver_unlock) || weapon.Kind != WeaponKind.XYZ_Revolver)
                {
                    Hint hint = default(Hint);
                    hint.Label = weapon.Name;
                    hint.Id = (byte)weapon.Kind;
                    hint.IsCustom = false;
                    this.choices.Add(hint);
                }
            }
            this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Secondary), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
        });
        (this.meleeItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(ResourceStrings2.MeleeLabel(), string.Empty, 0, null))).AddSelected(new System.EventHandler<ClickEventArgs>(this.OnMeleeSelected));
        (this.lethalItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(GameContext.WithSuffix(ResourceStrings2.LethalLabel()), string.Empty, 0, null))).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            this.choices.Clear();
            foreach (LocalizedLabel grenade in GameState2.GrenadeDefinitions.Values)
            {
                // Lethal grenades only; the grenade's owner kind becomes the id that ApplyChoice
                // stores in Grenades[0].
                if (grenade.category != GrenadeSlot.Lethal)
                {
                    continue;
                }
                Hint hint = default(Hint);
                hint.Label = grenade.text;
                hint.Id = (byte)grenade.owner;
                hint.IsCustom = false;
                this.choices.Add(hint);
            }
            this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Lethal), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
        });
        (this.tacticalItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(GameContext.WithSuffix(ResourceStrings2.TacticalLabel()), string.Empty, 0, null))).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            this.choices.Clear();
            foreach (LocalizedLabel grenade in GameState2.GrenadeDefinitions.Values)
            {
                if (grenade.category != GrenadeSlot.Tactical)
                {
                    continue;
                }
                // The smoke bomb is left out of the tactical list with no unlock check, so it can
                // never be picked here.
                if (grenade.owner != GrenadeKind.XYZ_SmokeBomb)
                {
                    Hint hint = default(Hint);
                    hint.Label = grenade.text;
                    hint.Id = (byte)grenade.owner;
                    hint.IsCustom = false;
                    this.choices.Add(hint);
                }
            }
            this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Tactical), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
        });
        (this.classItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(GameContext.WithSuffix(ResourceStrings2.ClassLabel()), string.Empty, 0, null))).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            this.choices.Clear();
            foreach (ModifierSet modifierSet in GameState2.ClassDefinitions.Values)
            {
                Hint hint = default(Hint);
                hint.Label = modifierSet.DisplayName;
                // Every class definition is listed. ApplyChoice stores the id in Loadout.Gear, and
                // RefreshItems reads ClassDefinitions[(int)Gear] to label this row.
                hint.Id = (uint)(int)modifierSet.Owner;
                hint.IsCustom = false;
                this.choices.Add(hint);
            }
            this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Class), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
        });
        (this.tradeItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(GameContext.WithSuffix(ResourceStrings2.TradeLabel()), string.Empty, 0, null))).AddSelected(new System.EventHandler<ClickEventArgs>(this.OnTradeSelected));
        (this.equipmentItem = (ShadowedLabel)this.Menu.AddItem(new ShadowedLabel(GameContext.WithSuffix(ResourceStrings2.EquipmentLabel()), string.Empty, 0, null))).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            this.choices.Clear();
            foreach (Entity entity in GameSession.Equipments.Values)
            {
                // Lists only entities whose ItemType matches one of the three currently equipped
                // items. Unlike the other rows, this opens a LoadoutScreen with an equipment title
                // instead of a PlayerHud.
                if (entity.ItemType == this.Loadout.Equipment[0].ItemType || entity.ItemType == this.Loadout.Equipment[1].ItemType || entity.ItemType == this.Loadout.Equipment[2].ItemType)
                {
                    Hint hint = default(Hint);
                    hint.Label = string.Format(ResourceStrings.ResolveString(474073566), entity.localizedName, string.Format(ResourceStrings2.SlotFormat(), entity.slotId));
                    hint.Id = (byte)entity.ItemType;
                    hint.IsCustom = false;
                    this.choices.Add(hint);
                }
            }
            this.GetScreenManager().AddScreen(new LoadoutScreen(this.choices, this, ResourceStrings2.EquipmentTitle(), this), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
        });
        // Delete is offered only when more than one loadout exists, so it never removes the last
        // one.
        if (GameSession.Profile.Loadouts.Count > 1)
        {
            base.AddItem(ResourceStrings2.DeleteLabel(), delegate(object sender, ClickEventArgs e)
            {
                // A saved entry is removed through the parent's RemoveLoadout, while a new one is
                // removed from the profile list directly.
                if (!this.isNew)
                {
                    this.parent.RemoveLoadout(this.loadoutIndex);
                }
                else
                {
                    GameSession.Profile.Loadouts.RemoveAt(this.loadoutIndex);
                }
                GameSession.SubscribeToServer();
                this.isNew = false;
                // base.HandleBack skips this class's override, so the entry is not removed a
                // second time and saved data is not reloaded.
                base.HandleBack(e.GetPlayerIndex());
            });
        }
        base.AddItem(ResourceStrings2.ResetLabel(), delegate(object sender, ClickEventArgs e)
        {
            // Replaces the profile entry with a fresh default loadout. Loadout still points at the
            // old object until it is reassigned below, so the panel, the rows and the preview are
            // updated only after that reassignment.
            GameSession.Profile.Loadouts[this.loadoutIndex] = new ClassLoadout(ResourceStrings2.DefaultLoadoutName());
            if (!this.isNew)
            {
                this.parent.ResetLoadout(this.loadoutIndex);
            }
            GameSession.SubscribeToServer();
            this.Loadout = GameSession.Profile.Loadouts[this.loadoutIndex];
            this.InfoPanel.Loadout = this.Loadout;
            this.RefreshItems();
            this.preview.loadout = this.Loadout;
            this.preview.ResolveAttachments();
            // Re-lays out the menu because the refreshed row texts may have changed width.
            this.LayoutItems(this.Menu);
        });
        base.AddItem(ResourceStrings2.SaveLabel(), delegate(object sender, ClickEventArgs e)
        {
            // Only the name needs copying here; slot picks were already written into the loadout
            // object by ApplyChoice.
            GameSession.Profile.Loadouts[this.loadoutIndex].Name = this.nameField.Text;
            this.parent.SaveLoadout(this.loadoutIndex);
            this.parent.Preview.ResolveAttachments();
            GameSession.SubscribeToServer();
            this.isNew = false;
            base.HandleBack(e.GetPlayerIndex());
        });
        base.AddItem(ResourceStrings2.ResourceText057(), this.OnBackRequested);
        this.ItemSpacing = 12;
        this.Caption = this.Loadout.Name;
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        this.UseAltFont = true;
        this.ApplyItemFonts();
        this.RefreshItems();
        this.preview.LoadModels();
    }
    private void OnSkinSelected(object sender, ClickEventArgs e)
    {
        this.choices.Clear();
        foreach (AcquisitionMethod skin in GameSession.CategoryOrder)
        {
            // CraftyTron is listed only for preorder owners, and built-in skins are labelled with
            // their enum name. Custom skins follow, but only those whose package exists and has a
            // name.
            if (skin == AcquisitionMethod.CraftyTron && !GameSession.IsPreorderOwner)
            {
                continue;
            }
            Hint hint = default(Hint);
            hint.Label = skin.ToString();
            hint.Id = (byte)skin;
            hint.IsCustom = false;
            this.choices.Add(hint);
        }
        foreach (uint num in GameSession.ApprovedSkinHashes)
        {
            TextureAsset textureAsset = GameState2.CosmeticPackages.Find(num);
            if (textureAsset != null && textureAsset.Name != null)
            {
                System.Collections.Generic.List<Hint> list2 = this.choices;
                Hint item2 = default(Hint);
                item2.Label = textureAsset.Name;
                item2.Id = textureAsset.Id;
                item2.IsCustom = true;
                list2.Add(item2);
            }
        }
        this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Skin), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
    }
    private void OnMeleeSelected(object sender, ClickEventArgs e)
    {
        this.choices.Clear();
        foreach (ItemDefinition weapon in GameState2.WeaponDefinitions.Values)
        {
            if (weapon.Icon != Faction.Melee)
            {
                continue;
            }
            if ((GameSession.UserInfo != null && GameSession.UserInfo.beamsaber_unlock) || weapon.Kind != WeaponKind.XYZ_BeamSaber)
            {
                if (weapon.Kind != WeaponKind.XYZ_FlagCarry)
                {
                    Hint hint = default(Hint);
                    hint.Label = weapon.Name;
                    hint.Id = (byte)weapon.Kind;
                    hint.IsCustom = false;
                    this.choices.Add(hint);
                }
            }
        }
        this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Melee), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
    }
    private void OnTradeSelected(object sender, ClickEventArgs e)
    {
        this.choices.Clear();
        foreach (WeaponPartSet part in GameState2.TradeDefinitions.Values)
        {
            Hint hint = default(Hint);
            hint.Label = part.DisplayName;
            hint.Id = (uint)(int)part.Source;
            hint.IsCustom = false;
            this.choices.Add(hint);
        }
        this.GetScreenManager().AddScreen(new PlayerHud(this.choices, this, HudLayout.Trade), new Microsoft.Xna.Framework.PlayerIndex?(e.GetPlayerIndex()));
    }
    protected override void HandleBack(Microsoft.Xna.Framework.PlayerIndex playerIndex)
    {
        // A loadout that was never saved is removed from the profile before the screen closes.
        // Saved data is then reloaded and approved guns re-marked before the base back handling
        // runs.
        if (this.isNew)
        {
            GameSession.Profile.Loadouts.RemoveAt(this.loadoutIndex);
        }
        GameSettingsLoader.LoadSavedData();
        GameSession.MarkApprovedGuns();
        base.HandleBack(playerIndex);
    }
    protected internal void ApplyChoice(HudLayout layout, Hint choice)
    {
        switch (layout)
        {
            // An unknown layout changes nothing, but the rows and preview are still refreshed
            // below.
            default:
                break;
            case HudLayout.Primary:
                // For a custom pick, only CustomWeaponId changes, and PrimaryWeapon keeps its
                // previous built-in value; for a built-in pick, CustomWeaponId is left as it was.
                this.Loadout.HasCustomWeapon = choice.IsCustom;
                if (choice.IsCustom)
                {
                    this.Loadout.CustomWeaponId = choice.Id;
                }
                else
                {
                    this.Loadout.PrimaryWeapon = (WeaponKind)(byte)choice.Id;
                }
                break;
            case HudLayout.Secondary:
                this.Loadout.SecondaryWeapon = (WeaponKind)(byte)choice.Id;
                break;
            case HudLayout.Melee:
                this.Loadout.MeleeWeapon = (WeaponKind)(byte)choice.Id;
                break;
            case HudLayout.Lethal:
                this.Loadout.Grenades[0] = (GrenadeKind)(byte)choice.Id;
                break;
            case HudLayout.Tactical:
                this.Loadout.Grenades[1] = (GrenadeKind)(byte)choice.Id;
                break;
            case HudLayout.Class:
                // Class picks go into Gear and trade picks into PlayerClass; RefreshItems reads
                // the same fields back to label those rows.
                this.Loadout.Gear = (ClassKind)(int)choice.Id;
                break;
            case HudLayout.Trade:
                this.Loadout.PlayerClass = (ItemDataSource)(int)choice.Id;
                break;
            case HudLayout.Skin:
                // The skin follows the same pattern as the primary weapon, so HasCustomSkin
                // decides which of Skin and CustomSkinId is shown and drawn.
                if (choice.IsCustom)
                {
                    this.Loadout.HasCustomSkin = true;
                    this.Loadout.CustomSkinId = choice.Id;
                }
                else
                {
                    this.Loadout.HasCustomSkin = false;
                    this.Loadout.Skin = (AcquisitionMethod)(byte)choice.Id;
                }
                break;
        }
        this.RefreshItems();
        this.preview.loadout = this.Loadout;
        this.preview.ResolveAttachments();
    }
    private void RefreshItems()
    {
        // The label width is measured once, from the current item texts before they are rewritten
        // here. Each row's value is then placed at that offset.
        int width = this.MeasureLabelWidth();
        this.nameField.Text = this.Loadout.Name;
        if (this.Loadout.HasCustomSkin)
        {
            TextureAsset textureAsset = GameState2.CosmeticPackages.Find(this.Loadout.CustomSkinId);
            if (textureAsset != null)
            {
                this.skinItem.Text = textureAsset.Name;
            }
            else
            {
                // If a custom skin's package is no longer found, the loadout itself is reset to
                // the Crafty skin, not just the label.
                this.Loadout.HasCustomSkin = false;
                this.Loadout.Skin = AcquisitionMethod.Crafty;
                this.skinItem.Text = this.Loadout.Skin.ToString();
            }
        }
        else
        {
            this.skinItem.Text = this.Loadout.Skin.ToString();
        }
        this.skinItem.Offset2 = width;
        if (!GameSession.IsPreorderOwner)
        {
            // Non-owners see a preorder-only tag on CraftyTron, and Draw3 renders Crafty in its
            // place.
            if (this.Loadout.Skin == AcquisitionMethod.CraftyTron)
            {
                ShadowedLabel label = this.skinItem;
                label.Text = label.Text + ResourceStrings.ResolveString(474071193) + ResourceStrings2.PreorderOnlyLabel() + ResourceStrings.ResolveString(474071202);
            }
        }
        if (this.Loadout.HasCustomWeapon)
        {
            WeaponModel2 weaponModel = GameState2.SkinPackages.Find(this.Loadout.CustomWeaponId);
            if (weaponModel != null)
            {
                this.primaryItem.Text = GameState2.SkinPackages.Find(this.Loadout.CustomWeaponId).Profile.Name;
            }
            else
            {
                this.Loadout.HasCustomWeapon = false;
                // If the custom weapon's package is missing, the loadout is repaired to the
                // assault rifle and the custom flag is cleared.
                this.Loadout.PrimaryWeapon = WeaponKind.XYZ_AssaultRifle;
                this.primaryItem.Text = GameState2.WeaponDefinitions[this.Loadout.PrimaryWeapon].Name;
            }
        }
        else
        {
            this.primaryItem.Text = GameState2.WeaponDefinitions[this.Loadout.PrimaryWeapon].Name;
            // Locked weapons stay selectable but get a locked tag, wrapped in the same two
            // resolved strings used for the skin tag.
            if ((GameState2.WeaponDefinitions[this.Loadout.PrimaryWeapon].Kind == WeaponKind.XYZ_AK1337 && (GameSession.UserInfo == null || !GameSession.UserInfo.ak1337_unlock)) || (GameState2.WeaponDefinitions[this.Loadout.PrimaryWeapon].Kind == WeaponKind.XYZ_RCP9000 && (GameSession.UserInfo == null || !GameSession.UserInfo.rcp9000_unlock)))
            {
                ShadowedLabel label2 = this.primaryItem;
                label2.Text = label2.Text + ResourceStrings.ResolveString(474071193) + ResourceStrings2.LockedLabel() + ResourceStrings.ResolveString(474071202);
            }
        }
        this.primaryItem.Offset2 = width;
        this.secondaryItem.Text = GameState2.WeaponDefinitions[this.Loadout.SecondaryWeapon].Name;
        if (GameState2.WeaponDefinitions[this.Loadout.SecondaryWeapon].Kind == WeaponKind.XYZ_Revolver && (GameSession.UserInfo == null || !GameSession.UserInfo.revolver_unlock))
        {
            ShadowedLabel label3 = this.secondaryItem;
            label3.Text = label3.Text + ResourceStrings.ResolveString(474071193) + ResourceStrings2.LockedLabel() + ResourceStrings.ResolveString(474071202);
        }
        this.secondaryItem.Offset2 = width;
        this.meleeItem.Text = GameState2.WeaponDefinitions[this.Loadout.MeleeWeapon].Name;
        if (GameState2.WeaponDefinitions[this.Loadout.MeleeWeapon].Kind == WeaponKind.XYZ_BeamSaber && (GameSession.UserInfo == null || !GameSession.UserInfo.beamsaber_unlock))
        {
            ShadowedLabel label4 = this.meleeItem;
            label4.Text = label4.Text + ResourceStrings.ResolveString(474071193) + ResourceStrings2.LockedLabel() + ResourceStrings.ResolveString(474071202);
        }
        this.meleeItem.Offset2 = width;
        this.lethalItem.Text = GameState2.GrenadeDefinitions[this.Loadout.Grenades[0]].text;
        this.lethalItem.Offset2 = width;
        this.tacticalItem.Text = GameState2.GrenadeDefinitions[this.Loadout.Grenades[1]].text;
        this.tacticalItem.Offset2 = width;
        // Both tables are indexed by the int value of the stored enum, which is the same id that
        // ApplyChoice cast from the picker.
        this.classItem.Text = GameState2.ClassDefinitions[(int)this.Loadout.Gear].DisplayName;
        this.classItem.Offset2 = width;
        this.tradeItem.Text = GameState2.TradeDefinitions[(int)this.Loadout.PlayerClass].DisplayName;
        this.tradeItem.Offset2 = width;
        this.RefreshEquipmentSummary();
        this.equipmentItem.Offset2 = width;
    }
    internal void RefreshEquipmentSummary()
    {
        ShadowedLabel label = this.equipmentItem;
        // Lists the equipment in reverse slot order (2, 1, 0), joined by one resolved separator.
        string text = this.Loadout.Equipment[2].GetDisplayName() + ResourceStrings.ResolveString(474073581) + this.Loadout.Equipment[1].GetDisplayName() + ResourceStrings.ResolveString(474073581) + this.Loadout.Equipment[0].GetDisplayName();
        label.Text = text;
    }
    /// <summary>
    /// Returns the widest item text plus 10 pixels; for example, texts measuring 80 and 120 give
    /// 130, and an empty menu gives 10.
    /// </summary>
    private int MeasureLabelWidth()
    {
        int width = 0;
        foreach (MenuItem menuItem in this.Menu.Items)
        {
            width = (int)System.Math.Max((float)width, this.Font.MeasureString(menuItem.GetText()).X);
        }
        return width + 10;
    }
    internal override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        // The preview animation and info panel advance on every update, even while another screen
        // covers this one.
        this.preview.UpdateAnimations(gameTime);
        this.InfoPanel.Advance(gameTime);
    }
    internal override void Draw3(Microsoft.Xna.Framework.GameTime gameTime)
    {
        Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        // The 3D preview and panel are drawn only once the transition has finished and the screen
        // is active; the base menu is drawn last, on top.
        if (this.GetTransitionPosition() == 0f)
        {
            if (this.IsActive())
            {
                this.DrawPreviewModel(gameTime, this.Loadout.Skin, this.Loadout.HasCustomSkin ? GameState2.CosmeticPackages.Find(this.Loadout.CustomSkinId) : null);
                this.DrawInfoPanel(spriteBatch);
            }
        }
        base.Draw3(gameTime);
    }
    internal void DrawInfoPanel(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
    {
        // The panel gets its own sprite batch with opaque blending and point sampling, separate
        // from the one the base menu draws with.
        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.Opaque, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp, null, null);
        this.InfoPanel.DrawPanel(spriteBatch);
        spriteBatch.End();
    }
    internal void DrawPreviewModel(Microsoft.Xna.Framework.GameTime gameTime, AcquisitionMethod skin, TextureAsset customSkin)
    {
        // Scales by 2.25, turns 315° plus 180° (a net 135°) about Y, then moves 12 units forward,
        // 2.25 down and 1 right, to (1, -2.25, -12).
        Microsoft.Xna.Framework.Matrix matrix = Microsoft.Xna.Framework.Matrix.CreateScale(2.25f) * (Microsoft.Xna.Framework.Matrix.CreateRotationY(Microsoft.Xna.Framework.MathHelper.ToRadians(315f)) * Microsoft.Xna.Framework.Matrix.CreateRotationY(Microsoft.Xna.Framework.MathHelper.ToRadians(180f))) * (Microsoft.Xna.Framework.Matrix.CreateTranslation(Microsoft.Xna.Framework.Vector3.Forward * 12f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(Microsoft.Xna.Framework.Vector3.Down * 2.25f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(Microsoft.Xna.Framework.Vector3.Right));
        if (customSkin != null)
        {
            this.preview.DrawPreview(gameTime, customSkin.Texture, customSkin.TintColor.ToVector4(), matrix, true, 1f);
        }
        else if (GameSession.IsPreorderOwner || skin != AcquisitionMethod.CraftyTron)
        {
            this.preview.DrawWithTexture(gameTime, skin, matrix, true, 1f);
        }
        else
        {
            this.preview.DrawWithTexture(gameTime, AcquisitionMethod.Crafty, matrix, true, 1f);
        }
    }
}
