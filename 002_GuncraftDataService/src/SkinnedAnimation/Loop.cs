namespace WeldaVo.GunCraft.SkinnedAnimation
{
    /// <summary>Whether a clip stops at its end or starts over; the other names are the callers' spellings of the same two.</summary>
    public enum Loop
    {
        PlayOnce,
        Repeat,
        Once = PlayOnce, No = PlayOnce, None = PlayOnce, NoLoop = PlayOnce, OneRun = PlayOnce, Backward = PlayOnce, XYZ_Once = PlayOnce, XYZ_PlayOnce = PlayOnce, XYZ_None = PlayOnce, XYZ_SINALNoLoop = PlayOnce,
        Always = Repeat, Active = Repeat, XYZ_Loop = Repeat, XYZ_SINALLoop = Repeat
    }
}
