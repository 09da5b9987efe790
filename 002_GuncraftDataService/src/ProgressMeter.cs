// Progress of the load shown by LoadingScreen, in percent (0..100).
internal sealed class ProgressMeter {
    internal int Percent;

    internal void Start() {
        Percent = 0;
    }
}
