using System.Collections.Generic;

// The lobby control that has the pad/keyboard focus (GameLobbyScreen).
internal enum ControlFocus
{
    ReadyButton,
    MapButton,
    MapOrderToggle,
    TeamDropdown,
    GameModeDropdown,
    SettingsButton
}

// What the lobby's team dropdown offers: race loadouts, the two teams, or solo colours.
internal enum TeamMode
{
    FreeForAll,
    Teams,
    Race
}

// Lobby player order in team modes: grouped by team.
internal sealed class PlayerComparer : IComparer<PlayerCharacter>
{
    public int Compare(PlayerCharacter first, PlayerCharacter second)
    {
        return ((int)first.Team).CompareTo((int)second.Team);
    }
}
