// Stand-in for the OutlineGames sound library namespace (replacement for running the game outside Unity): the game only imports it.
namespace com.outlinegames.sounds
{
    internal static class NamespaceMarker
    {
    }
}
