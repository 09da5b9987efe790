/*
 * Keeps a running mean over a fixed ring of samples by adjusting a running sum as old values are
 * overwritten.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class RollingAverage {
    private float[] samples;
    private int count;
    private float sum;
    private int index;

    public RollingAverage(int numSamples) {
        samples = new float[numSamples];
    }

    public void AddSample(float value) {
        sum -= samples[index];
        sum += value;
        samples[index] = value;
        index++;
        if (index > count) count = index;
        // Each wrap rebuilds the sum from the stored samples, so rounding from the incremental
        // updates cannot accumulate.
        if (index >= samples.Length) {
            index = 0;
            sum = 0;
            foreach (float f in samples) {
                float v = (float)f;
                sum += v;
            }
        }
    }

    public float Average() {
        return count == 0 ? 0f : sum / count;
    }
}
