/*
 * Keeps an in-memory dictionary of assets keyed by uint id, filled by scanning a directory and by
 * a binary index file kept in that same directory. LoadFromDirectory reads the index and reuses
 * each entry whose file still exists and is not newer than the recorded time. It fully loads the
 * remaining matching files and rewrites the index when anything differed. Results are merged into
 * the dictionary without replacing ids it already holds. Each method that reads or changes the
 * dictionary locks on the instance, and each change rebuilds the Keys snapshot array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters;

#region Asset handler
// Manages a collection of assets
// Assets can be Textures, Models, etc.
internal sealed class FileIndexCache<T> where T : AssetBase, new()
{
    #region fields

    /// <summary>
    /// Snapshot of the ids, replaced by a new array after every change rather than edited in place;
    /// it is null until the first change, and Ids/MapIds hand it out without taking the lock.
    /// </summary>
    internal uint[] Keys;
    // The store for all loaded assets
    readonly Dictionary<uint, T> assets = new Dictionary<uint, T>();

    #endregion

    // Load all Asset of given pattern in the specified directory
    internal void LoadFromDirectory(string directory, string pattern, bool loadAssets)
    {
        lock (this)
        {
            // Collects this scan's results separately, so they can be merged at the end without
            // overwriting entries already held.
            Dictionary<uint, T> newAssets = new Dictionary<uint, T>();

            // Create dir if it doesn't exist
            Directory.CreateDirectory(directory);

            // Cache file path
            string cachePath = Path.Combine(directory, ResourceStrings.ResolveString(474067032));

            // Load list of all Assets in dir
            List<string> AllFiles = new List<string>(Directory.EnumerateFiles(directory, pattern));

            // Set to false when an index entry names a missing file, the index is truncated, a new
            // asset is added, or a file fails to load.
            bool cacheIsUpToDate = true;
            FileStream fs = null;
            try
            {
                // Checks if the directory is writable
                string gibberish = Guid.NewGuid().ToString();
                string gibberishPath = Path.Combine(directory, gibberish);
                bool canWrite = true;
                try
                {
                    // Probes writability by creating a file with a random GUID name; any failure
                    // to open it means the index will not be rewritten.
                    fs = File.Open(gibberishPath, FileMode.Create, FileAccess.Write, FileShare.Read);
                }
                catch
                {
                    canWrite = false;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                        // The probe file exists only if Open succeeded, so it is deleted right
                        // after being closed.
                        File.Delete(gibberishPath);
                    }
                }

                // Check if cache is still valid
                if (File.Exists(cachePath))
                {
                    // Open cache
                    fs = File.Open(cachePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                    BinaryReader br = new BinaryReader(fs);

                    try
                    {
                        // Index layout is an int32 format version (read and ignored here), an
                        // entry count, then per entry: id, name, file name, and modification
                        // ticks, matching SaveCache.
                        br.ReadInt32();

                        uint collectionCount = br.ReadUInt32();
                        for (int i = 0; i < collectionCount; i++)
                        {
                            // Read entry
                            uint id = br.ReadUInt32();
                            string assetName = br.ReadString();
                            string assetPath = br.ReadString();
                            DateTime creationTime = new DateTime(br.ReadInt64());

                            // Construct path
                            string path = Path.Combine(directory, assetPath);

                            // Determine if asset exist
                            if (AllFiles.Contains(path))
                            {
                                // Determine if asset has been modified since last time
                                FileInfo fi = new FileInfo(path);
                                // An entry is reused if the file was not written after the
                                // recorded time; when the directory is read-only or loadAssets is
                                // false it is reused regardless, since no reload or re-index could
                                // follow. Example: recorded 10:00, file written 10:05, writable,
                                // loadAssets true → not reused, stays in AllFiles and is reloaded
                                // below.
                                if (fi.LastWriteTime <= creationTime || !canWrite || !loadAssets)
                                {
                                    // Asset is up to date, load it
                                    AllFiles.Remove(path);
                                    // Built from index metadata only; Load is not called for
                                    // reused entries.
                                    T asset = new T();
                                    asset.FilePath = path;
                                    asset.Id = id;
                                    asset.name = assetName;
                                    asset.Modified = creationTime;

                                    newAssets.Add(id, asset);
                                }
                            }
                            else
                            {
                                // A vanished file marks the index for rewrite so the stale entry
                                // is dropped.
                                cacheIsUpToDate = false;
                            }
                        }

                        // Close cache file
                        br.Close();
                        fs.Close();
                    }
                    catch (EndOfStreamException)
                    {
                        // A truncated index keeps the entries read before the cut; the stream
                        // itself is closed by the outer finally.
                        br.Close();
                        cacheIsUpToDate = false;
                    }
                }

                // Load remaining assets
                if (loadAssets)
                {
                    // Only files not consumed by a reused index entry reach this loop.
                    foreach (string file in AllFiles)
                    {
                        try
                        {
                            // Create asset
                            FileInfo fi = new FileInfo(file);
                            T asset = new T();
                            asset.FilePath = file;
                            asset.Modified = fi.LastWriteTime;

                            // Load asset
                            asset.Load();
                            // The id comes from generateID after Load; if that id is already in
                            // newAssets, the freshly loaded asset is discarded.
                            asset.generateID();

                            if (!newAssets.ContainsKey(asset.Id))
                            {
                                newAssets.Add(asset.Id, asset);
                                cacheIsUpToDate = false;
                            }
                        }
                        catch (Exception e)
                        {
                            // Only IO, invalid-data and zlib errors are logged and skipped; any
                            // other exception leaves LoadFromDirectory, with the lock released and
                            // the index stream closed by the finally blocks.
                            if (e is IOException || e is InvalidDataException || e is Ionic.Zlib.ZlibException)
                            {
                                // Failed to load asset, it is probably broken
                                GameState2.Log.Write(e);
                                cacheIsUpToDate = false;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                // Write cache if necessary
                if (!cacheIsUpToDate)
                {
                    // The index is rewritten only when the directory is writable and assets were
                    // actually loaded.
                    if (canWrite)
                    {
                        if (loadAssets)
                        {
                            SaveCache(newAssets, cachePath);
                        }
                    }
                }
            }
            finally
            {
                // Also runs on exceptions; closing a stream already closed above has no further
                // effect.
                if (fs != null)
                {
                    // Close file
                    fs.Close();
                }
            }

            // Add new Assets to existing Assets if they don't already exist
            foreach (KeyValuePair<uint, T> item in newAssets)
            {
                // Existing entries win, so rescanning never replaces objects callers may already
                // hold.
                if (!assets.ContainsKey(item.Key))
                {
                    assets.Add(item.Key, item.Value);
                }
            }

            // Get all IDs again
            Keys = new uint[assets.Keys.Count];
            assets.Keys.CopyTo(Keys, 0);
        }
    }

    // Saves cache to file
    // This function assumes that its legal to write to file
    private static void SaveCache(Dictionary<uint, T> _assets, string path)
    {
        try
        {
            using (FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                BinaryWriter bw = new BinaryWriter(fs);

                // The count is written as an int and read back as a uint; both are four bytes, so
                // any non-negative count round-trips.
                int FormatVersion = 1;
                bw.Write(FormatVersion);
                bw.Write(_assets.Count);
                foreach (T item in _assets.Values)
                {
                    bw.Write(item.Id);
                    bw.Write(item.name);
                    // Only the file name is stored, so entries resolve relative to whatever
                    // directory is loaded.
                    bw.Write(Path.GetFileName(item.FilePath));
                    bw.Write(item.Modified.Ticks);
                }

                // Close file
                bw.Close();
                fs.Close();
            }
        }
        catch (UnauthorizedAccessException)
        {
            // Can't access... end of discussion
        }
    }

    // Loads an asset
    internal void AddFile(string assetPath)
    {
        lock (this)
        {
            T asset = new T();
            asset.FilePath = assetPath;
            // Load runs before the duplicate check, so the file is read even when its id is
            // already known; the id is taken as set after Load, without generateID.
            asset.Load();

            if (assets.ContainsKey(asset.Id))
            {
                return;
            }

            // Initialize runs only for assets actually added here, not for those loaded by
            // LoadFromDirectory.
            asset.Initialize();
            assets.Add(asset.Id, asset);
            Keys = new uint[assets.Keys.Count];
            assets.Keys.CopyTo(Keys, 0);
        }
    }

    // Adds an asset
    internal void Put(uint id, T asset)
    {
        lock (this)
        {
            // Unlike LoadFromDirectory and AddFile, Put overwrites an existing entry with the same
            // id.
            if (assets.ContainsKey(id))
            {
                assets[id] = asset;
            }
            else
            {
                assets.Add(id, asset);
            }
            Keys = new uint[assets.Keys.Count];
            assets.Keys.CopyTo(Keys, 0);
        }
    }

    // Returns such an asset if it exist, otherwise null
    internal T Find(uint id)
    {
        lock (this)
        {
            if (assets.ContainsKey(id))
            {
                return assets[id];
            }
            // T is a reference type through the AssetBase constraint, so a missing id yields null.
            return null;
        }

    }

    // Clear all assets
    internal void Clear()
    {
        lock (this)
        {
            assets.Clear();
            // Leaves Keys as an empty array, not null.
            Keys = new uint[assets.Keys.Count];
            assets.Keys.CopyTo(Keys, 0);
        }
    }

    // Get all id's loaded
    internal uint[] GetKeys()
    {
        lock (this)
        {
            // Returns a fresh copy under the lock, so callers may change it freely, unlike the
            // shared Keys array.
            uint[] array = new uint[assets.Count];
            assets.Keys.CopyTo(array, 0);

            return array;
        }
    }

    // Get all assets
    internal T[] GetValues()
    {
        lock (this)
        {
            T[] array = new T[assets.Count];
            // Copies references only; the asset objects remain shared with the cache.
            assets.Values.CopyTo(array, 0);
            return array;
        }
    }

    // Remove an asset
    internal void Remove(uint id)
    {
        lock (this)
        {
            // Removing an unknown id is a no-op but still rebuilds Keys.
            assets.Remove(id);
            Keys = new uint[assets.Keys.Count];
            assets.Keys.CopyTo(Keys, 0);
        }
    }

    // The names callers use for the members above.
    internal uint[] Ids { get { return Keys; } }
    /// <summary>
    /// Returns the shared Keys array itself, which is null if nothing has changed the cache yet.
    /// </summary>
    internal uint[] MapIds { get { return Keys; } }
    internal int Count() { return GetCount(); }
    internal T Get(uint id) { return Find(id); }
    internal T GetById(uint id) { return Find(id); }
    internal T GetByNumber(uint id) { return Find(id); }
    internal T GetMap(uint id) { return Find(id); }
    internal T FindMap(uint id) { return Find(id); }
    internal T GetPackage(uint id) { return Find(id); }
    internal T GetStructure(uint id) { return Find(id); }
    internal uint[] GetIds() { return GetKeys(); }
    internal T[] GetAll() { return GetValues(); }
    internal T[] GetMaps() { return GetValues(); }
    internal void Register(string assetPath) { AddFile(assetPath); }
    internal void Add(uint id, T asset) { Put(id, asset); }

    // Count no. of assets loaded
    internal int GetCount()
    {
        lock (this)
        {
            return assets.Count;
        }
    }
}
#endregion
