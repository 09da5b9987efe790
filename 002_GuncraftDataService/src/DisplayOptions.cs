// Spread rules of a weapon: the hip range DefaultValue..Maximum, the aimed range AimedMinimum..AimedMaximum,
// the step a shot adds (RecoveryStep) and the step that decays every DecayInterval milliseconds.
internal sealed class DisplayOptions {
    internal readonly bool SupportsAim;
    internal readonly int RecoveryStep;
    internal readonly int DecayStep;
    internal readonly int Maximum;
    internal readonly int DefaultValue;
    internal readonly int AimedMinimum;
    internal readonly int AimedMaximum;
    internal readonly float DecayInterval;
    internal readonly float Opacity;

    internal DisplayOptions(bool supportsAim, int recoveryStep, int decayStep, int maximum, int defaultValue, int aimedMaximum, int aimedMinimum,
        float decayInterval, float opacity) {
        SupportsAim = supportsAim;
        RecoveryStep = recoveryStep;
        DecayStep = decayStep;
        Maximum = maximum;
        DefaultValue = defaultValue;
        AimedMinimum = aimedMinimum;
        AimedMaximum = aimedMaximum;
        DecayInterval = decayInterval;
        Opacity = opacity;
    }
}
