/*
 * Checks that starting the DTM with each of four device names creates the client variables
 * belonging to that device kind and output, and that an unknown name is refused.
 */
using CWBaseDefinitions;
using SELBERO.PF.OqtOmt.Dtm;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData("OMT-Switch", "OMT", false, 30, 300)]
        [InlineData("OMT-Analog", "OMT", true, 30, 300)]
        [InlineData("OQT-Switch", "OQT", false, 50, 2000)]
        [InlineData("OQT-Analog", "OQT", true, 50, 2000)]
        public void StartHoldsTheVariablesOfTheDevice(string device, string type, bool analog, int min, int max)
        {
            Frame f = new Frame(device);

            // An object missing from the client dataset means the variable was never created, so
            // these two analog-only variables must exist exactly when the device is analog.
            Assert.Equal(analog, f.Bo.GetObject(DATASET.CLIENT, (int)VAR.VarAnalogMode) != null);
            Assert.Equal(analog, f.Bo.GetObject(DATASET.CLIENT, (int)VAR.VarSetPointAnalog1) != null);
            // Writing 129 to the switch mode is expected to succeed only on OQT devices, whatever
            // the output kind.
            Assert.Equal(type == "OQT", f.Write(VAR.VarSwitchMode1, 129));
            // Each device kind owns one of the two averaging variables and must not validate the
            // other.
            Assert.Equal(type == "OMT", f.Valid(VAR.VarSignalFilterAveraging));
            Assert.Equal(type == "OQT", f.Valid(VAR.VarSignalFilterAveragingOQT));
            Assert.Equal(min, f.Client(VAR.VarRangeMin));
            Assert.Equal(max, f.Client(VAR.VarRangeMax));
            Assert.Equal(type, f.Client(VAR.VarDeviceType));
            Assert.Equal(device, f.Client(VAR.VarDeviceName));
            Assert.Equal(analog ? "Analog" : "Switch", f.Client(VAR.VarOutputKind));
            Assert.Equal("1.0.0.3", f.Client(VAR.VarDtmVersion));
            Assert.Equal(DtmVersion.CDEV_DATE.ToShortDateString(), f.Client(VAR.VarDtmBuildDate));
            // Once the frame is built, the DTM is expected to be back in the terminated state.
            Assert.Equal(FDT_STATE.TERMINATED, f.Dtm.State);
        }

        [Fact]
        public void AnUnknownDeviceDoesNotStart()
        {
            // InitNew reports false rather than starting with a name outside the known device
            // list.
            Assert.False(new OqtOmtDtm().InitNew("XYZ"));
        }
    }
}
