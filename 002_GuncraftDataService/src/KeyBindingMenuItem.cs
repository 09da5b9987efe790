/*
 * Menu entry that rebinds one input action. Selecting it arms a capture state, and each UpdateFade
 * then polls the keyboard, the three mouse buttons and the scroll wheel until one input arrives.
 * The captured input is written both into the shared InputBindings.Bindings slot for the action
 * and into local mirror fields that Draw2 reads. Each capture path sets one of key, mouse button
 * or scroll direction and clears the other two. inputCaptured reports a capture for just the
 * update in which it happened.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

internal sealed class KeyBindingMenuItem : MenuItem
{
	/// <summary>
	/// Indexes both InputBindings.Bindings and CategoryLabels.ActionNames.
	/// </summary>
	private readonly InputContext keyboardControlIndex;
	private Keys controlBeingSet;
	private MouseButton controlType;
	private int controlValue;
	/// <summary>
	/// Set by Select and cleared once an input is captured. While it is true, Draw2 shows the
	/// prompt text instead of the binding.
	/// </summary>
	internal bool isWaitingForInput;
	/// <summary>
	/// True only during the update in which a capture happened, because UpdateFade resets it at the
	/// start of every call.
	/// </summary>
	internal bool inputCaptured;
	/// <summary>
	/// When it is not empty, Draw2 puts this and a separator before the key name. It is not used
	/// for mouse or scroll bindings.
	/// </summary>
	internal string keyPrefix = string.Empty;

	internal KeyBindingMenuItem(InputContext keyboardControlIndex, SpriteFont font) : base(CategoryLabels.ActionNames[(int)keyboardControlIndex], font)
	{
		this.keyboardControlIndex = keyboardControlIndex;
		// These three fields start as copies of the stored binding and are rewritten alongside it
		// on every capture, so the label stays in step with the table.
		this.controlBeingSet = InputBindings.Bindings[(int)this.keyboardControlIndex].Key;
		this.controlType = InputBindings.Bindings[(int)this.keyboardControlIndex].MouseButton;
		this.controlValue = InputBindings.Bindings[(int)this.keyboardControlIndex].Direction;
	}

	internal override void UpdateFade(MenuScreen3 screen, bool isSelected, GameTime gameTime)
	{
		this.inputCaptured = false;
		if (isWaitingForInput)
		{
			Keys[] pressedKeys = InputBindings.State.CurrentKeyboard.GetPressedKeys();
			// The keyboard takes priority. If any key is down, the mouse and scroll wheel are not
			// checked this update, even when that key is not newly pressed.
			if (pressedKeys.Length > 0)
			{
				// Only the first reported key counts, and only on the update it goes down, so a
				// key already held when capture starts does not bind until it is released and
				// pressed again.
				if (InputBindings.State.WasKeyPressed(pressedKeys[0]))
				{
					this.isWaitingForInput = false;
					this.inputCaptured = true;
					// Escape ends the capture but leaves the binding as it was.
					if (pressedKeys[0] != Keys.Escape)
					{
						InputBindings.Bindings[(int)this.keyboardControlIndex].Key = (this.controlBeingSet = pressedKeys[0]);
						InputBindings.Bindings[(int)this.keyboardControlIndex].MouseButton = (this.controlType = MouseButton.XYZ_None);
						InputBindings.Bindings[(int)this.keyboardControlIndex].Direction = (this.controlValue = 0);
					}
				}
			}
			else if (InputBindings.State.WasMouseButtonPressed(MouseButton.XYZ_Left))
			{
				InputBindings.Bindings[(int)this.keyboardControlIndex].MouseButton = (this.controlType = MouseButton.XYZ_Left);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Key = (this.controlBeingSet = Keys.None);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Direction = (this.controlValue = 0);
				this.isWaitingForInput = false;
				this.inputCaptured = true;
			}
			else if (InputBindings.State.WasMouseButtonPressed(MouseButton.XYZ_Right))
			{
				InputBindings.Bindings[(int)this.keyboardControlIndex].MouseButton = (this.controlType = MouseButton.XYZ_Right);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Key = (this.controlBeingSet = Keys.None);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Direction = (this.controlValue = 0);
				this.isWaitingForInput = false;
				this.inputCaptured = true;
			}
			else if (InputBindings.State.WasMouseButtonPressed(MouseButton.XYZ_Middle))
			{
				InputBindings.Bindings[(int)this.keyboardControlIndex].MouseButton = (this.controlType = MouseButton.XYZ_Middle);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Key = (this.controlBeingSet = Keys.None);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Direction = (this.controlValue = 0);
				this.isWaitingForInput = false;
				this.inputCaptured = true;
			}
			else if (InputBindings.IsContextActive(keyboardControlIndex) && InputBindings.State.GetScrollDelta() != 0)
			{
				InputBindings.Bindings[(int)this.keyboardControlIndex].MouseButton = (this.controlType = MouseButton.XYZ_None);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Key = (this.controlBeingSet = Keys.None);
				InputBindings.Bindings[(int)this.keyboardControlIndex].Direction = (this.controlValue = InputBindings.State.GetScrollDelta());
				this.isWaitingForInput = false;
				this.inputCaptured = true;
			}
		}
		base.UpdateFade(screen, isSelected, gameTime);
	}

	internal override void Draw2(bool isSelected, GameTime gameTime, float scrollOffset, bool isHighlighted)
	{
		base.Draw2(isSelected, gameTime, scrollOffset, isHighlighted);
		ScreenManager screenManager = GameContext.GetGame().GetScreenManager();
		SpriteBatch spriteBatch = screenManager.GetSpriteBatch();
		string buttonText;
		// The label is chosen in order: prompt, mouse button, scroll direction, then key name. The
		// stored fields never make more than one of the last three apply.
		if (isWaitingForInput)
			buttonText = ResourceStrings.ResolveString(474076829);
		else if (controlType != MouseButton.XYZ_None)
			buttonText = CategoryLabels.MouseButtonNames[(int)controlType] + ResourceStrings.ResolveString(474071252) + ResourceStrings2.MouseText();
		else if (this.controlValue != 0)
			buttonText = controlValue < 0 ? ResourceStrings2.ScrollDownText() : ResourceStrings2.ScrollUpText();
		else
		{
			buttonText = this.controlBeingSet.ToString();
			if (keyPrefix != string.Empty)
				buttonText = keyPrefix + ResourceStrings.ResolveString(474051125) + buttonText;
		}
		Vector2 position = new Vector2(Position.X, Position.Y - scrollOffset);
		// The text is right-aligned 10 pixels from x = 1280. For example, a label 200 pixels wide
		// is drawn at x = 1070.
		spriteBatch.DrawString(Font, buttonText, new Vector2(1280f - Font.MeasureString(buttonText).X - 10f, position.Y + 1f), Color.White);
	}

	internal override void UpdateBounds(float scrollOffset)
	{
		int padding = 6;
		Vector2 position = new Vector2(Position.X + Offset, Position.Y - scrollOffset);
		// With padding 6, the box starts 3 pixels left of the item, and its top is exactly at the
		// item's y (+3 then -3). Its width reaches to x = 1270.
		Bounds = new Rectangle((int)position.X - padding / 2, (int)position.Y + padding / 2 - 3, (int)(1270f - position.X), GetHeight());
	}

	protected internal override void Select(PlayerIndex playerIndex)
	{
		// Capture is armed before the base selection handling runs.
		isWaitingForInput = true;
		base.Select(playerIndex);
	}
}
