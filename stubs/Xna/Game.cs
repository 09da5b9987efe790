// Part of the stand-in for the XNA Framework 4: the game loop, its window and its components.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider) { services.Add(type, provider); }
        public object GetService(Type type)
        {
            object provider;
            return services.TryGetValue(type, out provider) ? provider : null;
        }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        internal event Action<IGameComponent> ComponentAdded;

        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (ComponentAdded != null) ComponentAdded(item);
        }
    }

    // The game's window: a Windows Forms form whose Handle the code turns back into the Form.
    public class GameWindow
    {
        internal readonly Form Form;

        internal GameWindow()
        {
            Form = new Form();
            Form.ClientSize = new System.Drawing.Size(800, 480);
            Form.BackColor = System.Drawing.Color.Black;
            Form.StartPosition = FormStartPosition.CenterScreen;
            Form.FormBorderStyle = FormBorderStyle.FixedSingle;
            Form.MaximizeBox = false;
        }

        public IntPtr Handle { get { return Form.Handle; } }
    }

    public class Game : IDisposable
    {
        readonly GameWindow window = new GameWindow();
        readonly GameComponentCollection components = new GameComponentCollection();
        readonly GameServiceContainer services = new GameServiceContainer();
        readonly List<IGameComponent> notYetInitialized = new List<IGameComponent>();
        readonly Stopwatch clock = new Stopwatch();
        internal GraphicsDeviceManager graphicsManager;
        TimeSpan lastTime, accumulated, totalTime;
        volatile bool exitRequested;
        bool inRun, isActive = true, disposed;

        public Game()
        {
            Content = new ContentManager(services);
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            Keyboard.Attach(window.Form);
            Mouse.Attach(window.Form);
            window.Form.Activated += (s, e) => { isActive = true; OnActivated(this, EventArgs.Empty); };
            window.Form.Deactivate += (s, e) => { isActive = false; OnDeactivated(this, EventArgs.Empty); };
            window.Form.FormClosed += (s, e) => exitRequested = true;
            components.ComponentAdded += c => { if (inRun) c.Initialize(); else notYetInitialized.Add(c); };
        }

        public GameWindow Window { get { return window; } }
        public ContentManager Content { get; set; }
        public GameComponentCollection Components { get { return components; } }
        public GameServiceContainer Services { get { return services; } }
        public GraphicsDevice GraphicsDevice { get { return graphicsManager == null ? null : graphicsManager.GraphicsDevice; } }
        public bool IsActive { get { return isActive; } }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }

        public bool IsMouseVisible { get; set; }

        // Shows the window, initialises, then runs Update and Draw until Exit is called or the window closes.
        public void Run()
        {
            Form form = window.Form;
            if (graphicsManager != null) graphicsManager.CreateDevice();
            form.Show();
            Initialize();
            inRun = true;
            BeginRun();
            clock.Start();
            lastTime = clock.Elapsed;
            Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));
            while (!exitRequested)
            {
                Application.DoEvents();
                if (exitRequested) break;
                Tick();
            }
            OnExiting(this, EventArgs.Empty);
            if (!form.IsDisposed) form.Close();
            EndRun();
        }

        void Tick()
        {
            TimeSpan now = clock.Elapsed;
            TimeSpan elapsed = now - lastTime;
            lastTime = now;
            GameTime time;
            if (IsFixedTimeStep)
            {
                accumulated += elapsed;
                if (accumulated < TargetElapsedTime)
                {
                    int wait = (int)(TargetElapsedTime - accumulated).TotalMilliseconds;
                    if (wait > 0) Thread.Sleep(wait);
                    return;
                }
                if (accumulated > TimeSpan.FromMilliseconds(500)) accumulated = TimeSpan.FromMilliseconds(500);
                time = null;
                while (accumulated >= TargetElapsedTime && !exitRequested)
                {
                    accumulated -= TargetElapsedTime;
                    totalTime += TargetElapsedTime;
                    time = new GameTime(totalTime, TargetElapsedTime);
                    Update(time);
                }
                if (time == null) return;
            }
            else
            {
                totalTime += elapsed;
                time = new GameTime(totalTime, elapsed);
                Update(time);
            }
            if (!exitRequested && BeginDraw())
            {
                Draw(time);
                EndDraw();
            }
        }

        public void Exit() { exitRequested = true; }

        public void ResetElapsedTime()
        {
            lastTime = clock.Elapsed;
            accumulated = TimeSpan.Zero;
        }

        protected virtual void Initialize()
        {
            while (notYetInitialized.Count != 0)
            {
                IGameComponent component = notYetInitialized[0];
                notYetInitialized.RemoveAt(0);
                component.Initialize();
            }
            if (GraphicsDevice != null) LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(components))
            {
                GameComponent updateable = component as GameComponent;
                if (updateable != null && updateable.Enabled) updateable.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(components))
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible) drawable.Draw(gameTime);
            }
        }

        protected virtual bool BeginDraw() { return GraphicsDevice != null; }
        protected virtual void EndDraw() { GraphicsDevice.Present(); }
        protected virtual void BeginRun() { }
        protected virtual void EndRun() { }
        protected virtual void OnActivated(object sender, EventArgs args) { }
        protected virtual void OnDeactivated(object sender, EventArgs args) { }

        protected virtual void OnExiting(object sender, EventArgs args) { }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            UnloadContent();
            foreach (IGameComponent component in components)
            {
                IDisposable d = component as IDisposable;
                if (d != null) d.Dispose();
            }
            if (!window.Form.IsDisposed) window.Form.Dispose();
        }
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
            Enabled = true;
        }

        public Game Game { get; private set; }
        public bool Enabled { get; set; }

        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        bool contentLoaded;

        public DrawableGameComponent(Game game) : base(game) { Visible = true; }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public bool Visible { get; set; }

        public override void Initialize()
        {
            if (!contentLoaded && GraphicsDevice != null)
            {
                contentLoaded = true;
                LoadContent();
            }
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        public virtual void Draw(GameTime gameTime) { }

        protected override void Dispose(bool disposing)
        {
            if (contentLoaded) UnloadContent();
            contentLoaded = false;
        }
    }

    // Sizes the game window's client area and holds the device that draws nothing.
    public class GraphicsDeviceManager : IDisposable
    {
        readonly Game game;
        GraphicsDevice device;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.graphicsManager = this;
            game.Services.AddService(typeof(GraphicsDeviceManager), this);
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 480;
            game.Window.Form.ClientSizeChanged += (s, e) => FollowClientSize();
        }

        public GraphicsDevice GraphicsDevice { get { return device; } }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        internal void CreateDevice()
        {
            if (device != null) return;
            device = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, new PresentationParameters());
            ApplyChanges();
        }

        public void ApplyChanges()
        {
            if (device == null) return;
            Form form = game.Window.Form;
            if (form.WindowState == FormWindowState.Normal)
                form.ClientSize = new System.Drawing.Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
            device.Resize(PreferredBackBufferWidth, PreferredBackBufferHeight, IsFullScreen);
        }

        // The back buffer follows the window's client area, as when the user resizes it.
        void FollowClientSize()
        {
            System.Drawing.Size size = game.Window.Form.ClientSize;
            if (device != null && size.Width > 0 && size.Height > 0)
                device.Resize(size.Width, size.Height, IsFullScreen);
        }

        public void Dispose()
        {
            if (device != null) device.Dispose();
        }
    }

    public static class TitleContainer
    {
        // Opens a file of the title, relative to the program's directory.
        public static System.IO.Stream OpenStream(string name)
        {
            return System.IO.File.OpenRead(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
        }
    }
}
