/*
 * Holds a square grid of random values in [0, 1) and samples it by cosine interpolation between
 * four grid points. Grid indices wrap modulo the grid size, so the pattern tiles. No seed is
 * passed to Random.
 */
using System;
using System.Linq;

internal sealed class SmoothNoiseMap
{
    private double[,] vertexes;
    private float roughness = 1;
    /// <summary>
    /// Also sets the grid size used for the wrapping in Sample.
    /// </summary>
    private int dimension = 1; //amount of vertixes in a straight line from 1 corner to the other

    internal SmoothNoiseMap(int dimension, float roughness)
    {
        Random rand = new Random();
        vertexes = new double[dimension, dimension];
        this.roughness = roughness;
        this.dimension = dimension;
        for (int x = 0; x < dimension; x++)
        {
            for (int z = 0; z < dimension; z++)
            {
                vertexes[x, z] = rand.NextDouble();
            }
        }
    }

    /// <summary>
    /// x and y pick two grid columns and z and crossZ pick two rows, all wrapped modulo the
    /// dimension. Each row is blended by xStep, then the two results are blended by zStep. Indices
    /// must be non-negative, because C# remainders of negative numbers are negative.
    /// </summary>
    internal double Sample(int x, int y, int z, int crossZ, double xStep, double zStep)
    {
        double low = Linear(vertexes[x % GetGridSize(), z % dimension], vertexes[y % GetGridSize(), z % dimension], xStep);
        double high = Linear(vertexes[x % GetGridSize(), crossZ % dimension], vertexes[y % GetGridSize(), crossZ % dimension], xStep);
        
        return Linear(low, high, zStep);
    }

    /// <summary>
    /// Cosine easing: percent 0 returns y1, 1 returns y2 and 0.5 gives the midpoint. The curve is
    /// flat at both ends, so joins between cells stay smooth.
    /// </summary>
    private double Linear(double y1, double y2, double percent)
    {
        double angle = percent * Math.PI;
        double mu2 = (1 - Math.Cos(angle)) / 2;
        return (y1 * (1 - mu2) + y2 * mu2);
    }

    internal float GetAmplitude()
    {
        return roughness;
    }

    internal int GetGridSize()
    {
        return dimension;
    }
}
