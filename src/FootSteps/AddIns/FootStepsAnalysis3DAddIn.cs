using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using HelixToolkit.Wpf;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Objects;
using JaldeVia.JaldeVia3D;

namespace JaldeVia.FootSteps.AddIns
{
    /// <summary>
    /// The 3D analysis: both feet of the current customer as 3D models fitted to the scanned feet,
    /// with the measure lines the user draws on them.
    /// </summary>
    /// <remarks>
    /// The 3D space has Y up and the toes towards +Z; one unit is <see cref="ModelScale"/> mm.
    /// A model is centred on <see cref="CenterOfOrigin"/> and scaled so that its length (Z) is the
    /// scanned foot length.
    /// </remarks>
    public class FootStepsAnalysis3DAddIn : AnalysisAddIn
    {
        #region Constants

        /// <summary>Millimetres per unit of the 3D space.</summary>
        private const double MillimetresPerUnit = 10;

        /// <summary>The distance of a reset camera from the centre, in units.</summary>
        private const double CameraDistance = 50;

        #endregion

        #region Static Fields

        /// <summary>
        /// The up direction of the cameras.
        /// </summary>
        public static readonly Vector3D DefaultCameraUpDirection = new Vector3D(0, 1, 0);

        /// <summary>
        /// The point the models are centred on and the cameras look at.
        /// </summary>
        public static readonly Point3D CenterOfOrigin = new Point3D(0, 0, 0);

        #endregion

        #region Private Fields

        private FootStepsAnalysis3DControl m_UserControl;

        /// <summary>The scan whose feet the view shows.</summary>
        private ScanData m_ShownScan;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        public FootStepsAnalysis3DAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the millimetres per unit of the 3D space.
        /// </summary>
        public double ModelScale
        {
            get { return MillimetresPerUnit; }
        }

        protected override IAnalysisControl UserControl
        {
            get { return m_UserControl; }
        }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 35;
        }

        public override string GetName()
        {
            return "Analysis3DAddIn";
        }

        /// <summary>
        /// Gets whether the add-in has a tab in the mode: in expert mode only.
        /// </summary>
        public override bool IsActive(ApplicationMode mode)
        {
            return mode == ApplicationMode.ExpertMode;
        }

        public override FrameworkElement GetUserControl()
        {
            if (m_UserControl == null)
            {
                m_UserControl = new FootStepsAnalysis3DControl(this);
            }
            return m_UserControl;
        }

        /// <summary>
        /// Shows the feet of the customer's current scan in the foot view. Another scan than the
        /// one shown resets the view (its measure lines too) and the cameras; the same scan keeps
        /// them.
        /// </summary>
        public override void SetCustomer(Customer customer)
        {
            base.SetCustomer(customer);
            string message;
            if (m_UserControl != null && this.ValidateRequiredData(customer, out message))
            {
                bool isOtherScan = customer.CurrentScanData != m_ShownScan;
                m_ShownScan = customer.CurrentScanData;
                if (isOtherScan)
                {
                    m_UserControl.Reset();
                }
                m_UserControl.SwitchModelMode(ModelType.Foot, isOtherScan);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads a model in OBJ text, the format the view's models come in; each group of the
        /// model is a child of the group returned.
        /// </summary>
        public Model3DGroup LoadModel(Stream stream, ModelFormat format)
        {
            using (TextReader reader = new StreamReader(stream))
            {
                return CreateModel(ObjMeshReader.Read(reader));
            }
        }

        /// <summary>
        /// Centres the model and scales it to the length of the foot in the picture box.
        /// </summary>
        public void FitModel(Model3D model, FsPictureBox pictureBox)
        {
            this.ResetModel(model);
            model.Transform = new MatrixTransform3D(this.GetDefaultmodelTransformationMatrix(model.Bounds, pictureBox.Side, pictureBox.FootAnalyzer));
        }

        /// <summary>
        /// Shows the model as it was read.
        /// </summary>
        public void ResetModel(Model3D model)
        {
            model.Transform = Transform3D.Identity;
        }

        /// <summary>
        /// Puts the camera in front of the toes, looking at the centre.
        /// </summary>
        public void ResetCamera(PerspectiveCamera camera)
        {
            CameraHelper.AnimateTo(camera, CenterOfOrigin + new Vector3D(0, 0, CameraDistance), new Vector3D(0, 0, -CameraDistance), DefaultCameraUpDirection, 0);
        }

        /// <summary>
        /// Gets the transform that centres a model's bounds on <see cref="CenterOfOrigin"/> and
        /// scales their length (Z) to the analysed foot length plus the top and bottom of
        /// <see cref="Global.MeasuringCorrection3D"/>, and their width (X) by the same scale plus its
        /// left and right. Each foot has a model of its own, so both sides are fitted alike; without
        /// a foot length the model keeps its size.
        /// </summary>
        public Matrix3D GetDefaultmodelTransformationMatrix(Rect3D bounds, Side side, IFootAnalyzer footAnalyzer)
        {
            FsPadding correction = Global.MeasuringCorrection3D;
            double length = footAnalyzer.FootLength <= 0 ? 0 : (footAnalyzer.FootLength + correction.Top + correction.Bottom) / MillimetresPerUnit;
            double scale = length > 0 && bounds.SizeZ > 0 ? length / bounds.SizeZ : 1;
            double scaleX = length > 0 && bounds.SizeX > 0 ? scale + (correction.Left + correction.Right) / MillimetresPerUnit / bounds.SizeX : scale;
            Matrix3D matrix = Matrix3D.Identity;
            matrix.Translate(CenterOfOrigin - Fs3DModelHelper.GetCenter(bounds));
            matrix.Scale(new Vector3D(scaleX, scale, scale));
            return matrix;
        }

        /// <summary>
        /// Shows the measure lines saved for the current scan instead of those on the feet; tells
        /// the user when none were saved.
        /// </summary>
        public void LoadScanData()
        {
            string path = this.GetMeasureLinesFilePath();
            if (!File.Exists(path))
            {
                this.AddInHost.ShowMessageBox(LngTextProvider.GetText("MessageNoMeasureLinesSaved"), MsgBoxButtons.OK, MsgBoxIcon.Information);
                return;
            }
            m_UserControl.SetMeasureLines(MeasureLineFile.Read(path)
                .Select(line => (line.Side, new Point3D(line.From[0], line.From[1], line.From[2]), new Point3D(line.To[0], line.To[1], line.To[2]))));
        }

        /// <summary>
        /// Saves the measure lines on the feet for the current scan, in
        /// <see cref="Global.Customer3DModelsDirectory"/>; a customer not saved yet has to be saved
        /// first.
        /// </summary>
        public void SaveScanData()
        {
            if (Customer.IsNewCustomer(this.Customer))
            {
                this.AddInHost.ShowMessageBox(LngTextProvider.GetText("MessageSaveCustomerFirst"), MsgBoxButtons.OK, MsgBoxIcon.Information);
                return;
            }
            MeasureLineFile.Write(this.GetMeasureLinesFilePath(), m_UserControl.GetMeasureLines()
                .Select(line => (line.Side, new[] { line.From.X, line.From.Y, line.From.Z }, new[] { line.To.X, line.To.Y, line.To.Z })));
        }

        /// <summary>
        /// Plays a media file in the program's player.
        /// </summary>
        public void PlayMediaFile(string filePath)
        {
            this.AddInHost.UserInterface.PlayMedia(filePath);
        }

        #endregion

        #region Private Methods

        private string GetMeasureLinesFilePath()
        {
            return MeasureLineFile.GetPath(Global.Customer3DModelsDirectory, this.Customer.CustomerID, this.Customer.CurrentScanData.CreationUtc);
        }

        /// <summary>
        /// Builds a group with a grey model for each mesh read.
        /// </summary>
        private static Model3DGroup CreateModel(IEnumerable<ObjMesh> meshes)
        {
            Model3DGroup group = new Model3DGroup();
            Material material = new DiffuseMaterial(Brushes.LightGray);
            foreach (ObjMesh mesh in meshes)
            {
                MeshGeometry3D geometry = new MeshGeometry3D();
                foreach (double[] position in mesh.Positions)
                {
                    geometry.Positions.Add(new Point3D(position[0], position[1], position[2]));
                }
                foreach (int index in mesh.TriangleIndices)
                {
                    geometry.TriangleIndices.Add(index);
                }
                group.Children.Add(new GeometryModel3D(geometry, material) { BackMaterial = material });
            }
            return group;
        }

        #endregion
    }
}
