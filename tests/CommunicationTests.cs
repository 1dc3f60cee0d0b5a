using System.Linq;
using CWBaseDefinitions;
using IoLinkSimulation;
using SELBERO.PF.OqtOmt.Dtm;
using Xunit;

namespace Tests
{
    public class CommunicationTests
    {
        [Fact]
        public void GoingOnlineReadsTheIdentificationAndTheCyclicReadersFollowTheSensor()
        {
            Frame f = new Frame("OQT-Analog").Connect("OQT-Analog");

            Assert.True(f.Dtm.Online);
            Assert.Equal("SELBERO", f.Device(VAR.VarDeviceManufacturer));
            Assert.Equal("OQT-Analog", f.Device(VAR.VarDeviceProductName));
            Assert.Equal("00012345", f.Device(VAR.VarDeviceSerial));
            Assert.Equal("291", f.Device(VAR.VarIOLinkVendorId));
            Assert.Equal("0x0123", f.Device(VAR.VarIOLinkVendorIdHex));
            Assert.Equal("0x021004", f.Device(VAR.VarIOLinkDeviceIdHex));
            Assert.Equal("4 Byte", f.Device(VAR.VarIOLinkDataInput));
            Assert.Equal("8 Bit", f.Device(VAR.VarIOLinkDataOutput));

            f.Sensor.Measurement = 813f;
            f.Sensor.Temperature = 31;
            Frame.WaitFor(() => 813f.Equals(f.Device(VAR.VarDistance)) && "813.0 mm".Equals(f.Device(VAR.VarDistanceText)));
            Frame.WaitFor(() => 31.Equals(f.Device(VAR.VarTemperatureCurrent)) && 31.Equals(f.Device(VAR.VarTemperatureIndication)));
            // 813 mm in 16 bits, scale 0, both switching signals (below set point 1) and signal quality
            Frame.WaitFor(() => "03 2D 00 0E".Equals(f.Device(VAR.VarProcessDataInput)));
            Assert.Equal("00", f.Device(VAR.VarProcessDataOutput));
            Assert.Equal(0, f.Device(VAR.VarDeviceStatus));
            Assert.Equal("1234", f.Device(VAR.VarOperationHours));
        }

        [Fact]
        public void ASensorOfAnotherDescriptionIsDisconnected()
        {
            Frame f = new Frame("OQT-Analog").Connect("OMT-Analog");

            Assert.False(f.Dtm.Online);
            Assert.Equal(FDT_STATE.OFFLINE, f.Dtm.State);
        }

        [Fact]
        public void UploadAndDownloadCarryTheParameters()
        {
            Frame f = new Frame("OMT-Switch").Connect("OMT-Switch");
            f.Write(VAR.ButtonUpload, 1);
            Assert.Equal(165f, f.Client(VAR.VarSetPoint11));
            Assert.Equal(165f, f.Device(VAR.VarSetPoint11));
            Assert.Equal(1, f.Client(VAR.VarSwitchMode1));
            Assert.Equal(HANDLING.ReadOnly, f.Handling(VAR.VarSetPoint21));

            Assert.False(f.Write(VAR.VarSetPointOffset1, -2.5f));
            Assert.True(f.Write(VAR.VarSwitchMode1, 128));
            Assert.True(f.Write(VAR.VarSetPointOffset1, -2.5f));
            Assert.True(f.Write(VAR.VarSwitchMode1, 0));
            Assert.True(f.Write(VAR.VarPolarity1, 1));
            Assert.True(f.Write(VAR.VarHysteresis1, 300));
            Assert.True(f.Write(VAR.VarOnDelayTime2, 1500));
            Assert.True(f.Write(VAR.VarFunctionTag, "Tank 3"));
            f.Write(VAR.ButtonDownload, 1);
            Assert.Equal(new byte[] { 1, 0, 1, 44 }, f.Sensor.GetParameter(61, 0));
            Assert.Equal(new byte[] { 0, 0, 5, 220, 0 }, f.Sensor.GetParameter(65, 0));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xE7 }, f.Sensor.GetParameter(66, 0));

            Frame g = new Frame("OMT-Switch").Connect(f.Port);
            g.Write(VAR.ButtonUpload, 1);
            Assert.Equal(0, g.Client(VAR.VarSwitchMode1));
            Assert.Equal(HANDLING.ReadOnly, g.Handling(VAR.VarSetPoint11));
            Assert.Equal(1, g.Client(VAR.VarPolarity1));
            Assert.Equal(300, g.Client(VAR.VarHysteresis1));
            Assert.Equal(1500, g.Client(VAR.VarOnDelayTime2));
            Assert.Equal(-2.5f, g.Client(VAR.VarSetPointOffset1));
            Assert.Equal("Tank 3", g.Client(VAR.VarFunctionTag));
        }

        [Fact]
        public void TeachPutsTheMeasurementIntoTheSetPointWithinItsLimits()
        {
            Frame f = new Frame("OMT-Switch").Connect("OMT-Switch");
            f.Sensor.Measurement = 123.4f;
            Frame.WaitFor(() => 123.4f.Equals(f.Device(VAR.VarDistance)));

            Assert.True(f.Write(VAR.ButtonTeachSetPoint22, 1));
            Assert.Equal(123.4f, f.Client(VAR.VarSetPoint22));
            Assert.Equal(new byte[] { 0, 0, 0x01, 0x2C, 0, 0, 0x04, 0xD2 }, f.Sensor.GetParameter(62, 0));

            f.Sensor.Measurement = 10f;
            Frame.WaitFor(() => 10f.Equals(f.Device(VAR.VarDistance)));
            f.Write(VAR.ButtonTeachSetPoint11, 1);
            Assert.Equal(30f, f.Client(VAR.VarSetPoint11));
            Assert.Equal(new byte[] { 0, 0, 0x06, 0x72, 0, 0, 0x01, 0x2C }, f.Sensor.GetParameter(60, 0));
        }
    
        [Fact]
        public void DownloadSingleValueWritesTheCommandOfThatVariableOnly()
        {
            Frame f = new Frame("OQT-Switch").Connect("OQT-Switch");
            f.Write(VAR.VarSwitchMode1, 2);
            f.Write(VAR.VarSwitchMode2, 2);
            f.Write(VAR.VarSetPoint11, 400);
            f.Write(VAR.VarSetPoint12, 300);
            byte[] index60 = f.Sensor.GetParameter(60, 0);

            f.Write(VAR.CmdDownloadSingleValue, "Nonsense");
            Assert.Equal(new byte[] { 0, 0, 0x04, 0x01, 0, 0, 0, 0x32 }, f.Sensor.GetParameter(62, 0));

            f.Write(VAR.CmdDownloadSingleValue, "VarSetPoint12");
            Assert.Equal(new byte[] { 0, 0, 0x01, 0x2C, 0, 0, 0, 0x32 }, f.Sensor.GetParameter(62, 0));
            Assert.Equal(index60, f.Sensor.GetParameter(60, 0));
        }

        [Fact]
        public void RestoreFactorySettingsAsksThenResetsTheSensorAndUploads()
        {
            Frame f = new Frame("OMT-Switch").Connect("OMT-Switch");
            f.Write(VAR.VarSwitchMode1, 2);
            f.Write(VAR.VarSetPoint11, 50);
            f.Write(VAR.ButtonDownload, 1);

            f.Write(VAR.ButtonRestoreFactorySettings, 1);
            Assert.Equal("Restore the factory settings of the sensor?", f.Dialog.Questions.Single());
            Assert.Equal(new byte[] { 0, 0, 0x01, 0xF4 }, f.Sensor.GetParameter(60, 0).Take(4));

            f.Dialog.Answer = MSGBOXBTN.MSGBOXBTN_YES;
            f.Write(VAR.ButtonRestoreFactorySettings, 1);
            Assert.Equal(new byte[] { 0, 0, 0x06, 0x72 }, f.Sensor.GetParameter(60, 0).Take(4));
            Assert.Equal(165f, f.Client(VAR.VarSetPoint11));
            Assert.Equal(1, f.Client(VAR.VarSwitchMode1));
            Assert.Empty(f.Errors);

            f.Port.Sensor = null;
            f.Write(VAR.ButtonRestoreFactorySettings, 1);
            Assert.Equal("Restoring the factory settings failed: ECNODEVICE", f.Errors.Single());
        }

        [Fact]
        public void DirectParametersAndProcessDataOutAreWrittenAtOnce()
        {
            Frame f = new Frame("OQT-Switch").Connect("OQT-Switch");

            f.Write(VAR.VarLocatorIndication, 1);
            f.Write(VAR.VarDeviceControl, 2);
            f.Write(VAR.VarLocalControl, 3);
            f.Write(VAR.VarProcessDataOutput, "02");
            Assert.Equal(new byte[] { 1 }, f.Sensor.GetParameter(0x7F, 0));
            Assert.Equal(new byte[] { 2 }, f.Sensor.GetParameter(0x7D, 0));
            Assert.Equal(new byte[] { 3 }, f.Sensor.GetParameter(0x7E, 0));
            Assert.Equal(new byte[] { 2 }, f.Sensor.ProcessDataOut);

            Frame g = new Frame("OQT-Switch").Connect(f.Port);
            Assert.Equal(1, g.Client(VAR.VarLocatorIndication));
            Assert.Equal(2, g.Client(VAR.VarDeviceControl));
            Assert.Equal(3, g.Client(VAR.VarLocalControl));
        }

        [Fact]
        public void EventsGoIntoTheHistoryAndTheActiveListWhileActive()
        {
            Frame f = new Frame("OQT-Switch").Connect("OQT-Switch");
            Assert.EndsWith("CommunicationSet\n", (string)f.Client(VAR.VarEventListHistory));

            f.Sensor.RaiseEvent(0x8C10, true);
            Assert.EndsWith("IoLinkEvent Appear 0x8C10\n", (string)f.Client(VAR.VarEventListHistory));
            Assert.Equal("Appear 0x8C10\n", f.Client(VAR.VarEventListActive));
            f.Sensor.RaiseEvent(0x8C10, true);
            f.Sensor.RaiseEvent(0x1800, true);
            Assert.Equal("Appear 0x8C10\nAppear 0x1800\n", f.Client(VAR.VarEventListActive));

            f.Sensor.RaiseEvent(0x8C10, false);
            Assert.EndsWith("IoLinkEvent Disappear 0x8C10\n", (string)f.Client(VAR.VarEventListHistory));
            Assert.Equal("Appear 0x1800\n", f.Client(VAR.VarEventListActive));

            f.Dtm.ReleaseCommunication();
            Assert.EndsWith("CommunicationReleased\n", (string)f.Client(VAR.VarEventListHistory));

            f.Write(VAR.ButtonEventClear, 1);
            Assert.Equal("", f.Client(VAR.VarEventListHistory));
        }
    }
}
