// Stand-in for the ValmerelGames library namespace (replacement for running the game outside Unity): the game only imports it.
namespace ValmerelGames
{
    internal static class NamespaceMarker
    {
    }
}
