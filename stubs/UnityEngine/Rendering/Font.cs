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

        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic
        {
            get { return true; }
        }

        public bool HasCharacter(char c)
        {
            return true;
        }
    }
}
