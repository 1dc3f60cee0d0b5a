// Stand-in for the FDT frame application: it starts the DTM for a device, hands it a port with a
// simulated sensor whose target moves slowly across the range, and shows the DTM's pages.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using CWBaseDefinitions;
using IoLinkSimulation;
using SELBERO.DTM.BusinessObject;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.OqtOmt.Dtm;
using SELBERO.PF.OqtOmt.UI.Controls;

namespace OqtOmtFrame
{
    /// <summary>
    /// One DTM at a time lives in m_Dtm; Start swaps in a new one, and the menu handlers reach
    /// whichever is current. As IFdtDialog, the form gives the DTM its message boxes and file
    /// dialogs.
    /// </summary>
    class FrameForm : Form, IFdtDialog
    {
        private readonly IoLinkPort m_Port = new IoLinkPort("IO-Link port 1");
        /// <summary>
        /// Created once by PlugIn during the constructor. Opening DTM data later starts a new DTM
        /// on the same port but keeps this sensor, which the timer keeps writing to.
        /// </summary>
        private SimulatedSensor m_Sensor;
        private readonly Panel m_Content = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        /// <summary>
        /// Null until the constructor's Start succeeds. If it fails, the constructor ends the
        /// process, so the menu handlers never see null.
        /// </summary>
        private OqtOmtDtm m_Dtm;
        private double m_Phase;

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new FrameForm(args.Length > 0 ? args[0] : "OQT-Analog"));
        }

        private FrameForm(string deviceName)
        {
            Text = "DTM " + deviceName;
            Size = new Size(1120, 760);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem device = new ToolStripMenuItem("Device");
            // The handlers read m_Dtm when clicked, so after Open DTM data they act on the loaded
            // DTM, not the first one.
            device.DropDownItems.Add("Upload", null, (s, e) => m_Dtm.Upload());
            device.DropDownItems.Add("Download", null, (s, e) => m_Dtm.Download());
            device.DropDownItems.Add("Save DTM data...", null, (s, e) => SaveData());
            device.DropDownItems.Add("Open DTM data...", null, (s, e) => OpenData());
            // Both items write 1 to the variable of that name in the client dataset instead of
            // calling the DTM directly.
            device.DropDownItems.Add("Export parameters...", null, (s, e) => WriteButton("ButtonSaveData"));
            device.DropDownItems.Add("Import parameters...", null, (s, e) => WriteButton("ButtonLoadData"));
            device.DropDownItems.Add("Export DTM library...", null, (s, e) => ExportLibrary());
            device.DropDownItems.Add("Print", null, (s, e) => ShowText("Print", m_Dtm.Print()));
            menu.Items.Add(device);
            // The fill panel is added before the menu. Docking runs from the last control added,
            // so the menu takes the top strip first and the panel fills the rest. In the reverse
            // order, the panel would lie under the menu.
            Controls.Add(m_Content);
            Controls.Add(menu);
            MainMenuStrip = menu;

            OqtOmtDtm dtm = new OqtOmtDtm();
            // init runs before the DTM touches the port. InitNew checks the device name against
            // the description, and && reaches PlugIn only when it succeeds, so the plugged-in
            // sensor is one the DTM knows.
            if (!Start(dtm, d => d.InitNew(deviceName) && PlugIn(deviceName)))
            {
                MessageBox.Show("The device description has no device " + deviceName + ".");
                // Exit code 1 ends the process before Application.Run starts the message loop.
                Environment.Exit(1);
            }
            // Upload comes after Start, once the DTM is online on the port with the sensor plugged
            // in.
            m_Dtm.Upload();

            // A WinForms timer ticks on the UI thread every 100 ms. The phase grows by 0.01 rad
            // per tick, so (1 - cos)/2 runs from 0 to 1 and back every 2π/0.01 ≈ 628 ticks, about
            // 63 s. Example: with RangeMin 100 and RangeMax 500, phase π/2 gives 100 + 400 × 0.5 =
            // 300 mm. The first tick moves the mid-range start value to just above RangeMin.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                m_Phase += 0.01;
                m_Sensor.Measurement = (float)(m_Sensor.RangeMin + (m_Sensor.RangeMax - m_Sensor.RangeMin) * (1 - Math.Cos(m_Phase)) / 2);
            };
            timer.Start();
        }

        private static string DataPath
        {
            // The Data folder beside the DTM assembly's CodeBase, the same path OqtOmtDtm gives
            // its business object, so the sensor and the DTM read one xmldevice.xml.
            get { return Path.Combine(Path.GetDirectoryName(new Uri(typeof(OqtOmtDtm).Assembly.CodeBase).LocalPath), "Data"); }
        }

        /// <summary>
        /// Starts a DTM, connects it to the port, goes online and shows its pages.
        /// </summary>
        private bool Start(OqtOmtDtm dtm, Func<OqtOmtDtm, bool> init)
        {
            // Dialog and the error handler are set before init, so messages raised while InitNew
            // or Load runs already reach this form.
            dtm.Dialog = this;
            dtm.Events.ErrorMessage += message => MessageBox.Show(this, message, "DTM", MessageBoxButtons.OK, MessageBoxIcon.Error);
            if (!init(dtm))
            {
                // On failure m_Dtm, its port and the pages stay as they were, and the new DTM is
                // dropped.
                return false;
            }
            if (m_Dtm != null)
            {
                // The old DTM lets go of the port before the new one takes it.
                m_Dtm.ReleaseCommunication();
            }
            m_Dtm = dtm;
            m_Dtm.SetCommunication(m_Port);
            m_Dtm.GoOnline();

            foreach (Control c in m_Content.Controls)
            {
                c.Dispose();
            }
            m_Content.Controls.Clear();
            // The page name is the one OqtOmtDtm registers with AddDisplay.
            ctrlBaseDisplayControl page = m_Dtm.OpenDisplay("MenuDiagnosisProcessData");
            page.Location = new Point(0, 0);

            // A negative id means the variable doesn't exist. Analog devices get the analog mode
            // and set points; the others get those of switching output 1.
            bool analog = m_Dtm.BusinessObject.GetVariableId("VarAnalogMode") >= 0;
            ctrlBaseDisplayControl measurementPage = new ctrlBaseDisplayControl("Measurement", false, true, "LabelMeasurement")
            {
                Location = new Point(0, page.Height + 8),
                Size = new Size(1080, 280)
            };
            ctrlAnalogModeMeasurement measurement = new ctrlAnalogModeMeasurement
            {
                SwitchModeVariable = analog ? "VarAnalogMode" : "VarSwitchMode1",
                SetPoint1Variable = analog ? "VarSetPointAnalog1" : "VarSetPoint11",
                SetPoint2Variable = analog ? "VarSetPointAnalog2" : "VarSetPoint21",
                DistanceVariable = "VarDistance",
                MeasurementRangeMinVariable = "VarRangeMin",
                MeasurementRangeMaxVariable = "VarRangeMax",
                MeasurementOffsetVariable = "VarMeasurementOffset",
                Location = new Point(16, 44),
                Size = new Size(1000, 220)
            };
            measurementPage.Controls.Add(measurement);
            m_Dtm.AttachDisplay(measurementPage);
            m_Content.Controls.Add(page);
            m_Content.Controls.Add(measurementPage);
            return true;
        }

        /// <summary>
        /// Plugs the simulated sensor of the device named into the port, once the DTM knows that device.
        /// </summary>
        private bool PlugIn(string deviceName)
        {
            // The sensor's constructor plugs itself into m_Port. Returning true leaves the result
            // of init to InitNew.
            m_Sensor = new SimulatedSensor(DataPath, deviceName, m_Port);
            return true;
        }

        private void WriteButton(string name)
        {
            m_Dtm.BusinessObject.WriteGUIValue(DATASET.CLIENT, m_Dtm.BusinessObject.GetVariableId(name), 1);
        }

        private void SaveData()
        {
            string path = GetFileName(true, "DTM data|*.dtm", "Save DTM data");
            // GetFileName returns "" when the dialog is cancelled.
            if (path != "")
            {
                using (FileStream stream = File.Create(path))
                {
                    // Save's result is written with BinaryFormatter; OpenData reads it back as a
                    // Hashtable.
                    new BinaryFormatter().Serialize(stream, m_Dtm.Save());
                }
            }
        }

        private void OpenData()
        {
            string path = GetFileName(false, "DTM data|*.dtm", "Open DTM data");
            if (path != "")
            {
                Hashtable data;
                using (FileStream stream = File.OpenRead(path))
                {
                    data = (Hashtable)new BinaryFormatter().Deserialize(stream);
                }
                // A fresh DTM is loaded through Start, so a failed Load leaves the current one
                // running. The simulated sensor isn't replaced, and no Upload follows.
                Start(new OqtOmtDtm(), d => d.Load(data));
            }
        }

        private void ExportLibrary()
        {
            string path = GetFileName(true, "XML files|*.xml", "Export DTM library");
            if (path != "")
            {
                m_Dtm.ExportLibrary().Save(path);
            }
        }

        private void ShowText(string title, string text)
        {
            using (Form form = new Form { Text = title, Size = new Size(600, 700) })
            {
                form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill,
                    Font = new Font(FontFamily.GenericMonospace, 9), Text = text.Replace("\n", Environment.NewLine) });
                form.ShowDialog(this);
            }
        }

        #region IFdtDialog
        /// <summary>
        /// Every question is shown as Yes/No with a question icon; type and buttons are not read. A
        /// default of MSGBOXBTN_NO selects the second button and any other default the first. Any
        /// answer but Yes goes back as MSGBOXBTN_NO.
        /// </summary>
        public MSGBOXBTN FdtMessageBox(string text, MSGBOXTYPE type, MSGBOXBTNGROUP buttons, MSGBOXBTN defaultButton)
        {
            return MessageBox.Show(this, text, "DTM", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                defaultButton == MSGBOXBTN.MSGBOXBTN_NO ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button1)
                == DialogResult.Yes ? MSGBOXBTN.MSGBOXBTN_YES : MSGBOXBTN.MSGBOXBTN_NO;
        }

        public string GetFileName(bool save, string filter, string title)
        {
            using (FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
            {
                // An empty filter falls back to XML files plus all files. The result is "" unless
                // the dialog is confirmed with OK.
                dialog.Filter = filter == "" ? "XML files|*.xml|All files|*.*" : filter;
                dialog.Title = title;
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : "";
            }
        }
        #endregion
    }
}
