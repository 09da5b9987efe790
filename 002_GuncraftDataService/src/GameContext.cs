/*
 * Holds process-wide static references to the game object, its graphics device manager and three
 * shared services, and reaches the device, content, services and viewport through them. Install
 * has to run before any getter that goes through the game or the graphics manager, because those
 * getters dereference the stored objects without checks. ShowMouse saves the current mouse
 * visibility in one shared flag, and RestoreMouse puts it back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;

internal sealed class GameContext
{
    internal static GameSession2 Session;
    internal static MusicPlayer Network;
    internal static ChatConsole SoundPlayer;
    private static MainGame game;
    private static GraphicsDeviceManager graphics;
    private static bool mouseWasVisible = true;
    internal static long LastTick = -1L;

    internal static MainGame GetGame()
    {
        return game;
    }

    private static void SetGame(MainGame value)
    {
        game = value;
    }

    internal static GraphicsDeviceManager GetGraphics()
    {
        return graphics;
    }

    private static void SetGraphics(GraphicsDeviceManager value)
    {
        graphics = value;
    }

    internal static GraphicsDevice GetDevice()
    {
        return GetGraphics().GraphicsDevice;
    }

    internal static ContentManager GetContent()
    {
        return GetGame().Content;
    }

    internal static GameServiceContainer GetServices()
    {
        return GetGame().Services;
    }

    internal static Viewport GetViewport()
    {
        return GetGraphics().GraphicsDevice.Viewport;
    }

    internal static void SetViewport(Viewport viewport)
    {
        GetGraphics().GraphicsDevice.Viewport = viewport;
    }

    internal static void Install(MainGame mainGame, GraphicsDeviceManager deviceManager)
    {
        SetGame(mainGame);
        SetGraphics(deviceManager);
    }

    internal static void ShowMouse()
    {
        if (GetGame() != null)
        {
            // Saving the current state lets RestoreMouse undo this call, but a second ShowMouse
            // before restoring overwrites the saved value with true.
            mouseWasVisible = GetGame().IsMouseVisible;
            GetGame().IsMouseVisible = true;
        }
    }

    internal static void HideMouse()
    {
        GetGame().IsMouseVisible = false;
    }

    internal static void RestoreMouse()
    {
        GetGame().IsMouseVisible = mouseWasVisible;
    }

    internal static void PlaySound(string message, byte kind, GameTime gameTime)
    {
        // Messages are dropped without notice while SoundPlayer is unset.
        if (SoundPlayer != null)
        {
            SoundPlayer.AddMessage(message, kind, gameTime);
        }
    }

    internal static bool OpenUrl(string url)
    {
        try
        {
            Process.Start(url);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    internal static string WithSuffix(string text)
    {
        return text + ResourceStrings.ResolveString(474071535);
    }
}
