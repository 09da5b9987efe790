/*
 * Declares the save-device contract that GameSession.Server is used through (IsolatedStorageService,
 * SaveHost). IFileService checks whether the device is ready, saves, reads, deletes and finds a file
 * in a folder; NetworkService adds writing a file from a Stream.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public interface NetworkService : IFileService
{
    void WriteFile(System.IO.Stream stream, string folder, string fileName);
}
/// <summary>
/// Base contract of NetworkService, so any NetworkService implementer must provide these members as
/// well.
/// </summary>
public interface IFileService
{
    // Whether the device is ready.
    bool IsReady();
    // Saves a file synchronously: the callback writes its contents (WriteFile).
    void Save(string folder, string fileName, LoadCallback callback);
    void ReadFile(string folder, string fileName, LoadCallback callback);
    void DeleteFile(string folder, string fileName);
    bool FileExists(string folder, string fileName);
}
