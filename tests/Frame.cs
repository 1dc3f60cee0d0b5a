using System.Collections.Generic;
using CWBaseDefinitions;
using IoLinkSimulation;
using SELBERO.DTM.BusinessObject;
using SELBERO.PF.OqtOmt.Dtm;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The frame's part as the tests play it: dialogs with set answers, and a started DTM.
    /// </summary>
    class TestDialog : IFdtDialog
    {
        /// <summary>
        /// With no answer set, every question is declined.
        /// </summary>
        public MSGBOXBTN Answer = MSGBOXBTN.MSGBOXBTN_NO;
        public string FileName = "";
        /// <summary>
        /// Each message box text is kept so a test can check exactly which question was asked.
        /// </summary>
        public List<string> Questions = new List<string>();

        public MSGBOXBTN FdtMessageBox(string text, MSGBOXTYPE type, MSGBOXBTNGROUP buttons, MSGBOXBTN defaultButton)
        {
            Questions.Add(text);
            return Answer;
        }

        public string GetFileName(bool save, string filter, string title)
        {
            return FileName;
        }
    }

    class Frame
    {
        public OqtOmtDtm Dtm = new OqtOmtDtm();
        public TestDialog Dialog = new TestDialog();
        public List<string> Errors = new List<string>();
        public IoLinkPort Port = new IoLinkPort("port1");
        public SimulatedSensor Sensor;

        public Frame(string device)
        {
            // Hooked up before InitNew, so anything raised during the start already reaches the
            // test dialog and the error list.
            Dtm.Dialog = Dialog;
            Dtm.Events.ErrorMessage += Errors.Add;
            // InitNew returns false for a device name it does not know, which fails the test here
            // at once.
            Assert.True(Dtm.InitNew(device));
        }

        public DtmBo Bo { get { return (DtmBo)Dtm.BusinessObject; } }

        /// <summary>
        /// Plugs a sensor of that description into the port, hands the port to the DTM and goes online.
        /// </summary>
        public Frame Connect(string sensorDevice)
        {
            // Connect(Port) then takes Sensor from the port again.
            Sensor = new SimulatedSensor(DataPath, sensorDevice, Port);
            return Connect(Port);
        }

        public Frame Connect(IoLinkPort port)
        {
            Port = port;
            Sensor = port.Sensor;
            // Communication is set before GoOnline so the DTM has a port to go online with.
            Dtm.SetCommunication(Port);
            Dtm.GoOnline();
            return this;
        }

        /// <summary>
        /// Waits up to five seconds for the cyclic readers to bring a condition about.
        /// </summary>
        public static void WaitFor(System.Func<bool> condition)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // Polls every 20 ms and gives up after 5000 ms.
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                System.Threading.Thread.Sleep(20);
            }
            // Checked once more after the loop, so a timeout fails the test instead of returning
            // quietly.
            Assert.True(condition());
        }

        public static string DataPath
        {
            // CodeBase is a URI; LocalPath turns it into a file path, and Data is the folder
            // beside the test assembly.
            get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new System.Uri(typeof(Frame).Assembly.CodeBase).LocalPath), "Data"); }
        }

        /// <summary>
        /// Reads come from the CLIENT or DEVICE dataset, but writes always go to CLIENT, the way
        /// the GUI writes.
        /// </summary>
        public object Client(VAR id) { return Bo.GetObject(DATASET.CLIENT, (int)id).Value; }
        public object Device(VAR id) { return Bo.GetObject(DATASET.DEVICE, (int)id).Value; }
        public bool Write(VAR id, object value) { return Bo.WriteGUIValue(DATASET.CLIENT, (int)id, value); }
        public HANDLING Handling(VAR id) { return Bo.GetObject(DATASET.CLIENT, (int)id).Handling; }
        public bool Valid(VAR id) { return Bo.GetObject(DATASET.CLIENT, (int)id).Validity; }
    }
}
