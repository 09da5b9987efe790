using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// A TextInputField is an interactable piece of UI that accepts text input, rendered in a text box.
/// 
/// The user types text into the field, and the field can return all of the typed text.
/// TextInputFields can be limited in how many characters can be in them, can conceal their text and can be
/// restricted to numeric input.
/// </summary>
internal sealed class TextInputField : MenuItem
{
	#region Members

	/// <summary>
	/// The text typed into the field
	/// </summary>
	internal string Text;

	/// <summary>
	/// Iff true, the TextInputField truncates input so that it cannot get too long
	/// </summary>
	internal bool HasMaxLength = false;

	/// <summary>
	/// The maximum length of the string
	/// 
	/// Only used if <see cref="HasMaxLength"/> is true.
	/// </summary>
	internal int MaxLength;

	/// <summary>
	/// The width of the text box to the right of the title
	/// </summary>
	internal int TextWidth = 280;

	/// <summary>
	/// If true, all text is replaced by asterisks and cannot be viewed
	/// 
	/// Use this to type passwords or other private text
	/// </summary>
	internal bool IsMasked = false;

	/// <summary>
	/// iff true, text can only be entered into the text field if it can be parsed
	/// into a valid integer and will not be larger than <see cref="MaxNumber"/>
	/// 
	/// Default is false.
	/// </summary>
	internal bool NumericOnly;

	/// <summary>
	/// Only applies if <see cref="NumericOnly"/> is true, this is the maximum value the TextInputField 
	/// will accept as text.
	/// </summary>
	internal int MaxNumber = int.MaxValue;

	/// <summary>
	/// Only applies if <see cref="NumericOnly"/> is true, this text will be entered 
	/// if there is no valid text in the TextInputField of type <c>int</c>
	/// </summary>
	internal int DefaultValue;

	/// <summary>
	/// Whether or not a frame is drawn around the text box
	/// </summary>
	internal bool ShowFrame;

	/// <summary>
	/// The rectangle that represents the edges of the text box itself containing the text. Does not include 
	/// the title
	/// </summary>
	private Rectangle textBoxRect;

	/// <summary>
	/// The origin of the text within this box
	/// </summary>
	private Vector2 m_textOrigin;

	private bool m_isEditing = false;

	/// <summary>
	/// Whether or not this field was active in the previous update
	/// </summary>
	private bool m_wasActive;

	/// <summary>
	/// Whether or not the text has scrolled
	/// </summary>
	private bool m_hasScrolled = false;

	/// <summary>
	/// The number of pixels the text is scrolled by
	/// </summary>
	private float m_scrollTx;

	private ClickableRegion m_clickRegion;

	internal int CaretOffsetY = 4;

	internal int VerticalOffset;

	internal bool NeedsRedraw;

	/// <summary>
	/// Whether or not the text is drawn with an outline
	/// </summary>
	internal bool HasOutline;
	#endregion


	#region Constructor

	/// <summary>
	/// Constructs a new TextInputField
	/// </summary>
	/// <param name="title">Text displayed to the left of the text field. Leave blank to not display anything to the left</param>
	/// <param name="startingText">The text the text field will start with.</param>
	/// <param name="font">The font the text and the title will use</param>
	internal TextInputField(string title, string startingText, SpriteFont font) : base(title, font)
	{
		Text = startingText;
	}

	#endregion


	/// <summary>
	/// Returns true iff the text field is being directly interacted with
	/// 
	/// If true, then the TextInputField will listen for input from the keyboard.
	/// </summary>
	/// <returns></returns>
	internal bool IsActive()
	{
		return m_isEditing;
	}

	internal void SetEditing(bool value)
	{
		m_isEditing = value;
	}


	/// <summary>
	/// Updates the position of the UI element for rendering
	/// </summary>
	/// <param name="y">The y coordinate</param>
	internal override void UpdateBounds(float y)
	{
		m_textOrigin = Position
			// Spacing between title and text box, set arbitrarily
			+ new Vector2(Font.MeasureString(GetText()).X
			+ 25
			// Additional text offset, like for spacing sections
			+ Offset, -y);

		textBoxRect = new Rectangle((int)(m_textOrigin.X - 4), (int)(m_textOrigin.Y + 3), TextWidth + 6, Font.LineSpacing - 3);

		Bounds = new Rectangle((int)Position.X + Offset - 3, 
			(int)Position.Y - (ItemList.DefaultSpacing - Font.LineSpacing) - VerticalOffset, 
			(int)Font.MeasureString(GetText()).X + textBoxRect.Width + 25, 
			GetHeight());
	}
	

	/// <summary>
	/// Renders this UI element to the GUI
	/// </summary>
	/// <param name="active">Whether or not this UI element is active</param>
	/// <param name="gt">The <see cref="GameTime"/></param>
	/// <param name="order">How rendered in front of others this UI element is being rendered</param>
	/// <param name="drawUnderElements">Whether or not to also draw UI elements that are firm-rendered under this one</param>
	internal override void Draw2(bool active, GameTime gt, float order, bool drawUnderElements)
	{
		base.Draw2(active, gt, order, drawUnderElements);

		var screens = GameContext.GetGame().GetScreenManager();

		var sb = screens.GetSpriteBatch();

		// Draw the textbox
		if (ShowFrame)
		{
			SpriteHelper.DrawBorder(sb, new Rectangle((int)(m_textOrigin.X - 4), (int)(m_textOrigin.Y + 3)
					- (ItemList.DefaultSpacing - Font.LineSpacing) - VerticalOffset,
				TextWidth + 6, Font.LineSpacing - 3), 
					GetTextColor(!active));
		}

		if (m_hasScrolled)
		{
			if (!drawUnderElements)
			{
				sb.End();
				var p = GameContext.GetDevice().Viewport;

				try
				{
					GameContext.GetDevice().Viewport = new Viewport((int)Math.Max(0, Math.Min(m_textOrigin.X, 1280)),
						(int)Math.Max(0, Math.Min(m_textOrigin.Y, 720)),
						(int)Math.Max(0, Math.Min(textBoxRect.Width, 1280 - m_textOrigin.X)),
						(int)Math.Max(0, Math.Min(textBoxRect.Height, 720 - m_textOrigin.Y)));
				}
				catch (ArgumentException)
				{
					GameState2.Log.BufferInfo("Viewport X Position: " + p);
					GameState2.Log.BufferInfo("Viewport Size: " + new Viewport((int)m_textOrigin.X, (int)m_textOrigin.Y, textBoxRect.Width, textBoxRect.Height));

					RenderTargetBinding[] t = GameContext.GetDevice().GetRenderTargets();
					RenderTarget2D r = null;
					for (int i = 0; i < t.Length; i++)
					{
						r = t[i].RenderTarget as RenderTarget2D;
						if (r != null)
						{
							GameState2.Log.BufferInfo("Index " + i + " has a Possible mip count of: " + (r.Width) + " : " + (r.Height));
						}
					}
					throw;
				}

				sb.Begin();

				// Draw the text within the box
				string displayedText = string.Empty;
				if (IsMasked)
				{
					for (; displayedText.Length < Text.Length; displayedText += "*") ;
				}
				else
				{
					displayedText = Text;
				}
				if (HasOutline)
				{
					SpriteHelper.DrawOutlinedString(sb, Font, displayedText, new Vector2(-m_scrollTx, 0), Color.White, Color.Black);
				}
				else
				{
					sb.DrawString(Font, displayedText, new Vector2(-m_scrollTx, 0), Color.White);
				}

				// Draw a cursor, if applicable
				if (active)
				{
					float offset = (int)gt.TotalGameTime.TotalSeconds % 2;
					SpriteHelper.FillRect(sb,
						new Rectangle((int)Font.MeasureString(displayedText).X + 2 - (int)m_scrollTx,
							// Additional number here is arbitrary, just so it looks good
							4, 1, Font.LineSpacing - 8),
						Color.White * offset);
				}
				sb.End();
				GameContext.GetDevice().Viewport = p;
				sb.Begin();
			}
		}
		else
		{
			// Draw the text within the box
			string displayedText = string.Empty;
			if (IsMasked)
			{
				for (; displayedText.Length < Text.Length; displayedText += "*") ;
			}
			else
			{
				displayedText = Text;
			}
			if (HasOutline)
			{
				SpriteHelper.DrawOutlinedString(sb, Font, displayedText, new Vector2(textBoxRect.X - m_scrollTx, m_textOrigin.Y), Color.White, Color.Black);
			}
			else
			{
				sb.DrawString(Font, displayedText, new Vector2(textBoxRect.X - m_scrollTx, m_textOrigin.Y), Color.White);
			}

			// Draw a cursor, if applicable
			if (active && m_isEditing)
			{
				float offset = (int)gt.TotalGameTime.TotalSeconds % 2;
				SpriteHelper.FillRect(sb,
					new Rectangle((int)(m_textOrigin.X + Font.MeasureString(displayedText).X + 2 - m_scrollTx),
						(int)(m_textOrigin.Y + CaretOffsetY), 1, Font.LineSpacing - 8),
					Color.White * offset);
			}
		}
	}


	/// <summary>
	/// Upates this UI element.
	/// 
	/// If this UI element is active, it may start listening for input.
	/// </summary>
	/// <param name="screen">The screen this element belongs to</param>
	/// <param name="active">Whether or not this UI element is active.</param>
	/// <param name="gt">The <see cref="GameTime"/></param>
	internal override void UpdateFade(MenuScreen3 screen, bool active, GameTime gt)
	{
		m_textOrigin = Position + new Vector2(Font.MeasureString(GetText()).X + 25, 0);
		if (InputBindings.IsButton16Pressed())
		{
			NeedsRedraw = true;
		}
		if (m_clickRegion == null)
		{
			if (textBoxRect.Width != 0 && textBoxRect.Height != 0)
				m_clickRegion = new ClickableRegion(textBoxRect.Width, textBoxRect.Height);
		}
		else
		{
			m_clickRegion.HandleClick();
			m_clickRegion.SetPosition(new Vector2(textBoxRect.X, textBoxRect.Y));
		}
		// Start editing when the field is activated
		if (InputBindings.IsButton4096Pressed() || (m_clickRegion != null && m_clickRegion.Toggled))
		{
			if (!m_isEditing)
			{
				if (active)
				{
					BeginEdit();
				}
			}
		}
		// Stop editing when the field loses focus
		if (m_wasActive && !active)
		{
			EndEdit();
		}
		// If the user is currently typing into this text field
		if (active || m_isEditing)
		{
			// If the string is too long, cut off start and display the end
			float textW = Font.MeasureString(IsMasked ? new string('*', Text.Length) : Text).X;
			if (textW + 10 > textBoxRect.Width)
			{
				m_scrollTx = textW + 10 - textBoxRect.Width;
				m_hasScrolled = true;
			}
			else
			{
				m_scrollTx = 0;
				m_hasScrolled = false;
			}
		}
		// If user input is limited in length, then truncate the string if it gets too long
		if (HasMaxLength && Text.Length > MaxLength)
			Text = Text.Substring(0, MaxLength);

		// Do standard stuff
		base.UpdateFade(screen, active, gt);


		// Prepare these values for next frame
		m_wasActive = active;
	}

	/// <summary>
	/// Processes a generic 8-bit character and handles it
	/// </summary>
	/// <param name="key">The <see cref="char"/> that is received</param>
	void AcceptChar(char key)
	{
		// If backspace pressed (ctrl + backspace in a concealed field removes a single character)
		if (key == '\b' || (key == '\u007F' && IsMasked))
		{
			if (Text.Length > 0)
			{
				Text = Text.Remove(Text.Length - 1);
			}
		}
		// Ctrl + backspace removes the last word
		else if (key == '\u007F')
		{
			if (Text.Length > 0)
			{
				int lastSpace = Text.LastIndexOf(' ');
				if (lastSpace >= 0)
				{
					Text = Text.Substring(0, lastSpace);
				}
				else
				{
					Text = string.Empty;
				}
			}
		}
		// Pasted from clipboard
		else if (key == (char)22) // ctrl + V
		{
			if (System.Windows.Forms.Clipboard.ContainsText(System.Windows.Forms.TextDataFormat.UnicodeText))
			{
				var clip = System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.UnicodeText);
				for (int i = 0; i < clip.Length; i++)
				{
					var c = clip[i];
					if (c >= ' ')
					{
						if (!NumericOnly || (c >= '0' && c <= '9'))
						{
							Text += c;
						}
					}
				}
			}
		}
		else if (key >= ' ')
		{
			if (!NumericOnly || (key >= '0' && key <= '9'))
			{
				Text += key;
			}
		}
		// Truncate if string is too long
		if (HasMaxLength && Text.Length > MaxLength)
			Text = Text.Substring(0, MaxLength);

		// Cannot contain invalid integers
		if (NumericOnly && !TextUtility.IsBlank(Text))
		{
			try
			{
				int comp = int.Parse(Text);
				if (comp > MaxNumber)
					Text = MaxNumber + "";
			}
			catch (Exception)
			{
				Text = DefaultValue + "";
			}
		}
	}

	/// <summary>
	/// Starts editing this field, and starts listening to keyboard input.
	/// </summary>
	internal void BeginEdit()
	{
		if (m_isEditing) return;
		m_isEditing = true;

		if (m_clickRegion != null) m_clickRegion.Toggled = false;
		KeyInput.AddCharHandler(AcceptChar);
	}

	/// <summary>
	/// Stops editing this field, and stops listening to keyboard input.
	/// </summary>
	internal void EndEdit()
	{
		// Ensure the int field contains a valid number
		if (NumericOnly)
		{
			try
			{
				int v = int.Parse(Text);
				if (v < DefaultValue)
				{
					Text = DefaultValue + "";
				}
			}
			catch { Text = DefaultValue + ""; }
		}
		KeyInput.RemoveCharHandler(AcceptChar);
		m_isEditing = false;
	}


	#region Overridden
	internal override int GetTextWidth()
	{
		return base.GetTextWidth() + TextWidth + 24;
	}

	protected internal override void Select(PlayerIndex index)
	{
		if (NumericOnly)
		{
			try
			{
				int comp = int.Parse(Text);
				if (comp < DefaultValue)
				{
					Text = DefaultValue + "";
				}
			}
			catch
			{
				Text = DefaultValue + "";
			}
		}
		base.Select(index);
	}
	#endregion
}
