using System.IO;
using System.Linq;
using System.Xml;
using CWBaseDefinitions;
using SELBERO.PF.OqtOmt.Dtm;
using Xunit;

namespace Tests
{
    public class FrameFunctionTests
    {
        [Fact]
        public void AnExportedFileEditedAndImportedSetsTheValueAndItsHandlerRuns()
        {
            Frame f = new Frame("OMT-Switch");
            // The save and load buttons both take their file name from the test dialog, so one
            // temp file serves for both.
            f.Dialog.FileName = Path.GetTempFileName();
            f.Write(VAR.VarSwitchMode1, 2);
            // Writing 1 to a button runs its action, here the export.
            f.Write(VAR.ButtonSaveData, 1);
            string text = File.ReadAllText(f.Dialog.FileName);
            Assert.Contains("<Variable Name=\"VarSwitchMode1\" Value=\"2\" />", text);
            // The export leaves out VarDistance and command variables.
            Assert.DoesNotContain("VarDistance", text);
            Assert.DoesNotContain("CmdUploadSingleValue", text);

            // The file is edited outside the DTM; loading value 0 must also rerun the mode
            // handler, making the set point read-only again.
            File.WriteAllText(f.Dialog.FileName, text.Replace("<Variable Name=\"VarSwitchMode1\" Value=\"2\" />", "<Variable Name=\"VarSwitchMode1\" Value=\"0\" />"));
            f.Write(VAR.ButtonLoadData, 1);
            Assert.Equal(0, f.Client(VAR.VarSwitchMode1));
            Assert.Equal(HANDLING.ReadOnly, f.Handling(VAR.VarSetPoint11));
        }

        [Fact]
        public void TheLibraryExportCarriesTheIoLinkIds()
        {
            XmlDocument doc = new Frame("OQT-Analog").Dtm.ExportLibrary();
            XmlElement deviceType = (XmlElement)doc.DocumentElement.SelectSingleNode("DtmDeviceType");
            // The ids come out as decimal strings.
            Assert.Equal("291", deviceType.GetAttribute("manufacturerId"));
            Assert.Equal("135172", deviceType.GetAttribute("deviceTypeId"));
            Assert.NotNull(deviceType.SelectSingleNode("Variable[@Name='VarSetPointAnalog1']"));
        }

        [Fact]
        public void SavedDataLoadsIntoANewDtmWithItsHandling()
        {
            Frame f = new Frame("OQT-Switch");
            f.Write(VAR.VarSwitchMode1, 0);
            f.Write(VAR.VarSwitchMode2, 2);
            // Save returns a Hashtable keyed by variable name.
            System.Collections.Hashtable data = f.Dtm.Save();
            Assert.False(data.ContainsKey("VarDistance"));

            // A fresh DTM with no InitNew: Load alone has to restore values and handling, and the
            // state stays TERMINATED.
            OqtOmtDtm loaded = new OqtOmtDtm();
            Assert.True(loaded.Load(data));
            Assert.Equal(0, loaded.BusinessObject.GetObject(DATASET.CLIENT, (int)VAR.VarSwitchMode1).Value);
            Assert.Equal(HANDLING.ReadOnly, loaded.BusinessObject.GetObject(DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling);
            // Channel 2 in mode 2 keeps its set point editable while channel 1 is read-only.
            Assert.Equal(HANDLING.Normal, loaded.BusinessObject.GetObject(DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling);
            Assert.Equal(FDT_STATE.TERMINATED, loaded.State);
        }

        [Fact]
        public void ThePrintListsTheAnalogOutputOnlyOnAnalogDevices()
        {
            string analog = new Frame("OMT-Analog").Dtm.Print();
            // Carriage returns are stripped so the checks hold whatever the line endings are.
            Assert.Contains("\n    Analog output\n      Analog set point 1: 30 mm\n", analog.Replace("\r", ""));
            Assert.Contains("  Sensor information\n", analog.Replace("\r", ""));
            Assert.Contains("\n      Operation hours: -/- h\n", analog.Replace("\r", ""));
            Assert.DoesNotContain("Analog output", new Frame("OMT-Switch").Dtm.Print());
        }

        [Fact]
        public void NewDeviceAsksBeforeResettingToDefaults()
        {
            Frame f = new Frame("OMT-Switch");
            f.Write(VAR.VarSwitchMode1, 2);
            f.Write(VAR.VarSetPoint11, 100);
            // The flag asks first; with the default NO answer nothing is reset.
            f.Write(VAR.ValFlagNewDevice, 1);
            Assert.Equal("A new device: set all parameters back to their defaults?", f.Dialog.Questions.Single());
            Assert.Equal(100f, f.Client(VAR.VarSetPoint11));

            f.Dialog.Answer = MSGBOXBTN.MSGBOXBTN_YES;
            f.Write(VAR.ValFlagNewDevice, 1);
            // After YES the defaults return: set point 30, mode 0, and the mode handler runs
            // again, so the set point is read-only once more.
            Assert.Equal(30f, f.Client(VAR.VarSetPoint11));
            Assert.Equal(0, f.Client(VAR.VarSwitchMode1));
            Assert.Equal(HANDLING.ReadOnly, f.Handling(VAR.VarSetPoint11));
        }

        [Fact]
        public void ClosingTheEventLogWritesTheWholeHistoryNewestFirst()
        {
            Frame f = new Frame("OQT-Switch").Connect("OQT-Switch");
            // Three events: 0x1001 appears, 0x1002 appears, 0x1001 disappears.
            f.Sensor.RaiseEvent(0x1001, true);
            f.Sensor.RaiseEvent(0x1002, true);
            f.Sensor.RaiseEvent(0x1001, false);

            // While the log is open the history holds only the latest entry; closing writes the
            // whole history, newest first, with CommunicationSet from the connect as the oldest.
            f.Dtm.OpenFunction(100, "log");
            Assert.EndsWith("IoLinkEvent Disappear 0x1001\n", (string)f.Client(VAR.VarEventListHistory));
            Assert.Single(((string)f.Client(VAR.VarEventListHistory)).TrimEnd('\n').Split('\n'));
            f.Dtm.CloseFunction(100, "log");
            string[] lines = ((string)f.Client(VAR.VarEventListHistory)).TrimEnd('\n').Split('\n');
            Assert.Equal(4, lines.Length);
            Assert.EndsWith("Disappear 0x1001", lines[0]);
            Assert.EndsWith("Appear 0x1002", lines[1]);
            Assert.EndsWith("Appear 0x1001", lines[2]);
            Assert.EndsWith("CommunicationSet", lines[3]);
        }
    }
}
