using System;
using System.Collections.Generic;
using System.Globalization;
using GuncraftDataService;

// The client's label tables: hidden texts like ResourceStrings2's; each entry reads the resource named "<table>.<index>".
internal static class CategoryLabels
{
    internal static string[] Labels, Names, ActionNames, MouseButtonNames, ScopeNames, TeamNames, MouseButtonLabels, ColorLabels, BlockNames, GameModeNames, TeamLabels, LoadoutLabels;

    internal static Dictionary<PlayerLeaderboardRank.GameType, string> GameTypeNames;

    static CategoryLabels()
    {
        Reload();
    }

    // Rereads every table for the current resource culture.
    internal static void Reload()
    {
        Labels = Load("Labels", 13);            // Team, GameMode, EventIds
        Names = Load("Names", 8);               // FireMode, ColorChoice 0..7
        ActionNames = Load("ActionNames", 60);  // binding id (InputContext)
        MouseButtonNames = Load("MouseButtonNames", 4);
        ScopeNames = Load("ScopeNames", 3);     // PlayerLeaderboardRank.Scope
        TeamNames = Load("TeamNames", 5);       // Team
        MouseButtonLabels = Load("fye", 4);     // MouseButton
        ColorLabels = Load("fyi", 8);           // ColorChoice 0..7
        BlockNames = Load("fyj", 256);          // BlockType
        GameModeNames = Load("fyk", 13);        // GameMode
        TeamLabels = Load("fyl", 5);            // Team
        LoadoutLabels = Load("fym", 3);         // LoadoutData
        GameTypeNames = new Dictionary<PlayerLeaderboardRank.GameType, string>();
        foreach (PlayerLeaderboardRank.GameType type in Enum.GetValues(typeof(PlayerLeaderboardRank.GameType)))
            GameTypeNames[type] = Text("GameTypeNames." + ((int)type).ToString(CultureInfo.InvariantCulture));
    }

    static string[] Load(string table, int count)
    {
        string[] texts = new string[count];
        for (int i = 0; i < count; i++)
            texts[i] = Text(table + "." + i.ToString(CultureInfo.InvariantCulture));
        return texts;
    }

    static string Text(string name)
    {
        return ResourceStrings2.GetResourceManager().GetString(name, ResourceStrings2.GetResourceCulture());
    }
}
