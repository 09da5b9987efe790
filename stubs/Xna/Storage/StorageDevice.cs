// Part of the stand-in for the XNA Framework 4: one storage device, the user's documents folder (SavedGames).
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice() { }

        // <Documents>/SavedGames/<game title>
        internal static string TitleFolder
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(entry, typeof(AssemblyTitleAttribute));
                string name = title != null && title.Title.Length > 0 ? title.Title : entry.GetName().Name;
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SavedGames"), name);
            }
        }

        public bool IsConnected { get { return true; } }

        // There is no selector to show: the one device is picked at once and the callback runs.
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Completed.Run(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result) { return (StorageDevice)((Completed)result).Value; }

        // The container is the folder <title folder>/<displayName>/AllPlayers, made on open.
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string path = Path.Combine(Path.Combine(TitleFolder, displayName), "AllPlayers");
            Directory.CreateDirectory(path);
            return Completed.Run(new StorageContainer(this, displayName, path), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result) { return (StorageContainer)((Completed)result).Value; }

        sealed class Completed : IAsyncResult
        {
            readonly ManualResetEvent done = new ManualResetEvent(true);

            Completed(object value, object state)
            {
                Value = value;
                AsyncState = state;
            }

            internal static IAsyncResult Run(object value, AsyncCallback callback, object state)
            {
                Completed result = new Completed(value, state);
                if (callback != null) callback(result);
                return result;
            }

            internal object Value { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return done; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string path;

        internal StorageContainer(StorageDevice device, string displayName, string path)
        {
            StorageDevice = device;
            DisplayName = displayName;
            this.path = path;
        }

        public StorageDevice StorageDevice { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsDisposed { get; private set; }

        public bool FileExists(string file) { return File.Exists(Path.Combine(path, file)); }
        public Stream OpenFile(string file, FileMode fileMode) { return File.Open(Path.Combine(path, file), fileMode); }
        public Stream CreateFile(string file) { return File.Create(Path.Combine(path, file)); }
        public void DeleteFile(string file) { File.Delete(Path.Combine(path, file)); }
        public void Dispose() { IsDisposed = true; }
    }
}
