/// <summary>
/// An int-backed enum with None at zero, three named values, and Max equal to their count of three
/// plus one.
/// </summary>
internal enum ItemDataSource : int
{
    None = 0,
    Carpenter = 1,
    Architect = 2,
    Miner = 3,
    Max = 4,
}
