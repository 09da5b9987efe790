/*
 * Extension methods on Random for floats in a range, vectors with random components, and random
 * unit directions.
 */
using System;
using Microsoft.Xna.Framework;

static class RandomExtensions
{
    internal static Vector3 NextVector3(this Random random, float min, float max)
    {
        return new Vector3(random.NextFloat(min, max), random.NextFloat(min, max), random.NextFloat(min, max));
    }

    internal static float NextFloat(this Random random, float min, float max)
    {
        // Scales NextDouble's [0, 1) onto [min, max); with -1 and 1, a draw of 0.25 gives -0.5.
        return (float)(random.NextDouble() * (max - min) + min);
    }

    internal static float NextFloat01(this Random random)
    {
        return (float)random.NextDouble();
    }

    internal static Vector3 NextDirection(this Random random)
    {
        float angle = random.NextFloat(-MathHelper.Pi, MathHelper.Pi);
        float z = random.NextFloat(-1f, 1f);
        // A uniform z with circle radius sqrt(1 - z²) spreads points evenly over the unit sphere;
        // z = 0.6 gives radius 0.8.
        float radius = (float)Math.Sqrt(1f - z * z);
        Vector2 planar = new Vector2
        {
            X = (float)Math.Cos(angle) * radius,
            Y = (float)Math.Sin(angle) * radius,
        };
        return new Vector3
        {
            X = planar.X,
            Y = planar.Y,
            Z = z,
        };
    }
}
