/// <summary>
/// The answer a Cancelled handler gives a storage device (PlayerEventArgs): Complete ends the device selection.
/// </summary>
public enum LoadStage
{
    Complete
}
