/// <summary>
/// Reads or writes the contents of a save file through the stream the storage device opened for it.
/// </summary>
public delegate void LoadCallback(System.IO.Stream stream);
