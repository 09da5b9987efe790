/*
 * Shows a menu screen with a single item wired to OnBackRequested, and draws a loaded texture
 * behind the menu list.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class TitleScreen2 : MenuScreen3
{
   private Texture2D _texture;

   internal TitleScreen2() : base(ResourceStrings2.BackText().ToUpper(GameSession.GetCulture()))
   {
      SetTransitionOnTime(TimeSpan.FromSeconds(0.5));
      SetTransitionOffTime(TimeSpan.FromSeconds(0.5));
      AddItem(ResourceStrings2.ResourceText057().ToUpper(GameSession.GetCulture()), new EventHandler<ClickEventArgs>(OnBackRequested));
      Menu.ListPosition.Y = 600f;
   }

   internal override void LoadContent()
   {
      base.LoadContent();
      // Draw3 uses this texture, so LoadContent must run before the first draw.
      _texture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474073676));
   }

   internal override void Draw3(GameTime gameTime)
   {
      SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
      spriteBatch.Begin();
      // ScrollOffset shifts the image vertically with the menu, and the base draw that follows
      // puts the menu items above it.
      spriteBatch.Draw(_texture, new Vector2(224f, 150f + ScrollOffset), Color.White);
      spriteBatch.End();
      base.Draw3(gameTime);
   }
}
