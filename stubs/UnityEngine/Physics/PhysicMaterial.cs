// Stand-in for UnityEngine.PhysicMaterial (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }

        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }

        internal PhysicMaterial Instantiated()
        {
            PhysicMaterial copy = new PhysicMaterial(name + " (Instance)");
            copy.dynamicFriction = dynamicFriction;
            copy.staticFriction = staticFriction;
            copy.bounciness = bounciness;
            return copy;
        }
    }
}
