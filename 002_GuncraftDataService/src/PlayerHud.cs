/*
 * Shows a menu screen for choosing the item in one loadout slot, the slot being picked by the
 * HudLayout value. Choosing an entry in the primary list logs it, applies it to the campaign
 * loadout and goes back. Choosing from the secondary list is left to the base screen. Each draw
 * puts a detail panel under the menu, and what it holds depends on the layout: weapon stat bars
 * and description, grenade icon, category and description, class modifiers, or perk parts. With
 * the primary list focused, the panel describes the highlighted entry; otherwise it describes what
 * the loadout currently holds. WrapText fits the descriptions to the panel width.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class PlayerHud : MenuScreen2
{
    /// <summary>
    /// Indexed by (int)layout in OnItemSelected, so the seven names must follow HudLayout's numeric
    /// order.
    /// </summary>
    private static readonly string[] categoryNames = new string[]
    {
        ResourceStrings2.ResourceText960(),
        ResourceStrings2.ResourceText1062(),
        ResourceStrings2.ResourceText785(),
        ResourceStrings2.ResourceText390(),
        ResourceStrings2.ResourceText391(),
        ResourceStrings2.ResourceText381(),
        ResourceStrings2.ResourceText389()
    };

    /// <summary>
    /// Used to apply a choice; it is the same list as entries.
    /// </summary>
    private readonly List<Hint> choices;

    /// <summary>
    /// Recomputed at the start of each DrawDetails, then read by every draw helper for positions.
    /// </summary>
    private Rectangle panelBounds;

    /// <summary>
    /// Used by the draw helpers to read the highlighted entry's Id and IsCustom.
    /// </summary>
    private readonly List<Hint> entries;

    private readonly HudLayout layout;

    /// <summary>
    /// Rows in DrawWeaponStats, in order: fire rate, damage, range, clip size. Row i sits i*45 px
    /// below the first.
    /// </summary>
    private readonly string[] statLabels;

    /// <summary>
    /// Read by DrawWeaponName. A kind missing from the map, including the WeaponKind.Max
    /// placeholder, draws no description.
    /// </summary>
    internal static Dictionary<WeaponKind, string> weaponDescriptions = new Dictionary<WeaponKind, string>
    {
        { WeaponKind.AssaultRifle, ResourceStrings2.ResourceText048() },
        { WeaponKind.Shotgun, ResourceStrings2.ResourceText1137() },
        { WeaponKind.SniperRifle, ResourceStrings2.ResourceText1086() },
        { WeaponKind.RocketLauncher, ResourceStrings2.ResourceText738() },
        { WeaponKind.Minigun, ResourceStrings2.ResourceText027() },
        { WeaponKind.Crossbow, ResourceStrings2.ResourceText982() },
        { WeaponKind.Smg, ResourceStrings2.ResourceText1104() },
        { WeaponKind.Pistol, ResourceStrings2.ResourceText286() },
        { WeaponKind.Magnum, ResourceStrings2.ResourceText905() },
        { WeaponKind.MachinePistol, ResourceStrings2.ResourceText635() },
        { WeaponKind.HandCannon, ResourceStrings2.ResourceText1039() },
        { WeaponKind.Pickaxe, ResourceStrings2.ResourceText901() },
        { WeaponKind.Shovel, ResourceStrings2.ResourceText451() },
        { WeaponKind.Sword, ResourceStrings2.ResourceText1155() },
        { WeaponKind.Hammer, ResourceStrings2.ResourceText618() },
        { WeaponKind.Knife, ResourceStrings2.ResourceText068() }
    };

    /// <summary>
    /// Read by DrawGrenadeName. Kinds missing from the map draw no description.
    /// </summary>
    internal static Dictionary<GrenadeKind, string> grenadeDescriptions = new Dictionary<GrenadeKind, string>
    {
        { GrenadeKind.FragGrenade, ResourceStrings2.ResourceText780() },
        { GrenadeKind.C4, ResourceStrings2.ResourceText573() },
        { GrenadeKind.GunkGrenade, ResourceStrings2.ResourceText1133() },
        { GrenadeKind.StickyGrenade, ResourceStrings2.ResourceText301() },
        { GrenadeKind.BouncingBetty, ResourceStrings2.ResourceText312() },
        { GrenadeKind.SmokeBomb, ResourceStrings2.ResourceText614() },
        { GrenadeKind.GlueGrenade, ResourceStrings2.ResourceText1102() },
        { GrenadeKind.MedKit, ResourceStrings2.ResourceText602() }
    };

    // One item per choice; choosing one hands it to the loadout (OnItemSelected).
    internal PlayerHud(List<Hint> choices, LoadoutScreen2 campaign, HudLayout layout)
        : base(string.Empty, campaign)
    {
        this.choices = choices;
        this.entries = choices;
        this.layout = layout;
        this.statLabels = new string[] { ResourceStrings2.FireRateLabel(), ResourceStrings2.DamageLabel(), ResourceStrings2.RangeLabel(), ResourceStrings2.ClipSizeLabel() };
        foreach (Hint hint in choices)
        {
            Menu.AddItem(new MenuItem(hint.Label, null));
        }
    }

    internal override void LoadContent()
    {
        base.LoadContent();
    }

    internal override void OnItemSelected(int index, PlayerIndex playerIndex)
    {
        // Selections in the secondary list go straight to the base screen: no choice is applied
        // and the screen stays open.
        if (Menu == SecondaryList)
        {
            base.OnItemSelected(index, playerIndex);
            return;
        }

        // The log line is the slot's category name, a fixed separator and the chosen item's text.
        GameState2.Log.Info(categoryNames[(int)layout] + ResourceStrings.ResolveString(474074319) + Menu.Items[index].GetText());
        // The choice is applied before the base handling runs, and HandleBack then leaves the
        // screen.
        Campaign.ApplyChoice(layout, choices[index]);
        base.OnItemSelected(index, playerIndex);
        HandleBack(playerIndex);
    }

    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
        // The base draw runs first so the panel appears over the menu. The panel uses its own
        // batch with point sampling, which keeps scaled atlas icons unblurred.
        base.Draw3(gameTime);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
        DrawDetails(spriteBatch);
        spriteBatch.End();
    }

    private void DrawDetails(SpriteBatch spriteBatch)
    {
        // The panel starts one line below the menu's bounds, shifted by the scroll offset, and is
        // a fixed 278 by 100 px.
        panelBounds.X = Bounds.X;
        panelBounds.Y = Bounds.Bottom + Font.LineSpacing + (int)ScrollOffset;
        panelBounds.Width = 278;
        panelBounds.Height = 100;
        // Layouts with no case here draw no details.
        switch (layout)
        {
            case HudLayout.Primary:
            case HudLayout.Secondary:
                DrawWeaponStats(spriteBatch);
                DrawWeaponName(spriteBatch);
                DrawWeaponStats(spriteBatch);
                DrawWeaponName(spriteBatch);
                break;
            case HudLayout.Melee:
                DrawWeaponStats(spriteBatch);
                DrawWeaponName(spriteBatch);
                break;
            case HudLayout.Grenade1:
            case HudLayout.Grenade2:
                DrawGrenadeIcon(spriteBatch);
                DrawGrenadeName(spriteBatch);
                break;
            case HudLayout.Equipment:
                DrawEquipmentList(spriteBatch);
                break;
            case HudLayout.Perk:
                DrawPerkList(spriteBatch);
                break;
        }
    }

    private void DrawGrenadeIcon(SpriteBatch spriteBatch)
    {
        GrenadeKind grenade;
        // The highlighted entry's Id is read as a GrenadeKind. Otherwise the slot's current
        // grenade is used: index 0 for Grenade1 and index 1 for any other layout.
        if (Menu == PrimaryList)
        {
            grenade = (GrenadeKind)entries[Menu.selectedIndex].Id;
        }
        else if (layout == HudLayout.Grenade1)
        {
            grenade = Campaign.Loadout.Grenades[0];
        }
        else
        {
            grenade = Campaign.Loadout.Grenades[1];
        }

        // Both the atlas rectangle and the label position below come from the grenade's numeric
        // value.
        Rectangle icon = SpriteAtlas.GrenadeIcons[(int)grenade];
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(panelBounds.X, panelBounds.Y), icon, Color.White);

        Color textColor = Color.White;
        Color outlineColor = Color.Black;
        string label = string.Empty;
        // Sorts grenades into three colored category labels. A kind not listed here gets an empty
        // label.
        switch (grenade)
        {
            case GrenadeKind.FragGrenade:
            case GrenadeKind.C4:
            case GrenadeKind.BouncingBetty:
            case GrenadeKind.StickyGrenade:
                textColor = Color.Yellow;
                outlineColor = Color.Red;
                label = ResourceStrings2.ResourceText414();
                break;
            case GrenadeKind.GunkGrenade:
            case GrenadeKind.SmokeBomb:
            case GrenadeKind.GlueGrenade:
                textColor = Color.LightGreen;
                outlineColor = Color.DarkGreen;
                label = ResourceStrings2.ResourceText1129();
                break;
            case GrenadeKind.MedKit:
                textColor = Color.White;
                outlineColor = Color.Crimson;
                label = ResourceStrings2.ResourceText624();
                break;
        }

        // The category label goes 5 px below the icon.
        SpriteHelper.DrawOutlinedString(spriteBatch, Font, label, new Vector2(panelBounds.X, panelBounds.Y + icon.Height + 5), textColor, outlineColor);
    }

    private void DrawWeaponStats(SpriteBatch spriteBatch)
    {
        SpriteHelper.FillRect(spriteBatch, panelBounds, Color.Black);
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, panelBounds, 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);

        // Read even when the secondary list is focused, but used only by the last branch.
        uint selectedValue = entries[Menu.selectedIndex].Id;
        ItemDefinition definition = null;
        Texture2D texture = null;
        Rectangle? source = null;

        // The icon and stats come from one of three sources. With the secondary list focused, they
        // come from the equipped weapon, which is the custom skin when the Primary slot has one. A
        // highlighted custom entry uses its skin package. Any other entry is treated as a built-in
        // WeaponKind with an atlas icon.
        if (Menu == SecondaryList)
        {
            if (layout == HudLayout.Primary && Campaign.Loadout.HasCustomWeapon)
            {
                WeaponModel2 skin = GameState2.SkinPackages.Find(Campaign.Loadout.CustomWeaponId);
                if (skin != null)
                {
                    definition = skin.Profile;
                    texture = skin.GetPreviewTexture();
                    if (texture != null)
                    {
                        // A skin preview uses its whole texture as the source rectangle.
                        source = new Rectangle(0, 0, texture.Width, texture.Height);
                    }
                }
            }
            else if (layout == HudLayout.Primary)
            {
                definition = GameState2.WeaponDefinitions[Campaign.Loadout.PrimaryWeapon];
                texture = SpriteHelper.secondaryTexture;
                source = SpriteAtlas.WeaponIcons[(int)Campaign.Loadout.PrimaryWeapon];
            }
            else if (layout == HudLayout.Secondary)
            {
                definition = GameState2.WeaponDefinitions[Campaign.Loadout.SecondaryWeapon];
                texture = SpriteHelper.secondaryTexture;
                source = SpriteAtlas.WeaponIcons[(int)Campaign.Loadout.SecondaryWeapon];
            }
            else if (layout == HudLayout.Melee)
            {
                definition = GameState2.WeaponDefinitions[Campaign.Loadout.MeleeWeapon];
                texture = SpriteHelper.secondaryTexture;
                source = SpriteAtlas.WeaponIcons[(int)Campaign.Loadout.MeleeWeapon];
            }
        }
        else if (entries[Menu.selectedIndex].IsCustom)
        {
            uint skinId = entries[Menu.selectedIndex].Id;
            definition = GameState2.SkinPackages.Find(skinId).Profile;
            texture = GameState2.SkinPackages.Find(skinId).GetPreviewTexture();
            if (texture != null)
            {
                source = new Rectangle(0, 0, texture.Width, texture.Height);
            }
        }
        else
        {
            WeaponKind weapon = (WeaponKind)selectedValue;
            definition = GameState2.WeaponDefinitions[weapon];
            texture = SpriteHelper.secondaryTexture;
            source = SpriteAtlas.WeaponIcons[selectedValue];
        }

        if (texture != null && source.HasValue)
        {
            // Centers the icon in the panel. With the panel at X=0, the center is 139, so a 64 px
            // wide icon starts at 139 - 32 = 107.
            spriteBatch.Draw(texture, new Vector2(panelBounds.Center.X - source.Value.Width / 2, panelBounds.Center.Y - source.Value.Height / 2), source.Value, Color.White);
        }

        // Without a definition, for example when no skin package is found, only the icon is drawn.
        if (definition == null)
        {
            return;
        }

        // Each stat row has a label 12 px below the panel plus i*45 and a lime frame 24 px tall
        // and 4 px wider on each side. The clip-size row's label and frame are skipped for weapons
        // with HasNoAmmo.
        for (int i = 0; i < 4; i++)
        {
            if (i != 3 || !definition.SpawnInfo.HasNoAmmo)
            {
                spriteBatch.DrawString(HighlightFont, statLabels[i], new Vector2(panelBounds.Left, panelBounds.Bottom + 12 + i * 45), Color.White);
                SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(panelBounds.Left - 4, panelBounds.Bottom + 8 + HighlightFont.LineSpacing + i * 45, panelBounds.Width + 8, 24), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
            }
        }

        // Automatic weapons get a translucent underlay in the fire-rate row, with width
        // clamp(autoScale - MinAutoFireDelay / InitialCooldown) of the panel. At exactly
        // MinAutoFireDelay, autoScale is 2, so 2 - 1 = 1 gives full width. At twice that delay, 1
        // - 0.5 gives 139 px.
        int autoScale = 1;
        if (definition.Stats.IsAutomatic)
        {
            if (definition.SpawnInfo.InitialCooldown == WeaponStatLimits.MinAutoFireDelay)
            {
                autoScale = 2;
            }
            SpriteHelper.FillRect(spriteBatch, new Rectangle(panelBounds.Left, panelBounds.Bottom + 12 + HighlightFont.LineSpacing, (int)(MathHelper.Clamp(autoScale - (float)WeaponStatLimits.MinAutoFireDelay / (float)definition.SpawnInfo.InitialCooldown, 0f, 1f) * panelBounds.Width), 16), new Color(0, 255, 0, 64));
        }

        // The fire-rate bar is full for a non-networked HookShot. Otherwise its width is
        // MinShotDelay / InitialCooldown of the panel, clamped, so shorter delays give longer
        // bars: a cooldown of twice MinShotDelay gives 139 px.
        if (!definition.IsNetworked && definition.Kind == WeaponKind.HookShot)
        {
            SpriteHelper.FillRect(spriteBatch, new Rectangle(panelBounds.Left, panelBounds.Bottom + 12 + HighlightFont.LineSpacing, panelBounds.Width, 16), Color.Lime);
        }
        else
        {
            SpriteHelper.FillRect(spriteBatch, new Rectangle(panelBounds.Left, panelBounds.Bottom + 12 + HighlightFont.LineSpacing, (int)(MathHelper.Clamp((float)WeaponStatLimits.MinShotDelay / (float)definition.SpawnInfo.InitialCooldown, 0f, 1f) * panelBounds.Width), 16), Color.Lime);
        }

        // The damage row scales Stats.cost against MaxDamage, except for non-networked melee
        // tools, which use MaxMeleeDamage.
        if (definition.IsNetworked || !GameState2.IsMeleeTool(definition.Kind))
        {
            SpriteHelper.FillRect(spriteBatch, new Rectangle(panelBounds.Left, panelBounds.Bottom + 12 + HighlightFont.LineSpacing + 45, (int)(MathHelper.Clamp((float)definition.Stats.cost / (float)WeaponStatLimits.MaxDamage, 0f, 1f) * panelBounds.Width), 16), Color.Lime);
        }
        else
        {
            SpriteHelper.FillRect(spriteBatch, new Rectangle(panelBounds.Left, panelBounds.Bottom + 12 + HighlightFont.LineSpacing + 45, (int)(MathHelper.Clamp((float)definition.Stats.cost / (float)WeaponStatLimits.MaxMeleeDamage, 0f, 1f) * panelBounds.Width), 16), Color.Lime);
        }

        // The range row uses Stats.Level against MaxRange, and the clip row uses Model.RowCount
        // against MaxCapacity. Both are clamped to the panel width.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(panelBounds.Left, panelBounds.Bottom + 12 + HighlightFont.LineSpacing + 90, (int)(MathHelper.Clamp(definition.Stats.Level / WeaponStatLimits.MaxRange, 0f, 1f) * panelBounds.Width), 16), Color.Lime);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(panelBounds.Left, panelBounds.Bottom + 12 + HighlightFont.LineSpacing + 135, (int)(MathHelper.Clamp((float)definition.Model.RowCount / (float)WeaponStatLimits.MaxCapacity, 0f, 1f) * panelBounds.Width), 16), Color.Lime);
    }

    internal void DrawWeaponName(SpriteBatch spriteBatch)
    {
        // WeaponKind.Max stays as a placeholder when the Primary slot holds a custom weapon or the
        // highlighted entry is custom. The lookup below then fails and nothing is drawn.
        WeaponKind weapon = WeaponKind.Max;
        if (Menu == SecondaryList)
        {
            if (layout == HudLayout.Primary && !Campaign.Loadout.HasCustomWeapon)
            {
                weapon = Campaign.Loadout.PrimaryWeapon;
            }
            else if (layout == HudLayout.Secondary)
            {
                weapon = Campaign.Loadout.SecondaryWeapon;
            }
            else if (layout == HudLayout.Melee)
            {
                weapon = Campaign.Loadout.MeleeWeapon;
            }
        }
        else if (!entries[Menu.selectedIndex].IsCustom)
        {
            weapon = (WeaponKind)entries[Menu.selectedIndex].Id;
        }

        if (weaponDescriptions.ContainsKey(weapon))
        {
            string text;
            // The description is wrapped to the panel width and drawn 5 px to the right of the
            // panel.
            WrapText(weaponDescriptions[weapon], panelBounds.Width, Campaign.HighlightFont, out text);
            SpriteHelper.DrawOutlinedString(spriteBatch, Campaign.HighlightFont, text, new Vector2(panelBounds.Right + 5, panelBounds.Y), Color.White, Color.Black);
        }
    }

    internal void DrawGrenadeName(SpriteBatch spriteBatch)
    {
        GrenadeKind grenade;
        if (Menu == PrimaryList)
        {
            grenade = (GrenadeKind)entries[Menu.selectedIndex].Id;
        }
        else if (layout == HudLayout.Grenade1)
        {
            grenade = Campaign.Loadout.Grenades[0];
        }
        else
        {
            grenade = Campaign.Loadout.Grenades[1];
        }

        if (grenadeDescriptions.ContainsKey(grenade))
        {
            string text;
            WrapText(grenadeDescriptions[grenade], panelBounds.Width, Campaign.HighlightFont, out text);
            // Placed 40 px below the grenade icon, which leaves room for the category label drawn
            // by DrawGrenadeIcon.
            SpriteHelper.DrawOutlinedString(spriteBatch, Campaign.HighlightFont, text, new Vector2(panelBounds.X, panelBounds.Y + SpriteAtlas.GrenadeIcons[(int)grenade].Height + 40), Color.White, Color.Black);
        }
    }

    internal void DrawEquipmentList(SpriteBatch spriteBatch)
    {
        ClassKind classKind;
        if (Menu == PrimaryList)
        {
            // The highlighted entry's Id is read as a ClassKind. Otherwise the loadout's Gear is
            // used.
            classKind = (ClassKind)entries[Menu.selectedIndex].Id;
        }
        else
        {
            classKind = Campaign.Loadout.Gear;
        }

        ModifierSet modifiers = GameState2.ClassDefinitions[(int)classKind];
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(panelBounds.Right + 10, panelBounds.Y), SpriteAtlas.ClassIcons[(int)classKind], Color.White);

        Vector2 position = new Vector2(panelBounds.Left, panelBounds.Top);
        // Always lists three numbered slots, and slots at or beyond GetActiveCount are grayed. The
        // cursor moves 20 px past each header and then 20 * (lines + 1), so a two-line entry
        // advances it 60 px.
        for (int i = 0; i < 3; i++)
        {
            spriteBatch.DrawString(Campaign.HighlightFont, string.Format(ResourceStrings2.ResourceText299(), i + 1), position, Color.OrangeRed);
            position.Y += 20f;
            string text;
            int lines = WrapText(modifiers.GetModifierLabel(i), panelBounds.Width, Campaign.HighlightFont, out text);
            spriteBatch.DrawString(Campaign.HighlightFont, text, position, i < modifiers.GetActiveCount() ? Color.White : Color.Gray);
            position.Y += 20 * (lines + 1);
        }
    }

    internal void DrawPerkList(SpriteBatch spriteBatch)
    {
        ItemDataSource perk;
        if (Menu == PrimaryList)
        {
            // The highlighted Id is read as an ItemDataSource; otherwise the loadout's PlayerClass
            // is used. The layout is the same as the equipment list, with slots from PartCount on
            // shown in gray.
            perk = (ItemDataSource)entries[Menu.selectedIndex].Id;
        }
        else
        {
            perk = Campaign.Loadout.PlayerClass;
        }

        WeaponPartSet parts = GameState2.TradeDefinitions[(int)perk];
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(panelBounds.Right + 10, panelBounds.Y), SpriteAtlas.PerkIcons[(int)perk], Color.White);

        Vector2 position = new Vector2(panelBounds.Left, panelBounds.Top);
        for (int i = 0; i < 3; i++)
        {
            spriteBatch.DrawString(Campaign.HighlightFont, string.Format(ResourceStrings2.ResourceText299(), i + 1), position, Color.OrangeRed);
            position.Y += 20f;
            string text;
            int lines = WrapText(parts.GetPartDescription(i), panelBounds.Width, Campaign.HighlightFont, out text);
            spriteBatch.DrawString(Campaign.HighlightFont, text, position, i < parts.PartCount ? Color.White : Color.Gray);
            position.Y += 20 * (lines + 1);
        }
    }

    /// <summary>
    /// Splits on single spaces and starts a new line when the next word's width plus the current
    /// line's width exceeds maxWidth. With maxWidth 278, a line measuring 90 and a next word
    /// measuring 200 give 290, so a break is inserted first. Each word keeps a trailing space. The
    /// return value counts lines starting from 1, so empty text gives " " and 1.
    /// </summary>
    private int WrapText(string text, int maxWidth, SpriteFont font, out string wrapped)
    {
        wrapped = string.Empty;
        int lineCount = 1;
        string line = string.Empty;
        string[] words = text.Split(new char[] { ' ' });
        for (int i = 0; i < words.Length; i++)
        {
            string word = words[i];
            if (font.MeasureString(word).X + font.MeasureString(line).X > maxWidth)
            {
                wrapped = wrapped + line + ResourceStrings.ResolveString(474074340);
                line = string.Empty;
                lineCount++;
            }
            line = line + word + ' ';
        }

        if (line != string.Empty)
        {
            wrapped = wrapped + line;
        }
        return lineCount;
    }

    internal override void ResetFocus()
    {
        base.ResetFocus();
        // Flags the loadout preview for a refresh whenever focus returns to this screen.
        Campaign.Preview.NeedsRefresh = true;
    }
}
