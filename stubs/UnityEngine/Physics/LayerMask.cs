// Stand-in for UnityEngine.LayerMask (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_names = NewTable();

        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>
        /// A fixed table stands in for the project's layer settings, which Unity reads, so a layer
        /// named only there gives -1.
        /// </summary>
        static string[] NewTable()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "";
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            // user layers of the project's settings that gameplay code tells apart
            names[12] = "Ragdoll";
            names[13] = "EnemyPhysicsBox";
            names[14] = "NGUI - HUD 3D";
            names[15] = "TappablePickup";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < s_names.Length; i++)
            {
                if (s_names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
