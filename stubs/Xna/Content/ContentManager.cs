// Part of the stand-in for the XNA Framework 4: a content manager that hands out blank placeholders of the asked type.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager : IDisposable
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager() { }
        public ContentManager(IServiceProvider serviceProvider) { ServiceProvider = serviceProvider; }
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory) : this(serviceProvider) { RootDirectory = rootDirectory; }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        // Same asset name, same object, as in XNA; the object is a blank of the asked type.
        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (!loaded.TryGetValue(assetName, out asset))
            {
                asset = Placeholder(typeof(T), assetName);
                loaded[assetName] = asset;
            }
            if (!(asset is T))
                throw new ContentLoadException("Asset " + assetName + " was loaded as " + asset.GetType().Name + ", not " + typeof(T).Name);
            return (T)asset;
        }

        object Placeholder(Type type, string assetName)
        {
            GraphicsDevice device = Device;
            object asset;
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                // A white power-of-two square: the game builds mip levels of its textures by halving them.
                Texture2D texture = new Texture2D(device, 128, 128);
                Color[] white = new Color[128 * 128];
                for (int i = 0; i < white.Length; i++) white[i] = Color.White;
                texture.SetData(white);
                asset = texture;
            }
            else if (type == typeof(SpriteFont)) asset = new SpriteFont(16);
            else if (type == typeof(Model)) asset = new Model();
            else if (type == typeof(Effect)) asset = new Effect(device);
            else if (type == typeof(BasicEffect)) asset = new BasicEffect(device);
            else if (type == typeof(SoundEffect)) asset = new SoundEffect();
            else if (type == typeof(Song)) asset = new Song();
            else throw new ContentLoadException("No placeholder for asset " + assetName + " of type " + type.Name);
            GraphicsResource resource = asset as GraphicsResource;
            if (resource != null) resource.Name = assetName;
            SoundEffect sound = asset as SoundEffect;
            if (sound != null) sound.Name = assetName;
            Song song = asset as Song;
            if (song != null) song.Name = assetName;
            return asset;
        }

        GraphicsDevice Device
        {
            get
            {
                GraphicsDeviceManager manager = ServiceProvider == null ? null
                    : ServiceProvider.GetService(typeof(GraphicsDeviceManager)) as GraphicsDeviceManager;
                return manager == null ? null : manager.GraphicsDevice;
            }
        }

        public virtual void Unload()
        {
            foreach (object asset in loaded.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            loaded.Clear();
        }

        public void Dispose() { Unload(); }
    }
}
