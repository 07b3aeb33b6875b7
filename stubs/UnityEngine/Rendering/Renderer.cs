// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        Material[] Slots
        {
            get
            {
                if (m_materials == null)
                {
                    Material blank = new Material();
                    blank.name = "Default-Diffuse";
                    m_materials = new Material[] { blank };
                }
                return m_materials;
            }
        }

        public Material sharedMaterial
        {
            get
            {
                Material[] slots = Slots;
                return slots.Length > 0 ? slots[0] : null;
            }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Slots.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                Material[] slots = Slots;
                if (slots.Length == 0)
                {
                    return null;
                }
                slots[0] = Instance(slots[0]);
                return slots[0];
            }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                Material[] slots = Slots;
                for (int i = 0; i < slots.Length; i++)
                {
                    slots[i] = Instance(slots[i]);
                }
                return (Material[])slots.Clone();
            }
            set { sharedMaterials = value; }
        }

        void SetFirst(Material value)
        {
            Material[] slots = Slots;
            if (slots.Length == 0)
            {
                m_materials = new Material[] { value };
            }
            else
            {
                slots[0] = value;
            }
        }

        Material Instance(Material shared)
        {
            if (shared == null || ReferenceEquals(shared.m_instanceOwner, this))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            copy.m_instanceOwner = this;
            return copy;
        }

        internal virtual Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
                if (filter != null && filter.sharedMesh != null && filter.sharedMesh.vertexCount > 0)
                {
                    return filter.sharedMesh.bounds;
                }
                return new Bounds(Vector3.zero, Vector3.one);
            }
        }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Transform t = transform;
                if (t == null)
                {
                    return local;
                }
                Matrix4x4 m = t.localToWorldMatrix;
                Vector3 center = m.MultiplyPoint3x4(local.center);
                Vector3 e = local.extents;
                Vector3 extents = new Vector3(
                    Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                    Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                    Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
                return new Bounds(center, extents * 2.0f);
            }
        }

        /// <summary>
        /// Unlike Unity, where isVisible reports whether the renderer was actually drawn by any
        /// camera (shadow passes included), this stub computes it on the spot. It tests the world
        /// bounds against each camera in Camera.allCameras whose culling mask has the object's
        /// layer bit set.
        /// </summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Bounds b = bounds;
                int layerBit = 1 << gameObject.layer;
                foreach (Camera cam in Camera.allCameras)
                {
                    if ((cam.cullingMask & layerBit) != 0 && cam.CanSee(b))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Bounds m_localBounds;
        bool m_hasLocalBounds;

        public Mesh sharedMesh { get; set; }

        public Bounds localBounds
        {
            get { return m_hasLocalBounds ? m_localBounds : (sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one)); }
            set
            {
                m_localBounds = value;
                m_hasLocalBounds = true;
            }
        }

        internal override Bounds LocalBounds
        {
            get { return localBounds; }
        }
    }
}
