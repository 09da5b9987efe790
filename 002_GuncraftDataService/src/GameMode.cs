/*
 * Lists the game modes as byte values counting up from zero. Max is 12, one past MeteorSurvival at
 * 11, so it equals the number of real modes and can size arrays or bound loops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

internal enum GameMode : byte
{
    DeathMatch = 0,
    TeamDeathMatch = 1,
    CaptureTheFlag = 2,
    CaptureAndHold = 3,
    SiegeMode = 4,
    LavaSurvival = 5,
    Onslaught = 6,
    Spleef = 7,
    FreeBuild = 8,
    Race = 9,
    HideAndACeek = 10,
    MeteorSurvival = 11,
    Max = 12,
}
