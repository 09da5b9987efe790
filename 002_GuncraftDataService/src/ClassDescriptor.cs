using System.Collections.Generic;

/// <summary>
/// A player's profile (GameSession.Profile for the local player, PlayerCharacter.Profile for every
/// player): the name used in the game, the name kept in the settings file, the account name and the
/// class loadouts. The other member names the callers use read the same fields.
/// </summary>
internal sealed class ClassDescriptor
{
    internal string Name;

    internal string PlayerName;

    internal string AccountName;

    internal readonly List<ClassLoadout> Loadouts = new List<ClassLoadout>();

    internal ClassDescriptor(string name)
    {
        this.Name = name;
    }

    internal string LastLoginName { get { return this.Name; } set { this.Name = value; } }

    internal string ActiveName { get { return this.Name; } set { this.Name = value; } }

    internal string DisplayName { get { return this.Name; } set { this.Name = value; } }

    internal string InputStyle { get { return this.Name; } }

    internal string UserName { get { return this.AccountName; } set { this.AccountName = value; } }

    internal string Username { get { return this.AccountName; } set { this.AccountName = value; } }

    internal List<ClassLoadout> Classes { get { return this.Loadouts; } }

    internal List<ClassLoadout> Weapons { get { return this.Loadouts; } }
}
