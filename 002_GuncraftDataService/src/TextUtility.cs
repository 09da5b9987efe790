using System;

/// <summary>
/// A class that contains helper methods for dealing with strings.
/// </summary>
internal static class TextUtility
{
   /// <summary>
   /// A method that returns a value indicating if the specified string contains only whitespaces.
   /// </summary>
   /// <param name="message">A <see cref="String" /> instance that represents the string to pass.</param>
   /// <returns><see langword="true" /> if <paramref name="message" /> is <see langword="null" /> or an
   /// <see cref="String.Empty" /> string or its value contains nothing but whitespaces; otherwise, <see langword="false" />.</returns>
   internal static bool IsBlank(string message)
   {
      if (message == null)
         return true;
      foreach (char character in message)
         if (!char.IsWhiteSpace(character))
            return false;
      return true;
   }
}
