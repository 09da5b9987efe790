using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

/// <summary>
/// Save device on an XNA StorageDevice. Prompt runs the device selector that the subclass starts
/// (BeginStorageSelector) and raises Selected, or Cancelled when no device was chosen; each file
/// operation then opens its folder as a StorageContainer of that device. The game holds it as a
/// component while the selector runs.
/// </summary>
public abstract class SaveHost : IGameComponent, NetworkService
{
    // Prompt texts in the current language (Localization.ReloadTexts), by their number.
    private static readonly string[] texts = new string[12];

    private StorageDevice device;

    private EventHandler<PlayerEventArgs> cancelled;

    private EventHandler<EventArgs> selected;

    public static void SetText01(string value) { texts[1] = value; }
    public static void SetText02(string value) { texts[2] = value; }
    public static void SetText04(string value) { texts[4] = value; }
    public static void SetText05(string value) { texts[5] = value; }
    public static void SetText06(string value) { texts[6] = value; }
    public static void SetText07(string value) { texts[7] = value; }
    public static void SetText08(string value) { texts[8] = value; }
    public static void SetText09(string value) { texts[9] = value; }
    public static void SetText11(string value) { texts[11] = value; }

    public void Initialize()
    {
    }

    public void AddCancelled(EventHandler<PlayerEventArgs> handler)
    {
        this.cancelled += handler;
    }

    public void AddSelected(EventHandler<EventArgs> handler)
    {
        this.selected += handler;
    }

    public void Prompt()
    {
        this.BeginStorageSelector(new AsyncCallback(this.OnSelectorClosed));
    }

    protected abstract void BeginStorageSelector(AsyncCallback callback);

    private void OnSelectorClosed(IAsyncResult result)
    {
        this.device = StorageDevice.EndShowSelector(result);
        if (this.device != null && this.device.IsConnected)
        {
            if (this.selected != null)
                this.selected(this, EventArgs.Empty);
        }
        else if (this.cancelled != null)
        {
            this.cancelled(this, new PlayerEventArgs());
        }
    }

    public bool IsReady()
    {
        return this.device != null && this.device.IsConnected;
    }

    public void Save(string folder, string fileName, LoadCallback callback)
    {
        using (StorageContainer container = this.OpenContainer(folder))
        {
            using (Stream stream = container.CreateFile(fileName))
            {
                callback(stream);
            }
        }
    }

    public void WriteFile(Stream source, string folder, string fileName)
    {
        this.Save(folder, fileName, delegate (Stream stream) { source.CopyTo(stream); });
    }

    public void ReadFile(string folder, string fileName, LoadCallback callback)
    {
        using (StorageContainer container = this.OpenContainer(folder))
        {
            using (Stream stream = container.OpenFile(fileName, FileMode.Open))
            {
                callback(stream);
            }
        }
    }

    public void DeleteFile(string folder, string fileName)
    {
        using (StorageContainer container = this.OpenContainer(folder))
        {
            if (container.FileExists(fileName))
            {
                container.DeleteFile(fileName);
            }
        }
    }

    public bool FileExists(string folder, string fileName)
    {
        using (StorageContainer container = this.OpenContainer(folder))
        {
            return container.FileExists(fileName);
        }
    }

    private StorageContainer OpenContainer(string folder)
    {
        IAsyncResult result = this.device.BeginOpenContainer(folder, null, null);
        result.AsyncWaitHandle.WaitOne();
        StorageContainer container = this.device.EndOpenContainer(result);
        result.AsyncWaitHandle.Close();
        return container;
    }
}
