using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace JaldeVia.JaldeVia3D
{
    /// <summary>
    /// Reads the meshes of a model in OBJ text: the vertices ("v x y z") and faces ("f a b c ...",
    /// 1-based vertex numbers, each may carry "/texture/normal" numbers, which are left out).
    /// Each group ("g" or "o") with faces gives one mesh; faces before the first group give one
    /// too. Faces of more than three corners are split into triangles around their first corner.
    /// Other lines (texture coordinates, normals, materials, comments) are left out.
    /// </summary>
    internal static class ObjMeshReader
    {
        #region Internal Methods

        /// <summary>
        /// Reads the meshes, in the order of the groups.
        /// </summary>
        internal static IList<ObjMesh> Read(TextReader reader)
        {
            List<double[]> vertices = new List<double[]>();
            List<ObjMesh> meshes = new List<ObjMesh>();
            ObjMesh mesh = new ObjMesh();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                switch (parts[0])
                {
                    case "v":
                        vertices.Add(parts.Skip(1).Take(3).Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray());
                        break;
                    case "g":
                    case "o":
                        if (mesh.TriangleIndices.Count > 0)
                        {
                            meshes.Add(mesh);
                            mesh = new ObjMesh();
                        }
                        break;
                    case "f":
                        int[] corners = parts.Skip(1)
                            .Select(part => mesh.GetIndex(vertices, int.Parse(part.Split('/')[0], CultureInfo.InvariantCulture) - 1))
                            .ToArray();
                        for (int i = 2; i < corners.Length; i++)
                        {
                            mesh.TriangleIndices.AddRange(new[] { corners[0], corners[i - 1], corners[i] });
                        }
                        break;
                }
            }
            if (mesh.TriangleIndices.Count > 0)
            {
                meshes.Add(mesh);
            }
            return meshes;
        }

        #endregion
    }

    /// <summary>
    /// One mesh of an OBJ model: the positions its faces use (x, y, z) and its triangles, three
    /// indices into the positions each.
    /// </summary>
    internal sealed class ObjMesh
    {
        /// <summary>The position index of each vertex number of the file this mesh uses.</summary>
        private readonly Dictionary<int, int> m_Indices = new Dictionary<int, int>();

        /// <summary>
        /// Gets the positions.
        /// </summary>
        internal List<double[]> Positions { get; } = new List<double[]>();

        /// <summary>
        /// Gets the triangles' position indices.
        /// </summary>
        internal List<int> TriangleIndices { get; } = new List<int>();

        /// <summary>
        /// Gets the position index of a vertex of the file, adding its position on first use.
        /// </summary>
        internal int GetIndex(IList<double[]> vertices, int vertexIndex)
        {
            int index;
            if (!m_Indices.TryGetValue(vertexIndex, out index))
            {
                index = this.Positions.Count;
                this.Positions.Add(vertices[vertexIndex]);
                m_Indices.Add(vertexIndex, index);
            }
            return index;
        }
    }
}
