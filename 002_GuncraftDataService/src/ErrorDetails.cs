using System;

/// <summary>
/// Pairs an exception with an associated payload and strings.
/// </summary>
public struct ErrorDetails
{
   private Exception _error;
   private object _payload;
   private string[] _tags;

   /// <summary>
   /// Initializes a new instance of the <see cref="ErrorDetails"/> structure.
   /// </summary>
   /// <param name="error">An <see cref="Exception"/> instance that represents the exception.</param>
   /// <param name="tags">Any strings associated with the exception.</param>
   /// <param name="payload">The object associated with the exception.</param>
   public ErrorDetails(Exception error, string[] tags, object payload)
   {
      this = new ErrorDetails();
      this.SetError(error);
      this.SetTags(tags);
      this.SetPayload(payload);
   }

   /// <summary>
   /// Gets the <see cref="Exception"/> that this <see cref="ErrorDetails"/> instance holds.
   /// </summary>
   public Exception GetError()
   {
      return this._error;
   }

   /// <summary>
   /// Sets the <see cref="Exception"/> that this <see cref="ErrorDetails"/> instance holds.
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

   /// <summary>
   /// Returns an array of string values that is associated with the exception.
   /// </summary>
   public string[] GetTags()
   {
      return this._tags;
   }

   /// <summary>
   /// Sets the value that is returned by <see cref="GetTags"/>.
   /// </summary>
   /// <param name="value">A <see cref="string"/> array.</param>
   private void SetTags(string[] value)
   {
      this._tags = value;
   }
}
