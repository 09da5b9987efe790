internal sealed class ModifierSet
{
  internal ClassKind Owner;
  internal string DisplayName;
  private readonly string nameKey;
  internal LocalizedEntry[] Modifiers;
  private int activeCount;

  internal ModifierSet(ClassKind quality, string description, LocalizedEntry partOne, LocalizedEntry partTwo, LocalizedEntry partThree)
  {
    this.Owner = quality;
    this.nameKey = description;
    this.LoadDisplayName();
    this.Modifiers = new LocalizedEntry[3]
    {
      partOne,
      partTwo,
      partThree
    };
    this.SetActiveCount(3);
  }

  internal int GetActiveCount() => this.activeCount;

  internal void SetActiveCount(int maxParts)
  {
    this.activeCount = System.Math.Max(1, System.Math.Min(maxParts, 3));
  }

  internal float GetCombinedScale()
  {
    float num = 1f;
    for (int index = 0; index < this.GetActiveCount(); ++index)
      num *= this.Modifiers[index].Scale;
    return num;
  }

  internal float GetCombinedRate()
  {
    float num = 1f;
    for (int index = 0; index < this.GetActiveCount(); ++index)
      num *= this.Modifiers[index].Speed;
    return num;
  }

  internal int GetTotalOffset()
  {
    int num = 0;
    for (int index = 0; index < this.GetActiveCount(); ++index)
      num += this.Modifiers[index].Index;
    return num;
  }

  internal float GetCombinedRatio()
  {
    float num = 1f;
    for (int index = 0; index < this.GetActiveCount(); ++index)
      num *= this.Modifiers[index].Alpha;
    return num;
  }

  internal float GetCombinedSpeed()
  {
    float num = 1f;
    for (int index = 0; index < this.GetActiveCount(); ++index)
      num *= this.Modifiers[index].Duration;
    return num;
  }

  internal void LoadDisplayName()
  {
    this.DisplayName = ResourceStrings2.GetResourceManager().GetString(this.nameKey, ResourceStrings2.GetResourceCulture());
  }

  internal bool ContainsModifierFlag(LocalizedEntry.ModifierFlag effect)
  {
    for (int index = 0; index < this.GetActiveCount(); ++index)
    {
      if ((this.Modifiers[index].Priority & (int) effect) != 0)
        return true;
    }
    return false;
  }

  internal string GetModifierLabel(int index)
  {
    return this.Modifiers[index].localizedText;
  }
}
