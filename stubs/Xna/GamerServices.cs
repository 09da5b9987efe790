// Part of the stand-in for the XNA Framework 4: the GamerServices namespace, imported by the client and otherwise unused.
namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class NamespaceMarker
    {
    }
}
