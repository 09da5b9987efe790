using System;

// Thrown when the game port cannot be opened (HostScreen); the connect and browser screens catch it.
internal sealed class NetworkException : Exception
{
}
