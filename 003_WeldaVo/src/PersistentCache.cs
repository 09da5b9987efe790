/*
 * Keeps file-backed entries in memory, keyed by content hash. An index file in the same directory
 * stores each entry's hash, name, file name and write time, so listed files are not rehashed.
 * LoadFromDirectory merges index records, plus newly hashed files when refresh is set, into the
 * dictionary. AddFile hashes and fully loads one file. Every operation locks on the instance, and
 * those that change the dictionary rebuild the Keys array afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

sealed class PersistentCache<T> where T : FileEntry, new()
{
    /// <summary>
    /// Replaced with a new array after each change rather than edited in place, so a caller holding
    /// an older array keeps an intact but outdated list.
    /// </summary>
    internal uint[] Keys;
    readonly Dictionary<uint, T> entries = new Dictionary<uint, T>();

    public PersistentCache() { }

    internal void LoadFromDirectory(string directory, string searchPattern, bool
                                                refresh)
    {
        // Exit is called only if Enter actually took the lock, which matches what a lock statement
        // does.
        bool lockTaken = false;
        PersistentCache<T> lockObject = default;
        try
        {
            Monitor.Enter(lockObject = this, ref lockTaken);
            BinaryReader reader;

            var loaded = new Dictionary<uint, T>();

            T entry;

            var indexChanged = false;
            Directory.CreateDirectory(directory);
            // The index file's name comes from StringTable.
            var indexPath = Path.Combine(directory, StringTable.ckg(-916700211));
            var files = new List<string>(Directory.EnumerateFiles(directory, searchPattern));

            // Checks whether the directory is writable by creating and then deleting a uniquely
            // named file. If creation throws, canWrite is false, which stops the index from being
            // rewritten and stops newer files from replacing their index records.
            var canWrite = true;
            FileStream probe = null;
            var probePath = Path.Combine(directory, Guid.NewGuid().ToString());
            try
            {
                probe = File.Open(probePath, FileMode.Create, FileAccess.Write,
                                FileShare.Read);
            }
            catch
            {
                canWrite = false;
            }
            finally
            {
                if (probe != null)
                {
                    probe.Close();
                    probe.Dispose();
                    File.Delete(probePath);
                }
            }

            // Index layout: an int that is read and ignored, a uint record count, then per record
            // a uint hash, a name string, a file name string and write-time ticks.
            if (File.Exists(indexPath))
            {
                var indexStream = File.Open(indexPath, FileMode.Open, FileAccess.Read,
                                    FileShare.Read);
                try
                {
                    reader = new BinaryReader(indexStream);
                    reader.ReadInt32();
                    var count = reader.ReadUInt32();
                    for (var i = 0; i < count; i++)
                    {
                        var hash = reader.ReadUInt32();
                        var name = reader.ReadString();
                        var fileName = reader.ReadString();
                        var lastWriteTime = new DateTime(reader.ReadInt64());
                        var filePath = Path.Combine(directory, fileName);

                        // Compares full paths, so directory joined with the stored file name must
                        // match the path form that EnumerateFiles returned.
                        if (files.Contains(filePath))
                        {
                            var fileInfo = new FileInfo(filePath);

                            // A file changed since its record is dropped from the index set only
                            // when the directory is writable and refresh is on. It then stays in
                            // files and is hashed again below. In every other case the stored
                            // record is used as is.
                            if ( fileInfo.LastWriteTime > lastWriteTime && canWrite && refresh)
                            {
                                continue;
                            }
                            // Removing the path keeps the refresh pass from hashing a file already
                            // covered by the index.
                            files.Remove(filePath);
                            entry = new T();
                            entry.Path = filePath;
                            entry.Hash = hash;
                            entry.Name = name;
                            entry.LastWriteTime = lastWriteTime;
                            // A duplicate hash in the index makes Add throw ArgumentException,
                            // which none of the catches here handle.
                            loaded.Add(hash, entry);

                            continue;
                        }
                        // A record whose file is no longer in the directory is left out and marks
                        // the index for rewriting.
                        indexChanged = true;
                    }

                    reader.Close();
                    indexStream.Close();
                }
                catch (EndOfStreamException)
                {
                    indexChanged = true;
                }
                finally
                {
                    indexStream?.Dispose();
                }
            }

            // Hashes and header-reads each file the index did not cover. A file whose hash is
            // already loaded, such as a copy with identical contents, is skipped. IOException and
            // InvalidDataException skip only the failing file. Any other exception is rethrown.
            if (refresh)
            {
                using var enumerator = files.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var file = enumerator.Current;

                    try
                    {
                        var fileInfo = new FileInfo(file);

                        entry = new T();
                        entry.Path = file;

                        entry.LastWriteTime = fileInfo.LastWriteTime;
                        entry.ComputeHash();
                        entry.ReadHeader();

                        if (loaded.ContainsKey(entry.Hash))
                        {
                            continue;
                        }
                        loaded.Add(entry.Hash,
                                     entry);
                        indexChanged = true;
                    }
                    catch (Exception ex)
                    {
                        if (ex is IOException || ex is InvalidDataException)
                        {
                            indexChanged = true;
                            continue;
                        }

                        throw;
                    }
                }
            }

            // The index is rewritten only when it changed, the directory is writable and refresh
            // is on.
            if ( indexChanged)
            {
                if (canWrite)
                {
                    if (refresh)
                    {
                        SaveIndex(loaded, indexPath);
                    }
                }
            }
            // Entries already in the dictionary take precedence over newly loaded ones with the
            // same hash, so a repeat load does not replace them.
            using var loadedEnumerator = loaded.GetEnumerator();

            while (loadedEnumerator.MoveNext())
            {
                var pair = loadedEnumerator.Current;
                if (entries.ContainsKey(pair.Key))
                {
                    continue;
                }
                entries.Add(pair.Key, pair.Value);
            }
            Keys = new uint[entries.Keys.Count];
            entries.Keys.CopyTo(Keys, 0);
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
    }

    /// <summary>
    /// Writes the same layout that LoadFromDirectory reads, with 1 as the leading int. Only the
    /// file name is stored, so records are resolved against whichever directory the index sits in.
    /// UnauthorizedAccessException is swallowed and other exceptions propagate.
    /// </summary>
    static void SaveIndex(Dictionary<uint, T> index, string indexPath)
    {
        try
        {
            using var stream = File.Open(indexPath, FileMode.Create, FileAccess.Write, FileShare.Read);
            var writer = new BinaryWriter(stream);
            writer.Write(1);
            writer.Write(index.Count);
            foreach (var entry in index.Values)
            {
                writer.Write(entry.Hash);
                writer.Write(entry.Name);
                writer.Write(Path.GetFileName(entry.Path));
                writer.Write(entry.LastWriteTime.Ticks);
            }

            writer.Close();
            stream.Close();
        }
        catch (UnauthorizedAccessException)
        {
        }
    }

    /// <summary>
    /// Hashes the file first and calls Load only when that hash is new, so a file with the same
    /// contents as an existing entry is neither loaded nor added. If Load throws, nothing is added
    /// and the finally still releases the lock.
    /// </summary>
    internal void AddFile(string filePath)
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        try
        {
            Monitor.Enter(lockObject = this, lockTaken: ref lockTaken);
            var entry = new T();
            entry.Path = filePath;
            entry.ComputeHash();

            if (!entries.ContainsKey(entry.Hash))
            {
                entry.Load();
                entries.Add(entry.Hash,
                             entry);
                Keys = new uint[entries.Keys.Count];
                entries.Keys.CopyTo(Keys, 0);
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
    }
    /// <summary>
    /// Adds or replaces the value for the key, then rebuilds Keys.
    /// </summary>
    internal void Set(uint key, T value)
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        try
        {
            Monitor.Enter(lockObject = this, lockTaken: ref lockTaken);
            if (entries.ContainsKey(key))
            {
                entries[key] = value;
            }
            else
            {
                entries.Add(key, value);
            }
            Keys = new uint[entries.Keys.Count];
            entries.Keys.CopyTo(Keys, 0);
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
    }

    /// <summary>
    /// Returns null when the key is absent.
    /// </summary>
    internal T Get(uint key)
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        T result;
        try
        {
            Monitor.Enter(lockObject = this, lockTaken: ref lockTaken);
            if (entries.ContainsKey(key))
            {
                result = entries[key];
            }
            else
            {
                result = null;
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
        return result;
    }

    internal void Clear()
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        try
        {
            Monitor.Enter(lockObject = this, ref lockTaken);
            entries.Clear();
            Keys = new uint[entries.Keys.Count];
            entries.Keys.CopyTo(Keys, 0);
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
    }

    /// <summary>
    /// Returns a fresh copy on each call, taken under the lock, independent of the Keys field.
    /// </summary>
    internal uint[] GetKeys()
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        uint[] result;
        try
        {
            Monitor.Enter(lockObject = this, ref lockTaken);
            var keys = new uint[entries.Count];
            entries.Keys.CopyTo(keys, 0);
            result = keys;
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
        return result;
    }

    /// <summary>
    /// Like GetKeys, this returns a new array, so callers may iterate it while the cache changes.
    /// </summary>
    internal T[] GetValues()
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        T[] result;
        try
        {
            Monitor.Enter(lockObject = this, ref lockTaken);
            var values = new T[entries.Count];
            entries.Values.CopyTo(values, 0);
            result = values;
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
        return result;
    }

    /// <summary>
    /// Dictionary.Remove on a missing key does nothing, so removing an absent key only rebuilds
    /// Keys.
    /// </summary>
    internal void Remove(uint key)
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        try
        {
            Monitor.Enter(lockObject = this, ref lockTaken);
            entries.Remove(key);
            Keys = new uint[entries.Keys.Count];
            entries.Keys.CopyTo(Keys, 0);
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
    }

    internal int GetCount()
    {
        var lockTaken = false;
        PersistentCache<T> lockObject = default;
        int count;
        try
        {
            Monitor.Enter(lockObject = this, ref lockTaken);
            count = entries.Count;
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }
        return count;
    }
}
