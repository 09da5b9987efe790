/*
 * Lets the player pick up to three equipment items from a hinted list and writes the choice back
 * into the campaign loadout on leaving. Each menu row is an IconLabel whose icon marks selection.
 * The three TextToggle slots store the chosen rows' indices as decimal strings, so gundatas, the
 * IconLabel rows and the slot labels have to stay index-aligned. OnItemToggled deselects any other
 * item with the same slotId when one is selected. HandleBack turns the slot labels into entities,
 * sorts them by slotId and moves empty entries to the end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

internal sealed class LoadoutScreen : MenuScreen2
{
    private List<Entity> gundatas;
    private TextToggle[] slots;
    private Rectangle bulletsRec;
    private List<Hint> hints;

    // One toggle per equipment choice; the three slots hold the indices of the toggled ones.
    internal LoadoutScreen(List<Hint> hints, LoadoutScreen2 owner, string title, LoadoutScreen2 campaign)
        : base(title, campaign)
    {
        this.hints = hints;
        this.gundatas = new List<Entity>();
        // Every slot starts disabled with no label, and a disabled slot means an empty loadout
        // position.
        this.slots = new TextToggle[] { new TextToggle(false, null), new TextToggle(false, null), new TextToggle(false, null) };
        foreach (Hint hint in hints)
        {
            // The hint id, narrowed to a byte, indexes the shared equipment table.
            Entity entity = GameSession.Equipments[(byte)hint.Id];
            bool equipped = false;
            for (int i = 0; i < this.slots.Length; i++)
            {
                // Slot i is pre-filled only if loadout position i already holds this item's type,
                // so an item equipped at a different position does not start selected.
                if (!this.slots[i].Enabled && campaign.Loadout.Equipment[i].ItemType == entity.ItemType)
                {
                    // The label is this entity's index in gundatas, taken before the Add below;
                    // for the third hint it is "2".
                    this.slots[i] = new TextToggle(true, this.gundatas.Count.ToString());
                    equipped = true;
                    break;
                }
            }
            this.gundatas.Add(entity);
            this.Menu.AddItem(new IconLabel(hint.Label, equipped, null)).AddSelected(this.OnItemToggled);
        }
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        base.UseAltFont = true;
        base.ApplyItemFonts();
        foreach (MenuItem item in base.Menu.Items)
        {
            item.IsVisible = true;
            item.Row = 1248;
        }
        // The detail area sits one line below the menu bounds as a fixed 100 by 100 box, with the
        // picture drawn at its corner and the text to its right.
        this.bulletsRec.X = base.Bounds.X;
        this.bulletsRec.Y = base.Bounds.Bottom + base.Font.LineSpacing;
        this.bulletsRec.Width = 100;
        this.bulletsRec.Height = 100;
    }

    private void OnItemToggled(object sender, ClickEventArgs eventArgs)
    {
        // This position among all menu items is also used to index the IconLabel list and
        // gundatas, which lines up only while every row is an IconLabel.
        int num = base.Menu.Items.IndexOf((MenuItem) sender);
        List<IconLabel> list = new List<IconLabel>();
        foreach (MenuItem element in base.Menu.Items)
        {
            IconLabel item = element as IconLabel;
            if (item != null)
            {
                list.Add(item);
            }
        }
        int index = 0;
        // Icon off means this click selects the item, and icon on means it deselects, which the
        // else branch handles.
        if (!list[num].ShowIcon)
        {
            foreach (Entity entity in this.gundatas)
            {
                // Any other shown item with the same slotId is deselected, and the slot holding
                // its index is disabled; that slot keeps its old label until it is reassigned.
                if ((index != num) && (entity.slotId == this.gundatas[num].slotId) && list[index].ShowIcon)
                {
                    list[index].ShowIcon = false;
                    foreach (TextToggle slot in this.slots)
                    {
                        if (slot.Label == index.ToString())
                        {
                            slot.Enabled = false;
                            break;
                        }
                    }
                }
                index++;
            }
            // When all three slots are in use nothing is assigned and the clicked item stays
            // unselected. Example: slots hold "0" and "4" and the third is free, so clicking row 2
            // puts "2" into the third slot.
            if (!this.slots[0].Enabled || !this.slots[1].Enabled || !this.slots[2].Enabled)
            {
                for (int i = 0; i < this.slots.Length; i++)
                {
                    if (!this.slots[i].Enabled)
                    {
                        this.slots[i].Enabled = true;
                        this.slots[i].Label = num.ToString();
                        list[num].ShowIcon = true;
                        return;
                    }
                }
            }
        }
        else
        {
            list[num].ShowIcon = false;
            for (int j = 0; j < this.slots.Length; j++)
            {
                // Every slot whose label names this row is cleared, label included, so a later
                // selection can reuse it.
                if ((this.slots[j].Label != null) && (int.Parse(this.slots[j].Label) == num))
                {
                    this.slots[j].Enabled = false;
                    this.slots[j].Label = null;
                }
            }
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch batch = base.GetScreenManager().GetSpriteBatch();
        batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
        // The caption sits under the detail box and is shifted by the scroll offset, like the rest
        // of the detail drawing.
        SpriteHelper.DrawOutlinedString(batch, base.Campaign.HighlightFont, ResourceStrings2.GetLoadoutCaption(), new Vector2(base.Menu.ListPosition.X, this.bulletsRec.Bottom + base.ScrollOffset), Color.Yellow, Color.Red);
        this.DisplaySelectedItem(batch);
        batch.End();
        base.Draw3(gameTime);
    }

    private void DisplaySelectedItem(SpriteBatch spriteBatch)
    {
        // The selected index can point past the equipment rows, and in that case nothing is drawn.
        if (base.Menu.selectedIndex < this.gundatas.Count)
        {
            VehicleKind kind = this.gundatas[base.Menu.selectedIndex].ItemType;
            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2((float) this.bulletsRec.X, this.bulletsRec.Y + base.ScrollOffset), new Rectangle?(SpriteAtlas.Frames[(byte) kind]), Color.White);
            // Text wraps to the width left of 1280 after the box: with the box at X 100 its right
            // edge is 200, so the wrap width is 1080. The description comes from the table entry
            // indexed by item type, not by hint id.
            LabeledValue wrapped = SpriteHelper.WrapText(GameSession.Equipments[(byte) kind].localizedDescription, 1280 - this.bulletsRec.Right, base.Campaign.HighlightFont);
            spriteBatch.DrawString(base.Campaign.HighlightFont, wrapped.Label, new Vector2((float) this.bulletsRec.Right, this.bulletsRec.Y + base.ScrollOffset), Color.White);
        }
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        LoadoutScreen2 campaign = base.Campaign;
        // A disabled slot becomes equipment table entry 0, and an enabled one becomes the gundatas
        // entry its label names.
        if (!this.slots[0].Enabled)
        {
            campaign.Loadout.Equipment[0] = GameSession.Equipments[(byte) 0];
        }
        else
        {
            campaign.Loadout.Equipment[0] = this.gundatas[int.Parse(this.slots[0].Label)];
        }
        if (!this.slots[1].Enabled)
        {
            campaign.Loadout.Equipment[1] = GameSession.Equipments[(byte) 0];
        }
        else
        {
            campaign.Loadout.Equipment[1] = this.gundatas[int.Parse(this.slots[1].Label)];
        }
        if (!this.slots[2].Enabled)
        {
            campaign.Loadout.Equipment[2] = GameSession.Equipments[(byte) 0];
        }
        else
        {
            campaign.Loadout.Equipment[2] = this.gundatas[int.Parse(this.slots[2].Label)];
        }
        List<Entity> list = new List<Entity>();
        list.Add(campaign.Loadout.Equipment[0]);
        list.Add(campaign.Loadout.Equipment[1]);
        list.Add(campaign.Loadout.Equipment[2]);
        // Sorting by slotId orders the three positions, but List.Sort is not stable, so entries
        // with equal slotId may swap.
        list.Sort((first, second) => first.slotId.CompareTo(second.slotId));
        campaign.Loadout.Equipment[0] = list[0];
        campaign.Loadout.Equipment[1] = list[1];
        campaign.Loadout.Equipment[2] = list[2];
        // Entries whose ItemType is None are shifted back and the tail is filled with entry 0.
        // Example: [None, None, B] becomes [None, B, e0], then [B, e0, e0]. [A, None, C] is
        // handled by the later check and becomes [A, C, e0].
        if (campaign.Loadout.Equipment[0].ItemType == VehicleKind.None)
        {
            campaign.Loadout.Equipment[0] = campaign.Loadout.Equipment[1];
            campaign.Loadout.Equipment[1] = campaign.Loadout.Equipment[2];
            campaign.Loadout.Equipment[2] = GameSession.Equipments[(byte) 0];
            if (campaign.Loadout.Equipment[0].ItemType == VehicleKind.None)
            {
                campaign.Loadout.Equipment[0] = campaign.Loadout.Equipment[1];
                campaign.Loadout.Equipment[1] = campaign.Loadout.Equipment[2];
                campaign.Loadout.Equipment[2] = GameSession.Equipments[(byte) 0];
            }
        }
        if (campaign.Loadout.Equipment[1].ItemType == VehicleKind.None)
        {
            campaign.Loadout.Equipment[1] = campaign.Loadout.Equipment[2];
            campaign.Loadout.Equipment[2] = GameSession.Equipments[(byte) 0];
        }
        // The summary is refreshed once the loadout is final and before the base back handling
        // runs.
        campaign.RefreshEquipmentSummary();
        base.HandleBack(playerIndex);
    }
}
