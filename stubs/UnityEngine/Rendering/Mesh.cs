// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine replacement for running the game outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector3[] m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        Color[] m_colors = new Color[0];
        List<int[]> m_subMeshes = new List<int[]> { new int[0] };
        Bounds m_bounds;

        public Mesh()
        {
        }

        static T[] Copy<T>(T[] source)
        {
            return source == null ? new T[0] : (T[])source.Clone();
        }

        public Vector3[] vertices
        {
            get { return Copy(m_vertices); }
            set { m_vertices = Copy(value); }
        }

        public Vector2[] uv
        {
            get { return Copy(m_uv); }
            set { m_uv = Copy(value); }
        }

        public Color[] colors
        {
            get { return Copy(m_colors); }
            set { m_colors = Copy(value); }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_subMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set
            {
                if (!CheckIndices(value, "triangles"))
                {
                    return;
                }
                m_subMeshes = new List<int[]> { Copy(value) };
                RecalculateBounds();
            }
        }

        public int vertexCount
        {
            get { return m_vertices.Length; }
        }

        public int subMeshCount
        {
            get { return m_subMeshes.Count; }
            set
            {
                int count = Math.Max(1, value);
                List<int[]> subMeshes = new List<int[]>(m_subMeshes);
                while (subMeshes.Count < count)
                {
                    subMeshes.Add(new int[0]);
                }
                if (subMeshes.Count > count)
                {
                    subMeshes.RemoveRange(count, subMeshes.Count - count);
                }
                m_subMeshes = subMeshes;
            }
        }

        public Bounds bounds
        {
            get { return m_bounds; }
            set { m_bounds = value; }
        }

        bool CheckIndices(int[] indices, string member)
        {
            if (indices == null)
            {
                return true;
            }
            foreach (int index in indices)
            {
                if (index < 0 || index >= m_vertices.Length)
                {
                    Debug.LogError("Mesh." + member + " is out of bounds. The supplied values need to be smaller than the number of vertices.");
                    return false;
                }
            }
            return true;
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (!CheckIndices(triangles, "SetTriangles"))
            {
                return;
            }
            if (submesh >= m_subMeshes.Count)
            {
                subMeshCount = submesh + 1;
            }
            List<int[]> subMeshes = new List<int[]>(m_subMeshes);
            subMeshes[submesh] = Copy(triangles);
            m_subMeshes = subMeshes;
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                m_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_vertices[0];
            Vector3 max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>
        /// The normals land in m_normals, which nothing here reads back, whereas Unity exposes them
        /// through Mesh.normals.
        /// </summary>
        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[m_vertices.Length];
            foreach (int[] sub in m_subMeshes)
            {
                for (int i = 0; i + 2 < sub.Length; i += 3)
                {
                    int a = sub[i];
                    int b = sub[i + 1];
                    int c = sub[i + 2];
                    Vector3 n = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                    normals[a] += n;
                    normals[b] += n;
                    normals[c] += n;
                }
            }
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = normals[i].normalized;
            }
            m_normals = normals;
        }
    }

    public sealed class MeshFilter : Component
    {
        /// <summary>
        /// Only sharedMesh is offered, whereas Unity's MeshFilter also has mesh, which hands out a
        /// copy owned by that filter.
        /// </summary>
        Mesh m_mesh;

        public Mesh sharedMesh
        {
            get { return m_mesh; }
            set { m_mesh = value; }
        }
    }
}
