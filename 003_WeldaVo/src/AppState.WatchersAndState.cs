/*
 * Handles logout, file watching, crash reporting, package install and saving of the name lists for
 * AppState. StartWatchers builds three watchers over the active, data and temp folders that send
 * change, delete and rename events to MarkChangesDetected, then rebuilds the archive lists and
 * runs the clean steps in turn. OnUnhandledException logs the user out, records modules and
 * exception details, then exports the logs. InstallPackage downloads a package zip only when
 * ModArchives has no entry for its id, extracts it and records the extracted file with one given
 * extension.
 */
using System;
using System.Reflection;
using Ionic.Zip;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
internal static partial class AppState {
    /// <summary>
    /// Writes one info line per module of the current process with its name, path, memory size and
    /// file and product versions. An exception during this loop is replaced by a single error
    /// entry, so the crash handler that calls this keeps running.
    /// </summary>
    private static void LogLoadedModules() {
        try {
            Process process = Process.GetCurrentProcess();
            foreach (ProcessModule module in process.Modules) {
                GameLogger logger = StorageFile;
                logger.LogInfo(module.ModuleName + StringTable.ckg(-916685660) + module.FileName + StringTable.ckg(-916685652) + module.ModuleMemorySize + StringTable.ckg(-916685632) + module.FileVersionInfo.FileVersion + StringTable.ckg(-916685611) + module.FileVersionInfo.ProductVersion + StringTable.ckg(-916685587));
            }
        } catch (Exception) {
            StorageFile.LogError(StringTable.ckg(-916685579));
        }
    }
    /// <summary>
    /// StopWorker runs before the session ends. LogUser is cleared in finally even when Logout
    /// throws, so a later call, such as from the crash handler, skips the service call. Errors are
    /// logged only when SharedClock exists.
    /// </summary>
    internal static void LogoutUser() {
        StatusUpdater.StopWorker();
        if (!string.IsNullOrEmpty(LogUser)) {
            using (UserAuthenticationClient client = new UserAuthenticationClient(StringTable.ckg(-916684977), GetServiceEndpoint())) {
                try {
                    client.Logout(LogUser);
                } catch (System.Exception ex) {
                    if (GameServer.SharedClock != null) {
                        GameServer.SharedClock.LogError(ex);
                    }
                } finally {
                    LogUser = string.Empty;
                }
            }
        }
    }
    internal static void StartWatchers() {
        // Watchers are built once, and later calls go straight to rebuilding the archive lists. An
        // ArgumentException or FileNotFoundException, as from a missing folder, resets all three
        // fields to null so the next call tries again; other exceptions propagate.
        if (ConfigWatcher == null) {
            try {
                ConfigWatcher = new FileSystemWatcher(GetActiveFolder(), StringTable.ckg(-916685304));
                LogWatcher = new FileSystemWatcher(GetDataFolder(), StringTable.ckg(-916685304));
                ProfileWatcher = new FileSystemWatcher(GetTempFolder(), StringTable.ckg(-916685304));
                ConfigWatcher.IncludeSubdirectories = LogWatcher.IncludeSubdirectories = ProfileWatcher.IncludeSubdirectories = true;
                ConfigWatcher.EnableRaisingEvents = LogWatcher.EnableRaisingEvents = ProfileWatcher.EnableRaisingEvents = true;
                // Renamed needs its own delegate type, but both delegates target
                // MarkChangesDetected, so a change, delete or rename in any of the three trees is
                // handled alike.
                FileSystemEventHandler changedHandler = new FileSystemEventHandler(MarkChangesDetected);
                RenamedEventHandler renamedHandler = new RenamedEventHandler(MarkChangesDetected);
                ConfigWatcher.Changed += changedHandler;
                ConfigWatcher.Deleted += changedHandler;
                ConfigWatcher.Renamed += renamedHandler;
                LogWatcher.Changed += changedHandler;
                LogWatcher.Deleted += changedHandler;
                LogWatcher.Renamed += renamedHandler;
                ProfileWatcher.Changed += changedHandler;
                ProfileWatcher.Deleted += changedHandler;
                ProfileWatcher.Renamed += renamedHandler;
            } catch (System.Exception ex) {
                if (ex is ArgumentException || ex is FileNotFoundException) {
                    ProfileWatcher = null;
                    LogWatcher = null;
                    ConfigWatcher = null;
                    StorageFile.LogInfo(ex);
                } else {
                    throw;
                }
            }
        }
        // The lists are cleared before the clean steps so they are rebuilt from scratch on every
        // call; folders are added in the order active, temp, data.
        archiveFolders.Clear();
        archiveFolders.Add(GetActiveFolder());
        archiveFolders.Add(GetTempFolder());
        archiveFolders.Add(GetDataFolder());
        TempArchives.Clear();
        DataArchives.Clear();
        string timings = string.Empty;
        // Reset then Start sets the count back to zero before each step, so each appended figure
        // is that step's own time: a 40 ms temp clean adds 40 whatever the earlier steps took.
        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Reset();
        stopwatch.Start();
        CleanTempArchives();
        timings = timings + StringTable.ckg(-916685286) + stopwatch.ElapsedMilliseconds + StringTable.ckg(-916685270);
        stopwatch.Reset();
        stopwatch.Start();
        CleanDataArchives();
        timings = timings + StringTable.ckg(-916685262) + stopwatch.ElapsedMilliseconds + StringTable.ckg(-916685270);
        stopwatch.Reset();
        stopwatch.Start();
        CleanModArchives();
        timings = timings + StringTable.ckg(-916685247) + stopwatch.ElapsedMilliseconds + StringTable.ckg(-916685270);
        stopwatch.Reset();
        stopwatch.Start();
        Noop();
        timings = timings + StringTable.ckg(-916685221) + stopwatch.ElapsedMilliseconds + StringTable.ckg(-916685270);
        stopwatch.Reset();
        stopwatch.Start();
    }
    /// <summary>
    /// Logout and the module dump come before the fatal entries, and the exports come last so that
    /// every entry written here ends up in the exported files.
    /// </summary>
    internal static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
        ReportStatus(StringTable.ckg(-916685133));
        LogoutUser();
        LogLoadedModules();
        StorageFile.LogFatal(e.ExceptionObject);
        // An SEHException adds its inner exception and native error code; a
        // BadImageFormatException adds the failing file name and its fusion log.
        SEHException sehException = e.ExceptionObject as SEHException;
        if (sehException != null) {
            StorageFile.LogFatal(sehException.InnerException);
            StorageFile.LogFatal(StringTable.ckg(-916685112) + sehException.ErrorCode);
        }
        BadImageFormatException imageException = e.ExceptionObject as BadImageFormatException;
        if (imageException != null) {
            StorageFile.LogFatal(StringTable.ckg(-916685089) + imageException.FileName);
            StorageFile.LogFatal(StringTable.ckg(-916685067) + imageException.FusionLog);
        }
        object exceptionObject = e.ExceptionObject;
        // A non-public instance property is looked up by reflection on whatever exception type
        // arrived, and its value is logged as a formatted int only when the property exists.
        PropertyInfo property = exceptionObject.GetType().GetProperty(StringTable.ckg(-916700912), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        if (property != null) {
            StorageFile.LogFatal(StringTable.ckg(-916700894) + ((int)property.GetValue(exceptionObject, null)).ToString(StringTable.ckg(-916700877)));
        }
        StorageFile.LogFatal(StringTable.ckg(-916700869));
        StorageFile.ExportToFile();
        if (GameServer.SharedClock != null) {
            GameServer.SharedClock.ExportToFile();
        }
    }
    /// <summary>
    /// Returns false only when the download throws a WebException; it returns true both when the
    /// package is already present and after extraction. Errors while reading the zip propagate.
    /// </summary>
    internal static bool InstallPackage(uint packageId) {
        if (ModArchives.Get(packageId) == null) {
            StorageFile.LogInfo(StringTable.ckg(-916700371) + packageId);
            // The zip is saved under a subfolder of the temp folder, named from the package id
            // plus an extension.
            string archivePath = Path.Combine(GetTempFolder(), Path.Combine(StringTable.ckg(-916685158), packageId.ToString() + StringTable.ckg(-916700347)));
            using (WebClient webClient = new WebClient()) {
                try {
                    webClient.DownloadFile(GetServiceHost() + StringTable.ckg(-916700336) + packageId.ToString() + StringTable.ckg(-916700347), archivePath);
                }  catch (WebException) {
                    return false;
                }
            }
            // A single trailing separator is forced so the prefix test cannot match a sibling
            // folder: with target C:\a\pkg\, a path C:\a\pkg2\x fails the test.
            string targetFolder = Path.GetFullPath(Path.GetDirectoryName(archivePath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (Ionic.Zip.ZipFile archive = Ionic.Zip.ZipFile.Read(archivePath)) {
                foreach (ZipEntry entry in archive) {
                    // Entries whose resolved path leaves the target folder, for example through
                    // "..", are skipped rather than extracted.
                    if (!Path.GetFullPath(Path.Combine(targetFolder, entry.FileName)).StartsWith(targetFolder, StringComparison.OrdinalIgnoreCase)) {
                        continue;
                    }
                    entry.Extract(Path.GetDirectoryName(archivePath), Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    // Every matching entry overwrites the ModArchives entry, so if several match,
                    // the last in archive order is kept.
                    if (Path.GetExtension(entry.FileName) == StringTable.ckg(-916700310)) {
                        ModArchives.Set(packageId, new MapFile {
                            Path = Path.Combine(Path.GetDirectoryName(archivePath), entry.FileName)
                        });
                    }
                }
            }
            // Only the extracted files remain after this.
            File.Delete(archivePath);
        } else {
            StorageFile.LogInfo(StringTable.ckg(-916700297) + packageId);
        }
        return true;
    }
    // How FilterProfanity treats a listed word: Whitelist passes the text unchanged, Enforce refuses it.
    internal enum FilterMode {
        Whitelist,
        Enforce
    }
    // The persistent state is the ban and admin lists: LoadNameLists reads them and each change writes them,
    // SaveState writes them once more at close, exit or crash.
    internal static void LoadState() {
    }
    /// <summary>
    /// Writes each list one name per line into the data folder. If that folder is missing, the
    /// first write throws and neither file is written, with no log entry.
    /// </summary>
    internal static void SaveState() {
        try {
            File.WriteAllLines(Path.Combine(GetDataFolder(), StringTable.ckg(-916685020)), FlaggedNames);
            File.WriteAllLines(Path.Combine(GetDataFolder(), StringTable.ckg(-916684994)), ApprovedNames);
        } catch (DirectoryNotFoundException) {
        }
    }
}
