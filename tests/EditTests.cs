using CWBaseDefinitions;
using SELBERO.PF.OqtOmt.Dtm;
using Xunit;

namespace Tests
{
    public class EditTests
    {
        [Fact]
        public void SwitchModeAndIqTypeSetTheHandlingOfTheirParameters()
        {
            Frame f = new Frame("OMT-Switch");

            // Switch mode 0 makes both set points of channel 1 read-only, so the following write
            // to VarSetPoint11 is refused.
            Assert.True(f.Write(VAR.VarSwitchMode1, 0));
            Assert.Equal(HANDLING.ReadOnly, f.Handling(VAR.VarSetPoint11));
            Assert.Equal(HANDLING.ReadOnly, f.Handling(VAR.VarSetPoint21));
            Assert.False(f.Write(VAR.VarSetPoint11, 100));

            // The value may arrive as a string; it is converted, and the client then holds the int
            // 2.
            Assert.True(f.Write(VAR.VarSwitchMode1, "2"));
            Assert.Equal(2, f.Client(VAR.VarSwitchMode1));
            Assert.Equal(HANDLING.Normal, f.Handling(VAR.VarSetPoint11));
            Assert.Equal(HANDLING.Normal, f.Handling(VAR.VarSetPoint21));
            Assert.True(f.Write(VAR.VarSetPoint11, 100));
            // Set points are held as float, so the int 100 reads back as 100f.
            Assert.Equal(100f, f.Client(VAR.VarSetPoint11));

            Assert.True(f.Valid(VAR.VarOutputFunction));
            Assert.False(f.Valid(VAR.VarInputFunction));
            // IQ type 1 swaps which of the output and input function variables is valid.
            Assert.True(f.Write(VAR.VarIQType, 1));
            Assert.False(f.Valid(VAR.VarOutputFunction));
            Assert.True(f.Valid(VAR.VarInputFunction));
        }

        [Fact]
        public void TheValidatorRefusesValuesOutsideTheLimitsOrOfAnotherType()
        {
            Frame f = new Frame("OQT-Analog");
            Assert.True(f.Write(VAR.VarAnalogMode, 2));

            // OQT limits are 50 .. 2000; the refusal message names the variable, the value and
            // both limits.
            Assert.False(f.Write(VAR.VarSetPointAnalog1, 2001));
            Assert.Contains("VarSetPointAnalog1: 2001 is outside 50 .. 2000", (string)f.Client(VAR.ValValidationMessage));
            Assert.False(f.Write(VAR.VarSetPointAnalog2, "near"));
            Assert.Contains("cannot be converted", (string)f.Client(VAR.ValValidationMessage));
            // A refused write leaves the earlier value in place, here the default 50.
            Assert.Equal(50f, f.Client(VAR.VarSetPointAnalog2));
            Assert.True(f.Write(VAR.VarSetPointAnalog1, 2000));
        }

        [Fact]
        public void WritesToUnknownInvalidOrReadOnlyVariablesAreRefused()
        {
            Frame f = new Frame("OQT-Analog");

            Assert.False(f.Write(VAR.VarIQType, 1));
            Assert.False(f.Write(VAR.VarTrendData, 1));
            Assert.False(f.Write(VAR.VarDeviceSerial, "123"));
            // On the same device a button variable still takes a write.
            Assert.True(f.Write(VAR.ButtonEventClear, 1));
        }
    }
}
