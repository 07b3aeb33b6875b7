// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine replacement for running the game outside Unity):
// of the controller asset only its action states, each entered when the bool parameter of its name turns on and
// left when its end parameter turns on (with none, when its clip has played); actions have no root motion, unlike
// the locomotion state that the "Speed" parameter drives.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>Action parameter, and the parameter that ends it (or null). Filled by the host's asset table.</summary>
        public readonly Dictionary<string, string> actions = new Dictionary<string, string>();
    }
}
