using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

using JaldeVia.FsApplicationCore;
using JaldeVia.JaldeVia3D;

namespace JaldeVia.FootSteps.AddIns
{
    /// <summary>
    /// The measure lines of the view, for the add-in to save and load.
    /// </summary>
    public partial class FootStepsAnalysis3DControl
    {
        /// <summary>
        /// Gets the measure lines of both feet.
        /// </summary>
        internal IEnumerable<(Side Side, Point3D From, Point3D To)> GetMeasureLines()
        {
            return m_MeasureLines.Select(line => (line.Parent == this.leftViewport3D ? Side.Left : Side.Right, line.From, line.To));
        }

        /// <summary>
        /// Replaces the measure lines of both feet, unselected. In the anatomy view they are kept
        /// hidden until the foot view shows them.
        /// </summary>
        internal void SetMeasureLines(IEnumerable<(Side Side, Point3D From, Point3D To)> lines)
        {
            this.DetachMeasureLines();
            m_MeasureLines.Clear();
            m_SelectedPoints.Clear();
            this.SelectedMeasureVisual = null;
            foreach (var line in lines)
            {
                m_MeasureLines.Add(new MeasureLineVisual3D(line.Side == Side.Left ? this.leftViewport3D : this.rightViewport3D,
                    line.From, line.To, this.DefaultMeasureLineMaterial, this.AddIn.ModelScale, isMeasuring: true));
            }
            if (this.anatomyModeButton.IsChecked == true)
            {
                this.DetachMeasureLines();
            }
        }
    }
}
