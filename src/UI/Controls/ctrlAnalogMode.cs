/*
 * Draws a switching characteristic as a framed diagram with a line and optional filled arrowheads.
 * The shape of the line is picked by a switch-mode number, and its x positions come from set-point
 * values scaled against a measurement range. Values arrive from SDK observers that
 * InitializeControl registers once. Each observer id routes an update through OnUpdate and
 * DoOnUpdate into one field, and the control then invalidates so OnPaint redraws. The
 * variable-name properties and AccessType must be set before InitializeControl, because it reads
 * them only on its first call. The internal setters can also push set points and the range
 * directly.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using CWBaseSDKControl;
using SDKTYPELIBLib;
using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using CWGenericSDKModule;



using SELBERO.PF.OqtOmt.General;


#endregion

namespace SELBERO.PF.OqtOmt.UI.Controls
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ctrlAnalogMode : System.Windows.Forms.UserControl,
      IBaseVariableManager, IXPObserverCallback, IBaseVariable, IXPLabelModuleObserverCallback
  {
    #region Private member variables
    private const int CRAND = 5;

    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Assigned on the first InitializeControl call. Once it is non-null, it also works as the
    /// guard that makes later InitializeControl calls do nothing. Dispose sets it back to null.
    /// </summary>
    private IXPComponentManager m_ComponentManager = null;
    private IBaseDisplayManager m_DisplayManager = null;

    /// <summary>
    /// Access type given to the observers for distance, switch mode, set points and both offsets.
    /// The range min and max observers always use ACCESS_TYPE_VARIABLE instead.
    /// </summary>
    private enumSDKAccessType     m_SDKAccessType = enumSDKAccessType.ACCESS_TYPE_VARIABLE;
    /// <summary>
    /// Each ...Id field holds the observer id that InitializeControl assigns, and DoOnUpdate
    /// compares incoming ids against these fields. For an optional variable whose name is empty,
    /// the id keeps its default of 0.
    /// </summary>
    private int m_MeasurementRangeMinId;
    private int m_MeasurementRangeMin = 0;
    private int m_MeasurementRangeMaxId;
    /// <summary>
    /// A value of zero or below is replaced by 100 in GetXPosition and GetPosition, so the scale
    /// divisor stays positive.
    /// </summary>
    private int m_MeasurementRangeMax = 0;
    private int m_DistanceId;
    private int m_Distance = 0;
    private int m_SwitchModeId;
    private int m_SwitchMode = 0;
    private int m_SetPoint1Id;
    private float m_SetPoint1 = 0.0f;
    private int m_SetPoint2Id;
    private float m_SetPoint2 = 0.0f;
    private int m_SetPointOffsetId;
    /// <summary>
    /// Whole-number shift used only by the SetPoint1PreOffset and SetPoint1PostOffset positions: it
    /// is subtracted for Pre and added for Post.
    /// </summary>
    private int m_SetPointOffset = 0;
    private int m_MeasurementOffsetId;
    /// <summary>
    /// Added to both set points in GetXPosition after they are clamped to the range, so the final
    /// position can fall outside the measurement area.
    /// </summary>
    private float m_MeasurementOffset = 0.0f;

    private string m_Scope = "GLOBAL";

    /// <summary>
    /// Filled in the constructor with four shapes keyed by SwitchModeFactory constants.
    /// m_SwitchMode selects the entry, and a number with no entry means no curve is drawn.
    /// </summary>
    private Dictionary<int, SwitchMode> m_SwitchModeList = null;
    // Färg för uppritad curva
    private Color m_SwitchModeColor = Color.FromArgb(0, 112, 192);
    // Bredden på uppritad curva
    private int m_SwitchModeWidth = 3;

    // Färg för diagrammets ram
    private Color m_BorderColor = Color.FromArgb(181, 192, 203);
    // Bredden på diagrammets ram
    private int m_BorderWidth = 2;

    /// <summary>
    /// Names of the variables to observe, read once by InitializeControl. An empty name skips
    /// registration for range min, range max and both set points. Distance, switch mode and both
    /// offsets are registered even when their name is empty.
    /// </summary>
    private string   m_MeasurementRangeMinVariable = "";
    private string   m_MeasurementRangeMaxVariable = "";
            private string m_DistanceVariable = "";
        private string m_SwitchModeVariable = "";
        private string m_SetPoint1Variable = "";
        private string m_SetPoint2Variable = "";
        private string m_SetPointOffsetVariable = "";
        private string m_MeasurementOffsetVariable = "";

    /// <summary>
    /// Created lazily by GetMeasurementArea and shrunk there to fit the control's height. It is
    /// then reused until Dispose, so a later resize does not resize the font.
    /// </summary>
    private Font m_Font = null;
    #endregion

    #region Public properties
    //
    // Control description part
    //
    #region Generic Control IBaseVariable
    [DefaultValue(enumWriteValueMode.WriteValueModeUnknown)]
    public enumWriteValueMode WriteValueMode
    {
      // The IBaseVariable members here return fixed values and their setters discard what is
      // assigned. The control holds no single variable of its own; it works through the observers
      // registered in InitializeControl.
      get
      {
        return enumWriteValueMode.WriteValueModeUnknown;
      }
      set
      {
      }
    }
    [DefaultValue(false)]
    public bool ShowToBeWrittenState
    {
      get
      {
        return false;
      }
      set
      {
      }
    }
    /// <summary>
    /// The accessors store no handler, so nothing added to OnChanged is ever called.
    /// </summary>
    event DelegateOnChanged IBaseVariable.OnChanged
    {
      add
      {
      }
      remove
      {
      }
    }
    [DefaultValue(true)]
    public bool UseHandling
    {
      get
      {
        return true;
      }
      set
      {
      }
    }
    [DefaultValue(enumHandling.None)]
    public enumHandling Handling
    {
      get
      {
        return enumHandling.None;
      }
      set
      {
      }
    }
    public bool ValidateVariable()
    {
      return false;
    }
    [DefaultValue("")]
    public string VariableName
    {
      get
      {
        return "";
      }
      set
      {
      }
    }
    #endregion
    #region Generic Control IBaseVariableManager
    /// <summary>
    /// Captured into observers only when InitializeControl runs, so changing it after that has no
    /// effect on registered variables.
    /// </summary>
    [DefaultValue(enumSDKAccessType.ACCESS_TYPE_VARIABLE)]
    public enumSDKAccessType AccessType
    {
      get
      {
        return m_SDKAccessType;
      }
      set
      {
        m_SDKAccessType = value;
      }
    }
    public bool ShowStatus
    {
      get
      {
        return false;
      }
      set
      {
      }
    }
    public enumSDKLabelUsage LabelUsage
    {
      get
      {
        return enumSDKLabelUsage.SDK_LABEL_AUTO;
      }
      set
      {
      }
    }
    public bool AutoWrite
    {
      get
      {
        return true;
      }
      set
      {
      }
    }
    /// <summary>
    /// Reports success without writing anything. Lock and Unlock below are empty as well.
    /// </summary>
    public bool WriteValue()
    {
      return true;
    }
        void IBaseVariableManager.Lock()
        {
        }
    void IBaseVariableManager.Unlock()
        {
        }
    #endregion

    private bool m_UseValidity = true;
    public bool UseValidity
    {
        get
        {
            return m_UseValidity;
        }
        set
        {
            m_UseValidity = value;
        }
    }

    public bool DiscardUnsavedChanges()
    {
      return false;
    }
    /// <summary>
    /// GetValue and SetValue both return false and leave the value untouched.
    /// </summary>
    public bool GetValue(ref object value)
    {
      return false;
    }
    public bool SetValue(object value)
    {
      return false;
    }
    /// <summary>
    /// Returns the raw stored value, without the clamping, swapping or offset that GetXPosition
    /// applies.
    /// </summary>
    internal float SetPoint1
    {
      get
      {
        return m_SetPoint1;
      }
    }
    internal float SetPoint2
    {
      get
      {
        return m_SetPoint2;
      }
    }
    /// <summary>
    /// Looks up the current mode number in the table. It returns null when the number has no entry,
    /// and OnPaint then draws only the frame.
    /// </summary>
    internal SwitchMode SwitchMode
    {
      get
      {
        SwitchMode switchmode = null;
        if (m_SwitchModeList.ContainsKey(m_SwitchMode))
        {
          switchmode = m_SwitchModeList[m_SwitchMode];
        }
        return switchmode;
      }
    }    



    [DefaultValue("GLOBAL")]
    public string Scope
    {
        get
        {
            return m_Scope;
        }
        set
        {
            m_Scope = value;
        }
    }

    /// <summary>
    /// Like the other ...Variable properties, this is read only by the first InitializeControl
    /// call. Changing it later does not re-register the observer.
    /// </summary>
    [DefaultValue("")]
    public string MeasurementRangeMaxVariable
    {
        get
        {
            return m_MeasurementRangeMaxVariable;
        }
        set
        {
            m_MeasurementRangeMaxVariable = value;
        }
    }
    [DefaultValue("")]
    public string MeasurementRangeMinVariable
    {
        get
        {
            return m_MeasurementRangeMinVariable;
        }
        set
        {
            m_MeasurementRangeMinVariable = value;
        }
    }
    [DefaultValue("")]
    public string DistanceVariable
    {
        get
        {
            return m_DistanceVariable;
        }
        set
        {
            m_DistanceVariable = value;
        }
    }
    [DefaultValue("")]
    public string SwitchModeVariable
    {
        get
        {
            return m_SwitchModeVariable;
        }
        set
        {
            m_SwitchModeVariable = value;
        }
    }
    [DefaultValue("")]
    public string SetPoint1Variable
    {
        get
        {
            return m_SetPoint1Variable;
        }
        set
        {
            m_SetPoint1Variable = value;
        }
    }
    [DefaultValue("")]
    public string SetPoint2Variable
    {
        get
        {
            return m_SetPoint2Variable;
        }
        set
        {
            m_SetPoint2Variable = value;
        }
    }
    [DefaultValue("")]
    public string SetPointOffsetVariable
    {
        get
        {
            return m_SetPointOffsetVariable;
        }
        set
        {
            m_SetPointOffsetVariable = value;
        }
    }
    [DefaultValue("")]
    public string MeasurementOffsetVariable
    {
        get
        {
            return m_MeasurementOffsetVariable;
        }
        set
        {
            m_MeasurementOffsetVariable = value;
        }
    }
    #endregion

    #region Constructor/Destructor
    public ctrlAnalogMode()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Support semi-transparent colors
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      // For drawing the control manually
      SetStyle(ControlStyles.UserPaint, true);
      // Useful to make drawing flicker free
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      // Control do not require focus
      SetStyle(ControlStyles.Selectable, false);
      // Together with OptimizedDoubleBuffer, this makes all drawing happen in WM_PAINT so the
      // background is not erased separately, which avoids flicker.
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);

      // Each table entry gets its id, two flags and the list of set points it uses, followed by
      // corner points in drawing order. OFF runs straight from the (Min,Min) corner to the
      // (Max,Max) corner.
      m_SwitchModeList = new Dictionary<int, SwitchMode>();
      m_SwitchModeList.Add(
        SwitchModeFactory.OFF, 
        new SwitchMode(
          SwitchModeFactory.OFF,
          false,
          false,
          new List<enumSwitchXPoint>(),
          new SwitchModePoint(
              enumSwitchXPoint.Min,    // Start enligt Min
              enumSwitchYPoint.Min,    // Start enligt Min
              false),                  // Ingen pil
          new SwitchModePoint(
              enumSwitchXPoint.Max,    // Slut enligt Max
              enumSwitchYPoint.Max,    // Slut enligt Max
              false)));                // Ingen pil

      // One switching point: starts at (Min,Min), reaches the Max level at SetPoint1, then stays
      // at Max out to the right edge.
      m_SwitchModeList.Add(
        SwitchModeFactory.ONE_SWITCHING_POINT,
        new SwitchMode(
          SwitchModeFactory.ONE_SWITCHING_POINT, 
          true, 
          false,
          new List<enumSwitchXPoint>(new enumSwitchXPoint[]{                 
            enumSwitchXPoint.SetPoint1
            }),
          new SwitchModePoint(
              enumSwitchXPoint.Min, 
              enumSwitchYPoint.Min, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.SetPoint1, 
              enumSwitchYPoint.Max, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.Max, 
              enumSwitchYPoint.Max, 
              false)));

      // Normal window: stays at the Min level from the left edge to SetPoint2, rises to Max at
      // SetPoint1, then stays at Max. It relies on GetXPosition swapping so that SetPoint2 lies
      // left of SetPoint1.
      m_SwitchModeList.Add(
        SwitchModeFactory.TEACH_IN_WINDOW_NORMAL_SWITCHING,
        new SwitchMode(
          SwitchModeFactory.TEACH_IN_WINDOW_NORMAL_SWITCHING,
          true,
          true,
          new List<enumSwitchXPoint>(new enumSwitchXPoint[]{                 
            enumSwitchXPoint.SetPoint1,
            enumSwitchXPoint.SetPoint2
            }),
          new SwitchModePoint(
              enumSwitchXPoint.Min, 
              enumSwitchYPoint.Min, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.SetPoint2, 
              enumSwitchYPoint.Min, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.SetPoint1, 
              enumSwitchYPoint.Max, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.Max, 
              enumSwitchYPoint.Max, 
              false)));

      // Inverted window: the same x points as the normal window, with every Y level mirrored. In
      // all four entries each arrow flag is false, so none of them draws arrows.
      m_SwitchModeList.Add(
        SwitchModeFactory.TEACH_IN_WINDOW_INVERTED_SWITCHING,
        new SwitchMode(
          SwitchModeFactory.TEACH_IN_WINDOW_INVERTED_SWITCHING, 
          true, 
          true,
          new List<enumSwitchXPoint>(new enumSwitchXPoint[]{                 
            enumSwitchXPoint.SetPoint1,
            enumSwitchXPoint.SetPoint2
            }),
          new SwitchModePoint(
              enumSwitchXPoint.Min, 
              enumSwitchYPoint.Max, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.SetPoint2, 
              enumSwitchYPoint.Max, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.SetPoint1, 
              enumSwitchYPoint.Min, 
              false),
          new SwitchModePoint(
              enumSwitchXPoint.Max, 
              enumSwitchYPoint.Min, 
              false)));
    }
    /// <summary>
    /// The font and designer components are disposed only on an explicit Dispose. The font
    /// reference and both managers are cleared in every case. OnUpdate checks IsDisposed, so
    /// observer callbacks arriving afterwards are ignored.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
        if (m_Font != null)
        {
            m_Font.Dispose();
        }
      }
        m_Font = null;

      m_ComponentManager = null;
      m_DisplayManager = null;

      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Designer defaults only; OnPaint and GetMeasurementArea work from the actual Width and
    /// Height.
    /// </summary>
    private void InitializeComponent()
    {
      // 
      // ctrlSwitchMode
      // 
      this.SuspendLayout();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "ctrlSwitchMode";
      this.Size = new System.Drawing.Size(497, 61);
      this.ResumeLayout(false);
    }
    #endregion
    #endregion

    protected override CreateParams CreateParams
    {
      get
      {
        // The extended style bit added below applies to every window handle created for the
        // control. The existing comments tie it to custom painting, which the UserPaint style set
        // in the constructor provides.
        CreateParams cp = base.CreateParams;
        // Make control transparent
        // For this to work we must implement Paint
        cp.ExStyle |= 0x20;
        return cp;
      }
    }

    #region Drawing
    /// <summary>
    /// Draws the frame first, then the curve as one polyline, then the filled arrowheads on top.
    /// Positions come from GetMeasurementArea and GetXPosition.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics gr = e.Graphics;
      Pen pen = null;
      Brush brush = null;
      Rectangle drawarea;
      SwitchMode switchmode = null;

      // Called before anything is drawn because it also creates and sizes m_Font on the first
      // paint.
      Rectangle measurementarea = GetMeasurementArea(gr);

      // Rita en ram runt diagrammet med Färg 
      pen = new Pen(m_BorderColor, m_BorderWidth);
      // Rita ram beroende på kontrollens storlek
      drawarea = new Rectangle(m_BorderWidth / 2, m_BorderWidth / 2, Width - m_BorderWidth, Height - m_BorderWidth);
      // The frame is inset by half the pen width because the stroke is centred on the rectangle
      // edge. With width 2, the rectangle starts at (1,1) and measures Width-2 by Height-2,
      // keeping the whole stroke inside the control.
      gr.DrawRectangle(pen, drawarea);
      pen.Dispose();
      pen = null;

      switchmode = this.SwitchMode;
      if (switchmode != null)
      {
        // Beräkna punkter i diagrammet där switch point ska sättas och punkter för pil.
        List<Point> points = new List<Point>();
        List<List<Point>> arrows = new List<List<Point>>();
        Point pointold = Point.Empty;
        // With the default line width of 3, this is 9 pixels, and (int)(9/2) gives a half base of
        // 4.
        float arrowsize = 3 * m_SwitchModeWidth;
        foreach (SwitchModePoint switchpoint in switchmode.PointList)
        {
          Point point = new Point();

          // The mode's SetPoint2Enabled flag is passed as normalized, so modes that use it get the
          // larger set point as SetPoint1.
          point.X = GetXPosition(switchpoint.X, measurementarea, switchmode.SetPoint2Enabled);
          switch (switchpoint.Y)
          {
            // Min maps to measurementarea.Height and Max to measurementarea.Y. For a 61-pixel-high
            // control with y=12, that gives screen rows 49 and 12.
            case enumSwitchYPoint.Min: point.Y = measurementarea.Height; break;
            case enumSwitchYPoint.Max: point.Y = measurementarea.Y; break;
          }
          points.Add(point);

          // An arrow needs a previous point to point away from. A previous point at exactly (0,0)
          // equals Point.Empty and is treated as no previous point.
          if (switchpoint.ArrowFlag && pointold != Point.Empty)
          {
            // Skapa punkt för pil
            List<Point> arrow = new List<Point>();
            // Each arrow is a triangle with its tip on the current point and two base corners
            // arrowsize back toward the previous point. For example, moving right to a tip at
            // (100,20) gives base corners (91,24) and (91,16).
            arrow.Add(point);
            // A smaller Y is higher on screen, so this branch points the arrow upward and puts its
            // base below the tip.
            if (point.X == pointold.X)
            {
              // Vertikal pil
              if (point.Y < pointold.Y)
              {
                // Från tidigare punkt mot den högre punkten
                arrow.Add(new Point(point.X - (int)(arrowsize / 2), point.Y + (int)(arrowsize)));
                arrow.Add(new Point(point.X + (int)(arrowsize / 2), point.Y + (int)(arrowsize)));
              }
              else
              {
                // Från tidigare punkt mot den lägre punkten
                arrow.Add(new Point(point.X - (int)(arrowsize / 2), point.Y - (int)(arrowsize)));
                arrow.Add(new Point(point.X + (int)(arrowsize / 2), point.Y - (int)(arrowsize)));
              }
            }
            else if (point.X > pointold.X)
            {
              // Från tidigare punkt mot den högra punkten
              arrow.Add(new Point(point.X - (int)(arrowsize), point.Y + (int)(arrowsize / 2)));
              arrow.Add(new Point(point.X - (int)(arrowsize), point.Y - (int)(arrowsize / 2)));
            }
            else
            {
              // Från tidigare punkt mot den vänstra punkten
              arrow.Add(new Point(point.X + (int)(arrowsize), point.Y + (int)(arrowsize / 2)));
              arrow.Add(new Point(point.X + (int)(arrowsize), point.Y - (int)(arrowsize / 2)));
            }
            arrows.Add(arrow);
          }
          // Kept for the next iteration so the arrow direction can be taken from the segment that
          // ends at the next point.
          pointold = point;
        }

        pen = new Pen(m_SwitchModeColor, m_SwitchModeWidth);
        // DrawLines needs at least two points, and each of the four table entries supplies that
        // many.
        gr.DrawLines(pen, points.ToArray());
        pen.Dispose();
        pen = null;

        // Arrowheads are filled after the line so they cover its end. A single brush is shared by
        // all of them.
        if (arrows.Count > 0)
        {
          brush = new SolidBrush(m_SwitchModeColor);
          foreach (List<Point> arrow in arrows)
          {
            gr.FillPolygon(brush, arrow.ToArray());
          }
          brush.Dispose();
          brush = null;
        }
      }

      // Calls the base class after the custom drawing so any Paint handlers draw on top of the
      // diagram.
      base.OnPaint(e);
    }
    #endregion

    #region IBaseVariableManager IXPObserverCallback IBaseVariable Members

    void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
    {
    }

    void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager, IBaseDisplayManager displaymanager)
    {
      // Only the first call registers observers. The ids are taken from
      // SDKComponentObserverDesc.GetNextId in this order: range max, range min, distance, switch
      // mode, set points, then offsets.
      if (m_ComponentManager == null)
      {
        m_ComponentManager = componentmanager;
        m_DisplayManager = displaymanager;

        // Lägg till andra variabler

        if (m_MeasurementRangeMaxVariable != "")
        {
            m_MeasurementRangeMaxId = SDKComponentObserverDesc.GetNextId();

            // Each observer is keyed by its id as a string and calls back this control's OnUpdate
            // with the same id, which DoOnUpdate then matches against the id fields.
            m_ComponentManager.AddComponent(m_MeasurementRangeMaxId.ToString(),
                                            new CWSingleObserver(enumSDKAccessType.ACCESS_TYPE_VARIABLE,
                                                                        m_MeasurementRangeMaxVariable,
                                                                        this,
                                                                        m_MeasurementRangeMaxId,
                                                                        enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));
        }
        if (m_MeasurementRangeMinVariable != "")
        {
            m_MeasurementRangeMinId = SDKComponentObserverDesc.GetNextId();

            m_ComponentManager.AddComponent(m_MeasurementRangeMinId.ToString(),
                                            new CWSingleObserver(enumSDKAccessType.ACCESS_TYPE_VARIABLE,
                                                                        m_MeasurementRangeMinVariable,
                                                                        this,
                                                                        m_MeasurementRangeMinId,
                                                                        enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));
        }

        // Distance, switch mode, set-point offset and measurement offset are registered
        // unconditionally, even when their variable name is empty.
        m_DistanceId = SDKComponentObserverDesc.GetNextId();
        m_ComponentManager.AddComponent(m_DistanceId.ToString(),
                                        new CWSingleObserver(m_SDKAccessType,
                                                                    m_DistanceVariable,
                                                                    this,
                                                                    m_DistanceId,
                                                                    enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));
        m_SwitchModeId = SDKComponentObserverDesc.GetNextId();
        m_ComponentManager.AddComponent(m_SwitchModeId.ToString(),
                                        new CWSingleObserver(m_SDKAccessType,
                                                                    m_SwitchModeVariable,
                                                                    this,
                                                                    m_SwitchModeId,
                                                                    enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));

        if (m_SetPoint1Variable != "")
        {
            m_SetPoint1Id = SDKComponentObserverDesc.GetNextId();

            m_ComponentManager.AddComponent(m_SetPoint1Id.ToString(),
                                            new CWSingleObserver(m_SDKAccessType,
                                                                        m_SetPoint1Variable,
                                                                        this,
                                                                        m_SetPoint1Id,
                                                                        enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));
        }
        if (m_SetPoint2Variable != "")
        {
            m_SetPoint2Id = SDKComponentObserverDesc.GetNextId();

            m_ComponentManager.AddComponent(m_SetPoint2Id.ToString(),
                                            new CWSingleObserver(m_SDKAccessType,
                                                                        m_SetPoint2Variable,
                                                                        this,
                                                                        m_SetPoint2Id,
                                                                        enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));
        }

        m_SetPointOffsetId = SDKComponentObserverDesc.GetNextId();
        m_ComponentManager.AddComponent(m_SetPointOffsetId.ToString(),
                                        new CWSingleObserver(m_SDKAccessType,
                                                                    m_SetPointOffsetVariable,
                                                                    this,
                                                                    m_SetPointOffsetId,
                                                                    enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));

        m_MeasurementOffsetId = SDKComponentObserverDesc.GetNextId();
        m_ComponentManager.AddComponent(m_MeasurementOffsetId.ToString(),
                                        new CWSingleObserver(m_SDKAccessType,
                                                                    m_MeasurementOffsetVariable,
                                                                    this,
                                                                    m_MeasurementOffsetId,
                                                                    enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED));
      }
    }        
    #endregion

    #region IBaseVariableManager IXPObserverCallback IBaseVariable Members
    /// <summary>
    /// Signature matches DoOnUpdate so BeginInvoke can queue it with the three arguments as an
    /// object array.
    /// </summary>
    private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);

    /// <summary>
    /// Runs on the UI thread. It handles only EVT_DISPLAYED_VALUE_CHANGED, and the else-if chain
    /// stores the value in the first field whose id matches. Convert.ToInt32 rounds a fractional
    /// double to even, so 2.5 becomes 2. A value that Convert cannot handle throws out of this
    /// method.
    /// </summary>
    private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
    {
      bool invalidate = false;

      switch (enObserver)
      {
        case enumSDKStdAttributeObserver.EVT_DISPLAYED_VALUE_CHANGED:
        {
          if (iVariable == m_MeasurementRangeMaxId) 
          { 
              // Vilken typ av värde det ska vara beror på typen av variabeln
              m_MeasurementRangeMax = Convert.ToInt32(newValue); 
              invalidate = true; 
          }
          else if (iVariable == m_MeasurementRangeMinId) 
          { 
              // Vilken typ av värde det ska vara beror på typen av variabeln
              m_MeasurementRangeMin = Convert.ToInt32(newValue); 
              invalidate = true; 
          }
          else if (iVariable == m_DistanceId)
          {
            // Vilken typ av värde det ska vara beror på typen av variabeln
            m_Distance = Convert.ToInt32(newValue);
            invalidate = true;
          }
          else if (iVariable == m_SwitchModeId)
          {
            // Vilken typ av värde det ska vara beror på typen av variabeln
            m_SwitchMode = Convert.ToInt32(newValue);
            invalidate = true;
          }
          else if (iVariable == m_SetPoint1Id)
          {
              // Vilken typ av värde det ska vara beror på typen av variabeln
              m_SetPoint1 = Convert.ToSingle(newValue);
              invalidate = true;
          }
          else if (iVariable == m_SetPoint2Id)
          {
              // Vilken typ av värde det ska vara beror på typen av variabeln
              m_SetPoint2 = Convert.ToSingle(newValue);
              invalidate = true;
          }
          else if (iVariable == m_SetPointOffsetId)
          {
              // Vilken typ av värde det ska vara beror på typen av variabeln
              m_SetPointOffset = Convert.ToInt32(newValue);
              invalidate = true;
          }
          else if (iVariable == m_MeasurementOffsetId)
          {
              // Vilken typ av värde det ska vara beror på typen av variabeln
              m_MeasurementOffset = Convert.ToSingle(newValue);
              invalidate = true;
          }
          break;
        }
      }

      // A single Invalidate after the switch is enough for any one update, and the actual redraw
      // waits for the next WM_PAINT.
      if (invalidate)
      {
        Invalidate();
      }
    }

    /// <summary>
    /// Observer callbacks may arrive on a non-UI thread. BeginInvoke queues DoOnUpdate on the
    /// control's thread without waiting for it, while a call already on that thread updates
    /// immediately.
    /// </summary>
    void IXPObserverCallback.OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
    {
      if (!IsDisposed)
      {
        if (InvokeRequired)
        {
          BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
        }
        else
        {
          DoOnUpdate(iVariable, enObserver, newValue);
        }
      }
    }

    private delegate void DoOnLabelUpdateDelegate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);
    /// <summary>
    /// Label updates are accepted and marshalled like value updates, but this handler does nothing
    /// with them.
    /// </summary>
    private void DoOnLabelUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
    {
    }

    void IXPLabelModuleObserverCallback.OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
    {
      if (!IsDisposed)
      {
        if (InvokeRequired)
        {
          BeginInvoke(new DoOnLabelUpdateDelegate(DoOnLabelUpdate), new object[] { iVariable, enObserver, newValue });
        }
        else
        {
          DoOnLabelUpdate(iVariable, enObserver, newValue);
        }
      }
    }

        #endregion

    /// <summary>
    /// Sets the value directly, without any observer. A later observer update for SetPoint1
    /// overwrites it, and the reverse is also true.
    /// </summary>
    internal void SetSetPoint1(float value)
    {
      m_SetPoint1 = value;
      this.Invalidate();
    }

    internal void SetSetPoint2(float value)
    {
        m_SetPoint2 = value;
      this.Invalidate();
    }  

    /// <summary>
    /// Both limits are replaced together before the single repaint, so the diagram is never drawn
    /// with one old and one new limit.
    /// </summary>
    internal void SetMeasurementRange(int valuemin, int valuemax)
    {
        m_MeasurementRangeMin = valuemin;
      m_MeasurementRangeMax = valuemax;
      this.Invalidate();
    }        

    /// <summary>
    /// Positions scale against the range maximum only: a value v maps to v/max of the area width.
    /// For example, with X=20, Width=400, max=100, and set points 30 and 70 normalized, the swap
    /// gives SetPoint1=70 at 300 and SetPoint2=30 at 140. An enum value not listed in the switch
    /// returns 0.
    /// </summary>
    internal int GetXPosition(enumSwitchXPoint x, Rectangle drawarea, bool normalized)
    {
      int result = 0;

      float setpoint1 = m_SetPoint1;
      float setpoint2 = m_SetPoint2;
      float measurementrangemax = m_MeasurementRangeMax;
      float measurementrangemin = m_MeasurementRangeMin;
      if (measurementrangemax <= 0)
      {
        measurementrangemax = 100;
      }
      // Korrigera utanför skalan inställda värden
      if (setpoint1 < measurementrangemin)
      {
        setpoint1 = measurementrangemin;
      }
      else if (setpoint1 > measurementrangemax)
      {
        setpoint1 = measurementrangemax;
      }
      if (setpoint2 < measurementrangemin)
      {
        setpoint2 = measurementrangemin;
      }
      else if (setpoint2 > measurementrangemax)
      {
        setpoint2 = measurementrangemax;
      }
      // Om normalized är sant ska SetPoint1 vara större än SetPoint2
      if (normalized && setpoint2 > setpoint1)
      {
        float swap = setpoint1;
        setpoint1 = setpoint2;
        setpoint2 = swap;
      }


      // Tillämpa offsetvariabler.
      setpoint1 += m_MeasurementOffset;
      setpoint2 += m_MeasurementOffset;

      switch (x)
      {
        case enumSwitchXPoint.Min:
          result = drawarea.X;
          break;
        case enumSwitchXPoint.Max:
          result = drawarea.X + drawarea.Width;
          break;
        case enumSwitchXPoint.SetPoint1PreOffset:
          result = drawarea.X + (int)((setpoint1 - m_SetPointOffset) * drawarea.Width / measurementrangemax);
          break;
        case enumSwitchXPoint.SetPoint1:
          result = drawarea.X + (int)(setpoint1 * drawarea.Width / measurementrangemax);
          break;
        case enumSwitchXPoint.SetPoint1PostOffset:
          result = drawarea.X + (int)((setpoint1 + m_SetPointOffset) * drawarea.Width / measurementrangemax);
          break;
        case enumSwitchXPoint.SetPoint2:
          result = drawarea.X + (int)(setpoint2 * drawarea.Width / measurementrangemax);
          break;
      }

      return result;
    }

    /// <summary>
    /// Maps an arbitrary value onto the area the same way as GetXPosition, but clamps to 0 and the
    /// maximum rather than to the stored minimum. For example, 150 with max 100 and Width 400 gives
    /// X+400.
    /// </summary>
    internal int GetPosition(float position, System.Drawing.Rectangle drawarea)
    {
        int result = 0;
        float measurementrangemax = m_MeasurementRangeMax;

        if (measurementrangemax <= 0)
        {
            measurementrangemax = 100;
        }

        if (position < 0)
        {
            position = 0;
        }
        else if (position > measurementrangemax)
        {
            position = measurementrangemax;
        }

        result = drawarea.X + (int)(position * drawarea.Width / measurementrangemax);
        return result;
    }

    /// <summary>
    /// On the first call it creates a bold Arial font from the control's font size. It shrinks the
    /// font by 0.25 points, up to ten times and not below 4 points, while twice the height of "0"
    /// plus 10 exceeds the control height. For a 61-pixel-high control, the digit must be at most
    /// 25.5 pixels tall.
    /// </summary>
    public Rectangle GetMeasurementArea(Graphics gr)
    {
      SizeF size;
      int k;

      if (m_Font == null)
      {
          k = 0;
          m_Font = new Font("Arial", Font.Size, FontStyle.Bold);
          size = gr.MeasureString("0", m_Font);
          while (k < 10 && size.Height + 5 > Height - 5 - size.Height && m_Font.Size > 4)
          {
              float oldsize = m_Font.Size;
              m_Font.Dispose();
              m_Font = new Font("Arial", oldsize - 0.25f, FontStyle.Bold);
              size = gr.MeasureString("0", m_Font);
              k++;
          }
      }
      else
      {
          size = gr.MeasureString("0", m_Font);
      }

      // Margins: 15 pixels plus one digit's width on the left, 5 on the right, and 5 plus half a
      // digit height on top, with the area running to the bottom edge. For a digit of 8 by 14 this
      // gives x=23 and y=12, with width Width-28 and height Height-12.
      int x = 15 + (int)size.Width;
      int y = 5 + (int)(size.Height / 2);

      return new Rectangle(x, y, Width - 5 - x, Height - y);
    }    
  }
}
