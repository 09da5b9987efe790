using System;

/// <summary>
/// Pairs an exception with an associated payload.
/// </summary>
public struct ErrorResult
{
   private Exception _error;
   private object _payload;

   /// <summary>
   /// Initializes a new instance of the <see cref="ErrorResult"/> structure.
   /// </summary>
   /// <param name="error">An <see cref="Exception"/> instance that represents the exception.</param>
   /// <param name="payload">The object associated with the exception.</param>
   public ErrorResult(Exception error, object payload)
   {
      this = new ErrorResult();
      this.SetError(error);
      this.SetPayload(payload);
   }

   /// <summary>
   /// Gets the <see cref="Exception"/> that this <see cref="ErrorResult"/> instance holds.
   /// </summary>
   public Exception GetError()
   {
      return this._error;
   }

   /// <summary>
   /// Sets the <see cref="Exception"/> that this <see cref="ErrorResult"/> instance holds.
   /// </summary>
   /// <param name="value">An <see cref="Exception"/> value.</param>
   private void SetError(Exception value)
   {
      this._error = value;
   }

   /// <summary>
   /// Gets the object associated with the exception.
   /// </summary>
   public object GetPayload()
   {
      return this._payload;
   }

   /// <summary>
   /// Sets the value that is returned by <see cref="GetPayload"/>.
   /// </summary>
   /// <param name="value">An <see cref="object"/> value.</param>
   private void SetPayload(object value)
   {
      this._payload = value;
   }
}
