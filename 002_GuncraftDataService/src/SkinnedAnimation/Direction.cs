namespace WeldaVo.GunCraft.SkinnedAnimation
{
    /// <summary>Which way a clip plays; sent as a byte with a player's animation.</summary>
    public enum Direction
    {
        Forward,
        Backward,
        Default = Forward
    }
}
