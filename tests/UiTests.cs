/*
 * Drives the DTM's WinForms controls without showing a window. Pages come from the DTM through
 * Frame, protected input and paint handlers are invoked by reflection, and rendered bitmaps are
 * judged by counting pixels of one color. The tests cover the process data page, dragging a set
 * point in the measurement control, drawing online and offline, and the pixel mapping of
 * ctrlAnalogMode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CWBaseDefinitions;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.OqtOmt.Dtm;
using SELBERO.PF.OqtOmt.General;
using SELBERO.PF.OqtOmt.UI.Controls;
using Xunit;

namespace Tests
{
    public class UiTests
    {
        private static IEnumerable<Control> All(Control parent)
        {
            // Pre-order flattening: each control comes before all of its descendants, so nested
            // labels of a process data control are found too.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Calls a protected handler of a control, as its window would.
        /// </summary>
        private static void Raise(Control control, string handler, EventArgs e)
        {
            // The method is looked up on Control, but Invoke dispatches virtually, so the
            // control's own override runs.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        private static Bitmap Paint(Control control)
        {
            // The bitmap matches the control's size, so pixels drawn outside the client rectangle
            // are not counted.
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            using (Graphics gr = Graphics.FromImage(bitmap))
            {
                Raise(control, "OnPaint", new PaintEventArgs(gr, control.ClientRectangle));
            }
            return bitmap;
        }

        private static int Count(Bitmap bitmap, Color color)
        {
            int n = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()) n++;
            return n;
        }

        [Fact]
        public void TheProcessDataPageShowsTheSensorsBitsAndTogglesTheControlBits()
        {
            Frame f = new Frame("OMT-Switch").Connect("OMT-Switch");
            ctrlBaseDisplayControl page = f.Dtm.OpenDisplay(VAR.MenuDiagnosisProcessData.ToString());
            List<Control> controls = All(page).ToList();
            ctrlProcessData input = controls.OfType<ctrlProcessData>().Single(c => c.VariableName == "VarProcessDataInput");
            ctrlProcessData output = controls.OfType<ctrlProcessData>().Single(c => c.VariableName == "VarProcessDataOutput");

            Assert.Contains("Process data input", controls.OfType<BaseLabel>().Select(l => l.Text));
            Assert.Contains("Measurement value", All(input).Select(l => l.Text));
            Assert.Contains("Hold mode", All(output).Select(l => l.Text));
            // No label may show a "#" or be left empty.
            Assert.DoesNotContain(controls.OfType<BaseLabel>(), l => l.Text.Contains("#") || l.Text == "");

            f.Sensor.Measurement = 45.6f;
            // Wait until the control's bytes match the sensor's input bytes, which the next line
            // pins exactly.
            Frame.WaitFor(() => input.Value != null && input.Value.SequenceEqual(f.Sensor.ProcessDataIn));
            Assert.Equal(new byte[] { 0x01, 0xC8, 0xFF, 0x0E }, input.Value);
            Frame.WaitFor(() => output.Value != null && output.Value.Length == 1);

            // The output is split into eight equal cells over Width - 2 pixels starting at x = 1;
            // with Width 162, cell is 20 and position 7 is clicked at x = 151, its middle.
            int cell = (output.Width - 2) / 8;
            foreach (int position in new[] { 7, 6, 3 })
            {
                Raise(output, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 1 + position * cell + cell / 2, output.Height - 10, 0));
            }
            // After the three clicks, the sensor must hold a single output byte 0x03, and the page
            // then shows it as "03".
            Assert.Equal(new byte[] { 0x03 }, f.Sensor.ProcessDataOut);
            Frame.WaitFor(() => output.Value.SequenceEqual(new byte[] { 0x03 }));
            Assert.Equal("03", f.Client(VAR.VarProcessDataOutput));
        }

        [Fact]
        public void TheMeasurementControlDrawsItsModeAndWritesADraggedSetPointOnRelease()
        {
            Frame f = new Frame("OQT-Analog").Connect("OQT-Analog");
            f.Write(VAR.ButtonUpload, 1);
            f.Write(VAR.VarSetPointAnalog1, 1000);
            ctrlBaseDisplayControl display = new ctrlBaseDisplayControl("Test", false, false, "");
            ctrlAnalogModeMeasurement measurement = new ctrlAnalogModeMeasurement
            {
                SwitchModeVariable = "VarAnalogMode", SetPoint1Variable = "VarSetPointAnalog1", SetPoint2Variable = "VarSetPointAnalog2",
                DistanceVariable = "VarDistance", MeasurementRangeMinVariable = "VarRangeMin", MeasurementRangeMaxVariable = "VarRangeMax",
                MeasurementOffsetVariable = "VarMeasurementOffset", Size = new Size(497, 251)
            };
            display.Controls.Add(measurement);
            f.Dtm.AttachDisplay(display);
            // Drawing needs a positive distance from the device, so wait for it first.
            Frame.WaitFor(() => f.Device(VAR.VarDistance) is float && (float)f.Device(VAR.VarDistance) > 0);

            Color arrow = Color.FromArgb(100, 201, 192), disabledArrow = Color.FromArgb(181, 192, 203);
            Bitmap online = Paint(measurement);
            Assert.True(Count(online, Color.Red) > 0);
            Assert.True(Count(online, arrow) > 0 && Count(online, disabledArrow) > 0);

            Rectangle area = (Rectangle)typeof(ctrlAnalogModeMeasurement).GetField("m_DrawArea", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(measurement);
            int x = area.X + area.Width / 2;
            // The point lies in a second band below the drawing area: past its height plus a 4
            // pixel gap, halfway down a band of the same height.
            int y = area.Height + 4 + area.Height / 2;
            Raise(measurement, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Raise(measurement, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x + 40, y, 0));
            // Moving alone leaves the client value unchanged.
            Assert.Equal(1000f, f.Client(VAR.VarSetPointAnalog1));
            Raise(measurement, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x + 40, y, 0));
            // Release writes the dragged value: 40 pixels of a 2000-wide range scaled over the
            // area width, rounded to one decimal; a 400-pixel area gives 1000 + 200 = 1200.
            Assert.Equal((float)Math.Round(1000 + 40.0 / area.Width * 2000, 1), f.Client(VAR.VarSetPointAnalog1));

            f.Dtm.GoOffline();
            f.Write(VAR.VarAnalogMode, 9);
            Bitmap offline = Paint(measurement);
            // After going offline with the mode changed, neither red nor either arrow color may
            // appear.
            Assert.Equal(0, Count(offline, Color.Red));
            Assert.Equal(0, Count(offline, arrow) + Count(offline, disabledArrow));
        }

        [Fact]
        public void PositionsScaleFromZeroToTheRangeMaximum()
        {
            ctrlAnalogMode mode = new ctrlAnalogMode();
            Rectangle area = new Rectangle(10, 0, 400, 20);
            mode.SetMeasurementRange(0, 200);
            mode.SetSetPoint1(50);
            mode.SetSetPoint2(150);
            // X = 10 + 50 / 200 * 400 = 110; passing true returns set point 2's position instead,
            // 10 + 150 / 200 * 400 = 310.
            Assert.Equal(110, mode.GetXPosition(enumSwitchXPoint.SetPoint1, area, false));
            Assert.Equal(310, mode.GetXPosition(enumSwitchXPoint.SetPoint1, area, true));
            Assert.Equal(410, mode.GetXPosition(enumSwitchXPoint.Max, area, false));
            // Values outside the range are clamped to the edges of the area: 250 gives 410, -5
            // gives 10.
            Assert.Equal(410, mode.GetPosition(250, area));
            Assert.Equal(10, mode.GetPosition(-5, area));

            // A window whose second set point lies above the range keeps the clamped values when swapped.
            mode.SetSetPoint2(300);
            Assert.Equal(410, mode.GetXPosition(enumSwitchXPoint.SetPoint1, area, true));
            Assert.Equal(110, mode.GetXPosition(enumSwitchXPoint.SetPoint2, area, true));

            mode.SetMeasurementRange(0, 0);
            // A zero-width range puts any value at the center of the area, 10 + 400 / 2 = 210.
            Assert.Equal(210, mode.GetPosition(50, area));
        }
    }
}
