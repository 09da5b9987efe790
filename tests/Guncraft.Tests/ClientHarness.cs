using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

// One client per test run, as the program runs it: new MainGame() and Game.Run() on an STA thread of its own.
// Tests hand work to the game's own loop (a component's Update) and wait for what the screens show.
public sealed class ClientHarness : IDisposable
{
    internal readonly MainGame Game;
    readonly Thread thread;
    readonly Pump pump;
    Exception died;

    public ClientHarness()
    {
        // Every run starts as a first start: no saved data left by an earlier run (the storage stand-in's folder).
        string saved = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SavedGames", "Microsoft.Xna.Framework");
        if (System.IO.Directory.Exists(saved)) System.IO.Directory.Delete(saved, true);
        Exception failure = null;
        MainGame game = null;
        var ready = new ManualResetEventSlim();
        thread = new Thread(() =>
        {
            try
            {
                game = new MainGame();
                game.Components.Add(new Pump(game));
                ready.Set();
                game.Run();
            }
            catch (Exception e) { failure = died = e; ready.Set(); }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        Assert.True(ready.Wait(TimeSpan.FromSeconds(120)), "the game was not constructed (a modal message box?)");
        if (failure != null) throw failure;
        Game = game;
        foreach (IGameComponent c in game.Components) if (c is Pump p) pump = p;
        WaitFor(() => GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Length > 0, 60);
    }

    // Runs the action inside the game loop and returns its result.
    internal T Do<T>(Func<T> action)
    {
        if (Thread.CurrentThread == thread) return action();
        T result = default(T);
        Exception failure = null;
        var done = new ManualResetEventSlim();
        pump.Post(() => { try { result = action(); } catch (Exception e) { failure = e; } done.Set(); });
        if (!done.Wait(TimeSpan.FromSeconds(60)))
            throw new Exception("the game loop did not run the action", died);
        if (failure != null) throw new Exception("in the game loop: " + failure.Message, failure);
        return result;
    }

    internal void Do(Action action) { Do(() => { action(); return 0; }); }

    // Waits until the condition, checked inside the game loop, holds.
    internal void WaitFor(Func<bool> condition, int seconds = 20)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!Do(condition))
        {
            Assert.True(DateTime.UtcNow < end, "timed out waiting in the game loop");
            Thread.Sleep(50);
        }
    }

    internal T Top<T>() where T : class
    {
        return Do(() =>
        {
            Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
            return screens.Length == 0 ? null : screens[screens.Length - 1] as T;
        });
    }

    // Leaves the background screen alone and puts the given screen on top of it, as a menu does when it opens another.
    internal T Show<T>(Func<T> create) where T : Screen
    {
        return Do(() =>
        {
            ScreenManager manager = GameContext.GetGame().GetScreenManager();
            foreach (Screen screen in manager.GetScreensSnapshot())
                if (!(screen is DebugOverlay)) manager.RemoveScreen(screen);
            T shown = create();
            manager.AddScreen(shown, PlayerIndex.One);
            return shown;
        });
    }

    public void Dispose()
    {
        pump.Post(() => Game.Exit());
        thread.Join(TimeSpan.FromSeconds(20));
    }

    sealed class Pump : GameComponent
    {
        readonly System.Collections.Concurrent.ConcurrentQueue<Action> work = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        internal Pump(Game game) : base(game) { }
        internal void Post(Action action) { work.Enqueue(action); }
        public override void Update(GameTime gameTime)
        {
            Action action;
            while (work.TryDequeue(out action)) action();
        }
    }
}

[CollectionDefinition("client")]
public sealed class ClientCollection : ICollectionFixture<ClientHarness> { }
