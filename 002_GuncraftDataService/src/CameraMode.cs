/// <summary>Whether the camera sits in the player's eyes or behind them.</summary>
internal enum CameraMode
{
    FirstPerson,
    ThirdPerson,
    XYZ_FirstPerson = FirstPerson,
    XYZ_ThirdPerson = ThirdPerson
}
