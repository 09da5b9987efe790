/*
 * Keeps a vertically scrolling list of menu items for a MenuScreen3, with one selected index and a
 * visible window running from firstVisibleIndex up to, but not including, lastVisibleIndex.
 * Adding, inserting and removing items clamp the selection and the window to the new count, then
 * resync the scrollbar, whose thumb size and position are fractions of the item count. Each frame,
 * Update reads the window back from the scrollbar and advances every item's fade. HandleInput
 * moves the selection by keys, scrollbar clicks, Tab, wheel and mouse, and confirms items. Draw
 * renders only the window, shifted by the first visible item's offset, so LayoutItems must have
 * placed the items first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

internal sealed class ItemList {
    /// <summary>
    /// Anchor of the list: LayoutItems stacks items downward from its Y and shifts them from its X,
    /// and Update places the scrollbar relative to its X only.
    /// </summary>
    internal Vector2 ListPosition = new Vector2(680, 100);

    /// <summary>
    /// Largest number of items shown at once; it also sets the thumb size as VisibleCount /
    /// Items.Count, so 50 of 200 items gives 0.25.
    /// </summary>
    internal int VisibleCount = 50;
    /// <summary>
    /// The window start is overwritten from the scrollbar in every Update, so any change made to it
    /// elsewhere must also be written back to the scrollbar to last.
    /// </summary>
    int firstVisibleIndex = 0;
    int lastVisibleIndex = 0;
    /// <summary>
    /// Can become -1 once the list is emptied, because removals clamp it to Items.Count - 1.
    /// </summary>
    internal int selectedIndex = 0;

    internal float ZoomFactor = 0;

    internal bool ShowItemFrames = true;
    internal bool ScrollbarEnabled = true;

    internal List<MenuItem> Items = new List<MenuItem>();

    /// <summary>
    /// UpdateHover reselects only when the cursor has moved since this point, so a cursor that
    /// stays still never takes the selection away from keyboard navigation.
    /// </summary>
    protected Point LastMousePosition; // Last point
    MenuScreen3 screen;

    // SCROLL BAR
    internal ScrollBar Scrollbar = new ScrollBar(720, Vector2.Zero);
    /// <summary>
    /// Added to ListPosition.X in Update; the Y of this offset is used on its own as the
    /// scrollbar's Y.
    /// </summary>
    internal Vector2 ScrollbarOffset = new Vector2(-35, 0);
    internal Color ScrollbarColor = new Color(4, 72, 6);

    internal bool MouseWheelNavigation = true;

    internal static int DefaultSpacing = 36;

    // FUNCTION : __MENU_INITIALIZATION
    internal ItemList(MenuScreen3 screen) {
        this.screen = screen;
        // Seeding with the current cursor makes UpdateHover ignore the mouse until it first moves.
        this.LastMousePosition = InputBindings.GetMousePosition();
    }

    internal int GetFirstVisibleIndex() {
        return firstVisibleIndex;
    }

    /// <summary>
    /// Not clamped; the next Update recomputes the window start from the scrollbar anyway.
    /// </summary>
    internal void SetFirstVisibleIndex(int value) {
        firstVisibleIndex = value;
    }

    internal int GetLastVisibleIndex() {
        return lastVisibleIndex;
    }

    internal void SetLastVisibleIndex(int value) {
        lastVisibleIndex = value;
    }

    // FUNCTION :  ADD BUTTON
    internal MenuItem AddItem(MenuItem button) {
        // The item is activated before it joins the list, matching what ResetItems does for every
        // item.
        button.OnActivate();

        Items.Add(button);
        // The clamp only lowers the selection, so on the first add it stays 0.
        selectedIndex = Math.Min(selectedIndex, Items.Count-1);
        // The end is exclusive and capped by the count: with 50 visible and 3 items it becomes 3.
        lastVisibleIndex = Math.Min(firstVisibleIndex + VisibleCount, Items.Count );

        if (Scrollbar != null) {
            // The scrollbar is resynced only once the first item has a font, e.g. first 20 of 200
            // items gives position 0.1.
            if (Items[0].Font != null && this.ScrollbarEnabled) {
                Scrollbar.SetThumbSize((float)VisibleCount / (float)Items.Count);
                Scrollbar.SetScrollValue((float)firstVisibleIndex / (float)Items.Count);
            }
        }

        return button;
    }

    // FUNCTION :  ADD BUTTON (at)
    internal MenuItem InsertItem(int at, MenuItem button) {
        button.OnActivate();
        // An index at or past the end appends instead of throwing; a negative index still throws
        // from List.Insert.
        if (at < Items.Count)
            Items.Insert(at, button);
        else
            Items.Add(button);

        selectedIndex = Math.Min(selectedIndex, Items.Count - 1);
        lastVisibleIndex = Math.Min(firstVisibleIndex + VisibleCount, Items.Count);

        if (Scrollbar != null) {
            if (Items[0].Font != null && this.ScrollbarEnabled) {
                Scrollbar.SetThumbSize((float)VisibleCount / (float)Items.Count);
                Scrollbar.SetScrollValue((float)firstVisibleIndex / (float)Items.Count);
            }
        }

        return button;
    }

    // FUNCTION :  REMOVE BUTTON
    internal void RemoveItem(MenuItem button) {
        // List.Remove drops only the first match and changes nothing if the item is absent, but
        // the window and selection are still recomputed.
        Items.Remove(button);
        selectedIndex = Math.Min(selectedIndex, Items.Count - 1);
        lastVisibleIndex = Math.Min(firstVisibleIndex + VisibleCount, Items.Count );
        // The window start is pulled back to keep the window full near the end: 60 items, start
        // 20, 50 visible; after removal the end is min(70, 59) = 59 and the start is 9.
        firstVisibleIndex = Math.Max(0, lastVisibleIndex - VisibleCount);

        // An empty list skips the scrollbar update, where both fractions would divide by a zero
        // count.
        if (Items.Count > 0) {
            if (Scrollbar != null) {
                if (Items[0].Font != null && this.ScrollbarEnabled) {
                    Scrollbar.SetThumbSize((float)VisibleCount / (float)Items.Count);
                    Scrollbar.SetScrollValue((float)firstVisibleIndex / (float)Items.Count);
                }
            }
        }
    }

    // FUNCTION :  REMOVE BUTTON
    internal void RemoveItemAt(int index) {
        // High indices are ignored; a negative index still throws from RemoveAt.
        if (index >= Items.Count)
            return;
        Items.RemoveAt(index);
        selectedIndex = Math.Min(selectedIndex, Items.Count - 1);
        lastVisibleIndex = Math.Min(firstVisibleIndex + VisibleCount, Items.Count);
        firstVisibleIndex = Math.Max(0, lastVisibleIndex - VisibleCount);

        if (Items.Count > 0) {
            if (Scrollbar != null) {
                if (Items[0].Font != null && this.ScrollbarEnabled) {
                    Scrollbar.SetThumbSize((float)VisibleCount / (float)Items.Count);
                    Scrollbar.SetScrollValue((float)firstVisibleIndex / (float)Items.Count);
                }
            }
        }
    }

    // FUNCTION : __UPDATE
    internal void Update(GameTime gt, bool isActive) {
        if (this.ScrollbarEnabled) {
            // The scrollbar follows the list horizontally only; its vertical place comes from the
            // offset alone.
            Scrollbar.SetPosition(new Vector2(this.ListPosition.X + this.ScrollbarOffset.X, this.ScrollbarOffset.Y));
            Scrollbar.Update();
        }            

        // The scrollbar is the authority here: 200 items at value 0.1 give start 20, which is why
        // HandleInput writes its window back to the scrollbar at its end.
        this.firstVisibleIndex = (int)Math.Round(Items.Count * Scrollbar.GetScrollValue());
        this.lastVisibleIndex = Math.Min(Items.Count, firstVisibleIndex + VisibleCount);
        // When the list has scrolled past the selection, the selection is pulled up to the first
        // visible item, and it is never left beyond the last item.
        this.selectedIndex = Math.Max(firstVisibleIndex, Math.Min(selectedIndex, Items.Count - 1));

        // Every item fades, not just the visible ones, and at most one item is told it is
        // selected.
        for (int i = 0; i < Items.Count; i++) {
            bool isSelected = isActive && i == selectedIndex;
            Items[i].UpdateFade(screen, isSelected, gt);
        }
    }

    // FUNCTION : __UPDATE_DRAW
    internal void Draw(GameTime gt, SpriteBatch spriteBatch, bool isActive, bool drawExtras) {
        
        // Also guards the Items[0] and Items[firstVisibleIndex] reads below.
        if (Items.Count <= 0) {
            return;
        }

        // ListPosition cancels out, leaving Items[first].Y - Items[0].Y; with items 36 high laid
        // from Y 100 and start 3, that is 208 - 100 = 108, which lifts item 3 to the list top.
        float scrollOffset = Items[firstVisibleIndex].Position.Y - this.ListPosition.Y - (Items[0].Position.Y - this.ListPosition.Y);

        for (int i = firstVisibleIndex; i < lastVisibleIndex && i < Items.Count; i++) {
            MenuItem bb = Items[i];

            // Bounds are refreshed before drawing so the hit tests in HandleInput and UpdateHover
            // use the scrolled rectangles; only visible items get new bounds.
            bb.UpdateBounds(scrollOffset);

            bool isSelected = isActive && i == selectedIndex;
            // Items either draw their own frames or, without frames, the selected one gets a
            // translucent green fill.
            if (this.ShowItemFrames == true)
                bb.DrawBackground(isSelected, scrollOffset);
            else {
                if (isSelected == true) {
                    SpriteHelper.FillRect(spriteBatch, bb.Bounds, new Color(0, 255, 0, 64));
                }
            }
            
        }

        // A second pass draws item contents on top of all the backgrounds.
        for (int i = firstVisibleIndex; i < lastVisibleIndex && i < Items.Count; i++) {
            bool isSelected = isActive && i == selectedIndex;
            Items[i].Draw2(isSelected, gt, scrollOffset, drawExtras);
        }

        // The scrollbar appears only when there are more items than fit in the window.
        if (Items.Count > this.VisibleCount && this.ScrollbarEnabled) {
            this.Scrollbar.Draw(spriteBatch, this.ScrollbarColor);
        }
    }

    // FUNCTION : __UPDATE_INPUT
    internal void HandleInput(PlayerIndex? playerIndex, InputSnapshot inputState, MenuScreen3 parentScreen) {
        
        // An invalid selection, such as -1 on an empty list, skips all input handling.
        if (selectedIndex < 0 || selectedIndex >= Items.Count)
            return;

        // While a key-binding item waits for or has just captured a key, navigation is suppressed
        // so that key goes to the binding.
        if (Items.Count <= 0 || (Items[selectedIndex] is KeyBindingMenuItem && (((KeyBindingMenuItem)Items[selectedIndex]).isWaitingForInput || ((KeyBindingMenuItem)Items[selectedIndex]).inputCaptured)))
            return;

        // The starting selection, used both to restore the selection and to stop separator
        // skipping from looping forever.
        int select = this.selectedIndex;

        if (Items.Count > 0) {
            // UP BUTTONS
            if (inputState.WasUpPressed(playerIndex) || (this.Scrollbar.ConsumeUpClick() && this.ScrollbarEnabled)) {

                // The loop keeps stepping past SeparatorItem entries until it reaches a
                // non-separator or returns to the starting index.
                do {

                    selectedIndex--;

                    // Past the top, the parent screen handles wrapping; the loop condition then
                    // indexes Items[selectedIndex], so the parent must leave the selection in
                    // range.
                    if (selectedIndex < 0) {
                        if (parentScreen != null) {
                            parentScreen.HandleMenuItemListWrapping(inputState, playerIndex);
                        } else {
                            selectedIndex = select;
                        }
                    }
                } while ((Items[selectedIndex] is SeparatorItem) && (selectedIndex != select));

                // Index 0 and out-of-range values fall to the numeric log message.
                if (selectedIndex < Items.Count && selectedIndex > 0)
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474054082) + Items[selectedIndex].GetText());                
                else
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474054103) + selectedIndex + ResourceStrings.ResolveString(474075178) + Items.Count); 

                // Landing on a text field starts editing it straight away.
                if (Items[selectedIndex] is TextInputField) {
                    ((TextInputField)Items[selectedIndex]).BeginEdit();
                }

                // Wrapping from the top to the last item jumps the window to the end: 80 items
                // with 50 visible gives start 30, end 80.
                if(this.firstVisibleIndex == 0 && selectedIndex == Items.Count - 1) {
                    this.firstVisibleIndex = Math.Max(0, Items.Count - VisibleCount);
                    this.lastVisibleIndex = Items.Count;
                }else if (selectedIndex <= (this.firstVisibleIndex + (this.VisibleCount / 2)) && this.firstVisibleIndex != 0) {
                    this.firstVisibleIndex--;
                    this.lastVisibleIndex--;
                }                
            }

            // DOWN BUTTONS
            if (inputState.WasDownPressed(playerIndex) || (this.Scrollbar.ConsumeDownClick() && this.ScrollbarEnabled)) {
                
                // Mirrors the up case, stepping forward past separators.
                do{

                    selectedIndex += 1;

                    if (selectedIndex >= Items.Count) {
                        if (parentScreen != null) {                                
                            parentScreen.HandleMenuItemListWrapping(inputState, playerIndex);
                        } else {
                            selectedIndex = select;
                        }
                    }

                } while ((Items[selectedIndex] is SeparatorItem) && (selectedIndex != select));               

                if (selectedIndex < Items.Count && selectedIndex > 0)
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474054122) + Items[selectedIndex].GetText());
                else
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474054137) + selectedIndex + ResourceStrings.ResolveString(474075178) + Items.Count);

                if (Items[selectedIndex] is TextInputField) {
                    ((TextInputField)Items[selectedIndex]).BeginEdit();
                }

                // Wrapping from the end to item 0 snaps the window back to the top.
                if (this.lastVisibleIndex == Items.Count && selectedIndex == 0) {
                    this.firstVisibleIndex = 0;
                    this.lastVisibleIndex = Math.Min(VisibleCount, Items.Count);
                }else if (selectedIndex > (this.firstVisibleIndex + (this.VisibleCount / 2)) && this.lastVisibleIndex != Items.Count) {
                    this.firstVisibleIndex++;
                    this.lastVisibleIndex++;
                }                
            }
        }

        // Tab moves from a text field to the next text field, wrapping past the end; if there is
        // no other field, it lands back on the starting one and ends, then restarts, its edit.
        if (Items.Count > 0 && Items[selectedIndex] is TextInputField && inputState.WasTabPressed(playerIndex)) {
            int startIndex = selectedIndex;
        
            do {
                selectedIndex++;                      
                if (selectedIndex >= Items.Count) {
                    selectedIndex = 0;
                }
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474054045) + selectedIndex + ResourceStrings.ResolveString(474075178) + Items.Count);
                if(Items[selectedIndex] is TextInputField) {
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474054059) + Items[selectedIndex].GetText());
                    ((TextInputField)Items[startIndex]).EndEdit();
                    ((TextInputField)Items[selectedIndex]).BeginEdit();
                    break;
                }
            } while (selectedIndex != startIndex);
        }

        if (this.MouseWheelNavigation) {
            // Each wheel step moves the selection by that many items while the window keeps the
            // selection at the same place within it.
            int wheelDelta = InputBindings.State.GetScrollSteps();
            if (wheelDelta != 0) {
            
                // With selection 30 and start 20, offsetBefore is 10; a wheel delta of +3 gives
                // selection 33 and start 23, capped at Items.Count - VisibleCount.
                int offsetBefore = selectedIndex - firstVisibleIndex;
                int offsetAfter = lastVisibleIndex - selectedIndex;

                do {
                    selectedIndex += wheelDelta;
                    // Out of range, the parent clamps the selection and the loop stops at either
                    // end; continue jumps to the loop condition. With no parent, the selection is
                    // clamped here.
                    if (selectedIndex < 0 || selectedIndex >= Items.Count) {
                        if (parentScreen != null) {
                            parentScreen.ClampSelection();
                            if ((wheelDelta < 0 && selectedIndex == 0) || (wheelDelta > 0 && selectedIndex == Items.Count - 1)) {
                                break;
                            }
                            continue;
                        } else {
                            selectedIndex = Math.Min(Math.Max(selectedIndex, 0), Items.Count - 1);
                            break;
                        }
                    }

                    // The start is kept within 0 to Items.Count - VisibleCount, and the end is at
                    // least a full window past the start but capped at the count.
                    this.firstVisibleIndex = Math.Max(0, Math.Min(selectedIndex - offsetBefore, Items.Count - VisibleCount));
                    this.lastVisibleIndex = Math.Min(Math.Max(selectedIndex + offsetAfter, firstVisibleIndex + this.VisibleCount), Items.Count);
                } while ((Items[selectedIndex] is SeparatorItem) && (selectedIndex != select));
                

                // A text field reached by the wheel also starts editing.
                if (Items[selectedIndex] is TextInputField) {
                    ((TextInputField)Items[selectedIndex]).BeginEdit();
                }

            }
        }
        
        PlayerIndex confirmingPlayer;
        // The out parameter supplies which player confirmed; the owning screen handles the choice
        // when there is one, otherwise the item's own Select runs.
        if (inputState.WasConfirmPressed(playerIndex, out confirmingPlayer) && Items.Count > 0) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474053956) + selectedIndex + ResourceStrings.ResolveString(474075178) + Items.Count);
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078220) + Items[selectedIndex].GetText());            
            if (screen != null) {
                screen.OnItemSelected(selectedIndex, confirmingPlayer);
            } else {
                ActivateItem(selectedIndex, confirmingPlayer);
            }
        }

        // Hit-tests only the visible items; confirmingPlayer holds whatever WasConfirmPressed
        // wrote into it above.
        if (InputBindings.IsMouseLeftDown() && Items.Count > 0) {
            for (int bb = firstVisibleIndex; bb < lastVisibleIndex && bb < Items.Count; bb++) {
                if (ContainsPoint(Items[bb].Bounds, new Point((int)InputBindings.GetMousePosition().X, (int)InputBindings.GetMousePosition().Y))) {
                    // The previous text field stops editing before the selection moves away from
                    // it.
                    if (Items[selectedIndex] is TextInputField)
                        ((TextInputField)Items[selectedIndex]).EndEdit();                    
                    selectedIndex = bb;
                    // Clicking a text field only starts editing it; any other item is selected and
                    // activated.
                    if (Items[bb] is TextInputField) {
                        ((TextInputField)Items[bb]).BeginEdit();
                        break;
                    }
                    if (screen != null)
                        screen.OnItemSelected(bb, confirmingPlayer);
                    else
                        ActivateItem(bb, confirmingPlayer);
                    break;
                }
            }
        }

        // Writing start / count back makes the next Update's round(count × value) give the same
        // start again; the earlier returns ensure the count is not zero here.
        if (this.ScrollbarEnabled) {
            this.Scrollbar.SetThumbSize((float)VisibleCount / (float)Items.Count);
            this.Scrollbar.SetScrollValue((float)firstVisibleIndex / (float)Items.Count);
        }
    }
    
    // FUNCTION : __BUTTONS_COLLISION
    internal bool ContainsPoint(Rectangle rect, Point point) {
        // All four edges are inclusive, unlike Rectangle.Contains, which leaves out the right and
        // bottom edges.
        if (point.X >= rect.Left &&
        point.X <= rect.Right &&
        point.Y >= rect.Top &&
        point.Y <= rect.Bottom) {
            return true;
        }
        return false;
    }

    // FUNCTION : __BUTTON_ASCENSION_AND_DESCENSION
    internal void LayoutItems(float elevation, RoundOption side) {

        // Elevation is squared and scaled: 0.5 gives 0.25, so items shift 64 pixels left or 128
        // right; elevation 0 leaves them at ListPosition.X.
        float maxScale = (float)Math.Pow(elevation, 2);
        Vector2 system = new Vector2(0, ListPosition.Y);

        for (int i = 0; i < Items.Count; i++) {
            MenuItem bb = Items[i];
            // X is reset for each item while Y keeps adding item heights, so the items stack with
            // no gaps.
            system.X = ListPosition.X; // Reset the spacing
            if (side == RoundOption.Left) {
                system.X -= maxScale * 256;
            } else {
                system.X += maxScale * 512;
            }
            bb.Position = system;
            system.Y += bb.GetHeight();
        }

        // The window end is recomputed after layout, and the elevation is handed to the scrollbar
        // as its draw offset.
        lastVisibleIndex = Math.Min(firstVisibleIndex + VisibleCount, Items.Count);
        if(Scrollbar != null)
            Scrollbar.DrawOffset = elevation;
    }

    // FUNCTION : __HOVER_
    internal void UpdateHover() {
        

        // Hover is ignored while the game is inactive, the list is empty, or the selected item is
        // a text field or a key binding waiting for input, so the mouse cannot take focus from
        // editing.
        if (!GameContext.GetGame().IsActive || Items.Count <= 0 || (selectedIndex < Items.Count && selectedIndex >= 0 && (Items[selectedIndex] is TextInputField || (Items[selectedIndex] is KeyBindingMenuItem && ((KeyBindingMenuItem)Items[selectedIndex]).isWaitingForInput)))) {
            return;
        }

        // Only cursor movement changes the selection.
        if (InputBindings.GetMousePosition() == this.LastMousePosition) {
            return;
        }

        // CHECK
        for (int i = firstVisibleIndex; i < lastVisibleIndex && i < Items.Count; i++) {
            // The first visible item under the cursor wins.
            if (ContainsPoint(Items[i].Bounds, InputBindings.GetMousePosition())) {
                if (selectedIndex >= 0 && selectedIndex < Items.Count && Items[selectedIndex] is TextInputField) {
                    ((TextInputField)Items[selectedIndex]).EndEdit();
                }
                if (Items[i] is TextInputField) {
                    ((TextInputField)Items[i]).BeginEdit();
                }
                selectedIndex = i;
                break;
            }
        }

        // Stored after the scan whether or not any item was hit.
        this.LastMousePosition = InputBindings.GetMousePosition();
    }

    // FUNCTION : __GET_MAX_WIDTH_BUTTONS
    internal float GetMaxItemExtent() {
        // Returns 0 for an empty list.
        float maxWidth = 0f;

        foreach (MenuItem item in Items) {
            float width = item.GetTextWidth();
            if (width <= maxWidth) {
                continue;
            }

            maxWidth = width;
        }

        return maxWidth;
    }

    // FUNCTION : GETTING UP BUTTON TOP POINT
    internal float GetScrollOffset() {
        // Assumes every item is as high as Items[0], so the list must not be empty.
        return firstVisibleIndex * Items[0].GetHeight();
    }

    // FUNCTION : __RESET_SCROLLBAR_COORDINATES
    internal void ResetItems() {
        // Runs the same scrollbar sync as AddItem, then activates every item again.
        if (Scrollbar != null && Items.Count > 0 && Items[0].Font != null && this.ScrollbarEnabled) {
            Scrollbar.SetThumbSize((float)VisibleCount / (float)Items.Count);
            Scrollbar.SetScrollValue((float)firstVisibleIndex / (float)Items.Count);
        }

        foreach (MenuItem item in Items) {
            item.OnActivate();
        }
    }

    // FUNCTION : __ACTIVATE
    private void ActivateItem(int index, PlayerIndex player) {
        // Used only when the list has no owning screen.
        Items[index].Select(player);
    }

    // FUNCTION :  GET FULL HEIGHT
    internal int GetTotalExtent() {
        // Ten items 36 high give 360, the span that LayoutItems stacks them over.
        int totalHeight = 0;
        foreach (MenuItem item in Items) {
            totalHeight += item.GetHeight();
        }
        return totalHeight;
    }

}
