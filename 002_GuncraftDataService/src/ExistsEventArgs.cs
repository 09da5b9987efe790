using System;

/// <summary>
/// Pairs an exception with whether the file exists and an associated payload.
/// </summary>
public struct ExistsEventArgs
{
   private readonly Exception _error;
   private readonly bool _exists;
   private readonly object _payload;

   public ExistsEventArgs(Exception error, bool exists, object payload)
   {
      this._error = error;
      this._exists = exists;
      this._payload = payload;
   }
}
