using System.Collections.Generic;

using SELBERO.PF.OqtOmt.General;

namespace SELBERO.PF.OqtOmt.UI.Controls
{
    /// <summary>
    /// The mode numbers of the switching and analog curves.
    /// </summary>
    static class SwitchModeFactory
    {
        public const int OFF = 0;
        public const int ONE_SWITCHING_POINT = 1;
        public const int TEACH_IN_WINDOW_NORMAL_SWITCHING = 2;
        public const int TEACH_IN_WINDOW_INVERTED_SWITCHING = 3;
    }

    /// <summary>
    /// One point of a curve; ArrowFlag draws an arrow head at it.
    /// </summary>
    class SwitchModePoint
    {
        public SwitchModePoint(enumSwitchXPoint x, enumSwitchYPoint y, bool arrowFlag)
        {
            X = x;
            Y = y;
            ArrowFlag = arrowFlag;
        }

        public enumSwitchXPoint X { get; private set; }
        public enumSwitchYPoint Y { get; private set; }
        public bool ArrowFlag { get; private set; }
    }

    /// <summary>
    /// A mode's curve: which set points it uses, the points drawn as lines, and the curve points
    /// from left to right.
    /// </summary>
    class SwitchMode
    {
        public SwitchMode(int mode, bool setPoint1Enabled, bool setPoint2Enabled, List<enumSwitchXPoint> lineList,
            params SwitchModePoint[] pointList)
        {
            Mode = mode;
            SetPoint1Enabled = setPoint1Enabled;
            SetPoint2Enabled = setPoint2Enabled;
            LineList = lineList;
            PointList = new List<SwitchModePoint>(pointList);
        }

        public int Mode { get; private set; }
        public bool SetPoint1Enabled { get; private set; }
        public bool SetPoint2Enabled { get; private set; }
        public List<enumSwitchXPoint> LineList { get; private set; }
        public List<SwitchModePoint> PointList { get; private set; }
    }
}
