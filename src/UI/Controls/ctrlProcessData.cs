/*
 * Draws a row of bit cells along the bottom edge and fills them from a byte array that arrives
 * through an SDK observer. The first InitializeControl call builds the group labels from the bit
 * counts and variable names and subscribes to VariableName. The labels are never rebuilt, so
 * BitRange, the group sizes and the names must be set before that call. Each update, whatever its
 * thread, is passed to the UI thread, stored in Value and repainted. OnPaint and OnMouseClick
 * share GetCell, so a click maps to the same cell that was drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CWGenericSDKModule;
using SDKTYPELIBLib;
using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using SELBERO.DTM.General;

namespace SELBERO.PF.OqtOmt.UI.Controls
{
    /// <summary>
    /// Shows process data as bit cells, most significant first, under the labels of their groups:
    /// the number range, the scale range, the bits not used, then one cell each for Value1..3. A
    /// click on a cell raises BitClicked with its position, 0 the leftmost.
    /// </summary>
    [ComVisible(false)]
    public class ctrlProcessData : UserControl, IBaseVariableManager, IXPObserverCallback
    {
        /// <summary>
        /// Cells form one row of this height at the bottom edge; each label row above them is
        /// CLABELHEIGHT high.
        /// </summary>
        private const int CCELLHEIGHT = 30;
        private const int CLABELHEIGHT = 20;

        private IXPComponentManager m_ComponentManager = null;
        private int m_VariableId = 0;
        /// <summary>
        /// Null until the first update arrives; GetBit then gives -1 and every cell shows "-".
        /// </summary>
        private byte[] m_Value = null;
        /// <summary>
        /// One {position, label row} pair per named single cell, filled by CreateGroupLabels and
        /// read by OnPaint to draw the leader lines.
        /// </summary>
        private List<int[]> m_SingleCells = new List<int[]>();

        private Color m_CellColor = Color.FromArgb(230, 234, 236);
        private Color m_SetCellColor = Color.FromArgb(0, 165, 135);
        private Color m_BorderColor = Color.FromArgb(71, 86, 99);

        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);

        public ctrlProcessData()
        {
            // The control paints itself with double buffering, so the repaint on each new value
            // does not flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            Font = new Font("Arial", 8.25F, FontStyle.Bold);
            // Names start as "" because CreateGroupLabels skips a single cell whose name is "".
            VariableName = "";
            NumberRangeVariableName = "";
            ScaleRangeVariableName = "";
            NotUsedVariableName = "";
            Value1VariableName = "";
            Value2VariableName = "";
            Value3VariableName = "";
            Scope = "GLOBAL";
        }

        #region Properties
        public event EventHandler<BaseEventArgs<int>> BitClicked;

        public string VariableName { get; set; }
        public string NumberRangeVariableName { get; set; }
        public string ScaleRangeVariableName { get; set; }
        public string NotUsedVariableName { get; set; }
        public string Value1VariableName { get; set; }
        public string Value2VariableName { get; set; }
        public string Value3VariableName { get; set; }
        /// <summary>
        /// Number of cells drawn; the three groups and then the single cells are laid out from
        /// position 0 within it.
        /// </summary>
        public int BitRange { get; set; }
        public int BitNumberRange { get; set; }
        public int BitScaleRange { get; set; }
        public int BitNotUsedRange { get; set; }
        public enumSDKAccessType AccessType { get; set; }
        public enumSDKLabelUsage LabelUsage { get; set; }
        public bool AutoWrite { get; set; }
        public bool ShowBorder { get; set; }
        public bool ShowStatus { get; set; }
        public bool UseValidity { get; set; }
        public string Scope { get; set; }

        /// <summary>
        /// The process data bytes shown.
        /// </summary>
        public byte[] Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                Invalidate();
            }
        }
        #endregion

        #region Layout and drawing
        private int CellWidth
        {
            // Integer share of the width less a 1 px margin on each side. For example, Width 642
            // and BitRange 32 give 20 px, and the remainder stays blank at the right. The width is
            // 0 when BitRange is 0.
            get { return BitRange > 0 ? (Width - 2) / BitRange : 0; }
        }

        private Rectangle GetCell(int position)
        {
            // Cells sit 1 px above the bottom edge, so their top is at Height - 31.
            return new Rectangle(1 + position * CellWidth, Height - CCELLHEIGHT - 1, CellWidth, CCELLHEIGHT);
        }

        /// <summary>
        /// One label for each group: the ranges above their cells, the single cells staggered
        /// above them, right-aligned to their cell.
        /// </summary>
        private void CreateGroupLabels()
        {
            int position = 0;
            int[] ranges = { BitNumberRange, BitScaleRange, BitNotUsedRange };
            string[] rangeNames = { NumberRangeVariableName, ScaleRangeVariableName, NotUsedVariableName };
            // Groups follow each other from position 0, and a group of size 0 gets no label and no
            // cells. Example: 16, 8 and 4 bits label positions 0-15, 16-23 and 24-27, and the
            // single cells start at 28.
            for (int i = 0; i < ranges.Length; i++)
            {
                if (ranges[i] > 0)
                {
                    Rectangle first = GetCell(position);
                    AddLabel(rangeNames[i], new Rectangle(first.X, first.Y - CLABELHEIGHT, ranges[i] * CellWidth, CLABELHEIGHT),
                        ContentAlignment.MiddleCenter);
                    position += ranges[i];
                }
            }
            string[] singles = { Value1VariableName, Value2VariableName, Value3VariableName };
            // The first named single gets the highest row: with three names the rows are 4, 3 and
            // 2, row 1 being the range labels just above the cells. A name of "" takes no
            // position, so the later singles move left.
            int row = 1 + Array.FindAll(singles, name => name != "").Length;
            foreach (string name in singles)
            {
                if (name != "")
                {
                    Rectangle cell = GetCell(position);
                    m_SingleCells.Add(new int[] { position, row });
                    // The label is up to 220 px wide and ends at the cell's right edge, clipped at
                    // x 0. A cell ending at 600 gets 380-600; one ending at 150 gets 0-150.
                    AddLabel(name, new Rectangle(Math.Max(0, cell.Right - 220), cell.Y - row * CLABELHEIGHT, Math.Min(220, cell.Right),
                        CLABELHEIGHT), ContentAlignment.MiddleRight);
                    position++;
                    row--;
                }
            }
        }

        private void AddLabel(string variableName, Rectangle bounds, ContentAlignment alignment)
        {
            Controls.Add(new BaseLabel { VariableName = variableName, Bounds = bounds, TextAlign = alignment, BackColor = Color.Transparent,
                UseCompatibleTextRendering = true });
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gr = e.Graphics;
            using (Pen pen = new Pen(m_BorderColor))
            using (Brush cellBrush = new SolidBrush(m_CellColor))
            using (Brush setBrush = new SolidBrush(m_SetCellColor))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                for (int position = 0; position < BitRange; position++)
                {
                    Rectangle cell = GetCell(position);
                    int bit = GetBit(position);
                    // A set bit is filled green with white text; 0 and missing bits (-1, shown as
                    // "-") use the plain cell colour.
                    gr.FillRectangle(bit == 1 ? setBrush : cellBrush, cell);
                    gr.DrawRectangle(pen, cell);
                    gr.DrawString(bit < 0 ? "-" : bit.ToString(), Font, bit == 1 ? Brushes.White : Brushes.Black, cell, format);
                }
                foreach (int[] single in m_SingleCells)
                {
                    Rectangle cell = GetCell(single[0]);
                    int x = cell.X + cell.Width / 2;
                    // Draws a line at the cell's centre from the bottom of its label row down to
                    // the cell's top; row 2 gives a line from cell.Y - 20 to cell.Y.
                    gr.DrawLine(pen, x, cell.Y - single[1] * CLABELHEIGHT + CLABELHEIGHT, x, cell.Y);
                }
            }
            // Calling the base last lets Paint handlers draw over the cells.
            base.OnPaint(e);
        }

        /// <summary>
        /// The bit at a position, 0 the most significant bit of the first byte; -1 where there is
        /// no value.
        /// </summary>
        internal int GetBit(int position)
        {
            // Positions past the end of the data also give -1, so a BitRange wider than 8 ×
            // Value.Length ends in dashes.
            if (m_Value == null || position / 8 >= m_Value.Length)
            {
                return -1;
            }
            // Position 10 reads byte 1 at bit index 7 - 2 = 5, so the positions run from the high
            // end of each byte.
            return ToolFunctions.GetBit(m_Value[position / 8], (byte)(7 - position % 8));
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Cells don't overlap, so one click raises BitClicked at most once; a click on a label
            // goes to that label, not here.
            for (int position = 0; position < BitRange; position++)
            {
                if (GetCell(position).Contains(e.Location) && BitClicked != null)
                {
                    BitClicked(this, new BaseEventArgs<int>(position));
                }
            }
            base.OnMouseClick(e);
        }
        #endregion

        #region IBaseVariableManager IXPObserverCallback Members
        void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager, IBaseDisplayManager displaymanager)
        {
            // Registration runs only once; the process data is the live value.
            if (m_ComponentManager == null)
            {
                m_ComponentManager = componentmanager;
                CreateGroupLabels();
                // A fresh observer id for this control; DoOnUpdate ignores updates that carry any
                // other id.
                m_VariableId = SDKComponentObserverDesc.GetNextId();
                componentmanager.AddComponent(m_VariableId.ToString(),
                    new CWSingleObserver(enumSDKAccessType.SDKAT_SUBSCRIBE, VariableName, this, m_VariableId,
                        enumSDKStdAttributeObserver.SDKSAOA_VALUE));
            }
        }

        /// <summary>
        /// The control keeps nothing tied to the connection or to locking, so these members do
        /// nothing.
        /// </summary>
        void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
        }

        void IBaseVariableManager.Lock()
        {
        }

        void IBaseVariableManager.Unlock()
        {
        }

        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (iVariable == m_VariableId)
            {
                // The value arrives as a string and ToolFunctions turns it into bytes; setting
                // Value repaints the control.
                Value = ToolFunctions.ConvertStringToByteArray(Convert.ToString(newValue));
            }
        }

        void IXPObserverCallback.OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            // Reads arrive off the UI thread; the value is set on it.
            if (!IsDisposed)
            {
                // The IsDisposed check guards the call because BeginInvoke needs a live window
                // handle. BeginInvoke doesn't wait, so painting does not hold up the observer's
                // thread.
                if (InvokeRequired)
                {
                    BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), iVariable, enObserver, newValue);
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }
        #endregion
    }
}
