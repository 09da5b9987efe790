/// <summary>
/// Receives the result of an asynchronous file-exists check of a storage device.
/// </summary>
public delegate void ExistsHandler(object sender, ExistsEventArgs e);
