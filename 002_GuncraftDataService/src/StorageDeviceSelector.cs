/*
 * Opens the storage device selector, passing the callback through with no state.
 */
using Microsoft.Xna.Framework;

public sealed class StorageDeviceSelector : SaveHost
{
    protected override void BeginStorageSelector(System.AsyncCallback callback)
    {
        Microsoft.Xna.Framework.Storage.StorageDevice.BeginShowSelector(callback, null);
    }


}
