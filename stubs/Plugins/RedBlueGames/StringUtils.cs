// Stand-in for the RedBlueGames StringUtils namespace (replacement for running the game outside Unity): the game only imports it.
namespace RedBlueGames.StringUtils
{
    internal static class NamespaceMarker
    {
    }
}
