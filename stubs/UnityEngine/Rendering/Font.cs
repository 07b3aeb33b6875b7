// Stand-in for UnityEngine.Font (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
