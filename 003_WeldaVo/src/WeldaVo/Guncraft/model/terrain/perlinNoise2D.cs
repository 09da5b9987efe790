/*
 * Fills a square grid of random values once, then reads smooth values between grid points by
 * cosine interpolation. getInterpolatedPoint takes the two corner columns and rows around a point
 * plus the fractional offsets, and blends along x on both rows, then along y. Indices wrap modulo
 * the grid size, so the noise tiles. Amplitude is only stored and exposed.
 */
using System;

namespace WeldaVo.Guncraft.model.terrain {
    /// <summary>
    /// More real world simulation of terrain generation
    /// </summary>
    class PerlinNoise2D {

        private double[,] noiseValues;
        private float amplitude =  1.0f;
        private int frequency = 1;

        /// <summary>
        /// Generate noise values for our perlin result
        /// </summary>
        /// <param name="freq">Size of the square noise grid</param>
        /// <param name="_amp">Amplitude stored for the caller</param>
        internal PerlinNoise2D(int freq, float _amp) {
            //generate random seed
            Random r = new Random();

            //our matrix of noise values
            noiseValues = new double[freq, freq];
            amplitude = _amp;
            frequency = freq;

            for (int i = 0; i < freq; i++) {
                for (int j = 0; j < freq; j++) {
                    // Random.NextDouble gives values in [0, 1), so every grid value lies in that
                    // range.
                    noiseValues[i, j] = r.NextDouble();
                }
            }
        }

        /// <summary>
        /// Cosine interpolation between the four surrounding noise values
        /// </summary>
        internal double getInterpolatedPoint(int _xa, int _xb, int _ya, int _yb, double x, double y) {
            // The modulo wraps corner indices onto the grid; with frequency 4, an index of 5 reads
            // column 1.
            double i1 = interpolate(noiseValues[_xa % this.Frequency, _ya % this.frequency], noiseValues[_xb % this.Frequency, _ya % this.frequency], x);
            double i2 = interpolate(noiseValues[_xa % this.Frequency, _yb % this.frequency], noiseValues[_xb % this.Frequency, _yb % this.frequency], x);
            return interpolate(i1, i2, y);
        }

        private double interpolate(double a, double b, double x) {
            // With x in [0, 1], f runs from 0 to 1. For example, x = 0 gives a, x = 1 gives b, and
            // x = 0.5 gives their midpoint, with flatter slopes near the ends than a straight
            // blend.
            double val = x * Math.PI;
            double f = (1f - Math.Cos(val)) * 0.5f;
            return a * (1f - f) + b * f;
        }

        internal float Amplitude {
            get { return amplitude; }
        }

        internal int Frequency {
            get { return frequency; }
        }
    }
}
