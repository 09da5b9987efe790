/// <summary>
/// One of a player's three equipment slots: the item in it, whether the player still holds it,
/// whether it is in use, and the time left before it can be used again.
/// </summary>
internal sealed class Occupant
{
	internal Entity Item;
	internal bool IsOwned;
	internal bool IsActive;
	internal double Cooldown;
}
