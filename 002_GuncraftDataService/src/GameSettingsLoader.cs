/*
 * Loads the player's profile, class loadouts and game settings from a gzip-compressed save file.
 * Initialize sets the language and culture and then prompts for a storage device. Both the cancel
 * path and the select path end in CompleteSelection, which removes the selector component and
 * calls LoadSavedData. LoadSavedData makes sure a save file exists and asks GameSession.Server to
 * read it, and OnDataLoaded parses the result through ReadSettings. If no device was chosen, or
 * the read or parse throws, ResetToDefaults fills GameSession with default values instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Ionic.Zlib;
using Microsoft.Xna.Framework;

internal static partial class GameSettingsLoader
{
    /// <summary>
    /// LoadSavedData clears this flag at the start. Its fallback paths and OnDataLoaded set it.
    /// </summary>
    internal static bool hasLoadError;
    /// <summary>
    /// The callback is created once on the first load and then reused for every later read.
    /// </summary>
    private static LoadCallback loadCallback;

    internal static void Initialize(ClickEventArgs e, ScreenManager screenManager)
    {
        // These values are passed to Localization.SetLanguage in this fixed order.
        SlotKind[] languages = new SlotKind[] { SlotKind.Sixth, SlotKind.Third, SlotKind.Second, SlotKind.First, SlotKind.Fourth };
        Localization.SetLanguage(languages);
        Strings.SetCulture(CultureInfo.CurrentCulture);

        StorageDeviceSelector selector = new StorageDeviceSelector();
        screenManager.Game.Components.Add(selector);
        selector.AddCancelled(new EventHandler<PlayerEventArgs>(OnSelectionCancelled));
        selector.AddSelected(new EventHandler<EventArgs>(OnDeviceSelected));
        // Prompt only starts device selection. Loading continues later in OnSelectionCancelled or
        // OnDeviceSelected, not inside Initialize.
        selector.Prompt();
    }

    private static void OnSelectionCancelled(object sender, PlayerEventArgs e)
    {
        e.SetPlayer(LoadStage.Complete);
        GameContext.GetGame().Components.Remove((IGameComponent)sender);
        CompleteSelection();
    }

    private static void OnDeviceSelected(object sender, EventArgs e)
    {
        GameSession.Server = (SaveHost)sender;
        CompleteSelection();
    }

    private static void CompleteSelection()
    {
        GameContext.GetGame().Components.Remove((IGameComponent)GameSession.Server);
        LoadSavedData();
    }

    internal static void LoadSavedData()
    {
        try
        {
            hasLoadError = false;
            if (GameSession.Server != null)
            {
                // If no save file exists yet, the default copy from the title container is written
                // first, so the read below has a file to open.
                if (!GameSession.Server.FileExists(GameSession.SaveChannel, GameSession.SaveHandlerName))
                {
                    Stream defaults = TitleContainer.OpenStream(ResourceStrings.ResolveString(474051462) + GameSession.SaveHandlerName);
                    GameSession.Server.WriteFile(defaults, GameSession.SaveChannel, GameSession.SaveHandlerName);
                    defaults.Close();
                }

                try
                {
                    if (loadCallback == null)
                        loadCallback = new LoadCallback(OnDataLoaded);
                    GameSession.Server.ReadFile(GameSession.SaveChannel, GameSession.SaveHandlerName, loadCallback);
                }
                catch (Exception ex)
                {
                    GameState2.Log.Write(ex);
                    ResetToDefaults();
                    GameState2.ShowMessage(ResourceStrings2.GetCorruptFileMessage(), ResourceStrings.ResolveString(474051486), MessageBoxButtons.OK, MessageBoxIcon.None);
                    GameSession.Server.DeleteFile(GameSession.SaveChannel, GameSession.SaveHandlerName);
                    hasLoadError = true;
                }
            }
            else
            {
                ResetToDefaults();
                hasLoadError = true;
            }
        }
        catch (Exception ex)
        {
            // A path that is too long shows the Personal folder path in the message and exits the
            // application. Any other exception falls back to the defaults.
            if (ex is PathTooLongException)
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.None);
                GameState2.ShowMessage(string.Format(ResourceStrings2.GetUnableToSaveMessage(), folder), ResourceStrings.ResolveString(474051499), MessageBoxButtons.OK, MessageBoxIcon.None);
                Application.Exit();
            }
            else
            {
                GameState2.Log.Write(ex);
                ResetToDefaults();
                hasLoadError = true;
            }
        }
    }

    /// <summary>
    /// Restores the profile name, audio, hints, names, UI scale, display, crosshair, field of view
    /// and input bindings. The loadout list is left with one default-named loadout.
    /// </summary>
    private static void ResetToDefaults()
    {
        GameSession.Profile.PlayerName = ResourceStrings.ResolveString(474077298);
        // ActiveName is overwritten only when there is no client id and no current session.
        if (string.IsNullOrEmpty(GameState2.ClientId))
        {
            if (GameContext.Session == null)
                GameSession.Profile.ActiveName = ResourceStrings.ResolveString(474077298);
        }
        GameSession.Profile.Loadouts.Clear();
        GameSession.Profile.Loadouts.Add(new ClassLoadout(ResourceStrings2.GetDefaultClassName()));
        GameSession.EffectsVolume = GameSession.DefaultEffectsVolume;
        GameSession.MasterVolume = GameSession.DefaultMasterVolume;
        GameSession.ShowHints = GameSession.DefaultShowHints;
        GameSession.ShowNames = GameSession.DefaultShowNames;
        GameSession.SetUiScale(GameSession.DefaultUiScale);
        GameSession.DisplayName = string.Empty;
        GameSession.SetIsFullscreen(false);
        GameSession.ShowCrosshair = true;
        GameSession.FieldOfView = GameSession.DefaultFieldOfView;
        GameSession.PlayMusic = true;
        GameSession.PlaySoundEffects = true;
        InputBindings.InitBindings();
    }

    /// <summary>
    /// Reads one value per line, in the order of this code. The first line is a version number that
    /// decides which lines follow. Returns false if any loadout was dropped or the version is below
    /// 19.
    /// </summary>
    internal static bool ReadSettings(StreamReader reader)
    {
        List<string> repairedLoadouts = new List<string>();
        int version = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        // From version 15 on, numbers parse with the invariant culture. Older files parse with the
        // machine's culture, so a value written as 0,5 parses only where the decimal separator is
        // a comma.
        CultureInfo culture = version >= 15 ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;

        GameSession.Profile.PlayerName = reader.ReadLine();
        if (string.IsNullOrEmpty(GameState2.ClientId))
            GameSession.Profile.ActiveName = GameSession.Profile.PlayerName;

        var loadouts = GameSession.Profile.Loadouts;
        int loadoutCount = int.Parse(reader.ReadLine(), culture);
        bool valid = true;
        // Pads the list with placeholder-named loadouts until it holds at least the stored count.
        // Each entry is then filled from the file.
        while (loadouts.Count < loadoutCount)
            loadouts.Add(new ClassLoadout(ResourceStrings.ResolveString(474051399)));

        int index = 0;
        // index advances only when a loadout is kept. RemoveAt shifts the next loadout into the
        // same index.
        while (index < loadouts.Count)
        {
            ClassLoadout loadout = loadouts[index];
            loadout.Name = reader.ReadLine();
            // Files before version 14 carry no flag line, so the loadout's current HasCustomWeapon
            // value is used.
            if (version >= 14)
                loadout.HasCustomWeapon = bool.Parse(reader.ReadLine());
            if (loadout.HasCustomWeapon)
            {
                // A custom weapon stores its id, and the primary weapon is set to
                // XYZ_AssaultRifle, which ValidateLoadout then checks.
                loadout.CustomWeaponId = uint.Parse(reader.ReadLine(), culture);
                loadout.PrimaryWeapon = WeaponKind.XYZ_AssaultRifle;
            }
            else
            {
                loadout.PrimaryWeapon = (WeaponKind)int.Parse(reader.ReadLine(), culture);
            }
            loadout.SecondaryWeapon = (WeaponKind)int.Parse(reader.ReadLine(), culture);
            loadout.MeleeWeapon = (WeaponKind)int.Parse(reader.ReadLine(), culture);
            loadout.Grenades[0] = (GrenadeKind)int.Parse(reader.ReadLine(), culture);
            loadout.Grenades[1] = (GrenadeKind)int.Parse(reader.ReadLine(), culture);
            loadout.Gear = (ClassKind)int.Parse(reader.ReadLine(), culture);
            loadout.PlayerClass = (ItemDataSource)int.Parse(reader.ReadLine(), culture);
            // Version 1 has no skin line, and versions 2 to 15 store one skin value. Version 16
            // and later store a flag followed by either a custom skin id or a skin value.
            if (version > 1)
            {
                if (version >= 16)
                {
                    loadout.HasCustomSkin = bool.Parse(reader.ReadLine());
                    if (loadout.HasCustomSkin)
                        loadout.CustomSkinId = uint.Parse(reader.ReadLine(), culture);
                    else
                        loadout.Skin = (AcquisitionMethod)int.Parse(reader.ReadLine(), culture);
                }
                else
                {
                    loadout.Skin = (AcquisitionMethod)int.Parse(reader.ReadLine(), culture);
                }
            }

            bool invalidSlot = false;
            // Every slot's line is read even after a bad index, so the reader stays aligned. An
            // index outside 0 to 22 is logged, leaves that slot unchanged, and marks the loadout
            // for removal.
            for (int slot = 0; slot < loadout.Equipment.Length; slot++)
            {
                int equipmentIndex = int.Parse(reader.ReadLine(), culture);
                if (equipmentIndex < 0 || equipmentIndex >= 23)
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474051401));
                    invalidSlot = true;
                }
                else
                {
                    loadout.Equipment[slot] = GameSession.Equipments[(byte)equipmentIndex];
                }
            }

            // A bad slot or an Invalid result removes the loadout and clears valid. A Repaired
            // loadout is kept, and its name is saved for the message below.
            LoadResult result = ValidateLoadout(loadout);
            if (invalidSlot || result == LoadResult.Invalid)
            {
                GameState2.Log.Write(ResourceStrings.ResolveString(474051436));
                loadouts.RemoveAt(index);
                valid = false;
            }
            else
            {
                if (result == LoadResult.Repaired)
                    repairedLoadouts.Add(loadout.Name);
                GameState2.Log.Write(ResourceStrings.ResolveString(474051346) + loadout.Name);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074870) + loadout.PrimaryWeapon);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074765) + loadout.SecondaryWeapon);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074790) + loadout.MeleeWeapon);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074803) + loadout.Grenades[0]);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074696) + loadout.Grenades[1]);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074725) + loadout.Gear);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074738) + loadout.PlayerClass);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074645) + loadout.Skin);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074650) + loadout.Equipment[0]);
                GameState2.Log.Write(ResourceStrings.ResolveString(474074678) + loadout.Equipment[1]);
                GameState2.Log.Write(ResourceStrings.ResolveString(474073538) + loadout.Equipment[2]);
                index++;
            }
        }

        // If every loadout was dropped, one default loadout is added so the list is not left
        // empty.
        if (loadouts.Count == 0)
            loadouts.Add(new ClassLoadout(ResourceStrings2.GetDefaultClassName()));

        // Version 12 and later store raw floats. Versions 3 to 11 store a level from 0 to 4 that
        // maps to 0.1, 0.5, 1, 2 or 4, so a stored 3 gives 2f. Any other level leaves the volume
        // unchanged, and versions 1 and 2 have no volume lines.
        if (version >= 12)
        {
            GameSession.EffectsVolume = float.Parse(reader.ReadLine(), culture);
            GameSession.MasterVolume = float.Parse(reader.ReadLine(), culture);
        }
        else if (version > 2)
        {
            switch (int.Parse(reader.ReadLine(), culture))
            {
                case 0: GameSession.EffectsVolume = 0.1f; break;
                case 1: GameSession.EffectsVolume = 0.5f; break;
                case 2: GameSession.EffectsVolume = 1f; break;
                case 3: GameSession.EffectsVolume = 2f; break;
                case 4: GameSession.EffectsVolume = 4f; break;
            }
            switch (int.Parse(reader.ReadLine(), culture))
            {
                case 0: GameSession.MasterVolume = 0.1f; break;
                case 1: GameSession.MasterVolume = 0.5f; break;
                case 2: GameSession.MasterVolume = 1f; break;
                case 3: GameSession.MasterVolume = 2f; break;
                case 4: GameSession.MasterVolume = 4f; break;
            }
        }

        if (version > 3)
        {
            GameSession.ShowHints = bool.Parse(reader.ReadLine());
            GameSession.ShowNames = bool.Parse(reader.ReadLine());
        }
        // Versions 5 to 11 store an integer that is divided by 4, so a stored 6 gives a scale of
        // 1.5.
        if (version >= 12)
            GameSession.SetUiScale(float.Parse(reader.ReadLine(), culture));
        else if (version > 4)
            GameSession.SetUiScale(int.Parse(reader.ReadLine(), culture) / 4f);

        // This line is read for every version. An empty value keeps the current DisplayName.
        string displayName = reader.ReadLine();
        if (!string.IsNullOrEmpty(displayName))
            GameSession.DisplayName = displayName;

        if (version >= 6)
            GameSession.SetIsFullscreen(bool.Parse(reader.ReadLine()));
        if (version >= 7)
            GameSession.ShowCrosshair = bool.Parse(reader.ReadLine());
        if (version >= 9)
        {
            // The stored bool is compared with the current fullscreen state, and fullscreen is
            // toggled when they differ.
            bool vSync = bool.Parse(reader.ReadLine());
            if (vSync != GameContext.GetGame().IsFullscreen())
                GameContext.GetGame().ToggleFullscreen();
        }
        if (version >= 10)
            GameSession.ShowMinimap = bool.Parse(reader.ReadLine());
        if (version >= 12)
            GameSession.FieldOfView = float.Parse(reader.ReadLine(), culture);
        if (version >= 17)
        {
            // The line holds a culture name. ShutdownEntities runs right after the culture
            // changes.
            GameSession.SetCulture(new CultureInfo(reader.ReadLine()));
            GameSession.ShutdownEntities();
        }
        // The file order follows this code, not the version numbers: the version 20 line comes
        // before the version 19 checksum lines.
        if (version >= 18)
            GameSession.PlayMusic = bool.Parse(reader.ReadLine());
        if (version >= 20)
            GameSession.PlaySoundEffects = bool.Parse(reader.ReadLine());
        if (version >= 19)
        {
            // Reads one line per table entry, parsed without a culture argument, so the current
            // culture applies.
            for (int i = 0; i < GameSession.ChecksumTable.Length; i++)
                GameSession.ChecksumTable[i] = uint.Parse(reader.ReadLine());
        }
        // Bindings come last and are read from the same reader, with the file's version and
        // culture.
        if (version >= 8)
            InputBindings.LoadBindings(reader, version, culture);

        if (repairedLoadouts.Count > 0)
        {
            // The message is shown only when loadouts were repaired and none were dropped. Names
            // are joined with one resolved separator, and a different resolved string follows the
            // last name.
            if (valid)
            {
                string message = ResourceStrings2.GetResetLoadoutsMessage();
                for (int i = 0; i < repairedLoadouts.Count; i++)
                {
                    message += repairedLoadouts[i];
                    if (i < repairedLoadouts.Count - 1)
                        message += ResourceStrings.ResolveString(474083325);
                    else
                        message += ResourceStrings.ResolveString(474087400);
                }
                GameState2.ShowMessage(message, ResourceStrings.ResolveString(474051375), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        // For files before version 19, a zero UI scale and a master volume of exactly 0.1 are
        // replaced with the defaults. valid is forced false, so the caller's follow-up runs.
        if (version < 19)
        {
            if (GameSession.GetUiScale() == 0f)
                GameSession.SetUiScale(GameSession.DefaultUiScale);
            if (GameSession.MasterVolume == 0.1f)
                GameSession.MasterVolume = GameSession.DefaultMasterVolume;
            valid = false;
        }
        return valid;
    }

    /// <summary>
    /// Each range check comes before the lookup it guards, and short-circuiting keeps out-of-range
    /// kinds from indexing the definition tables. Weapons must be below 55 and match their slot's
    /// category. Grenade 0 must be lethal and grenade 1 tactical, both at most 7. Gear must be 0 to
    /// 4, class 0 to 3, and skin below 7.
    /// </summary>
    private static LoadResult ValidateLoadout(ClassLoadout loadout)
    {
        if ((byte)loadout.PrimaryWeapon >= 55 || GameState2.WeaponDefinitions[loadout.PrimaryWeapon].Icon != Faction.Primary)
            return LoadResult.Invalid;
        if ((byte)loadout.SecondaryWeapon >= 55 || GameState2.WeaponDefinitions[loadout.SecondaryWeapon].Icon != Faction.Secondary)
            return LoadResult.Invalid;
        if ((byte)loadout.MeleeWeapon >= 55 || GameState2.WeaponDefinitions[loadout.MeleeWeapon].Icon != Faction.Melee)
            return LoadResult.Invalid;
        if ((byte)loadout.Grenades[0] > 7 || GameState2.GrenadeDefinitions[loadout.Grenades[0]].category != GrenadeSlot.Lethal)
            return LoadResult.Invalid;
        if ((byte)loadout.Grenades[1] > 7 || GameState2.GrenadeDefinitions[loadout.Grenades[1]].category != GrenadeSlot.Tactical)
            return LoadResult.Invalid;
        if ((int)loadout.Gear < 0 || (int)loadout.Gear >= 5)
            return LoadResult.Invalid;
        if ((int)loadout.PlayerClass < 0 || (int)loadout.PlayerClass >= 4)
            return LoadResult.Invalid;
        if ((byte)loadout.Skin >= 7)
            return LoadResult.Invalid;

        Entity[] equipment = loadout.Equipment;
        // A non-empty item whose slotId matches a later slot clears all three slots to
        // Equipments[0]. For example, a non-empty slot 0 that shares a slotId with slot 2 resets
        // every slot and returns Repaired.
        if (equipment[0].ItemType != 0 && (equipment[0].slotId == equipment[1].slotId || equipment[0].slotId == equipment[2].slotId)
            || equipment[1].ItemType != 0 && equipment[1].slotId == equipment[2].slotId)
        {
            Entity empty = GameSession.Equipments[0];
            equipment[0] = empty;
            equipment[1] = empty;
            equipment[2] = empty;
            return LoadResult.Repaired;
        }
        return LoadResult.Valid;
    }

    /// <summary>
    /// The passed stream holds gzip-compressed text. The final false argument lets the GZipStream
    /// close the underlying stream when it is disposed.
    /// </summary>
    private static void OnDataLoaded(Stream stream)
    {
        using (GZipStream gzip = new GZipStream(stream, CompressionMode.Decompress, CompressionLevel.Default, false))
        {
            bool failed;
            using (StreamReader reader = new StreamReader(gzip))
            {
                failed = !ReadSettings(reader);
            }
            // SubscribeToServer runs whenever ReadSettings returns false: a loadout was dropped or
            // the file is older than version 19.
            if (failed)
                GameSession.SubscribeToServer();
        }
        hasLoadError = true;
    }
}
