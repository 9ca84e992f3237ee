using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using JaldeVia.FsApplicationCore;

namespace JaldeVia.JaldeVia3D
{
    /// <summary>
    /// The file of the measure lines drawn on a scan's 3D feet: a line of text per measure line,
    /// its foot and the x y z of its start and end in the 3D view's space, e.g.
    /// "Left 1.5 0 -3 2.5 0.25 4".
    /// </summary>
    internal static class MeasureLineFile
    {
        #region Internal Methods

        /// <summary>
        /// Gets the file of a customer's scan: "&lt;id&gt;_MeasureLines_&lt;scan time&gt;.txt" in
        /// the directory.
        /// </summary>
        internal static string GetPath(string directory, int customerId, DateTime scanCreationUtc)
        {
            return Path.Combine(directory, string.Format(CultureInfo.InvariantCulture,
                "{0}_MeasureLines_{1:yyyyMMdd_HHmmss_fff}.txt", customerId, scanCreationUtc));
        }

        /// <summary>
        /// Writes the lines, replacing the file, and makes its directory when it is missing.
        /// </summary>
        internal static void Write(string path, IEnumerable<(Side Side, double[] From, double[] To)> lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines.Select(line => string.Join(" ", new[] { line.Side.ToString() }
                .Concat(line.From.Concat(line.To).Select(value => value.ToString("R", CultureInfo.InvariantCulture))))));
        }

        /// <summary>
        /// Reads the lines.
        /// </summary>
        internal static List<(Side Side, double[] From, double[] To)> Read(string path)
        {
            List<(Side Side, double[] From, double[] To)> lines = new List<(Side Side, double[] From, double[] To)>();
            foreach (string text in File.ReadLines(path).Where(text => text.Trim().Length > 0))
            {
                string[] parts = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                double[] values = parts.Skip(1).Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
                lines.Add(((Side)Enum.Parse(typeof(Side), parts[0]), values.Take(3).ToArray(), values.Skip(3).Take(3).ToArray()));
            }
            return lines;
        }

        #endregion
    }
}
