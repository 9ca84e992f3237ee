/*
 * Shows the scanned left and right feet as 3D models in two Helix viewports, beside labels filled
 * with measured values. SwitchModelMode and the button handlers go through DisplayModels and
 * LoadModels, which load a foot or skeleton model from resources, give it shared materials and add
 * labels, bone legends or circumference indicator groups. Indicators appear and disappear by
 * animating the brush opacity of shared material resources. Mouse handlers build length lines in
 * m_MeasureLines: one click starts a line, mouse moves drag its end, a second click fixes and
 * selects it. Reset clears lines and restores the button states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using CustomControls;
using JaldeVia;
using JaldeVia.Controls;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.JaldeVia3D;
using JaldeVia.TouchUI;
using HelixToolkit.Wpf;

namespace JaldeVia.FootSteps.AddIns
{
    /// <summary>
    /// Interaktionslogik für FootStepsAnalysis3DControl.xaml
    /// </summary>
    public partial class FootStepsAnalysis3DControl : UserControl, INotifyPropertyChanged, IAnalysisControl
    {
        /// <summary>
        /// Resource keys looked up with FindResource; the deficit material keys are not listed here
        /// but built by GetDeficitMaterialName from the foot type.
        /// </summary>
        private const string DefaultMaterialName = "DefaultMaterial";
        private const string MeasureIndicatorMaterialName = "MeasureIndicatorMaterial";
        private const string DarkMeasureIndicatorMaterialName = "DarkMeasureIndicatorMaterial";
        private const string HintMeasureIndicatorMaterialName = "HintMeasureIndicatorMaterial";
        private const string DeficitIndicatorMaterialName = "DeficitIndicatorMaterial";
        private const string MeasureLineMaterialName = "MeasureLineMaterial";
        private const string SelectedMeasureLineMaterialName = "SelectedMeasureLineMaterial";
        /// <summary>
        /// Passed as cloneResource, so the resource material instance itself is put on the models;
        /// animating that resource's brush then changes every model that carries it.
        /// </summary>
        private const bool DoNotCloneMaterial = false;
        /// <summary>
        /// Seconds; SetMaterialVisibility turns it into a TimeSpan for the opacity animation.
        /// </summary>
        private const double FadeInDuration = 0.5;

        /// <summary>
        /// Names set on the loaded model groups in LoadModels; viewport3D_MouseUp compares a hit
        /// model's name with these to accept measuring clicks on a foot only.
        /// </summary>
        private static string LeftFootModelName = "leftFootModelGroup", RightFootModelName = "rightFootModelGroup";

        /// <summary>
        /// Button groups that SetIsChecked and SetIsEnabled switch together when the mode changes;
        /// each element must be an XSButton, since SetIsChecked casts to it.
        /// </summary>
        private readonly XSButton[] m_ModeButtons;
        private readonly XSButton[] m_IndicatorButtons;
        private readonly XSButton[] m_AnatomyModeButtons;
        private readonly XSButton[] m_MeasureToolButtons;

        private FootStepsAnalysis3DAddIn m_AddIn;
        /// <summary>
        /// Lines drawn so far; the last entry is the one still being drawn while m_SelectedPoints
        /// holds a point.
        /// </summary>
        private List<MeasureLineVisual3D> m_MeasureLines = new List<MeasureLineVisual3D>();
        /// <summary>
        /// Holds zero or one point between clicks: the first click adds one, the second click adds
        /// another and ContinueMeasuring then clears the list.
        /// </summary>
        private List<Point3D> m_SelectedPoints = new List<Point3D>();
        private List<Visual3D> m_LeftBonesLegendVisuals = new List<Visual3D>();
        private List<Visual3D> m_RightBonesLegendVisuals = new List<Visual3D>();

        private bool m_IsMeasureModeEnabled;
        private bool m_IsMeasureToolActive;
        /// <summary>
        /// Backing field for SelectedMeasureVisual; set only through that property so the line
        /// materials are swapped together with it.
        /// </summary>
        private MeasureLineVisual3D m_SelectedMeasureVisual;
        /// <summary>
        /// Cached by the DefaultMeasureLineMaterial and SelectedMeasureLineMaterial getters on
        /// first use.
        /// </summary>
        private Material m_DefaultMeasureLineMaterial;
        private Material m_SelectedMeasureLineMaterial;

        #region Constructors

        /// <summary>
        /// The add-in supplies the customer, the two picture boxes with their foot analyzers, and
        /// the model loading and camera helpers used throughout the control.
        /// </summary>
        public FootStepsAnalysis3DControl(FootStepsAnalysis3DAddIn addIn)
        {
            if (addIn == null)
                throw new ArgumentNullException("addIn");

            // m_AddIn is assigned before InitializeComponent, so the AddIn property already
            // returns it while the XAML content is being created.
            m_AddIn = addIn;
            this.InitializeComponent();
            this.PropertyChanged += UserControl_PropertyChanged;
            // Set MediaLabels
            foreach (FsMediaLabel ctrl in this.GetMediaLabels())
            {
                // Every media label reads its files from the info video directory and forwards
                // play requests to the add-in through MediaLabel_PlayMediaRequest.
                ctrl.MediaFileDirectory = Global.GetInfoVideosDirectory(true);
                ctrl.PlayMediaRequest += MediaLabel_PlayMediaRequest;
            }
            m_ModeButtons = new XSButton[] { this.footModeButton, this.anatomyModeButton, this.measureModeButton };
            // This array is empty, so SetIsChecked and SetIsEnabled calls on it change no button;
            // the bones button is set directly in SwitchModelMode.
            m_AnatomyModeButtons = new XSButton[] { };
            m_IndicatorButtons = new XSButton[] { showDeficitIndicatorsButton };
            m_MeasureToolButtons = new XSButton[] {
                measureLengthButton
            };
        }

        #endregion

        #region Interface Implementation of INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public-Interface IAnalysisControl

        #region Methods

        /// <summary>
        /// Fills both feet's labels only when both scan images are present; with either missing,
        /// the labels keep whatever they showed before.
        /// </summary>
        public void DisplayMeasuredValues()
        {
            int shoesizeCorrection = Global.ShoesizeCorrection;
            if (FsImage.IsNullOrEmpty(AddIn.Customer.CurrentScanData.LeftFootImage) == false &&
                FsImage.IsNullOrEmpty(AddIn.Customer.CurrentScanData.RightFootImage) == false)
            {
                // Null arguments are label slots this view does not show; the left and right calls
                // differ only in the analyzer and label set.
                AddIn.DisplayMeasuredValues(AddIn.PictureBoxLeft.FootAnalyzer, shoesizeCorrection,
                                                this.leftFootLengthLabel,
                                                this.leftForefootWidthLabel,
                                                this.leftHeelWidthLabel,
                                                null,
                                                this.leftFootShapeLabel,
                                                this.leftFootTypeLabel,
                                                this.leftMondoPointLabel,
                                                this.leftEuropeanLabel,
                                                null,
                                                null,
                                                null,
                                                this.leftShoeLabel,
                                                this.leftInsoleLabel,
                                                this.leftPronationLabel);

                AddIn.DisplayMeasuredValues(AddIn.PictureBoxRight.FootAnalyzer, shoesizeCorrection,
                                                this.rightFootLengthLabel,
                                                this.rightForefootWidthLabel,
                                                this.rightHeelWidthLabel,
                                                null,
                                                this.rightFootShapeLabel,
                                                this.rightFootTypeLabel,
                                                this.rightMondoPointLabel,
                                                this.rightEuropeanLabel,
                                                null,
                                                null,
                                                null,
                                                this.rightShoeLabel,
                                                this.rightInsoleLabel,
                                                this.rightPronationLabel);

                // Medias informieren
                bool isSkewFoot;
                // Both analyzers are merged into one foot type and skew flag, which choose the
                // media file names of the four centre labels.
                FootType footType = GetOverallFootType(AddIn.PictureBoxLeft.FootAnalyzer, AddIn.PictureBoxRight.FootAnalyzer, out isSkewFoot);
                this.centerShoeLabel.MediaFileName = AddIn.GetShoeRecommendationVideoName(footType, isSkewFoot);
                this.centerInsoleLabel.MediaFileName = AddIn.GetInsoleRecommendationVideoName(footType, isSkewFoot);
                this.centerPronationLabel.MediaFileName = AddIn.GetPronationPadRecommendationVideoName(footType, isSkewFoot);
                this.centerFootTypeLabel.MediaFileName = AddIn.GetFootTypeVideoName(footType);
            }
        }

        public void UpdateUI()
        {
            // Each result row is shown or hidden as a group of three labels (left, centre, right)
            // from the matching Global switch.
            centerShoeLabel.Visibility = rightShoeLabel.Visibility = leftShoeLabel.Visibility = 
                                    WpfHelper.GetVisibility(Global.ShowResultShoeType);
            centerInsoleLabel.Visibility = rightInsoleLabel.Visibility = leftInsoleLabel.Visibility = 
                                    WpfHelper.GetVisibility(Global.ShowResultInsoleType);
            centerPronationLabel.Visibility = rightPronationLabel.Visibility = leftPronationLabel.Visibility = 
                                    WpfHelper.GetVisibility(Global.ShowResultPronationType);
            centerFootTypeLabel.Visibility = rightFootTypeLabel.Visibility = leftFootTypeLabel.Visibility = 
                                    WpfHelper.GetVisibility(Global.ShowResultFootType);
            // When shoe sizes are switched off, all six size labels get the hidden state;
            // otherwise the Mondopoint and European rows follow their own switches.
            if(Global.ShowResultShoeSize == false)
            {
                leftMondoPointLabel.Visibility = centerMondoPointLabel.Visibility = rightMondoPointLabel.Visibility =
                    leftEuropeanLabel.Visibility = centerEuropeanLabel.Visibility = rightEuropeanLabel.Visibility =
                            WpfHelper.GetVisibility(Global.ShowResultShoeSize);
            }
            else
            {
                leftMondoPointLabel.Visibility = centerMondoPointLabel.Visibility = rightMondoPointLabel.Visibility =
                        WpfHelper.GetVisibility(Global.ShowShoeSizeMP);
                leftEuropeanLabel.Visibility = centerEuropeanLabel.Visibility = rightEuropeanLabel.Visibility =
                        WpfHelper.GetVisibility(Global.ShowShoeSizeEU);
            }
        }

        #endregion

        #region Properties

        public FootStepsAnalysis3DAddIn AddIn
        {
            get
            {
                return m_AddIn;
            }
        }

        AnalysisAddIn IAnalysisControl.AddIn
        {
            get
            {
                return m_AddIn;
            }
        }

        #endregion

        #endregion
        
        #region Public Interface

        #region Methods

        public void Unload()
        {

        }

        /// <summary>
        /// Detaching must come before Clear: after Clear the list no longer refers to the lines, so
        /// they could not be taken out of their viewports.
        /// </summary>
        public void Reset()
        {
            this.ResetButtonStates();
            this.DetachMeasureLines();
            m_MeasureLines.Clear();
            // Setting DataContext to null first makes the next assignment a real change even when
            // the customer object is the same.
            this.DataContext = null;       // Damit wird gewährleistet, daß das binding im gleich darauf folgenden Einweisungsaufruf auch wirklich vorgenommen wird. 
            this.DataContext = AddIn.Customer;
        }

        /// <summary>
        /// Loads the models first, then sets check and enable states of the button groups to match
        /// the chosen model type; other model types only reload the models.
        /// </summary>
        public void SwitchModelMode(ModelType modelType, bool resetCameras)
        {
            // zuerst Modell umschalten, sonst wirken Button-Events für Anatomie
            this.DisplayModels(modelType, resetCameras);

            // alle anderen Buttons deaktivieren
            switch (modelType)
            {
                case ModelType.Foot:
                    SetIsChecked(m_MeasureToolButtons, false);
                    SetIsChecked(m_AnatomyModeButtons, false);
                    // measureModeButton is in m_ModeButtons and not excluded here, so it ends up
                    // unchecked, and the next SetMaterialVisibility for the measure indicator
                    // fades it to opacity 0.
                    SetIsChecked(m_ModeButtons, false, this.footModeButton);
                    SetIsEnabled(m_MeasureToolButtons, false);
                    SetIsEnabled(m_AnatomyModeButtons, false);
                    SetIsEnabled(m_IndicatorButtons, true);
                    this.measureModeButton.IsEnabled = true;
                    showDeficitIndicatorsButton.IsChecked = true;
                    if (footModeButton.IsChecked != true)
                        footModeButton.IsChecked = true;        // die InCode-Aktualisierung führt von alleine noch kein Click-Event aus
                    this.AttachMeasureLines();
                    // Uses the default 0.5 second fade; the bool is mapped to opacity 1 or 0.
                    this.SetMaterialVisibility(MeasureIndicatorMaterialName, measureModeButton.IsChecked.GetValueOrDefault());
                    this.SetMaterialVisibility(DeficitIndicatorMaterialName, showDeficitIndicatorsButton.IsChecked.GetValueOrDefault());
                    break;
                case ModelType.Skeleton:
                    SetIsChecked(m_MeasureToolButtons, false);
                    SetIsChecked(m_AnatomyModeButtons, false, this.showBonesAnatomyButton);
                    SetIsChecked(m_ModeButtons, false, this.anatomyModeButton);
                    SetIsEnabled(m_IndicatorButtons, false);
                    SetIsEnabled(m_MeasureToolButtons, false);
                    this.measureModeButton.IsEnabled = false;
                    SetIsEnabled(m_AnatomyModeButtons, true);
                    if (showBonesAnatomyButton.IsChecked != true)
                        showBonesAnatomyButton.IsChecked = true;    // die InCode-Aktualisierung führt von alleine noch kein Click-Event aus
                    this.DetachMeasureLines();
                    // Duration 0 makes the opacity jump straight to 0 instead of fading.
                    this.SetMaterialVisibility(MeasureIndicatorMaterialName, false, 0, blinking: false);     // sofort ausblenden, sonst sieht man die Hinweistexte
                    this.SetMaterialVisibility(DeficitIndicatorMaterialName, false, 0, blinking: false);     // sofort ausblenden, sonst sieht man die Hinweistexte
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsMeasureModeEnabled
        {
            get
            {
                return m_IsMeasureModeEnabled;
            }
            private set
            {
                if (m_IsMeasureModeEnabled != value)
                {
                    m_IsMeasureModeEnabled = value;
                    this.OnPropertyChanged("IsMeasureModeEnabled");
                }
            }
        }

        public bool IsMeasureToolActive
        {
            get
            {
                return m_IsMeasureToolActive;
            }
            // Unlike the other setters this one has no equality check, so every assignment resets
            // the cursors, reorders the grid children and raises PropertyChanged.
            private set
            {
                m_IsMeasureToolActive = value;
                // A cross cursor in both viewports shows that clicks on a foot will place measure
                // points.
                this.leftViewport3D.Cursor = rightViewport3D.Cursor = m_IsMeasureToolActive ? Cursors.Cross : Cursors.Arrow;
                this.ChangeViewportsZIndex(m_IsMeasureToolActive);
                this.OnPropertyChanged("IsMeasureToolActive");
            }
        }

        /// <summary>
        /// Derived from SelectedMeasureVisual; it has no setter of its own, so the
        /// SelectedMeasureVisual setter raises its change notice.
        /// </summary>
        public bool IsMeasureVisualSelected
        {
            get
            {
                return this.SelectedMeasureVisual != null;
            }
        }

        /// <summary>
        /// An unchecked or null button state counts as not visible.
        /// </summary>
        public bool IsDeficitIndicatorVisible
        {
            get
            {
                return showDeficitIndicatorsButton.IsChecked.GetValueOrDefault(false);
            }
        }
        public MeasureLineVisual3D SelectedMeasureVisual
        {
            get
            {
                return m_SelectedMeasureVisual;
            }
            // Swaps materials so that at most one line shows the selected material: the old
            // selection gets the default material back before the new one is marked.
            private set
            {
                if (m_SelectedMeasureVisual != value)
                {
                    // vorheriges Material wiederherstellen
                    if (m_SelectedMeasureVisual != null)
                        m_SelectedMeasureVisual.Material = this.DefaultMeasureLineMaterial;
                    m_SelectedMeasureVisual = value;
                    // Selektionsmaterial und -Event
                    if (m_SelectedMeasureVisual != null)
                        m_SelectedMeasureVisual.Material = this.SelectedMeasureLineMaterial;
                    this.OnPropertyChanged("SelectedMeasureVisual");
                    this.OnPropertyChanged("IsMeasureVisualSelected");
                }
            }
        }

        #endregion

        #endregion

        #region Internal

        /// <summary>
        /// Raises PropertyChanged with the given name; nothing happens when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region View-Management

        /// <summary>
        /// Fits each model against its picture box, left to left and right to right.
        /// </summary>
        private void FitModels(FsPictureBoxHost pictureBoxHost)
        {
            AddIn.FitModel(this.leftModel.Content, pictureBoxHost.PictureBoxLeft);
            AddIn.FitModel(this.rightModel.Content, pictureBoxHost.PictureBoxRight);
        }

        /// <summary>
        /// Animation time 0 makes both viewports jump to the extents at once.
        /// </summary>
        private void ZoomExtents()
        {
            leftViewport3D.ZoomExtents(0);
            rightViewport3D.ZoomExtents(0);
        }

        private void ResetModels()
        {
            AddIn.ResetModel(this.leftModel.Content);
            AddIn.ResetModel(this.rightModel.Content);
        }

        private void ResetCameras()
        {
            AddIn.ResetCamera(this.leftCamera);
            AddIn.ResetCamera(this.rightCamera);
        }

        /// <summary>
        /// The left camera gets negated Y and Z angles, so the two feet are seen as mirror images.
        /// Example: the default view (-15, 45, 0) uses Y = 45 on the right and Y = -45 on the left.
        /// The look direction is the negated position, so each camera aims at the world origin,
        /// and the up direction is turned with the position, so it is never parallel to the look.
        /// Zoom and camera move both run over 1000 ms.
        /// </summary>
        private void MoveCameras(double rotationX, double rotationY, double rotationZ)
        {
            this.leftViewport3D.ZoomExtents(1000);
            
            // Passing -rotationY and -rotationZ mirrors the left view; rotationX keeps its sign on
            // both sides.
            var posLeft = this.GetCameraPosition(this.leftCamera, rotationX, -rotationY, -rotationZ, out Vector3D upLeft);
            var lookLeft = posLeft.ToVector3D() * -1.0;
            CameraHelper.AnimateTo(leftCamera, posLeft, lookLeft, upLeft, 1000);

            this.rightViewport3D.ZoomExtents(1000);
            var posRight = GetCameraPosition(this.rightCamera, rotationX, rotationY, rotationZ, out Vector3D upRight);
            var lookRight = posRight.ToVector3D() * -1.0;
            CameraHelper.AnimateTo(rightCamera, posRight, lookRight, upRight, 1000);
        }

        /// <summary>
        /// Builds a camera position from angles in degrees. The point (0, 0, d), where d is the
        /// current distance from CenterOfOrigin to the camera, is turned about X, then Y, then Z,
        /// each about CenterOfOrigin. Only the distance of the current position is kept, not its
        /// direction. Example with the centre at the origin: d = 10 and angles (0, 90, 0) move (0,
        /// 0, 10) to (10, 0, 0). The up direction is DefaultCameraUpDirection turned alike.
        /// </summary>
        private Point3D GetCameraPosition(PerspectiveCamera camera, double angleX, double angleY, double angleZ, out Vector3D upDirection)
        {
            // Only the distance of this position from CenterOfOrigin is used by the last line.
            var camPt = camera.Position;

            var matrix = default(Matrix3D);
            matrix.RotateAt(new Quaternion(new Vector3D(1, 0, 0), angleX), FootStepsAnalysis3DAddIn.CenterOfOrigin);
            matrix.RotateAt(new Quaternion(new Vector3D(0, 1, 0), angleY), FootStepsAnalysis3DAddIn.CenterOfOrigin);
            matrix.RotateAt(new Quaternion(new Vector3D(0, 0, 1), angleZ), FootStepsAnalysis3DAddIn.CenterOfOrigin);
            upDirection = matrix.Transform(FootStepsAnalysis3DAddIn.DefaultCameraUpDirection);
                                    
            return matrix.Transform(new Point3D(0, 0, FootStepsAnalysis3DAddIn.CenterOfOrigin.DistanceTo(camPt)));
        }

        /// <summary>
        /// Convenience overload that resets the cameras and moves them to the default view.
        /// </summary>
        private void DisplayModels(ModelType modelType)
        {
            this.DisplayModels(modelType, resetCameras: true);
        }

        /// <summary>
        /// Order: models are loaded, the viewports zoom to them, deficit indicators get the
        /// button's state, and only then are cameras optionally reset and animated.
        /// </summary>
        private void DisplayModels(ModelType modelType, bool resetCameras)
        {
            this.LoadModels(modelType);
            this.ZoomExtents();
            this.SetDeficitIndicatorVisibility(this.IsDeficitIndicatorVisible);
            if (resetCameras)
            {
                this.ResetCameras();
                this.MoveCamerasToDefaultPos();
            }
        }

        /// <summary>
        /// Rebuilds both viewports for the given model type: clears added visuals, loads the
        /// models, applies materials and adds the per-type extra visuals.
        /// </summary>
        private void LoadModels(ModelType modelType)
        {
            // The ResourceManager reads the embedded model files used by LoadModel when no WPF
            // resource of that name exists.
            var resourceManager = new ResourceManager("JaldeVia.FootSteps.AddIns.Properties.Resources", typeof(Properties.Resources).Assembly);

            // Removes from the end so the remaining indices stay valid; the first three children
            // (indices 0 to 2) are kept, the rest are visuals added by a previous load.
            for (int i = leftViewport3D.Children.Count - 1; i > 2; i--)
            {
                leftViewport3D.Children.RemoveAt(i);
            }
            for (int i = rightViewport3D.Children.Count - 1; i > 2; i--)
            {
                rightViewport3D.Children.RemoveAt(i);
            }
            this.leftModel.Content = LoadModel(resourceManager, AddIn.PictureBoxLeft, modelType);
            this.rightModel.Content = LoadModel(resourceManager, AddIn.PictureBoxRight, modelType);

            // The casts assume LoadModel returned a Model3DGroup; the names set next identify the
            // foot groups for hit tests in viewport3D_MouseUp.
            Model3DGroup leftModelGroup = (Model3DGroup)this.leftModel.Content;
            leftModelGroup.SetName(LeftFootModelName);
            Model3DGroup rightModelGroup = (Model3DGroup)this.rightModel.Content;
            rightModelGroup.SetName(RightFootModelName);
            
            if (modelType == ModelType.Foot || modelType == ModelType.Skeleton)
            {
                // The left group's child count decides for both sides: with more than one child,
                // child 0 gets the default material and the others the deficit material of each
                // side's foot type; with one child, only the default material.
                if (leftModelGroup.Children.Count > 1)
                {
                    ApplyDefaultAndDeficitMaterials(leftModelGroup, DoNotCloneMaterial, GetDeficitMaterialName(LeftFootAnalyzer.FootType, LeftFootAnalyzer.IsSkewFoot));
                    ApplyDefaultAndDeficitMaterials(rightModelGroup, DoNotCloneMaterial, GetDeficitMaterialName(RightFootAnalyzer.FootType, RightFootAnalyzer.IsSkewFoot));
                }
                else if (leftModelGroup.Children.Count == 1)
                {
                    // Modelle, die auf das Standardmaterial gesetzt werden
                    ApplyMaterial(leftModelGroup, index: 0, materialResourceName: DefaultMaterialName, cloneResource: DoNotCloneMaterial);
                    ApplyMaterial(rightModelGroup, index: 0, materialResourceName: DefaultMaterialName, cloneResource: DoNotCloneMaterial);
                }
            }
            else
            {
                throw new Exception("Unhandled model type!");
            }
            // Models are reset before fitting so each fit starts from the untransformed model.
            this.ResetModels();
            // Without a customer the models stay unfitted and get no labels, indicators or
            // legends.
            if (AddIn.Customer != null)
            {
                this.FitModels(AddIn.PictureBoxHost); 
                // zusätzliche Visualisierung
                switch (modelType)
                {
                    // Foot mode adds a foot-type label to each viewport and the circumference
                    // indicator groups into each model group; skeleton mode adds bone legends
                    // instead.
                    case ModelType.Foot:
                        this.AddFootTypeLabelVisual(leftViewport3D, leftModelGroup, this.AddIn.PictureBoxLeft);
                        this.AddFootTypeLabelVisual(rightViewport3D, rightModelGroup, this.AddIn.PictureBoxRight);
                        this.AddMeasureIndicatorModels(leftModelGroup, this.AddIn.PictureBoxLeft);
                        this.AddMeasureIndicatorModels(rightModelGroup, this.AddIn.PictureBoxRight);
                        break;
                    case ModelType.Skeleton:
                        this.AddBonesLegendVisuals(leftViewport3D, leftModelGroup, Side.Left, AddIn.PictureBoxLeft.FootAnalyzer);
                        this.AddBonesLegendVisuals(rightViewport3D, rightModelGroup, Side.Right, AddIn.PictureBoxRight.FootAnalyzer);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Looks for a WPF resource named by GetModelResourceName first, and only when none is
        /// found reads the embedded bytes and parses them as an OBJ model. If neither source has
        /// the name, GetObject yields null and the MemoryStream constructor throws.
        /// </summary>
        private Model3DGroup LoadModel(ResourceManager resourceManager, FsPictureBox pictureBox, ModelType modelType)
        {
            // For example, a left foot with type Normal in foot mode gives LeftFootMaleNormal, and
            // a right foot in skeleton mode gives RightFootSkeleton.
            string modelName = this.GetModelResourceName(AddIn.Customer.Gender, pictureBox.Side, pictureBox.FootAnalyzer.FootType, 
                                                         pictureBox.FootAnalyzer.IsSkewFoot, modelType);
            var model = this.TryFindResource(modelName) as Model3DGroup;
            if (model == null)
            {
                using (Stream ms = new MemoryStream(resourceManager.GetObject(modelName) as byte[]))
                {
                    model = AddIn.LoadModel(ms, ModelFormat._obj);
                }
            }
            return model;
        }

        /// <summary>
        /// Does nothing for groups with fewer than two children, since child 1 is taken as the mesh
        /// to label.
        /// </summary>
        private void AddFootTypeLabelVisual(HelixViewport3D viewport, Model3DGroup modelGroup, FsPictureBox pictureBox)
        {
            if (modelGroup.Children.Count > 1)
            {
                var footMesh = modelGroup.Children[1];
                if (footMesh != null)
                {
                    string text = AnalysisHelper.GetFootTypeText(pictureBox.FootAnalyzer.FootType, pictureBox.FootAnalyzer.IsSkewFoot);
                    // Bounds are taken after the group transform, so the label sits in the same
                    // space as the displayed model.
                    var bounds = modelGroup.Transform.TransformBounds(footMesh.Bounds);
                    var center = Fs3DModelHelper.GetCenter(bounds);
                    // The label point lies one box width outward (negative X for the left foot,
                    // positive for the right) and one box height down. Example: centre (0, 0, 0),
                    // SizeX 10, SizeY 20 on the left gives (-10, -20, 0).
                    var vLabel = center + new Vector3D(pictureBox.Side == Side.Left ? -bounds.SizeX : bounds.SizeX, -bounds.SizeY, 0);
                    viewport.Children.Add(HelixToolkitHelpers.CreateLinesVisual(vLabel, center, 1, Colors.Gray));
                    var textVisual = HelixToolkitHelpers.CreateTextVisual(text, vLabel);
                    // The name carries the side, as FootTypeLabelLeft or FootTypeLabelRight.
                    textVisual.SetName(string.Format("FootTypeLabel{0}", pictureBox.Side));
                    viewport.Children.Add(textVisual);
                }
            }
        }

        /// <summary>
        /// Creates the bone legend visuals for one side and adds them to that viewport.
        /// </summary>
        private void AddBonesLegendVisuals(HelixViewport3D viewport3D, Model3DGroup modelGroup, Side side, IFootAnalyzer footAnalyzer)
        {
            var visuals = CreateBonesLegendVisuals(side, modelGroup.Transform, footAnalyzer);
            HelixToolkitHelpers.AddToViewport(viewport3D, visuals);
        }

        /// <summary>
        /// Builds bone legend texts and gray leader lines in model coordinates, then gives them all
        /// one transform from the add-in so they follow the model's placement.
        /// </summary>
        private IList<Visual3D> CreateBonesLegendVisuals(Side side, Transform3D transform, IFootAnalyzer footAnalyzer)
        {
            // Passed as the box to GetDefaultmodelTransformationMatrix together with side and
            // analyzer.
            var footPart = new Rect3D(-2.255159, -4.738294, -5.31773, 4.565284, 18.678848, 10.573652);

            int xF;
            Vector3D positionOffset;
            // The left side keeps X, the right side negates it, and each adds its own offset.
            if (side == Side.Left)
            {
                positionOffset = new Vector3D(3.9882900714874268, 4.5000000000000000, 0.0000000000000000) * -1;
                xF = 1;
            }
            else
            {
                positionOffset = new Vector3D(-3.9923777580261230, 4.5000000000000000, 0.0000000000000000) * -1;
                xF = -1;
            }
            // Example on the left: getPoint(5, -3, 6) = (5, -3, 6) + (-3.98829, -4.5, 0) =
            // (1.01171, -7.5, 6). On the right the same call gives (-5, -3, 6) + (3.99238, -4.5,
            // 0) = (-1.00762, -7.5, 6).
            Point3D getPoint(double x, double y, double z) => new Point3D(x * xF, y, z) + positionOffset;

            List<Visual3D> visuals = new List<Visual3D>(); 
            // Each legend entry is a text at its first point plus one gray line from there to each
            // following point.
            visuals.AddRange(
                this.CreateLegendVisuals(LngTextProvider.GetText("LabelBonesDistalBones"), 
                                         getPoint(5, -3, 6), 
                                         getPoint(3.3, -4.3, 5), getPoint(4.5, -4.6, 5.1), getPoint(5, -4.6, 4.7), 
                                         getPoint(5, -3, 6), getPoint(5, -3, 6)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesMiddleBones"),
                                         getPoint(5, -2.75, 4.75),
                                         getPoint(4.4, -4.4, 4.6), getPoint(5, -4.5, 4.2), getPoint(5.6, -4.5, 3.8)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesProximalBones"),
                                         getPoint(4.8, -2.5, 3.2),
                                         getPoint(3.1, -4.0, 3.9), getPoint(4.2, -4.2, 3.6), getPoint(4.7, -4.2, 3.3), 
                                         getPoint(5.3, -4.4, 2.9), getPoint(5.9, -4.4, 2.4)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesMetatarsalBones"),
                                         getPoint(4.8, -1.5, 2.0), 
                                         getPoint(3.0, -3.5, 1.8), getPoint(3.8, -3.6, 1.7), 
                                         getPoint(4.3, -3.6, 1.5), getPoint(4.8, -3.9, 1.1), getPoint(5.3, -4.1, 0.7)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesCuneiforms"),
                                         getPoint(2.2, -2.4, -0.4),
                                         getPoint(2.6, -2.8, -0.3), getPoint(3.2, -2.7, -0.4), getPoint(3.7, -2.7, -0.6)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesCuboid"),
                                         getPoint(5.2, -2.3, -1.3),
                                         getPoint(4.7, -3.3, -1.3)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesTalus"),
                                         getPoint(3.4, -1.5, -1.4),
                                         getPoint(3.4, -2.0, -2.2)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesTibia"),
                                         getPoint(3.1, 0.1, -2.2),
                                         getPoint(3.1, -0.1, -3.0)));
            visuals.AddRange(
                CreateLegendVisuals(LngTextProvider.GetText("LabelBonesCalcaneus"),
                                         getPoint(3.2, -2.8, -5.7),
                                         getPoint(3.2, -3.2, -5.2)));
            // Five further gray lines drawn with the same mirrored points, followed by three group
            // headings.
            visuals.Add(HelixToolkitHelpers.CreateLinesVisual(getPoint(3.5, -5.7, -5.3), getPoint(4.5, -5.7, +5.2), 1.0, Colors.Gray));
            visuals.Add(HelixToolkitHelpers.CreateLinesVisual(getPoint(4.5, -5.7, 5.2), getPoint(4.5, -4.7, 5.2), 1.0, Colors.Gray));
            visuals.Add(HelixToolkitHelpers.CreateLinesVisual(getPoint(3.9, -5.7, -1.1), getPoint(3.9, -4.7, -1.1), 1.0, Colors.Gray));
            visuals.Add(HelixToolkitHelpers.CreateLinesVisual(getPoint(4.2, -5.7, 2.0), getPoint(4.2, -4.7, 2.0), 1.0, Colors.Gray));
            visuals.Add(HelixToolkitHelpers.CreateLinesVisual(getPoint(3.5, -5.7, -5.3), getPoint(3.5, -4.0, -5.3), 1.0, Colors.Gray));

            visuals.AddRange(
                EnumerationHelper.Enumerate(
                    HelixToolkitHelpers.CreateTextVisual(LngTextProvider.GetText("LabelBonesPhalanges"), getPoint(4.4, -5.2, 3.7)),
                    HelixToolkitHelpers.CreateTextVisual(LngTextProvider.GetText("LabelBonesMetatarsals"), getPoint(4.1, -5.2, 0.5)),
                    HelixToolkitHelpers.CreateTextVisual(LngTextProvider.GetText("LabelBonesTarsals"), getPoint(3.7, -5.2, -3.1))));

            // One MatrixTransform3D instance is shared by all legend visuals.
            var transformMatrix = new MatrixTransform3D(AddIn.GetDefaultmodelTransformationMatrix(footPart, side, footAnalyzer));
            foreach (var visual in visuals)
            {
                visual.Transform = transformMatrix;
            }
            return visuals;
        }

        /// <summary>
        /// Lazy sequence: the text visual first, then one line per target; AddRange enumerates it
        /// at once, so the visuals are built in that call.
        /// </summary>
        private IEnumerable<Visual3D> CreateLegendVisuals(string text, Point3D labelPos, params Point3D[] targetPositions)
        {
            yield return HelixToolkitHelpers.CreateTextVisual(text, labelPos);
            foreach (var targetPos in targetPositions)
            {
                yield return HelixToolkitHelpers.CreateLinesVisual(labelPos, targetPos, 1, Colors.Gray);
            }
        }

        /// <summary>
        /// Adds the five indicator groups of the given side to the model group. The groups are
        /// shared resources, so the Contains check keeps one from being added twice when the same
        /// model group is reused.
        /// </summary>
        private void AddMeasureIndicatorModels(Model3DGroup modelGroup, FsPictureBox pictureBox)
        {
            var measureIndicatorMaterial = FindResource(MeasureIndicatorMaterialName) as Material;
            var measureIndicatorResourceNames = GetMeasureIndicatorResourceNames(pictureBox.Side);
            foreach (string measureIndicatorResourceName in measureIndicatorResourceNames)
            {
                var measureIndicatorGroup = this.FindResource(measureIndicatorResourceName) as Model3DGroup;
                // Naming the resource group lets later code recognise it by one of the names from
                // GetMeasureIndicatorResourceNames.
                measureIndicatorGroup.SetName(measureIndicatorResourceName);
                this.ApplyMaterial(measureIndicatorGroup, measureIndicatorMaterial, DoNotCloneMaterial);
                if (modelGroup.Children.Contains(measureIndicatorGroup) == false)
                    modelGroup.Children.Add(measureIndicatorGroup);
            }
        }

        /// <summary>
        /// Wraps a light resource in a LightVisual3D and adds it to the viewport.
        /// </summary>
        private void AddLight(HelixViewport3D viewport, string lightResourceName)
        {
            Light light = FindResource(lightResourceName) as Light;
            viewport.Children.Add(new LightVisual3D() { Content = light });
        }

        /// <summary>
        /// Applies the default material to child 0 and the generic deficit material to the rest.
        /// </summary>
        private void ApplyMaterials(Model3DGroup modelGroup, bool cloneResource)
        {
            this.ApplyDefaultAndDeficitMaterials(modelGroup, cloneResource, DeficitIndicatorMaterialName);
        }

        /// <summary>
        /// Child 0 gets DefaultMaterial; children 1 and up get the named material, unless the name
        /// is null or empty, in which case they are left as they are. An empty group is left
        /// untouched.
        /// </summary>
        private void ApplyDefaultAndDeficitMaterials(Model3DGroup modelGroup, bool cloneResource, string materialResourceName)
        {
            if (modelGroup.Children.Count == 0)
                return;
            this.ApplyMaterial(modelGroup, 0, DefaultMaterialName, cloneResource);

            if (modelGroup.Children.Count > 1 && string.IsNullOrEmpty(materialResourceName) == false)
            {
                for (int i = 1; i < modelGroup.Children.Count; i++)
                {
                    this.ApplyMaterial(modelGroup, i, materialResourceName, cloneResource);
                }
            }
        }

        /// <summary>
        /// Looks up the resource and applies it to one child, whether a single geometry or a nested
        /// group; an index past the end does nothing.
        /// </summary>
        private void ApplyMaterial(Model3DGroup model, int index, string materialResourceName, bool cloneResource)
        {
            if (index < model.Children.Count)
            {
                Material material = FindResource(materialResourceName) as Material;
                var child = model.Children[index];
                if (child is GeometryModel3D)
                {
                    this.ApplyMaterial(child as GeometryModel3D, material, cloneResource);
                }
                else if (child is Model3DGroup)
                {
                    this.ApplyMaterial(child as Model3DGroup, material, cloneResource);
                }
            }
        }

        /// <summary>
        /// Walks the group recursively and puts the material on every GeometryModel3D found at any
        /// depth.
        /// </summary>
        private void ApplyMaterial(Model3DGroup modelGroup, Material material, bool cloneResource)
        {
            foreach (var child in modelGroup.Children)
            {
                if (child is Model3DGroup)
                {
                    this.ApplyMaterial((Model3DGroup)child, material, cloneResource);
                }
                else if (child is GeometryModel3D)
                {
                    this.ApplyMaterial((GeometryModel3D)child, material, cloneResource);
                }
            }
        }

        private void ApplyMaterial(GeometryModel3D modelGeometry, Material material, bool cloneResource)
        {
            // Front and back faces get the same material, so the model also shows it from inside;
            // with cloning, each face gets its own copy.
            modelGeometry.Material = cloneResource ? material.Clone() : material;
            modelGeometry.BackMaterial = cloneResource ? material.Clone() : material;
        }


        /// <summary>
        /// Adds the resource material to the first child's MaterialGroup unless it is already in
        /// it.
        /// </summary>
        private void AddMaterial(Model3DGroup model, string materialResourceName)
        {
            Material material = FindResource(materialResourceName) as Material;
            MaterialGroup materialGroup = GetMaterialGroup(model);
            if (materialGroup.Children.Contains(material) == false)
                materialGroup.Children.Add(material);
        }

        /// <summary>
        /// Removes the resource material from the first child's MaterialGroup if present.
        /// </summary>
        private void RemoveMaterial(Model3DGroup model, string materialResourceName)
        {
            MaterialGroup materialGroup = GetMaterialGroup(model);
            Material material = FindResource(materialResourceName) as Material;
            if (materialGroup.Children.Contains(material))
                materialGroup.Children.Remove(material);
        }

        private MaterialGroup GetMaterialGroup(Model3DGroup model)
        {
            return GetMaterialGroup(model, false);
        }

        /// <summary>
        /// Uses the first child, which must be a GeometryModel3D; otherwise null is returned. A
        /// plain front material is first wrapped in a new MaterialGroup so materials can be added
        /// beside it.
        /// </summary>
        private MaterialGroup GetMaterialGroup(Model3DGroup model, bool backMaterial)
        {
            MaterialGroup materialGroup = null;
            if (model.Children != null && model.Children.Count > 0 && model.Children[0] is GeometryModel3D)
            {
                GeometryModel3D geometry = model.Children[0] as GeometryModel3D;
                if ((geometry.Material is MaterialGroup) == false)
                {
                    geometry.Material = new MaterialGroup() { Children = { geometry.Material } };
                }
                materialGroup = (MaterialGroup)(backMaterial ? geometry.BackMaterial : geometry.Material);
            }
            return materialGroup;
        }

        /// <summary>
        /// Normal gives null, which SetMaterialVisibility treats as nothing to do. Skew feet use
        /// the FootSkewForward name. Example: Flattened without skew gives
        /// DeficitFlattenedIndicatorMaterial.
        /// </summary>
        private string GetDeficitMaterialName(FootType footType, bool isSkewFoot)
        {
            if (footType == FootType.Normal)
                return null;
            else if (isSkewFoot)
                return GetDeficitMaterialName(FootType.FootSkewForward, false);
            else
                return string.Format("Deficit{0}IndicatorMaterial", footType);
        }

        private void SetMaterialVisibility(string materialResourceName, bool isVisible)
        {
            this.SetMaterialVisibility(materialResourceName, isVisible, FadeInDuration, blinking: false);
        }

        /// <summary>
        /// Maps visible to opacity 1 and hidden to 0.
        /// </summary>
        private void SetMaterialVisibility(string materialResourceName, bool isVisible, double durationSec, bool blinking)
        {
            double opacity = isVisible ? 1 : 0;
            this.SetMaterialVisibility(materialResourceName, opacity, durationSec, blinking);
        }

        /// <summary>
        /// Animates the brushes of all children of the named MaterialGroup resource; a null or
        /// empty name returns without change.
        /// </summary>
        private void SetMaterialVisibility(string materialResourceName, double opacity, double durationSec, bool blinking)
        {
            if (string.IsNullOrEmpty(materialResourceName))
                return;
            var material = FindResource(materialResourceName) as MaterialGroup;
            foreach (var child in material.Children)
            {
                this.AnimateMaterialOpacity(child, opacity, durationSec, blinking);
            }
        }

        /// <summary>
        /// Only diffuse, specular and emissive materials with a SolidColorBrush are animated; other
        /// materials are skipped.
        /// </summary>
        private void AnimateMaterialOpacity(Material material, double opacity, double durationSec, bool blinking)
        {
            SolidColorBrush brush;
            if (material is DiffuseMaterial)
                brush = ((DiffuseMaterial)material).Brush as SolidColorBrush;
            else if (material is SpecularMaterial)
                brush = ((SpecularMaterial)material).Brush as SolidColorBrush;
            else if (material is EmissiveMaterial)
                brush = ((EmissiveMaterial)material).Brush as SolidColorBrush;
            else
                brush = null;
            if (brush != null)
            {
                // Starts from the brush's current opacity, so a fade that is interrupted continues
                // from where it stopped; duration 0 sets the value at once.
                var opacityAnimation = new DoubleAnimation(brush.Opacity, opacity, TimeSpan.FromSeconds(durationSec));
                // Blinking runs to the target and back without end.
                if (blinking)
                {
                    opacityAnimation.AutoReverse = true;
                    opacityAnimation.RepeatBehavior = RepeatBehavior.Forever;
                }
                brush.BeginAnimation(SolidColorBrush.OpacityProperty, opacityAnimation);
            }
        }

        /// <summary>
        /// Replaces all viewport children with the DefaultLights resource and the given model.
        /// </summary>
        private void SetViewportModel(HelixViewport3D viewport, Model3D model)
        {
            viewport.Children.Clear();
            viewport.Children.Add(new ModelVisual3D() { Content = FindResource("DefaultLights") as Model3D });
            viewport.Children.Add(new ModelVisual3D() { Content = model });
        }

        /// <summary>
        /// Builds the resource key as side, Foot, gender key, foot-type key. Foot types outside the
        /// listed cases add nothing; unknown genders or model types throw NotSupportedException.
        /// </summary>
        private string GetModelResourceName(Gender gender, Side side, FootType footType, bool isSkewFoot, ModelType modelType)
        {
            var sSideKey = side.ToString();
            string sGenderKey, sFootTypeKey;
            switch (modelType)
            {
                case ModelType.Foot:
                    {
                        switch (gender)
                        {
                            case Gender.Female:
                            case Gender.Unisex:
                            case Gender.Male:
                                sGenderKey = "Male";
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                        switch (footType)
                        {
                            case FootType.Supinated:
                            case FootType.NeutralPlus:
                                sFootTypeKey = "HighArch";
                                break;
                            case FootType.Normal:
                                sFootTypeKey = "Normal";
                                break;
                            case FootType.Flattened:
                            case FootType.PronatedProtection:
                                sFootTypeKey = "Flat";
                                break;
                            default:
                                sFootTypeKey = string.Empty;
                                break;
                        }
                        break;
                    }
                case ModelType.Skeleton:
                    {
                        sGenderKey = "Skeleton";
                        sFootTypeKey = string.Empty;
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
            return string.Format("{0}Foot{1}{2}", sSideKey, sGenderKey, sFootTypeKey);
        }

        /// <summary>
        /// All ten indicator names: the five left ones followed by the five right ones.
        /// </summary>
        private static IEnumerable<string> GetMeasureIndicatorResourceNames()
        {
            foreach (var resourceName in GetMeasureIndicatorResourceNames(Side.Left))
            {
                yield return resourceName;
            }
            foreach (var resourceName in GetMeasureIndicatorResourceNames(Side.Right))
            {
                yield return resourceName;
            }
        }

        /// <summary>
        /// Five names for one side, e.g. Left gives LeftUpperCalfMeasure, LeftLowerCalfMeasure,
        /// LeftHeelMeasure, LeftArchMeasure and LeftBallMeasure.
        /// </summary>
        private static IEnumerable<string> GetMeasureIndicatorResourceNames(Side side)
        {
            yield return GetMeasureUpperCalfIndicatorResourceName(side);
            yield return GetMeasureLowerCalfIndicatorResourceName(side);
            yield return GetMeasureHeelIndicatorResourceName(side);
            yield return GetMeasureInstepIndicatorResourceName(side);
            yield return GetMeasureBallIndicatorResourceName(side);
        }

        /// <summary>
        /// Returns the first top-level visual that is not a sphere, tube, billboard text, measure
        /// line or light, or null when none is found.
        /// </summary>
        private ModelVisual3D GetFootVisual(HelixViewport3D viewPort)
        {
            ModelVisual3D footVisual = null;
            foreach (ModelVisual3D visual in HelixToolkitHelpers.GetVisuals(viewPort.Viewport, null))
            {
                if (visual is SphereVisual3D)
                    continue;
                if (visual is TubeVisual3D)
                    continue;
                if (visual is BillboardTextVisual3D)
                    continue;
                if (visual is MeasureLineVisual3D)
                    continue;
                if (visual is DefaultLights)
                    continue;
                footVisual = visual;
                if (footVisual != null)
                    break;
            }
            return footVisual;
        }

        /// <summary>
        /// For each top-level visual, yields it and its direct children when IsNonFootVisual
        /// accepts them; deeper descendants are not visited.
        /// </summary>
        private IEnumerable<ModelVisual3D> GetNonFootVisuals(HelixViewport3D viewPort)
        {
            foreach (ModelVisual3D modelVisual in HelixToolkitHelpers.GetVisuals(viewPort.Viewport, null))
            {
                foreach (ModelVisual3D visual in this.GetVisuals(modelVisual, FootStepsAnalysis3DControl.IsNonFootVisual))
                {
                    yield return visual;
                }
            }
        }

        /// <summary>
        /// Like GetNonFootVisuals, but selects every visual that is not a measure line.
        /// </summary>
        private IEnumerable<ModelVisual3D> GetNonMeasureLineVisuals(HelixViewport3D viewPort)
        {
            foreach (ModelVisual3D modelVisual in HelixToolkitHelpers.GetVisuals(viewPort.Viewport, null))
            {
                foreach (ModelVisual3D visual in this.GetVisuals(modelVisual, FootStepsAnalysis3DControl.IsNonMeasureLineVisual))
                {
                    yield return visual;
                }
            }
        }

        /// <summary>
        /// Checks the visual itself, then its direct children; the collection overload does not
        /// recurse further.
        /// </summary>
        private IEnumerable<ModelVisual3D> GetVisuals(ModelVisual3D modelVisual, Func<Visual3D, bool> isSearchedVisual)
        {
            if (isSearchedVisual(modelVisual))
                yield return modelVisual;
            foreach (ModelVisual3D childVisual in this.GetVisuals(modelVisual.Children, isSearchedVisual))
            {
                yield return childVisual;
            }
        }

        private IEnumerable<ModelVisual3D> GetVisuals(Visual3DCollection visualCollection, Func<Visual3D, bool> isSearchedVisual)
        {
            foreach (ModelVisual3D childVisual in visualCollection)
            {
                if (isSearchedVisual(childVisual))
                {
                    yield return childVisual;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the visual3d is no foot visual.
        /// </summary>
        /// <param name="visual">The visual.</param>
        /// <returns>
        /// <c>true</c> if no foot visual; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNonFootVisual(Visual3D visual)
        {
            // Lights, measure lines and the ten named indicator groups count as not part of the
            // foot; a visual without a name is judged by its type alone.
            if (visual is DefaultLights || MeasureLineVisual3D.IsMeasureLineVisual(visual))
                return true;
            var name = visual.GetName();
            if (name != null)
            {
                foreach (var measureIndicatorResourceName in GetMeasureIndicatorResourceNames())
                {
                    if (name == measureIndicatorResourceName)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True for anything IsMeasureLineVisual rejects.
        /// </summary>
        public static bool IsNonMeasureLineVisual(Visual3D visual)
        {
            if (MeasureLineVisual3D.IsMeasureLineVisual(visual) == false)
                return true;
            return false;
        }

        #endregion

        #region Measuring Helpers

        /// <summary>
        /// Loaded once from resources and then reused; FindResource throws if the key is missing.
        /// </summary>
        private Material DefaultMeasureLineMaterial
        {
            get
            {
                if (m_DefaultMeasureLineMaterial == null)
                    m_DefaultMeasureLineMaterial = (Material)this.FindResource(MeasureLineMaterialName);
                return m_DefaultMeasureLineMaterial;
            }
        }

        private Material SelectedMeasureLineMaterial
        {
            get
            {
                if (m_SelectedMeasureLineMaterial == null)
                    m_SelectedMeasureLineMaterial = (Material)this.FindResource(SelectedMeasureLineMaterialName);
                return m_SelectedMeasureLineMaterial;
            }
        }

        private FsFootAnalyzer LeftFootAnalyzer
        {
            get
            {
                return this.AddIn.PictureBoxLeft.FootAnalyzer;
            }
        }

        private FsFootAnalyzer RightFootAnalyzer
        {
            get
            {
                return this.AddIn.PictureBoxRight.FootAnalyzer;
            }
        }

        /// <summary>
        /// Returns the newest line, or null when no line exists.
        /// </summary>
        private MeasureLineVisual3D GetLastMeasureLine()
        {
            if (m_MeasureLines.Count > 0)
                return m_MeasureLines[m_MeasureLines.Count - 1];
            else
                return null;
        }

        /// <summary>
        /// Befestigt die Anmerkungslinien an den Viewports.
        /// </summary>
        private void AttachMeasureLines()
        {
            this.AttachMeasureLines(leftViewport3D);
            this.AttachMeasureLines(rightViewport3D);
        }

        /// <summary>
        /// Calls AttachToParent on each stored line; the viewport argument is not read.
        /// </summary>
        private void AttachMeasureLines(HelixViewport3D viewport3D)
        {
            foreach (var measureLine in m_MeasureLines)
            {
                measureLine.AttachToParent();
            }
        }

        /// <summary>
        /// Trennt die Anmerkungslinien vom Viewport.
        /// </summary>
        private void DetachMeasureLines()
        {
            this.DetachMeasureLines(leftViewport3D);
            this.DetachMeasureLines(rightViewport3D);
        }

        /// <summary>
        /// Calls DetachFromParent on each stored line; the lines stay in m_MeasureLines.
        /// </summary>
        private void DetachMeasureLines(HelixViewport3D viewport3D)
        {
            foreach (var measureLine in m_MeasureLines)
            {
                measureLine.DetachFromParent();
            }
        }

        /// <summary>
        /// The four centre labels that play info videos; the constructor wires each to the media
        /// directory and play handler.
        /// </summary>
        private IEnumerable<FsMediaLabel> GetMediaLabels()
        {
            yield return centerShoeLabel;
            yield return centerInsoleLabel;
            yield return centerPronationLabel;
            yield return centerFootTypeLabel;
        }

        /// <summary>
        /// Determines which is the representative foot type for a person with both feet examined with the UFAS.
        /// </summary>
        /// <param name="analyzerLeft">The analyzer left.</param>
        /// <param name="analyzerRight">The analyzer right.</param>
        /// <param name="isSkewFoot">if set to <c>true</c> [is skew foot].</param>
        /// <returns>resulting foot type</returns>
        private FootType GetOverallFootType(FsFootAnalyzer analyzerLeft, FsFootAnalyzer analyzerRight, out bool isSkewFoot)
        {
            // Either foot being skewed, by flag or by type FootSkewForward, wins over all other
            // types and sets isSkewFoot to true.
            isSkewFoot = analyzerLeft.IsSkewFoot || analyzerRight.IsSkewFoot;
            FootType footType = FootType.Normal;
            FootType leftFootType = analyzerLeft.FootType;
            FootType rightFootType = analyzerRight.FootType;
            // Then the first type found on either foot in the order PronatedProtection, Flattened,
            // Supinated, NeutralPlus, Normal is used. Example: left Supinated and right Flattened
            // gives Flattened. If neither foot matches any listed type, the result stays Normal.
            if ((leftFootType == FootType.FootSkewForward || rightFootType == FootType.FootSkewForward) || isSkewFoot)
            {
                footType = FootType.FootSkewForward;
                isSkewFoot = true;
            }
            else if (leftFootType == FootType.PronatedProtection || rightFootType == FootType.PronatedProtection)
                footType = FootType.PronatedProtection;
            else if (leftFootType == FootType.Flattened || rightFootType == FootType.Flattened)
                footType = FootType.Flattened;
            else if (leftFootType == FootType.Supinated || rightFootType == FootType.Supinated)
                footType = FootType.Supinated;
            else if (leftFootType == FootType.NeutralPlus || rightFootType == FootType.NeutralPlus)
                footType = FootType.NeutralPlus;
            else if (leftFootType == FootType.Normal || rightFootType == FootType.Normal)
                footType = FootType.Normal;
            return footType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each preset sets camera interaction and then animates to fixed angles; only the sole
        /// view turns off rotating, moving and panning, and the others turn them back on.
        /// </summary>
        private void MoveCamerasToSide() { this.SetCameraEnabledState(true); this.MoveCameras(0, 90, 0); }
        private void MoveCamerasToDefaultPos() { this.SetCameraEnabledState(true); this.MoveCameras(-15, 45, 0); }
        private void MoveCamerasToSole() { this.SetCameraEnabledState(false); this.MoveCameras(90, 0, 0); }
        private void MoveCamerasToHeel() { this.SetCameraEnabledState(true); this.MoveCameras(0, 180, 0); }

        /// <summary>
        /// Steuert Bewegung und Rotation der Kameras inabhängig von der 3D-Kontrolle auf dem jeweiligen Controlpanel
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        private void SetCameraEnabledState(bool isEnabled)
        {
            this.SetCameraEnabledState(this.leftViewport3D, isEnabled);
            this.SetCameraEnabledState(this.rightViewport3D, isEnabled);
        }

        /// <summary>
        /// Steuert Bewegung und Rotation der Kameras inabhängig von der 3D-Kontrolle auf dem jeweiligen Controlpanel.
        /// </summary>
        /// <param name="viewport3D">The viewport3 d.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        private void SetCameraEnabledState(HelixViewport3D viewport3D, bool isEnabled)
        {
            // One switch for rotation, moving and panning of the viewport.
            viewport3D.IsRotationEnabled = viewport3D.IsMoveEnabled = viewport3D.IsPanEnabled = isEnabled;
        }

        /// <summary>
        /// The IsChecked guard avoids setting the button again when it is already checked, such as
        /// when called from measureModeButton_Checked.
        /// </summary>
        private void EnableMeasuring()
        {
            if (measureModeButton.IsChecked != true)
                measureModeButton.IsChecked = true;
            this.IsMeasureModeEnabled = true;
            SetIsEnabled(m_MeasureToolButtons, true);
        }

        /// <summary>
        /// Ends any pending measurement and disables the measure tools; EndMeasuring also clears
        /// the mode flags and unchecks the mode button.
        /// </summary>
        private void DisableMeasuring()
        {
            this.CancelMeasuring();
            SetIsEnabled(m_MeasureToolButtons, false);
        }

        /// <summary>
        /// Turns on measure mode and the tool if needed, then adds a new line whose start is the
        /// clicked point and whose end is not yet set.
        /// </summary>
        private void StartMeasuring(HelixViewport3D viewPort, Point3D pt)
        {
            if (this.IsMeasureModeEnabled == false)
                this.EnableMeasuring();

            if (this.IsMeasureToolActive == false)
                this.IsMeasureToolActive = true;

            var measureLine = new MeasureLineVisual3D(viewPort, pt, null, this.DefaultMeasureLineMaterial, AddIn.ModelScale, isMeasuring: true);
            m_MeasureLines.Add(measureLine);
        }

        /// <summary>
        /// Adds the clicked point; at the second point the last line gets its end, the pending
        /// points are cleared and the line becomes the selection. With the tool inactive, the point
        /// is not stored.
        /// </summary>
        private bool ContinueMeasuring(HelixViewport3D viewPort, Point3D pt)
        {
            bool handled = true;
            if (this.IsMeasureToolActive)
            {
                m_SelectedPoints.Add(pt);
                // After the first click the list holds one point, so the line stays open and
                // viewport3D_MouseMove drags its end.
                if (m_SelectedPoints.Count > 1)
                {
                    MeasureLineVisual3D measureLine = GetLastMeasureLine();
                    if (measureLine != null)
                    {
                        measureLine.To = pt;
                        m_SelectedPoints.Clear();
                        /// Message im control bindet den veränderten Wert in der UI
                        SelectedMeasureVisual = measureLine;
                        handled = true;
                    }
                }
            }
            return handled;
        }

        /// <summary>
        /// A pending point means the last line was never finished, so that line is detached and
        /// dropped. Finished lines stay.
        /// </summary>
        private void EndMeasuring()
        {
            if (m_SelectedPoints.Count > 0)
            {
                m_SelectedPoints.Clear();
                MeasureLineVisual3D measureLine = GetLastMeasureLine();
                if (measureLine != null)
                {
                    measureLine.DetachFromParent();
                    m_MeasureLines.Remove(measureLine);
                }
            }
            // Clears both flags and returns the measure buttons to unchecked and disabled.
            this.IsMeasureModeEnabled = false;
            this.IsMeasureToolActive = false;
            measureModeButton.IsChecked = false;
            SetIsChecked(m_MeasureToolButtons, false);
            SetIsEnabled(m_MeasureToolButtons, false);
        }

        private void CancelMeasuring()
        {
            this.EndMeasuring();
        }

        /// <summary>
        /// Takes the line out of its viewport and out of the list; the selection is not changed
        /// here.
        /// </summary>
        private void DeleteMeasureLine(MeasureLineVisual3D measureLine)
        {
            measureLine.DetachFromParent();
            m_MeasureLines.Remove(measureLine);
        }

        /// <summary>
        /// After deleting, the newest remaining line becomes the selection, or none when the list
        /// is empty.
        /// </summary>
        private void DeleteSelectedMeasureVisual()
        {
            if (this.SelectedMeasureVisual != null)
            {
                this.DeleteMeasureLine(SelectedMeasureVisual);
                SelectedMeasureVisual = this.GetLastMeasureLine();
            }
        }

        /// <summary>
        /// Panel children later in the collection draw above earlier ones: toFront appends the
        /// viewports and buttons at the end, otherwise they are inserted at index 0 in reverse so
        /// their order stays left, right, buttons at the start.
        /// </summary>
        private void ChangeViewportsZIndex(bool toFront)
        {
            mainGrid.Children.Remove(leftViewport3D);
            mainGrid.Children.Remove(rightViewport3D);
            mainGrid.Children.Remove(buttonGrid);
            if (toFront)
            {
                mainGrid.Children.Add(this.leftViewport3D);
                mainGrid.Children.Add(this.rightViewport3D);
                mainGrid.Children.Add(this.buttonGrid);
            }
            else
            {
                mainGrid.Children.Insert(0, this.buttonGrid);
                mainGrid.Children.Insert(0, this.rightViewport3D);
                mainGrid.Children.Insert(0, this.leftViewport3D);
            }
        }

        private void SetMeasureIndiciatorVisibility(bool visible)
        {
            this.SetMaterialVisibility(MeasureIndicatorMaterialName, visible);
        }

        /// <summary>
        /// Fades the deficit material of each foot's type; a Normal foot gives a null name and is
        /// skipped.
        /// </summary>
        private void SetDeficitIndicatorVisibility(bool visible)
        {
            this.SetMaterialVisibility(GetDeficitMaterialName(LeftFootAnalyzer.FootType, LeftFootAnalyzer.IsSkewFoot), visible);
            this.SetMaterialVisibility(GetDeficitMaterialName(RightFootAnalyzer.FootType, RightFootAnalyzer.IsSkewFoot), visible);
        }

        /// <summary>
        /// Shows the indicators if measure mode has not already done so, then gives every other
        /// circumference indicator the dark material, leaving the named one with its current
        /// material.
        /// </summary>
        private void HighlightCircumferenceIndicator(string indicatorName)
        {
            if (this.IsMeasureModeEnabled == false)
                this.SetMeasureIndiciatorVisibility(true);
            var darkMaterial = FindResource(DarkMeasureIndicatorMaterialName) as Material;
            foreach (var measurementIndicator in this.GetCircumferenceIndicatorNames())
            {
                if (measurementIndicator != indicatorName)
                {
                    // The groups are shared resources, so changing their material changes the
                    // shown indicators. FindResource throws on a missing key; the null check only
                    // covers a resource of another type.
                    var indicator = FindResource(measurementIndicator) as Model3DGroup;
                    if (indicator != null)
                    {
                        this.ApplyMaterial(indicator, darkMaterial, DoNotCloneMaterial);
                    }
                }
            }
        }

        /// <summary>
        /// Gives all ten indicators the normal indicator material again and hides them unless
        /// measure mode keeps them visible.
        /// </summary>
        private void ResetCircumferenceIndicators()
        {
            var indicatorMaterial = FindResource(MeasureIndicatorMaterialName) as Material;
            foreach (var measurementIndicator in this.GetCircumferenceIndicatorNames())
            {
                var indicator = FindResource(measurementIndicator) as Model3DGroup;
                if (indicator != null)
                {
                    this.ApplyMaterial(indicator, indicatorMaterial, DoNotCloneMaterial);
                }
            }
            if (this.IsMeasureModeEnabled == false)
                this.SetMeasureIndiciatorVisibility(false);
        }

        private void ApplyCircumferenceIndicatorsHints()
        {

        }

        /// <summary>
        /// All groups are unchecked except the deficit and foot buttons, which are then set checked
        /// explicitly; indicator buttons are enabled, tools and anatomy buttons disabled.
        /// </summary>
        private void ResetButtonStates()
        {
            SetIsChecked(m_MeasureToolButtons, false);
            SetIsChecked(m_AnatomyModeButtons, false);
            SetIsChecked(m_IndicatorButtons, false, this.showDeficitIndicatorsButton);
            SetIsChecked(m_ModeButtons, false, this.footModeButton);
            SetIsEnabled(m_IndicatorButtons, true);
            SetIsEnabled(m_MeasureToolButtons, false);
            SetIsEnabled(m_AnatomyModeButtons, false);

            showDeficitIndicatorsButton.IsChecked = true;
            footModeButton.IsChecked = true;
        }

        private void SetIsChecked(IEnumerable<UIElement> buttons, bool isChecked)
        {
            SetIsChecked(buttons, isChecked, excludedButtons: null);
        }

        private void SetIsChecked(IEnumerable<UIElement> buttons, bool isChecked, UIElement excludedButton)
        {
            SetIsChecked(buttons, isChecked, new UIElement[] { excludedButton });
        }

        /// <summary>
        /// Buttons found in excludedButtons are left as they are; a null array excludes none.
        /// Example: m_ModeButtons with footModeButton excluded unchecks the anatomy and measure
        /// mode buttons.
        /// </summary>
        private void SetIsChecked(IEnumerable<UIElement> buttons, bool isChecked, UIElement[] excludedButtons)
        {
            foreach (XSButton button in buttons)
            {
                if (excludedButtons == null || Array.IndexOf(excludedButtons, button) < 0)
                    button.IsChecked = isChecked;
            }
        }

        private void SetIsEnabled(IEnumerable<UIElement> buttons, bool isEnabled)
        {
            SetIsEnabled(buttons, isEnabled, excludedButtons: null);
        }

        private void SetIsEnabled(IEnumerable<UIElement> buttons, bool isEnabled, UIElement excludedButton)
        {
            SetIsEnabled(buttons, isEnabled, new UIElement[] { excludedButton });
        }

        /// <summary>
        /// Same exclusion rule as SetIsChecked, but works on any UIElement.
        /// </summary>
        private void SetIsEnabled(IEnumerable<UIElement> buttons, bool isEnabled, UIElement[] excludedButtons)
        {
            foreach (var button in buttons)
            {
                if (excludedButtons == null || Array.IndexOf(excludedButtons, button) < 0)
                    button.IsEnabled = isEnabled;
            }
        }

        #endregion

        #region Event Handler

        void UserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the current camera view when switching back to the foot model.
        /// </summary>
        private void footModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.SwitchModelMode(ModelType.Foot, resetCameras: false);
        }

        private void anatomyModeButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Checking and unchecking the anatomy button toggle between the skeleton and foot models
        /// without moving the cameras.
        /// </summary>
        private void anatomyModeButton_Checked(object sender, RoutedEventArgs e)
        {
            this.SwitchModelMode(ModelType.Skeleton, resetCameras: false);
        }

        private void anatomyModeButton_Unchecked(object sender, RoutedEventArgs e)
        {
            SwitchModelMode(ModelType.Foot, resetCameras: false);
        }

        private void showBonesAnatomyButton_Click(object sender, RoutedEventArgs e)
        {
            SwitchModelMode(ModelType.Skeleton, resetCameras: false);
        }

        private void showTendonsAnatomyButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void showMusclesAnatomyButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void showNervesAnatomyButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The tool follows the button's check state; a null state counts as off.
        /// </summary>
        private void measureLengthButton_Click(object sender, RoutedEventArgs e)
        {
            IsMeasureToolActive = this.measureLengthButton.IsChecked.GetValueOrDefault(false);
        }

        private void measureCircumferenceButton_Click(object sender, RoutedEventArgs e)
        {
            this.comingSoonButton_Click(sender, e);
        }

        private void measureAngleButton_Click(object sender, RoutedEventArgs e)
        {
            this.comingSoonButton_Click(sender, e);
        }

        private void threePointAnalysisButton_Click(object sender, RoutedEventArgs e)
        {
            this.comingSoonButton_Click(sender, e);
        }

        /// <summary>
        /// Shows the placeholder message and unchecks the sender, which must be an XSButton.
        /// </summary>
        private void comingSoonButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Coming soon...", Global.ApplicationName, MessageBoxButton.OK);
            ((XSButton)sender).IsChecked = false;
        }

        private void btnDeleteMeasuring_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteSelectedMeasureVisual();
        }

        /// <summary>
        /// Indicators are faded in only when measure mode was off, so an already running fade is
        /// not restarted.
        /// </summary>
        private void measureModeButton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsMeasureModeEnabled == false)
                this.SetMeasureIndiciatorVisibility(true);
            this.EnableMeasuring();
        }

        /// <summary>
        /// Indicators are faded out only when measure mode was on; DisableMeasuring then ends any
        /// pending line.
        /// </summary>
        private void measureModeButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsMeasureModeEnabled)
                this.SetMeasureIndiciatorVisibility(false);
            this.DisableMeasuring();
        }

        private void measureToolButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void measureToolButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // The tool stays active as long as the length button is still checked.
            this.IsMeasureToolActive = this.measureLengthButton.IsChecked.GetValueOrDefault();
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            this.AddIn.LoadScanData();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.AddIn.SaveScanData();
        }

        private void viewport3D_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void viewport3D_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Left clicks only. With the tool active, a hit on a foot group starts or continues a
        /// line; otherwise a hit on a measure line selects it and a hit on anything else clears the
        /// selection. A click that hits nothing changes nothing.
        /// </summary>
        private void viewport3D_MouseUp(object sender, MouseButtonEventArgs e)
        {
            HelixViewport3D vp3d = (HelixViewport3D)sender;
            Point3D hitPoint = default(Point3D);
            Vector3D normal = default(Vector3D);
            DependencyObject foundModel = null;
            bool hasVisual3D;
            // The set of visuals passed to the hit test depends on the mode: non-foot visuals
            // while measuring, non-measure-line visuals while selecting.
            if (this.IsMeasureToolActive)
                hasVisual3D = HelixToolkitHelpers.FindNearest(vp3d.Viewport, e.GetPosition(vp3d), ref hitPoint, ref normal, ref foundModel, this.GetNonFootVisuals(vp3d));
            else
                hasVisual3D = HelixToolkitHelpers.FindNearest(vp3d.Viewport, e.GetPosition(vp3d), ref hitPoint, ref normal, ref foundModel, this.GetNonMeasureLineVisuals(vp3d));
            if (hasVisual3D && (e.ChangedButton == MouseButton.Left))
            {
                if (this.IsMeasureToolActive)
                {
                    var model = ((ModelVisual3D)foundModel).Content;
                    if (model != null)
                    {
                        // Only the two named foot groups accept measure points, so indicator
                        // groups or labels in the scene are ignored.
                        if ((model.GetName() == LeftFootModelName || model.GetName() == RightFootModelName))
                        {
                            // No pending point means this click starts a new line;
                            // ContinueMeasuring then stores the point, or closes the line if this
                            // is the second click.
                            if (m_SelectedPoints.Count == 0)
                            {
                                this.StartMeasuring(vp3d, hitPoint);
                            }
                            if (this.ContinueMeasuring(vp3d, hitPoint) == false)
                            {
                                this.EndMeasuring();
                            }
                        }
                    }
                }
                else
                {
                    if(MeasureLineVisual3D.IsMeasureLineVisual(foundModel as Visual3D))
                    {
                        MeasureLineVisual3D measureLine = null;
                        // A hit may land on a part of a line instead of the line itself; the
                        // parent in the visual tree is then taken as the line.
                        if (foundModel is MeasureLineVisual3D)
                            measureLine = (MeasureLineVisual3D)foundModel;                        
                        else
                            measureLine = (MeasureLineVisual3D)VisualTreeHelper.GetParent(foundModel);
                        this.SelectedMeasureVisual = measureLine;
                    }
                    else
                    {
                        this.SelectedMeasureVisual = null;
                    }
                }
            }
        }

        /// <summary>
        /// While a line has exactly one point, its end follows the pointer, but only in the
        /// viewport where the line was started.
        /// </summary>
        private void viewport3D_MouseMove(object sender, MouseEventArgs e)
        {
            HelixViewport3D vp3d = (HelixViewport3D)sender;
            Point3D hitPoint = default(Point3D);
            Vector3D normal = default(Vector3D);
            DependencyObject foundModel = null;
            if (HelixToolkitHelpers.FindNearest(vp3d.Viewport, e.GetPosition(vp3d), ref hitPoint, ref normal, ref foundModel, this.GetNonFootVisuals(vp3d)))
            {
                if (m_SelectedPoints.Count == 1)
                {
                    var measureLine = this.GetLastMeasureLine();
                    if (measureLine != null && measureLine.Parent == vp3d)
                    {
                        measureLine.To = hitPoint;
                    }
                }
            }
        }

        private void btnFootSide_Click(object sender, RoutedEventArgs e)
        {
            this.MoveCamerasToSide();
        }

        private void btnFootFrontSide_Click(object sender, RoutedEventArgs e)
        {
            this.MoveCamerasToDefaultPos();
        }

        private void btnFootSole_Click(object sender, RoutedEventArgs e)
        {
            this.MoveCamerasToSole();
        }

        private void btnFootHeel_Click(object sender, RoutedEventArgs e)
        {
            this.MoveCamerasToHeel();
        }

        /// <summary>
        /// Leaving a viewport with a line half drawn cancels and removes that line.
        /// </summary>
        private void viewport3D_LostFocus(object sender, RoutedEventArgs e)
        {
            if (m_SelectedPoints.Count > 0)
            {
                this.CancelMeasuring();
            }
        }

        /// <summary>
        /// A pending line started in the other viewport is cancelled when this one gains focus.
        /// </summary>
        private void viewport3D_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_SelectedPoints.Count > 0)
            {
                var measureLine = this.GetLastMeasureLine();
                if (measureLine != null)
                {
                    if (measureLine.Parent != sender)
                    {
                        // im anderen Viewport wurde ein Linienquerung gestartet, also Stoppe sie hier...
                        this.CancelMeasuring();
                    }
                }
            }
        } 

        private void showInsoleIndicatorsButton_CheckChanged(object sender, RoutedEventArgs e)
        {

        }

        private void showPressureIncicatorsButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void showPressureIncicatorsButton_CheckChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles both check and uncheck; the button's new state fades both feet's deficit
        /// materials in or out.
        /// </summary>
        private void showDeficitIndicatorsButton_CheckChanged(object sender, RoutedEventArgs e)
        {
            var button = sender as XSButton;
            if (button != null)
            {
                bool isChecked = button.IsChecked.GetValueOrDefault();
                this.SetDeficitIndicatorVisibility(isChecked);
            }
        }

        /// <summary>
        /// Focusing a circumference box highlights its indicator by darkening the other nine.
        /// </summary>
        private void circumferenceTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            string indicatorName = this.GetCircumferenceIndicatorName(sender);
            this.HighlightCircumferenceIndicator(indicatorName);
        }

        /// <summary>
        /// Restores all indicators when the box loses focus.
        /// </summary>
        private void circumferenceTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ResetCircumferenceIndicators();
            this.ApplyCircumferenceIndicatorsHints();
        }

        /// <summary>
        /// Maps each of the ten circumference boxes to its indicator resource name, e.g.
        /// leftInstepCircumferenceTextBox gives LeftArchMeasure; any other sender throws.
        /// </summary>
        private string GetCircumferenceIndicatorName(object sender)
        {
            string visualToHighlightName;
            if (sender == this.leftForefootCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureBallIndicatorResourceName(Side.Left);
            }
            else if (sender == this.leftInstepCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureInstepIndicatorResourceName(Side.Left);
            }
            else if (sender == this.leftHeelCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureHeelIndicatorResourceName(Side.Left);
            }
            else if (sender == this.leftLowerCalfCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureLowerCalfIndicatorResourceName(Side.Left);
            }
            else if (sender == this.leftUpperCalfCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureUpperCalfIndicatorResourceName(Side.Left);
            }
            else if (sender == this.rightForefootCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureBallIndicatorResourceName(Side.Right);
            }
            else if (sender == this.rightInstepCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureInstepIndicatorResourceName(Side.Right);
            }
            else if (sender == this.rightHeelCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureHeelIndicatorResourceName(Side.Right);
            }
            else if (sender == this.rightLowerCalfCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureLowerCalfIndicatorResourceName(Side.Right);
            }
            else if (sender == this.rightUpperCalfCircumferenceTextBox)
            {
                visualToHighlightName = GetMeasureUpperCalfIndicatorResourceName(Side.Right);
            }
            else
            {
                throw new Exception("Unhandled case!");
            }

            return visualToHighlightName;
        }

        /// <summary>
        /// Same ten names as GetMeasureIndicatorResourceNames, listed in another order.
        /// </summary>
        private IEnumerable<string> GetCircumferenceIndicatorNames()
        {
            yield return GetMeasureBallIndicatorResourceName(Side.Left);
            yield return GetMeasureInstepIndicatorResourceName(Side.Left);
            yield return GetMeasureHeelIndicatorResourceName(Side.Left);
            yield return GetMeasureLowerCalfIndicatorResourceName(Side.Left);
            yield return GetMeasureUpperCalfIndicatorResourceName(Side.Left);
            yield return GetMeasureBallIndicatorResourceName(Side.Right);
            yield return GetMeasureInstepIndicatorResourceName(Side.Right);
            yield return GetMeasureHeelIndicatorResourceName(Side.Right);
            yield return GetMeasureLowerCalfIndicatorResourceName(Side.Right);
            yield return GetMeasureUpperCalfIndicatorResourceName(Side.Right);
        }

        /// <summary>
        /// Forwards the requested file path to the add-in's player.
        /// </summary>
        private void MediaLabel_PlayMediaRequest(object sender, FileEventArgs e)
        {
            m_AddIn.PlayMediaFile(e.FilePath);
        }

        /// <summary>
        /// Escape cancels measuring only while the tool is active; Delete removes the selected
        /// line, if any.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    if (this.IsMeasureToolActive)
                        CancelMeasuring();
                    break;
                case Key.Delete:
                    this.DeleteSelectedMeasureVisual();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the measure upper calf indicator resource name.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>the base name of the indicator where we can add the material</returns>
        private static string GetMeasureUpperCalfIndicatorResourceName(Side side)
        {
            return string.Format("{0}UpperCalfMeasure", side);
        }

        /// <summary>
        /// Gets the measure lower calf indicator resource name.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>the base name of the indicator where we can add the material</returns>
        private static string GetMeasureLowerCalfIndicatorResourceName(Side side)
        {
            return string.Format("{0}LowerCalfMeasure", side);
        }

        /// <summary>
        /// Gets the measure heel indicator resource name.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>the base name of the indicator where we can add the material</returns>
        private static string GetMeasureHeelIndicatorResourceName(Side side)
        {
            return string.Format("{0}HeelMeasure", side);
        }

        /// <summary>
        /// Gets the measure instep indicator resource name.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>the base name of the indicator where we can add the material</returns>
        private static string GetMeasureInstepIndicatorResourceName(Side side)
        {
            // The instep indicator uses the Arch key, e.g. RightArchMeasure.
            return string.Format("{0}ArchMeasure", side);
        }

        /// <summary>
        /// Gets the measure ball indicator resource name.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>the base name of the indicator where we can add the material</returns>
        private static string GetMeasureBallIndicatorResourceName(Side side)
        {
            return string.Format("{0}BallMeasure", side);
        }
        #endregion
        #endregion
    }
}
