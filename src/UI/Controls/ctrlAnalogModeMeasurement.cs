/*
 * Draws a measurement bar above an embedded ctrlAnalogMode child and lets the user drag two
 * set-point arrows along it. InitializeControl registers one observer per bound variable with the
 * component manager. OnUpdate moves each callback onto the UI thread, and DoOnUpdate stores the
 * value under its observer id and invalidates the control. OnPaint then redraws the fill, the
 * switching band, the dotted lines, both arrows, the frame and, while online, a red distance line.
 * A drag runs through OnMouseDown (hit-test an arrow), OnMouseMove (turn pixel movement into a
 * set-point value pushed into the child) and OnMouseUp (write that value once through the variable
 * writer).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using SDKTYPELIBLib;
using CWGenericSDKModule;
using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.OqtOmt.General;

namespace SELBERO.PF.OqtOmt.UI.Controls
{
    /// <summary>
    /// Analog mode measurement control.
    /// </summary>
    [ComVisible(false)]
    public class ctrlAnalogModeMeasurement : UserControl, IBaseVariableManager
        , IXPObserverCallback, IBaseVariable, IXPLabelModuleObserverCallback
    {
        /// <summary>
        /// Corner radius shared by the rounded fill, the clip region and the frame in OnPaint, so
        /// all three keep the same outline.
        /// </summary>
        private const int CRADIUS = 4;

        /// <summary>
        /// Designer container; it is only disposed in Dispose.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Also acts as the "already initialized" guard in InitializeControl: once it is non-null,
        /// later calls register nothing. Dispose sets it back to null.
        /// </summary>
        private IXPComponentManager m_ComponentManager = null;
        /// <summary>
        /// Supplies WriteMenuName for the writes made in OnMouseUp.
        /// </summary>
        private IBaseDisplayManager m_DisplayManager = null;
        /// <summary>
        /// Taken from the parent in InitializeControl; while it is null, finished drags change only
        /// the child control and nothing is written.
        /// </summary>
        private IBaseVariableWriter m_VariableWriter = null;

        /// <summary>
        /// Each *Id field holds the observer id handed out in InitializeControl, and DoOnUpdate
        /// matches incoming callbacks against it; the field paired with it caches the last value
        /// received for that variable.
        /// </summary>
        private int m_MeasurementRangeMinId = 0;
        private int m_MeasurementRangeMin = 0;
        private int m_MeasurementRangeMaxId = 0;
        /// <summary>
        /// Used as the divisor when OnMouseMove scales pixels to values, so dragging is ignored
        /// while this is zero or negative.
        /// </summary>
        private int m_MeasurementRangeMax = 0;
        private int m_DistanceId = 0;
        /// <summary>
        /// Last distance value received; OnPaint draws it as the red line while online.
        /// </summary>
        private float m_Distance = 0.0f;
        private int m_SwitchModeId = 0;
        private int m_SwitchMode = 0;
        private int m_SetPoint1Id = 0;
        /// <summary>
        /// Cached from the observer, and captured in OnMouseDown as the starting value of a drag on
        /// the first arrow.
        /// </summary>
        private float m_SetPoint1 = 0.0f;
        private int m_SetPoint2Id = 0;
        private float m_SetPoint2 = 0.0f;
        private int m_PolarityId = 0;
        private int m_Polarity = 0;
        private int m_SetPointOffsetId = 0;
        private int m_SetPointOffset = 0;
        private int m_MeasurementOffsetId = 0;
        private float m_MeasurementOffset = 0.0f;

        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelRight;
        /// <summary>
        /// Which arrow is being dragged; Min means none. OnMouseDown sets it, OnMouseMove reads it
        /// and OnMouseUp resets it.
        /// </summary>
        private enumSwitchXPoint m_MouseDownPoint;
        /// <summary>
        /// True only while the connection state is UpAndRunning; it gates the distance line in
        /// OnPaint.
        /// </summary>
        private bool m_Online;

        /// <summary>
        /// Access type for the switch mode, set point, polarity and offset observers; the range
        /// observers always use READ and the distance observer always uses SUBSCRIBE.
        /// </summary>
        private enumSDKAccessType m_SDKAccessType = enumSDKAccessType.SDKAT_READ;		// GENERATED

        /// <summary>
        /// Background of the rounded measurement area painted first in OnPaint.
        /// </summary>
        private Color m_FillColor = Color.FromArgb(191, 192, 203);							// GENERATED
        private Color m_BorderColor = Color.FromArgb(71, 86, 99);									// GENERATED
        private int m_BorderWidth = 2;																						// GENERATED

        private Color m_DisabledLineColor = Color.FromArgb(127, 152, 165);				// GENERATED
        private Color m_LineColor = Color.FromArgb(97, 117, 135);									// GENERATED
        private int m_LineWidth = 2;																							// GENERATED
        private Color m_ArrowColor = Color.FromArgb(100, 201, 192);								// GENERATED
        private Color m_DisabledArrowColor = Color.FromArgb(181, 192, 203);				// GENERATED
        private Color m_ArrowBorderColor = Color.FromArgb(115, 154, 163);					// GENERATED
        private int m_ArrowBorderWidth = 2;																				// GENERATED

        /// <summary>
        /// Arrow outline in unit coordinates: the tip is at (0,0), the head is 4 units wide down to
        /// y=2, and the stem is 2 units wide down to y=6. The last point repeats the first to close
        /// the shape. DrawArrow scales it by height/6, so the arrow spans the height it is given.
        /// </summary>
        private List<Point> m_Arrow = new List<Point>() { new Point(0, 0), new Point(2, 2), new Point(1, 2), new Point(1, 6), new Point(-1, 6), new Point(-1, 2), new Point(-2, 2), new Point(0, 0) };

        private Color m_ArrowHighColor = Color.FromArgb(110, 201, 192);							// GENERATED
        private Color m_ArrowLowColor = Color.FromArgb(230, 234, 236);								// GENERATED

        /// <summary>
        /// Colour of the switching band drawn in OnPaint for the one-point and window modes.
        /// </summary>
        private Color m_GreenBarColor = Color.FromArgb(0, 165, 135);					// GENERATED
        private Color m_BlueBarColor = Color.FromArgb(0, 112, 192);					// GENERATED

        /// <summary>
        /// Forwarded to the child control by the Scope setter.
        /// </summary>
        private string m_Scope = "GLOBAL";																						// GENERATED

        /// <summary>
        /// Variable names are read once by InitializeControl, so they must be set before it runs;
        /// each setter also mirrors its name into the child control.
        /// </summary>
        private string m_MeasurementRangeMinVariable = "";														// GENERATED
        private string m_MeasurementRangeMaxVariable = "";														// GENERATED
        private string m_DistanceVariable = "";																// GENERATED
        private string m_SwitchModeVariable = "";																// GENERATED
        private string m_SetPoint1Variable = "";																// GENERATED
        private string m_SetPoint2Variable = "";																// GENERATED
        private string m_PolarityVariable = "";																// GENERATED
        private string m_SetPointOffsetVariable = "";                                                               // GENERATED
        private string m_MeasurementOffsetVariable = "";                                                               // GENERATED

        /// <summary>
        /// Stored and returned by UseValidity; no other shown code reads it.
        /// </summary>
        private bool m_UseValidity = true;                                  // GENERATED (not a designer property).


        /// <summary>
        /// Measurement area captured by the last OnPaint. The mouse handlers hit-test and scale
        /// against it, so it stays Empty until the first paint.
        /// </summary>
        private Rectangle m_DrawArea = Rectangle.Empty;
        /// <summary>
        /// Pixel where the drag started; OnMouseMove measures horizontal movement from here.
        /// </summary>
        private Point m_MouseDownPosition = Point.Empty;
        /// <summary>
        /// Set-point value at the start of the drag; OnMouseMove adds the scaled movement to it
        /// instead of following the cursor absolutely.
        /// </summary>
        private float m_MouseDownSetPosition = 0.0f;
        /// <summary>
        /// Child that provides the switch mode, the measurement area and pixel positions, and holds
        /// the set-point values edited by dragging.
        /// </summary>
        private ctrlAnalogMode ctrlAnalogMode;

        /// <summary>
        /// Signature used to marshal DoOnUpdate onto the UI thread through BeginInvoke.
        /// </summary>
        private delegate void DoOnUpdateDelegate(int iVariable, SDKTYPELIBLib.enumSDKStdAttributeObserver enObserver, object newValue);

        /// <summary>
        /// Builds the child layout, then switches to owner-drawn, double-buffered painting.
        /// </summary>
        public ctrlAnalogModeMeasurement()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // UserPaint plus AllPaintingInWmPaint means all drawing happens in OnPaint without a
            // separate background erase, and DoubleBuffer renders off-screen; together they avoid
            // flicker while arrows are dragged.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            // Not selectable, so clicking to drag an arrow does not move keyboard focus to this
            // control.
            this.SetStyle(ControlStyles.Selectable, false);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; child controls are disposed by the
            // base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // Dropping the manager references releases them and also clears the initialization
            // guard used by InitializeControl.
            m_ComponentManager = null;
            m_DisplayManager = null;
            m_VariableWriter = null;
            base.Dispose(disposing);
        }

        #region IBaseVariableManager Members

        #region Computed-only properties
        #region WriteValueMode property

        /// <summary>
        /// Gets or sets the WriteValueMode property.
        /// </summary>
        /// <value>
        /// WriteValueMode property.
        /// </value>
        /// <remarks>
        /// This property is not browsable in the property grid, so it
        /// cannot be changed through the interface.
        /// In this way, this control behaves as all the other controls.
        /// Anyway, in that way, programming interface is supplied for this property. 
        /// </remarks>
        [DefaultValue(enumWriteValueMode.WriteOnValueChange | enumWriteValueMode.WriteToBeWrittenValues)]
        public enumWriteValueMode WriteValueMode
        {
            // Fixed value; the setter discards what it is given, so code that assigns this
            // property has no effect.
            get { return enumWriteValueMode.WriteOnValueChange | enumWriteValueMode.WriteToBeWrittenValues; }
            set { }
        }

        #endregion

        #region ShowToBeWrittenState property

        /// <summary>
        /// Gets or sets the ShowToBeWrittenState property.
        /// </summary>
        /// <value>
        /// ShowToBeWrittenState property.
        /// </value>
        [DefaultValue(false)]
        public bool ShowToBeWrittenState
        {
            // Always false; the setter is a no-op.
            get { return false; }
            set { }
        }

        #endregion

        #region OnChanged event

        /// <summary>
        /// Register/Unregister to OnChanged event.
        /// </summary>
        /// <value>
        /// Delegate to be called when status mode changes.
        /// </value>
        event DelegateOnChanged IBaseVariable.OnChanged
        {
            // Handlers passed to add are discarded, so subscribers to OnChanged are never called.
            add { }
            remove { }
        }

        #endregion
        #endregion

        #region UseHandling

        /// <summary>
        /// Gets or sets the UseHandling property.
        /// </summary>
        /// <value>
        /// UseHandling property.
        /// </value>
        [DefaultValue(true)]
        public bool UseHandling
        {
            // Always true regardless of what is assigned.
            get { return true; }
            set { }
        }

        #region Handling

        /// <summary>
        /// Gets or sets the Handling property.
        /// </summary>
        /// <value>
        /// Handling property.
        /// </value>
        /// <remarks>
        /// This property is not browsable in the property grid, so it
        /// cannot be changed through the interface.
        /// In this way, this control behaves as all the other controls.
        /// Anyway, in that way, programming interface is supplied for this property. 
        /// </remarks>
        [DefaultValue(enumHandling.ValueControl)]
        public enumHandling Handling
        {
            get { return enumHandling.ValueControl; }
            set { }
        }

        #endregion

        /// <summary>
        /// Empty interface implementation.
        /// </summary>
        /// <returns>
        /// False.
        /// </returns>
        public bool ValidateVariable()
        {
            // Always reports failure; this control does no single-variable validation.
            return false;
        }

        /// <summary>
        /// Gets or sets the VariableName property.
        /// </summary>
        /// <value>
        /// VariableName property.
        /// </value>
        /// <remarks>
        /// This property is not browsable in the property grid, so it
        /// cannot be changed through the interface.
        /// In this way, this control behaves as all the other controls.
        /// Anyway, in that way, programming interface is supplied for this property. 
        /// </remarks>
        [DefaultValue("")]
        public string VariableName
        {
            // Always empty, because this control binds several named variables through its own
            // properties instead.
            get { return ""; }
            set { }
        }

        #endregion
        #region Accessible properties
        #region AccessType property

        /// <summary>
        /// Gets or sets the AccessType property.
        /// </summary>
        /// <value>
        /// AccessType property.
        /// </value>
        /// <remarks>
        /// This property is not browsable in the property grid, so it
        /// cannot be changed through the interface.
        /// Anyway, in that way, programming interface is supplied for this property. 
        /// </remarks>
        public enumSDKAccessType AccessType
        {
            // Read only when InitializeControl creates the observers, so changing it afterwards
            // does not affect observers that are already registered. It is not forwarded to the
            // child control.
            get { return this.m_SDKAccessType; }
            set { this.m_SDKAccessType = value; }
        }

        #endregion

        #region ShowStatus property

        /// <summary>
        /// Gets or sets the ShowStatus property.
        /// </summary>
        /// <value>
        /// ShowStatus property.
        /// </value>
        public bool ShowStatus
        {
            get { return false; }
            set { }
        }

        #endregion

        #region LabelUsage property

        /// <summary>
        /// Gets or sets the LabelUsage property.
        /// </summary>
        /// <value>
        /// LabelUsage property.
        /// </value>
        /// <remarks>
        /// This control has no access to labels.
        /// </remarks>
        public enumSDKLabelUsage LabelUsage
        {
            // Always ValueText; assignments are ignored.
            get { return enumSDKLabelUsage.ValueText; }
            set { }
        }

        #endregion

        #region AutoWrite Property

        /// <summary>
        /// Gets or sets the AutoWrite property.
        /// </summary>
        /// <value>
        /// AutoWrite property.
        /// </value>
        public bool AutoWrite
        {
            // Always true; the actual writes happen in OnMouseUp when a drag ends.
            get { return true; }
            set { }
        }

        /// <summary>
        /// Write value, if changed.
        /// </summary>
        /// <returns>
        /// True.
        /// </returns>
        public bool WriteValue()
        {
            // Do nothing
            return true;
        }

        #endregion
        #endregion
        #region NVIs

        /// <summary>
        /// Empty interface implementation.
        /// This control can not be locked.
        /// </summary>
        void IBaseVariableManager.Lock()
        {
        }

        /// <summary>
        /// Empty interface implementation.
        /// This control can not be unlocked.
        /// </summary>
        void IBaseVariableManager.Unlock()
        {
        }

        #endregion

        #region UseValidity property

        /// <summary>
        /// Gets or sets the UseValidity property.
        /// </summary>
        /// <value>
        /// UseValidity property.
        /// </value>
        public bool UseValidity
        {
            // Plain stored flag; setting it does not re-register anything.
            get { return this.m_UseValidity; }
            set { this.m_UseValidity = value; }
        }

        #endregion

        #region DiscardUnsavedChanges()

        /// <summary>
        /// Empty interface implementation.
        /// </summary>
        /// <returns>
        /// False.
        /// </returns>
        public bool DiscardUnsavedChanges()
        {
            // This control doesn't manage dirty state of its valid variable
            return false;
        }

        #endregion

        #region GetValue()

        /// <summary>
        /// Empty interface implementation.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>
        /// False.
        /// </returns>
        public bool GetValue(ref object value)
        {
            // Variables are handle internally, so never call this
            return false;
        }

        #endregion

        #region SetValue()

        /// <summary>
        /// Empty interface implementation.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>
        /// False.
        /// </returns>
        public bool SetValue(object value)
        {
            // Variables are handle internally, so never call this
            return false;
        }

        #endregion

        #region Scope property

        /// <summary>
        /// Gets or sets the Scope property.
        /// </summary>
        /// <value>
        /// Scope property.
        /// </value>
        [DefaultValue("GLOBAL")]										// GENERATED
        public string Scope
        {
            // Returns the local copy, which the setter keeps in step with the child.
            get { return this.m_Scope; }
            set
            {
                this.m_Scope = value;
                // The child is created by InitializeComponent in the constructor, so it exists
                // whenever this setter runs after construction.
                this.ctrlAnalogMode.Scope = value;
            }
        }

        #endregion

        #region MeasurementRangeMaxVariable property

        /// <summary>
        /// Gets or sets the MeasurementRangeMaxVariable property.
        /// </summary>
        /// <value>
        /// MeasurementRangeMaxVariable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string MeasurementRangeMaxVariable
        {
            get { return this.m_MeasurementRangeMaxVariable; }
            set
            {
                this.m_MeasurementRangeMaxVariable = value;
                this.ctrlAnalogMode.MeasurementRangeMaxVariable = value;
            }
        }

        #endregion
        #region MeasurementRangeMinVariable property

        /// <summary>
        /// Gets or sets the MeasurementRangeMinVariable property.
        /// </summary>
        /// <value>
        /// MeasurementRangeMinVariable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string MeasurementRangeMinVariable
        {
            get { return this.m_MeasurementRangeMinVariable; }
            set
            {
                this.m_MeasurementRangeMinVariable = value;
                this.ctrlAnalogMode.MeasurementRangeMinVariable = value;
            }
        }

        #endregion
        #region DistanceVariable property

        /// <summary>
        /// Gets or sets the DistanceVariable property.
        /// </summary>
        /// <value>
        /// DistanceVariable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string DistanceVariable
        {
            get { return this.m_DistanceVariable; }
            set
            {
                this.m_DistanceVariable = value;
                this.ctrlAnalogMode.DistanceVariable = value;
            }
        }

        #endregion
        #region SwitchModeVariable property

        /// <summary>
        /// Gets or sets the SwitchModeVariable property.
        /// </summary>
        /// <value>
        /// SwitchModeVariable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string SwitchModeVariable
        {
            get { return this.m_SwitchModeVariable; }
            set
            {
                this.m_SwitchModeVariable = value;
                this.ctrlAnalogMode.SwitchModeVariable = value;
            }
        }

        #endregion
        #region SetPoint1Variable property

        /// <summary>
        /// Gets or sets the SetPoint1Variable property.
        /// </summary>
        /// <value>
        /// SetPoint1Variable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string SetPoint1Variable
        {
            get { return this.m_SetPoint1Variable; }
            set
            {
                this.m_SetPoint1Variable = value;
                this.ctrlAnalogMode.SetPoint1Variable = value;
            }
        }

        #endregion
        #region SetPoint2Variable property

        /// <summary>
        /// Gets or sets the SetPoint2Variable property.
        /// </summary>
        /// <value>
        /// SetPoint2Variable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string SetPoint2Variable
        {
            get { return this.m_SetPoint2Variable; }
            set
            {
                this.m_SetPoint2Variable = value;
                this.ctrlAnalogMode.SetPoint2Variable = value;
            }
        }

        #endregion
        #region SetPointOffsetVariable property

        /// <summary>
        /// Gets or sets the SetPointOffsetVariable property.
        /// </summary>
        /// <value>
        /// SetPointOffsetVariable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string SetPointOffsetVariable
        {
            get { return this.m_SetPointOffsetVariable; }
            set
            {
                this.m_SetPointOffsetVariable = value;
                this.ctrlAnalogMode.SetPointOffsetVariable = value;
            }
        }

        #endregion
        #region MeasurementOffsetVariable property

        /// <summary>
        /// Gets or sets the MeasurementOffsetVariable property.
        /// </summary>
        /// <value>
        /// MeasurementOffsetVariable property.
        /// </value>
        [DefaultValue("")]											// GENERATED
        public string MeasurementOffsetVariable
        {
            get { return this.m_MeasurementOffsetVariable; }
            set
            {
                this.m_MeasurementOffsetVariable = value;
                this.ctrlAnalogMode.MeasurementOffsetVariable = value;
            }
        }

        #endregion
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out a 497×251 control with a 42-pixel panel docked at the bottom. That panel holds
        /// the child (Fill) and an 11-pixel spacer (Right), so the child ends 11 pixels short of
        /// the right edge. The 209 pixels above are left to OnPaint.
        /// </summary>
        private void InitializeComponent()
        {
            this.ctrlAnalogMode = new SELBERO.PF.OqtOmt.UI.Controls.ctrlAnalogMode();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panelRight = new System.Windows.Forms.Panel();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctrlAnalogMode
            // 
            this.ctrlAnalogMode.AccessType = SDKTYPELIBLib.enumSDKAccessType.SDKAT_READ;
            this.ctrlAnalogMode.AutoWrite = true;
            this.ctrlAnalogMode.BackColor = System.Drawing.Color.Transparent;
            this.ctrlAnalogMode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlAnalogMode.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlAnalogMode.LabelUsage = SELBERO.BaseUI.enumSDKLabelUsage.ValueText;
            this.ctrlAnalogMode.Location = new System.Drawing.Point(0, 0);
            this.ctrlAnalogMode.Name = "ctrlSwitchMode";
            this.ctrlAnalogMode.ShowStatus = false;
            this.ctrlAnalogMode.Size = new System.Drawing.Size(486, 42);
            this.ctrlAnalogMode.TabIndex = 0;
            this.ctrlAnalogMode.UseValidity = true;
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.Color.Transparent;
            this.panelBottom.Controls.Add(this.ctrlAnalogMode);
            this.panelBottom.Controls.Add(this.panelRight);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 209);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(497, 42);
            this.panelBottom.TabIndex = 1;
            // 
            // panelRight
            // 
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Location = new System.Drawing.Point(486, 0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(11, 42);
            this.panelRight.TabIndex = 0;
            // 
            // ctrlSwitchModeMeasurement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelBottom);
            this.Name = "ctrlSwitchModeMeasurement";
            this.Size = new System.Drawing.Size(497, 251);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Drawing helpers

        /// <summary>
        /// Fills a rectangle from xpos1 to xpos2 at the given top and height; for example, xpos1=20
        /// and xpos2=120 fill a band 100 pixels wide. The drawarea parameter is not read.
        /// </summary>
        private void DrawBar(Graphics gr, Color color, int xpos1, int xpos2, int ypos, int height, Rectangle drawarea)
        {
            Brush brush = new SolidBrush(color);
            // Width comes from the difference of the two positions, so callers pass the left edge
            // first.
            int width = xpos2 - xpos1;
            gr.FillRectangle(brush, xpos1, ypos, width, height);

            brush.Dispose(); brush = null;
        }

        /// <summary>
        /// Scales the unit arrow outline to the requested height and draws it with its tip at
        /// (xpos, ypos), filled in the enabled or disabled colour with a fixed border.
        /// </summary>
        private void DrawArrow(Graphics gr, List<Point> arrow, int xpos, int ypos, int height, bool enabled)
        {
            List<Point> pp = new List<Point>();
            // Integer division: with height 30 the factor is 5, giving a tip at (xpos, ypos), head
            // corners at xpos±10 on row ypos+10, and a stem bottom at ypos+30. With a height below
            // 6 the factor is 0 and every point collapses onto the tip.
            int factor = height / 6;
            Pen pen = null;
            Brush brush = null;

            foreach (Point p in arrow)
            {
                pp.Add(new Point(xpos + (p.X * factor),
                                        ypos + (p.Y * factor)));
            }

            // Only the fill depends on enabled; the border colour and width are the same either
            // way.
            brush = new SolidBrush(enabled ? this.m_ArrowColor : this.m_DisabledArrowColor);
            gr.FillPolygon(brush, pp.ToArray());
            brush.Dispose(); brush = null;
            pen = new Pen(this.m_ArrowBorderColor, this.m_ArrowBorderWidth);
            gr.DrawPolygon(pen, pp.ToArray());
            pen.Dispose(); pen = null;
        }

        #endregion
        #region Overrides and IXPObserverCallback Members

        /// <summary>
        /// This function is overridden to be able to set the WS_EX_COMPOSITED
        /// extended style. That is done to do not flick particularly when
        /// scrolling text.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 0x02000000 is the Win32 WS_EX_COMPOSITED flag, which has the window and its
                // children painted bottom-to-top with double buffering.
                cp.ExStyle |= 0x02000000;  // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        /// <summary>
        /// Decides whether the press landed on one of the two set-point arrows and, if so, records
        /// which one and its starting value for OnMouseMove.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            SwitchMode switchmode = ctrlAnalogMode.SwitchMode;
            m_MouseDownPosition = new Point(e.X, e.Y);
            // Defaults to "no arrow"; it changes only if a hit test below succeeds.
            m_MouseDownPoint = enumSwitchXPoint.Min;

            if (switchmode != null)
            {
                if (switchmode.SetPoint1Enabled)
                {
                    // Use small area around the Arrow
                    int xpos = ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint1, m_DrawArea, false);
                    int height = m_DrawArea.Height;

                    // The hit box is half the area height wide, centred on the arrow, and one area
                    // height tall, starting on the first arrow row used in OnPaint (height +
                    // 2·border). Example: height 20, border 2, arrow x 100 → x 95..105, y 24..44.
                    Rectangle pos = new Rectangle(xpos - (height / 4),
                                                  m_DrawArea.Height + 2 * m_BorderWidth, height / 2, height);
                    if (pos.Contains(m_MouseDownPosition))
                    {
                        m_MouseDownPoint = enumSwitchXPoint.SetPoint1;
                        m_MouseDownSetPosition = m_SetPoint1;
                    }
                }
                // Set point 2 is tested only when set point 1 was not hit, so where the two boxes
                // overlap the first arrow wins.
                if ((m_MouseDownPoint == enumSwitchXPoint.Min) && switchmode.SetPoint2Enabled)
                {
                    // Use small area around the Arrow
                    int xpos = ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint2, m_DrawArea, false);
                    int height = m_DrawArea.Height;
                    // The second row starts at 2·height + 3·border (43 for height 20 and border
                    // 2), matching where OnPaint draws the second arrow.
                    Rectangle pos = new Rectangle(xpos - (height / 4),
                                            2 * m_DrawArea.Height + 3 * m_BorderWidth, height / 2, height);
                    if (pos.Contains(m_MouseDownPosition))
                    {
                        m_MouseDownPoint = enumSwitchXPoint.SetPoint2;
                        m_MouseDownSetPosition = m_SetPoint2;
                    }
                }
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// While an arrow is held, maps horizontal mouse movement to a new set-point value, rounds
        /// it to one decimal and pushes it into the child control.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            float value=0.0f;
            // With m_MouseDownPoint at Min no case matches, so ordinary mouse moves only reach the
            // base handler.
            switch(m_MouseDownPoint)
            {
                case enumSwitchXPoint.SetPoint1:
                    if (this.m_MeasurementRangeMax > 0)
                    {
                        // The left limit is the pixel of the range minimum, X + Width·Min/Max in
                        // integer arithmetic; left of it the value snaps to Min, past the right
                        // edge it snaps to Max. Otherwise the full width counts as Max.
                        if (e.X < m_DrawArea.X + (m_DrawArea.Width * this.m_MeasurementRangeMin) / this.m_MeasurementRangeMax) value = this.m_MeasurementRangeMin;
                        else if (e.X > (m_DrawArea.X + m_DrawArea.Width)) value = this.m_MeasurementRangeMax;
                        else
                        {
                            float diff = e.X - m_MouseDownPosition.X;
                            // Example: width 200, Max 100, start value 40, dragged +50 px → 40 +
                            // (50/200)·100 = 65.
                            value = m_MouseDownSetPosition + (diff / m_DrawArea.Width) * this.m_MeasurementRangeMax;
                        }
                        // The new value lives in the child until the mouse is released; Invalidate
                        // redraws the bar and arrow at the child's new position.
                        this.ctrlAnalogMode.SetSetPoint1((float)System.Math.Round(value, 1));
                        this.Invalidate();
                    }
                break;
            case enumSwitchXPoint.SetPoint2:
                if (this.m_MeasurementRangeMax > 0)
                {
                    // Same clamping and scaling as the first arrow, but applied to set point 2.
                    if (e.X < m_DrawArea.X + (m_DrawArea.Width * this.m_MeasurementRangeMin) / this.m_MeasurementRangeMax) value = this.m_MeasurementRangeMin;
                    else if (e.X > (m_DrawArea.X + m_DrawArea.Width)) value = this.m_MeasurementRangeMax;
                    else
                    {
                        float diff = e.X - m_MouseDownPosition.X;
                        value = m_MouseDownSetPosition + (diff / m_DrawArea.Width) * this.m_MeasurementRangeMax;
                    }
                    this.ctrlAnalogMode.SetSetPoint2((float)System.Math.Round(value, 1));
                    this.Invalidate();
                }
                break;
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Writes the final dragged value once, on release, rather than on every move, and then
        /// clears the drag state.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            switch(m_MouseDownPoint)
            {
                case enumSwitchXPoint.SetPoint1:
                    // The value written is read back from the child, which holds the rounded
                    // result of the last OnMouseMove.
                    if (this.m_VariableWriter != null)
                        this.m_VariableWriter.WriteVariable(enumSDKAccessType.SDKAT_READ, this.m_DisplayManager.WriteMenuName, this.m_SetPoint1Variable, this.ctrlAnalogMode.SetPoint1);
                    break;
                case enumSwitchXPoint.SetPoint2:
                    if (this.m_VariableWriter != null)
                        this.m_VariableWriter.WriteVariable(enumSDKAccessType.SDKAT_READ, this.m_DisplayManager.WriteMenuName, this.m_SetPoint2Variable, this.ctrlAnalogMode.SetPoint2);
                    break;
            }

            // Reset even when no write happened, so the next move after release does not keep
            // dragging.
            m_MouseDownPoint = enumSwitchXPoint.Min;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Paint order matters: rounded fill, clipped switching band, unclipped dotted lines and
        /// arrows, frame, then the distance line, so later layers sit on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gr = e.Graphics;
            Pen pen = null;
            Brush brush = null;
            // The area comes from the child for this Graphics and is cached in m_DrawArea so the
            // mouse handlers use the same geometry as the picture.
            Rectangle measurementarea = this.ctrlAnalogMode.GetMeasurementArea(gr);
            SwitchMode switchmode = ctrlAnalogMode.SwitchMode;

            // Save graphics clip
            Region clip = gr.Clip;

            m_DrawArea = measurementarea;
            // The area is drawn starting halfPenWidth down, so the upper half of the border pen
            // stays inside the control instead of being cut off at y=0.
            int halfPenWidth = m_BorderWidth / 2;
            int xpos1, xpos2;

            //draw background
            brush = new SolidBrush(this.m_FillColor);
            clsExtendedGraphics.FillRoundRectangle(gr, brush, measurementarea.X, halfPenWidth, measurementarea.Width, measurementarea.Height, CRADIUS);
            brush.Dispose(); brush = null;
            // Clips to the rounded shape so the band cannot paint over the rounded corners.
            using (Region rounded = new Region(clsExtendedGraphics.GetRoundedRect(new RectangleF(measurementarea.X, halfPenWidth, measurementarea.Width, measurementarea.Height), CRADIUS)))
            {
                gr.Clip = rounded;
            }

            if (switchmode != null)
            {
                int leftpos = 0;
                int rightpos = 0;
                // ONE_SWITCHING_POINT fills from the left edge to set point 1. Both window modes
                // fill between set point 2 and set point 1, using the true flag for the positions.
                // Any other mode draws no band.
                switch (switchmode.Mode)
                {
                    // Band is limited to the measurement height and starts at halfPenWidth, like
                    // the fill.
                    case SwitchModeFactory.ONE_SWITCHING_POINT: //lower limit range, GreenBar Left from Value Line
                        this.DrawBar(gr, m_GreenBarColor,
                              measurementarea.X, this.ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint1, measurementarea, false), halfPenWidth, measurementarea.Height, measurementarea);
                        break;
                    // Normal and inverted window switching share one drawing; the shown code does
                    // not tell them apart.
                    case SwitchModeFactory.TEACH_IN_WINDOW_NORMAL_SWITCHING:  //band between the two Value Lines
                    case SwitchModeFactory.TEACH_IN_WINDOW_INVERTED_SWITCHING:
                        leftpos = ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint2, measurementarea, true);
                        rightpos = ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint1, measurementarea, true);
                        this.DrawBar(gr, m_GreenBarColor,
                          leftpos, rightpos, halfPenWidth, measurementarea.Height, measurementarea);
                        break;
               }

                // Remove clipping -> Barlines will be drawn to right edge
                gr.Clip = clip;
                // Draw dashed static lines (scale)
                Pen disabled = new Pen(this.m_DisabledLineColor, this.m_LineWidth);
                disabled.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                pen = new Pen(this.m_LineColor, this.m_LineWidth);
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                // Every point in LineList gets a dotted line in the active colour, running the
                // full control height.
                foreach (enumSwitchXPoint point in switchmode.LineList)
                {
                    xpos1 = this.ctrlAnalogMode.GetXPosition(point, measurementarea, false);
                    gr.DrawLine(pen, xpos1, 0, xpos1, this.Height);
                }

                // A set point not in LineList still gets a dotted line in the disabled colour: set
                // point 1 down to one area height, set point 2 down to two, reaching the row of
                // its own arrow.
                if (!switchmode.LineList.Contains(enumSwitchXPoint.SetPoint1))
                {
                    xpos1 = ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint1, measurementarea, false);
                    gr.DrawLine(disabled, xpos1, 0, xpos1, measurementarea.Height);
                }
                if (!switchmode.LineList.Contains(enumSwitchXPoint.SetPoint2))
                {
                    xpos2 = ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint2, measurementarea, false);
                    gr.DrawLine(disabled, xpos2, 0, xpos2, 2 * measurementarea.Height);
                }
                // The arrow rows here (height + 2·border, and 2·height + 3·border on the next
                // call) must stay in step with the hit boxes in OnMouseDown; changing one without
                // the other breaks dragging.
                this.DrawArrow(gr, m_Arrow,
                   this.ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint1, measurementarea, false),
                   measurementarea.Height + (2 * m_BorderWidth), measurementarea.Height, switchmode.SetPoint1Enabled);
                // Both arrows are always drawn; only their fill colour shows whether the set point
                // is enabled.
                this.DrawArrow(gr, m_Arrow,
                   this.ctrlAnalogMode.GetXPosition(enumSwitchXPoint.SetPoint2, measurementarea, false),
                   (2 * measurementarea.Height) + (3 * m_BorderWidth), measurementarea.Height, switchmode.SetPoint2Enabled);
                disabled.Dispose(); disabled = null;
                pen.Dispose(); pen = null;
            }
            // Without a switch mode the clip is restored here, before the frame is drawn.
            gr.Clip = clip;
            clip.Dispose();



            // Draw Frame
            pen = new Pen(this.m_BorderColor, this.m_BorderWidth);
            // The frame is drawn after the clip is restored, so its full pen width shows, and
            // after the band, so the border covers the band's edges.
            clsExtendedGraphics.DrawRoundRectangle(gr, pen, measurementarea.X, halfPenWidth, measurementarea.Width, measurementarea.Height, CRADIUS);
            pen.Dispose(); pen = null;


            // Red, 2-pixel line at the child's pixel position for m_Distance, drawn over the area
            // height and only while connected.
            if (this.m_Online)
            {
                // Draw measurement value line
                int xpos = this.ctrlAnalogMode.GetPosition(this.m_Distance, measurementarea);
                using (Pen distancepen = new Pen(Color.Red, 2.0f))
                {
                    gr.DrawLine(distancepen, xpos, 0, xpos, measurementarea.Height);
                }
            }



            base.OnPaint(e);
        }

        /// <summary>
        /// Any state other than UpAndRunning counts as offline; the repaint shows or hides the
        /// distance line.
        /// </summary>
        void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
            this.m_Online = iStatus == enumSDKConnectionState.UpAndRunning;
            this.Invalidate();
        }

        /// <summary>
        /// Creates one observer per bound variable under a fresh id and registers it with the
        /// component manager, with this control as the callback target. Values then arrive through
        /// OnUpdate.
        /// </summary>
        void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager, IBaseDisplayManager displaymanager)
        {
            if (this.m_ComponentManager == null)
            {
                this.m_ComponentManager = componentmanager;
                this.m_DisplayManager = displaymanager;
                // The writer is looked up from Parent, so this must be called after the control
                // has been placed in its container.
                this.m_VariableWriter = BaseControl.GetVariableWriter(this.Parent);

                // The id string is the component key, and the number itself is what DoOnUpdate
                // compares against.
                this.m_MeasurementRangeMaxId = SDKComponentObserverDesc.GetNextId();
                componentmanager.AddComponent(this.m_MeasurementRangeMaxId.ToString(),
                    new CWSingleObserver(enumSDKAccessType.SDKAT_READ,
                        this.m_MeasurementRangeMaxVariable, this, this.m_MeasurementRangeMaxId, enumSDKStdAttributeObserver.SDKSAOA_VALUE));

                this.m_MeasurementRangeMinId = SDKComponentObserverDesc.GetNextId();
                componentmanager.AddComponent(this.m_MeasurementRangeMinId.ToString(),
                    new CWSingleObserver(enumSDKAccessType.SDKAT_READ,
                        this.m_MeasurementRangeMinVariable, this, this.m_MeasurementRangeMinId, enumSDKStdAttributeObserver.SDKSAOA_VALUE));

                this.m_DistanceId = SDKComponentObserverDesc.GetNextId();
                // Distance is subscribed rather than read once, since it is the live value drawn
                // as the red line.
                componentmanager.AddComponent(this.m_DistanceId.ToString(),
                    new CWSingleObserver(enumSDKAccessType.SDKAT_SUBSCRIBE,
                        this.m_DistanceVariable, this, this.m_DistanceId, enumSDKStdAttributeObserver.SDKSAOA_VALUE));

                this.m_SwitchModeId = SDKComponentObserverDesc.GetNextId();
                // Switch mode, set points, polarity and offsets all use the configurable
                // AccessType.
                componentmanager.AddComponent(this.m_SwitchModeId.ToString(),
                    new CWSingleObserver(this.m_SDKAccessType,
                        this.m_SwitchModeVariable, this, this.m_SwitchModeId, enumSDKStdAttributeObserver.SDKSAOA_VALUE));

                this.m_SetPoint1Id = SDKComponentObserverDesc.GetNextId();
                componentmanager.AddComponent(this.m_SetPoint1Id.ToString(),
                    new CWSingleObserver(this.m_SDKAccessType,
                        this.m_SetPoint1Variable, this, this.m_SetPoint1Id, enumSDKStdAttributeObserver.SDKSAOA_VALUE));

                this.m_SetPoint2Id = SDKComponentObserverDesc.GetNextId();
                componentmanager.AddComponent(this.m_SetPoint2Id.ToString(),
                    new CWSingleObserver(this.m_SDKAccessType,
                        this.m_SetPoint2Variable, this, this.m_SetPoint2Id, enumSDKStdAttributeObserver.SDKSAOA_VALUE));

                this.m_PolarityId = SDKComponentObserverDesc.GetNextId();
                componentmanager.AddComponent(this.m_PolarityId.ToString(),
                    new CWSingleObserver(this.m_SDKAccessType,
                    this.m_PolarityVariable, this, this.m_PolarityId, enumSDKStdAttributeObserver.SDKSAOA_VALUE));

                // Only the set-point offset is optional; when its name is empty no observer is
                // created and its id stays 0. The other observers are registered even when their
                // names are empty.
                if (this.m_SetPointOffsetVariable != "")
                {
                    this.m_SetPointOffsetId = SDKComponentObserverDesc.GetNextId();
                    componentmanager.AddComponent(this.m_SetPointOffsetId.ToString(),
                        new CWSingleObserver(this.m_SDKAccessType,
                            this.m_SetPointOffsetVariable, this, this.m_SetPointOffsetId, enumSDKStdAttributeObserver.SDKSAOA_VALUE));
                }


                // The measurement offset observer is registered without checking its variable
                // name.
                this.m_MeasurementOffsetId = SDKComponentObserverDesc.GetNextId();
                componentmanager.AddComponent(this.m_MeasurementOffsetId.ToString(),
                    new CWSingleObserver(this.m_SDKAccessType,
                        this.m_MeasurementOffsetVariable, this, this.m_MeasurementOffsetId, enumSDKStdAttributeObserver.SDKSAOA_VALUE));
            }
        }

        /// <summary>
        /// Runs on the UI thread and stores a VALUE update into the field whose observer id
        /// matches, then repaints only if something changed.
        /// </summary>
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            bool update = false;

            // Only VALUE notifications are handled; any other attribute leaves the state untouched
            // and triggers no repaint.
            switch (enObserver)
            {
                case enumSDKStdAttributeObserver.SDKSAOA_VALUE:
                    {
                        // Find which variable has been updated and keep value
                        if (iVariable == this.m_MeasurementRangeMaxId)
                        {
                            int newv = System.Convert.ToInt32(newValue);
                            if (this.m_MeasurementRangeMax != newv)
                            {
                                this.m_MeasurementRangeMax = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_MeasurementRangeMinId)
                        {
                            int newv = System.Convert.ToInt32(newValue);
                            if (this.m_MeasurementRangeMin != newv)
                            {
                                this.m_MeasurementRangeMin = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_DistanceId)
                        {
                            // Convert.ToSingle and Convert.ToInt32 throw if the incoming object
                            // cannot be converted, and the exception surfaces on the UI thread.
                            float newv = System.Convert.ToSingle(newValue);
                            if (this.m_Distance != newv)
                            {
                                this.m_Distance = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_SwitchModeId)
                        {
                            int newv = System.Convert.ToInt32(newValue);
                            if (this.m_SwitchMode != newv)
                            {
                                this.m_SwitchMode = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_SetPoint1Id)
                        {
                            Single newv = System.Convert.ToSingle(newValue);
                            if (this.m_SetPoint1 != newv)
                            {
                                this.m_SetPoint1 = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_SetPoint2Id)
                        {
                            Single newv = System.Convert.ToSingle(newValue);
                            if (this.m_SetPoint2 != newv)
                            {
                                this.m_SetPoint2 = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_PolarityId)
                        {
                            int newv = System.Convert.ToInt32(newValue);
                            // Polarity is cached like the others.
                            if (newv != m_Polarity)
                            {
                                m_Polarity = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_SetPointOffsetId)
                        {
                            int newv = System.Convert.ToInt32(newValue);
                            if (this.m_SetPointOffset != newv)
                            {
                                this.m_SetPointOffset = newv; update = true;
                            }
                        }
                        else if (iVariable == this.m_MeasurementOffsetId)
                        {
                            // The measurement offset always triggers a repaint, even when
                            // unchanged.
                            this.m_MeasurementOffset = System.Convert.ToSingle(newValue); update = true;
                        }
                    }
                    break;
            }

            // Skipping Invalidate for unchanged values avoids a repaint on every repeated
            // notification.
            if (update)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Callbacks can arrive on a non-UI thread. They are queued with BeginInvoke, which does
        /// not wait, and they are dropped once the control is disposed.
        /// </summary>
        void IXPObserverCallback.OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    // Runs asynchronously, so newValue is handled later in the order it was
                    // queued.
                    BeginInvoke(new DoOnUpdateDelegate(this.DoOnUpdate), iVariable, enObserver, newValue);
                }
                else
                {
                    this.DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }

        #endregion

        #region IXPLabelModuleObserverCallback Members

        private delegate void DoOnLabelUpdateDelegate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);

        /// <summary>
        /// Label notifications are accepted and ignored.
        /// </summary>
        private void DoOnLabelUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
        }

        /// <summary>
        /// Same disposed check and thread marshaling as the value callback, ending in the empty
        /// handler.
        /// </summary>
        void IXPLabelModuleObserverCallback.OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    BeginInvoke(new DoOnLabelUpdateDelegate(this.DoOnLabelUpdate), iVariable, enObserver, newValue);
                }
                else
                {
                    this.DoOnLabelUpdate(iVariable, enObserver, newValue);
                }
            }
        }

        #endregion
    }
}
