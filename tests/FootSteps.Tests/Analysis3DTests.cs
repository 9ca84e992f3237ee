/*
 * Checks two 3D analysis file formats: ObjMeshReader turns OBJ text into one mesh per group, and
 * MeasureLineFile writes measure lines with their foot side to a text file and reads them back in
 * order.
 */
using System;
using System.IO;
using JaldeVia.FsApplicationCore;
using JaldeVia.JaldeVia3D;
using Xunit;

namespace FootSteps.Tests
{
    public class Analysis3DTests
    {
        [Fact]
        public void ObjGroupsGiveMeshesOfTriangles()
        {
            // The quad face uses 1-based v/vt/vn indices, and the second group adds a usemtl line.
            // The test expects the quad to be split into two triangles from its first vertex, and
            // the material line not to start a third mesh.
            string obj = "# foot\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvn 0 0 1\ng sole\nf 1/1/1 2/2/1 3/3/1 4/4/1\ng arch\nusemtl skin\nf 4 3 2\n";
            var meshes = ObjMeshReader.Read(new StringReader(obj));

            Assert.Equal(2, meshes.Count);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, meshes[0].TriangleIndices);
            Assert.Equal(new[] { 0, 1, 2 }, meshes[1].TriangleIndices);
            // Each mesh keeps only the vertices its faces use, renumbered from 0 in order of use,
            // so OBJ vertex 4 becomes position 0 of the second mesh.
            Assert.Equal(new[] { 0d, 1d, 0d }, meshes[1].Positions[0]);
            Assert.Equal(3, meshes[1].Positions.Count);
        }

        [Fact]
        public void SavedMeasureLinesLoadBack()
        {
            string directory = Path.Combine(Path.GetTempPath(), "Analysis3DTests" + Guid.NewGuid().ToString("N"));
            string path = MeasureLineFile.GetPath(directory, 7, new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc));
            try
            {
                MeasureLineFile.Write(path, new[] { (Side.Left, new[] { 1.5, -2, 0.1 }, new[] { 3d, 4, 1e-7 }), (Side.Right, new[] { 0d, 0, 0 }, new[] { -1d, 2, 3 }) });

                var lines = MeasureLineFile.Read(path);
                Assert.Equal(Path.Combine(directory, "7_MeasureLines_20240506_070809_000.txt"), path);
                Assert.Equal(2, lines.Count);
                Assert.Equal(Side.Left, lines[0].Side);
                Assert.Equal(new[] { 1.5, -2, 0.1 }, lines[0].From);
                Assert.Equal(new[] { 3d, 4, 1e-7 }, lines[0].To);
                Assert.Equal(Side.Right, lines[1].Side);
                Assert.Equal(new[] { -1d, 2, 3 }, lines[1].To);
            }
            finally
            {
                // The test never creates this directory, so the cleanup relies on Write having
                // made it.
                Directory.Delete(directory, true);
            }
        }
    }
}
