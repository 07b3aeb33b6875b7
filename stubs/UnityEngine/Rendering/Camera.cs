// Stand-in for UnityEngine.Camera (Unity engine replacement for running the game outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        Rect m_rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
        float m_aspect;
        bool m_customAspect;
        Matrix4x4 m_projection;
        bool m_customProjection;
        Matrix4x4 m_worldToCamera;
        bool m_customWorldToCamera;

        public float fieldOfView { get; set; } = 60.0f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000.0f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5.0f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.0f);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.SceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Camera c in go.GetComponents<Camera>())
                    {
                        if (c.enabled)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> found = new List<Camera>();
                foreach (GameObject go in EngineLoop.SceneObjects())
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Camera c in go.GetComponents<Camera>())
                    {
                        if (c.enabled)
                        {
                            found.Add(c);
                        }
                    }
                }
                return found.ToArray();
            }
        }

        public Rect rect
        {
            get { return m_rect; }
            set { m_rect = value; }
        }

        float TargetWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        float TargetHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = TargetWidth;
                float h = TargetHeight;
                float xMin = Mathf.Clamp01(m_rect.xMin) * w;
                float yMin = Mathf.Clamp01(m_rect.yMin) * h;
                float xMax = Mathf.Clamp01(m_rect.xMax) * w;
                float yMax = Mathf.Clamp01(m_rect.yMax) * h;
                return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            }
            set
            {
                float w = TargetWidth;
                float h = TargetHeight;
                m_rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public float aspect
        {
            get
            {
                if (m_customAspect)
                {
                    return m_aspect;
                }
                Rect r = pixelRect;
                return r.height > 0.0f ? r.width / r.height : 1.0f;
            }
            set
            {
                m_aspect = value;
                // Once set, the custom ratio stays for good, because this stub has no ResetAspect,
                // which Unity offers to return to the ratio computed from the pixel rect.
                m_customAspect = true;
            }
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_customWorldToCamera)
                {
                    return m_worldToCamera;
                }
                Transform t = transform;
                Matrix4x4 world = t != null ? Matrix4x4.TRS(t.position, t.rotation, Vector3.one) : Matrix4x4.identity;
                return Matrix4x4.Scale(new Vector3(1.0f, 1.0f, -1.0f)) * world.inverse;
            }
            set
            {
                m_worldToCamera = value;
                // The set matrix replaces the transform-based one permanently, since this stub
                // lacks Unity's ResetWorldToCameraMatrix.
                m_customWorldToCamera = true;
            }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_customProjection)
                {
                    return m_projection;
                }
                if (orthographic)
                {
                    float halfWidth = orthographicSize * aspect;
                    return Matrix4x4.Ortho(-halfWidth, halfWidth, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set
            {
                m_projection = value;
                // The set matrix replaces the one built from the field of view or orthographic
                // size permanently, since this stub lacks Unity's ResetProjectionMatrix.
                m_customProjection = true;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1.0f);
            float w = clip.w;
            if (Mathf.Abs(w) < 1e-20f)
            {
                w = w < 0.0f ? -1e-20f : 1e-20f;
            }
            return new Vector3((clip.x / w + 1.0f) * 0.5f, (clip.y / w + 1.0f) * 0.5f, -view.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float x = r.width != 0.0f ? (position.x - r.x) / r.width : 0.0f;
            float y = r.height != 0.0f ? (position.y - r.y) / r.height : 0.0f;
            return new Vector3(x, y, position.z);
        }

        void ViewportToViewSpace(Vector3 viewport, out Vector3 nearPoint, out Vector3 farPoint)
        {
            Matrix4x4 inverseProjection = projectionMatrix.inverse;
            float x = viewport.x * 2.0f - 1.0f;
            float y = viewport.y * 2.0f - 1.0f;
            nearPoint = inverseProjection.MultiplyPoint(new Vector3(x, y, -1.0f));
            farPoint = inverseProjection.MultiplyPoint(new Vector3(x, y, 1.0f));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 nearPoint;
            Vector3 farPoint;
            ViewportToViewSpace(position, out nearPoint, out farPoint);
            float nearDepth = -nearPoint.z;
            float farDepth = -farPoint.z;
            float t = farDepth != nearDepth ? (position.z - nearDepth) / (farDepth - nearDepth) : 0.0f;
            Vector3 view = nearPoint + (farPoint - nearPoint) * t;
            return cameraToWorldMatrix.MultiplyPoint3x4(view);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 nearPoint;
            Vector3 farPoint;
            ViewportToViewSpace(position, out nearPoint, out farPoint);
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 origin = toWorld.MultiplyPoint3x4(nearPoint);
            Vector3 end = toWorld.MultiplyPoint3x4(farPoint);
            return new Ray(origin, end - origin);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        internal bool CanSee(Bounds bounds)
        {
            Matrix4x4 m = projectionMatrix * worldToCameraMatrix;
            Vector4 row0 = m.GetRow(0);
            Vector4 row1 = m.GetRow(1);
            Vector4 row2 = m.GetRow(2);
            Vector4 row3 = m.GetRow(3);
            Vector4[] planes = { row3 + row0, row3 - row0, row3 + row1, row3 - row1, row3 + row2, row3 - row2 };
            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;
            foreach (Vector4 p in planes)
            {
                float distance = p.x * center.x + p.y * center.y + p.z * center.z + p.w;
                float radius = Mathf.Abs(p.x) * extents.x + Mathf.Abs(p.y) * extents.y + Mathf.Abs(p.z) * extents.z;
                if (distance + radius < 0.0f)
                {
                    return false;
                }
            }
            return true;
        }

        public void CopyFrom(Camera other)
        {
            if (other == null)
            {
                return;
            }
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            m_rect = other.m_rect;
            m_aspect = other.m_aspect;
            m_customAspect = other.m_customAspect;
            m_projection = other.m_projection;
            m_customProjection = other.m_customProjection;
            m_worldToCamera = other.m_worldToCamera;
            m_customWorldToCamera = other.m_customWorldToCamera;
            if (transform != null && other.transform != null)
            {
                transform.position = other.transform.position;
                transform.rotation = other.transform.rotation;
                gameObject.layer = other.gameObject.layer;
            }
        }

        /// <summary>
        /// The body is empty, so nothing is drawn and targetTexture is left untouched, unlike
        /// Unity, which renders the camera's view here.
        /// </summary>
        public void Render()
        {
        }
    }
}
