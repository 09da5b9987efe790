using Microsoft.Xna.Framework;

/// <summary>
/// The in-game screen of an editor session (Host game menu): the client's own host without a lobby or rounds.
/// The world is built from WorldManager.Generator at once, and the local player gets the class rules and the
/// build tools a round start would give.
/// </summary>
internal sealed class RoundTimerHud : Screen
{
    internal RoundTimerHud(GameOptions options)
    {
        GameContext.Session = new GameSession2(options, true);
        GameContext.Session.ResetMatch(true);
        GameState.Session.Mode = GameMode.FreeBuild;
        GameContext.Session.ResetSessionFlags();

        PlayerCharacter player = GameContext.Session.GetLocalPlayer();
        player.FireRate = GameState2.ClassDefinitions[(int)player.CurrentClass.Gear];
        player.ReloadRate = GameState2.TradeDefinitions[(int)player.CurrentClass.PlayerClass];
        player.CreateAbilities();
    }

    internal override void LoadContent()
    {
        GameContext.Session.LoadContent();
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, false);
        GameContext.Session.UpdateMatch(gameTime, this);
    }

    internal override void HandleInput(InputSnapshot input)
    {
        if (input.WasStartOrEscapePressed(GetControllingPlayer()))
        {
            GetScreenManager().AddScreen(new MainMenuScreen3(), GetControllingPlayer());
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        GameContext.Session.RenderFrame(gameTime, GetScreenManager().GetSpriteBatch());
    }

    internal override void ResetFocus()
    {
        GameContext.Session.Disconnect("DEALLOCATING RESOURCES...");
        base.ResetFocus();
    }
}
