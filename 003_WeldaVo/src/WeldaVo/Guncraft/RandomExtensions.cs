/*
 * Adds float and vector helpers to System.Random, all built on NextDouble.
 */
namespace WeldaVo.Guncraft
{
    using Microsoft.Xna.Framework;
    using System;

    internal static class RandomExtensions
    {
        /// <summary>
        /// Scales the [0, 1) range of NextDouble into [min, max); with min -1 and max 1, a draw of
        /// 0.25 gives -0.5.
        /// </summary>
        internal static float NextFloatRange(this System.Random random, float min, float max) => (float)(random.NextDouble() * (max - min) + min);
        internal static Vector3 RandomVector3Range(this Random random, float min, float max) => new Vector3(random.NextFloatRange(min, max), random.NextFloatRange(min, max), random.NextFloatRange(min, max));
        internal static float NextFloat(this System.Random random) => (float)random.NextDouble();
        /// <summary>
        /// Picks a point uniformly on the unit sphere: z is uniform in [-1, 1], theta is uniform
        /// around the axis, and the ring radius sqrt(1 - z²) keeps the vector's length at 1.
        /// </summary>
        internal static Vector3 RandomDirection(this System.Random random)
        {
            var theta = random.NextFloatRange(-3.14159274f, 3.14159274f);
            var z = random.NextFloatRange(-1f, 1f);
            var radius = (float)Math.Sqrt(1f - z * z);
            var vec2 = new Vector2 { X = (float)Math.Cos(theta) * radius, Y = (float)Math.Sin(theta) * radius };
            return new Vector3 { X = vec2.X, Y = vec2.Y, Z = z };
        }
    }
}
