/*
 * Static values shared across the simulation: one Random instance, gravity of 9.8 pointing down
 * the Y axis, and four colours as Vector4.
 */
using System;
using Microsoft.Xna.Framework;

/// <summary>
/// Shared random source, gravity and common colours.
/// </summary>
internal static class SimulationDefaults
{
    /// <summary>
    /// System.Random is not thread-safe, so callers on different threads need their own
    /// synchronization.
    /// </summary>
    internal static Random SharedRandom = new Random();

    internal static readonly Vector3 Gravity = new Vector3(0, -9.8f, 0);

    /// <summary>
    /// ToVector4 gives RGBA components in the range 0 to 1.
    /// </summary>
    internal static readonly Vector4 WhiteColor = Color.White.ToVector4();
    internal static readonly Vector4 RedColor = Color.Red.ToVector4();
    internal static readonly Vector4 GrayColor = Color.Gray.ToVector4();
    internal static readonly Vector4 DarkGrayColor = Color.DarkGray.ToVector4();
}
