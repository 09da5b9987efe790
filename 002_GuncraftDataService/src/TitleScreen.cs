/*
 * A title screen showing a centered banner image and one menu entry. Depending on the constructor
 * flag, the entry either unpauses and replaces this screen with a lobby screen, or just goes back.
 * While no other screen has focus, hovering over the banner shows a hand cursor. Pressing the left
 * mouse button over it opens a link and logs an event with the profile name in the background.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using GuncraftDataService;

internal sealed class TitleScreen : MenuScreen3
{
    private Texture2D bgTexture;
    private Rectangle bgRectangle;
    private readonly Form gameForm;

    internal TitleScreen(bool bypassTwitchLogin): base(string.Empty)
    {
        // Maps the game window handle to its WinForms form so Update can change the cursor. The
        // `as` cast yields null if the control is not a Form.
        this.gameForm = Control.FromHandle(GameContext.GetGame().Window.Handle) as Form;
        if (bypassTwitchLogin)
        {
            MenuItem loadGameMenuEntry = new MenuItem(ResourceStrings2.bvk(), Font);
            loadGameMenuEntry.AddSelected(delegate(object sender, ClickEventArgs e)
            {
                GameState.IsPaused = false;
                LobbyScreen screen = new LobbyScreen();
                // The lobby is added before this screen is removed, passing along the index of the
                // player who made the choice.
                this.GetScreenManager().AddScreen(screen, new PlayerIndex?(e.GetPlayerIndex()));
                this.GetScreenManager().RemoveScreen(this);
            });
            Menu.AddItem(loadGameMenuEntry);
        }
        else
        {
            Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), this.Font)).AddSelected(new EventHandler<ClickEventArgs>(this.OnBackRequested));
        }

        Menu.ListPosition = new Vector2(300f, 665f);
    }

    private void Accept(object sender, ClickEventArgs e)
    {
        GameState.IsPaused = false;
        LobbyScreen screen = new LobbyScreen();
        this.GetScreenManager().AddScreen(screen, new PlayerIndex?(e.GetPlayerIndex()));
        this.GetScreenManager().RemoveScreen(this);
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        // The hit test uses the banner rectangle set in LoadContent, so content must be loaded
        // before Update runs.
        if ((!otherScreenHasFocus) && bgRectangle.Contains(InputBindings.GetMousePosition()))
        {
            this.gameForm.Cursor = Cursors.Hand;
            if(InputBindings.IsMouseLeftDown())
            {
                GameContext.OpenUrl(ResourceStrings.ResolveString(474053892));
                GameState2.LogInBackground(ResourceStrings.ResolveString(474053853), GameSession.Profile.Name);
            }
        }            
        else
        {
            this.gameForm.Cursor = Cursors.Arrow;               
        }

        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }
    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        // The banner is drawn after the base screen content, in its own Begin/End pair.
        base.Draw3(gameTime);
        spriteBatch.Begin();
        spriteBatch.Draw(this.bgTexture, this.bgRectangle, Color.White);
        spriteBatch.End();
    }

    internal override void LoadContent()
    {
        bgTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474054007));
        // Centers the texture on a 1280x720 layout: a 400x200 image lands at (440, 260).
        bgRectangle = new Rectangle((1280 - this.bgTexture.Width) / 2, (720 - this.bgTexture.Height) / 2, this.bgTexture.Width, this.bgTexture.Height);
        base.LoadContent();
    }
}
