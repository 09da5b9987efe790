/// <summary>
/// Menu row for one clan. The base item draws the clan name, and then Draw2 draws the tag, member
/// count, president and privacy at fixed x positions, each with a drop shadow.
/// </summary>
internal sealed class ClanInfoPanel : MenuItem
{
	internal GuncraftDataService.ClanInfo clanInfo;

	internal ClanInfoPanel(GuncraftDataService.ClanInfo clanInfo, Microsoft.Xna.Framework.Graphics.SpriteFont font) : base(clanInfo.clan_name, font)
	{
		this.clanInfo = clanInfo;
	}

	internal override void Draw2(bool selected, Microsoft.Xna.Framework.GameTime gameTime, float offset, bool enabled)
	{
		long memberCount;
		base.Draw2(selected, gameTime, offset, enabled);
		ScreenManager screenManager = GameContext.GetGame().GetScreenManager();
		Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = screenManager.GetSpriteBatch();
		int shadowOffset = 2;
		int padding = 6;
		// The rectangle is rebuilt on every draw so it follows the scrolled row. X is Position.X -
		// 3 and Y is Position.Y - offset + 3, since padding/2 = 3, and the width is 1280.
		this.Bounds = new Microsoft.Xna.Framework.Rectangle((int)this.Position.X - padding / 2, (int)(this.Position.Y - offset) + padding / 2, 1280, this.GetHeight());
		Microsoft.Xna.Framework.Vector2 textPosition = new Microsoft.Xna.Framework.Vector2(700f, this.Position.Y - offset);
		Microsoft.Xna.Framework.Graphics.SpriteBatch batch = spriteBatch;
		Microsoft.Xna.Framework.Graphics.SpriteFont font = this.Font;
		memberCount = (long)this.clanInfo.member_count;
		// Each column is drawn twice: first a shadow copy shifted shadowOffset/2 = 1 pixel right
		// and down in GetTextColor(true), then the main text in GetTextColor(false). The shadow
		// must come first, or it would cover the main text. Columns sit at x 480 (tag), 700
		// (members), 825 (president) and 1095 (privacy), whatever order they are drawn in.
		batch.DrawString(font, memberCount.ToString(), new Microsoft.Xna.Framework.Vector2(textPosition.X + (float)(shadowOffset / 2), textPosition.Y + (float)(shadowOffset / 2)), this.GetTextColor(true));
		spriteBatch.DrawString(this.Font, this.clanInfo.member_count.ToString(), textPosition, this.GetTextColor(false));
		textPosition.X = 825f;
		spriteBatch.DrawString(this.Font, this.clanInfo.president, new Microsoft.Xna.Framework.Vector2(textPosition.X + (float)(shadowOffset / 2), textPosition.Y + (float)(shadowOffset / 2)), this.GetTextColor(true));
		spriteBatch.DrawString(this.Font, this.clanInfo.president, textPosition, this.GetTextColor(false));
		textPosition.X = 480f;
		spriteBatch.DrawString(this.Font, this.clanInfo.clan_tag, new Microsoft.Xna.Framework.Vector2(textPosition.X + (float)(shadowOffset / 2), textPosition.Y + (float)(shadowOffset / 2)), this.GetTextColor(true));
		spriteBatch.DrawString(this.Font, this.clanInfo.clan_tag, textPosition, this.GetTextColor(false));
		textPosition.X = 1095f;
		spriteBatch.DrawString(this.Font, this.clanInfo.clan_privacy.ToString(), new Microsoft.Xna.Framework.Vector2(textPosition.X + (float)(shadowOffset / 2), textPosition.Y + (float)(shadowOffset / 2)), this.GetTextColor(true));
		spriteBatch.DrawString(this.Font, this.clanInfo.clan_privacy.ToString(), textPosition, this.GetTextColor(false));
	}

	internal override void UpdateBounds(float offset)
	{
		// Keeps the base calculation but sets the width to 1200. Draw2 replaces the whole
		// rectangle with a 1280-wide one on its next call.
		base.UpdateBounds(offset);
		this.Bounds.Width = 1200;
	}
}
