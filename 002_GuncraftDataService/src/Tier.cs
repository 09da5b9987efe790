/// <summary>How badly the local player is hurt, from unhurt to nearly dead; the HUD shakes when it worsens.</summary>
internal enum Tier
{
    Intact,
    Light,
    Medium,
    Heavy,
    Severe
}
