// Stand-in for UnityEngine.Physics (Unity engine replacement for running the game outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>
        /// IgnoreLayerCollision records layer pairs here, but Triggers never reads them, so unlike
        /// Unity an ignored pair of layers still gets OnTriggerEnter.
        /// </summary>
        static readonly int[] s_ignoredLayers = new int[32];
        static HashSet<long> s_touching = new HashSet<long>();

        public static Vector3 gravity { get; set; } = new Vector3(0.0f, -9.81f, 0.0f);

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            IgnoreLayerCollision(layer1, layer2, true);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("layer numbers must be between 0 and 31");
                return;
            }
            if (ignore)
            {
                s_ignoredLayers[layer1] |= 1 << layer2;
                s_ignoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                s_ignoredLayers[layer1] &= ~(1 << layer2);
                s_ignoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(origin, direction, distance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Nearest(ray.origin, ray.direction, distance, layerMask, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(ray.origin, ray.direction, distance, layerMask, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray.origin, ray.direction, distance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders(layerMask))
            {
                RaycastHit hit;
                if (RayHit(c, origin, direction, distance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in LiveColliders(layerMask))
            {
                if (c.OverlapsSphere(position, radius))
                {
                    return true;
                }
            }
            return false;
        }

        static bool Nearest(Vector3 origin, Vector3 direction, float distance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in LiveColliders(layerMask))
            {
                RaycastHit hit;
                if (RayHit(c, origin, direction, distance, out hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        internal static bool RayHit(Collider c, Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude < 1e-12f || maxDistance < 0.0f)
            {
                return false;
            }
            Vector3 unit = direction.normalized;
            float distance;
            Vector3 normal;
            if (!c.RaycastShape(origin, unit, out distance, out normal) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit(c, origin + unit * distance, normal, distance);
            return true;
        }

        /// <summary>The physics step's trigger events: a trigger collider that another collider has come into since the
        /// last step, one of the two with a rigidbody, tells the behaviours of both objects (OnTriggerEnter).</summary>
        internal static void Triggers()
        {
            // Unlike Unity, which tests the colliders' actual shapes, overlap here is tested on
            // their world bounding boxes. This step sends only OnTriggerEnter, never OnTriggerStay
            // or OnTriggerExit.
            List<Collider> colliders = new List<Collider>(LiveColliders(~0));
            HashSet<long> touching = new HashSet<long>();
            foreach (Collider trigger in colliders.FindAll(c => c.isTrigger))
            {
                Bounds a = trigger.bounds;
                foreach (Collider other in colliders)
                {
                    Bounds b = other.bounds;
                    if (other.gameObject == trigger.gameObject || (trigger.attachedRigidbody == null && other.attachedRigidbody == null)
                        || Mathf.Abs(a.center.x - b.center.x) > a.extents.x + b.extents.x || Mathf.Abs(a.center.y - b.center.y) > a.extents.y + b.extents.y
                        || Mathf.Abs(a.center.z - b.center.z) > a.extents.z + b.extents.z)
                    {
                        continue;
                    }
                    int id = trigger.GetInstanceID();
                    int otherID = other.GetInstanceID();
                    long pair = ((long)Mathf.Min(id, otherID) << 32) ^ (uint)Mathf.Max(id, otherID);
                    if (touching.Add(pair) && !s_touching.Contains(pair))
                    {
                        EngineLoop.SendMessage(trigger.gameObject, "OnTriggerEnter", other);
                        EngineLoop.SendMessage(other.gameObject, "OnTriggerEnter", trigger);
                    }
                }
            }
            s_touching = touching;
        }

        static IEnumerable<Collider> LiveColliders(int layerMask)
        {
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_components.ToArray())
                {
                    Collider c = component as Collider;
                    if (c != null && c.IsLive)
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
