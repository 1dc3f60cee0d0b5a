/*
 * Shows a diagnosis screen with two process-data bit editors: an input block configured with a bit
 * range of 32 and an output block with a bit range of 8. The constructor points each editor's
 * field labels and its data variable at named variables. Clicking bit 6 or 7 of the output editor
 * flips one bit of its single-byte value, shows the result, and writes it back to the output
 * variable.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using SELBERO.DTM.General;

using SDKTYPELIBLib;

using SELBERO.PF.OqtOmt.Dtm;
using SELBERO.PF.OqtOmt.UI.Controls;

namespace SELBERO.PF.OqtOmt.UI.Display
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ctrlDisplayDiagnosisProcessData : PF.BaseUi.UI.Display.ctrlBaseDisplayControl
  {
    #region Designer
    private System.ComponentModel.Container components = null;
    private ctrlProcessData ctrlProcessDataInput;
    private ctrlProcessData ctrlProcessDataOutput;
    #endregion

    #region Controls

    private BaseLabel lblCProcessDataOutput;
    #endregion
    public ctrlDisplayDiagnosisProcessData() : base(VAR.MenuDiagnosisProcessData.ToString(), false, true, VAR.LabelProcessDataInput.ToString())
    {
      InitializeComponent();
      lblCProcessDataOutput.VariableName = VAR.LabelDiagnosisProcessDataOutput.ToString();

      ctrlProcessDataInput.NumberRangeVariableName = VAR.LabelMeasurementValue.ToString();
      ctrlProcessDataInput.NotUsedVariableName = VAR.LabelNotUsed.ToString();
      ctrlProcessDataInput.ScaleRangeVariableName = VAR.LabelScaleRange.ToString();
      ctrlProcessDataInput.Value1VariableName = VAR.LabelSwitchSignal1.ToString();
      ctrlProcessDataInput.Value2VariableName = VAR.LabelSwitchSignal2.ToString();
      ctrlProcessDataInput.Value3VariableName = VAR.LabelSignalQuality.ToString();
      ctrlProcessDataInput.VariableName = VAR.VarProcessDataInput.ToString();

      ctrlProcessDataOutput.NumberRangeVariableName = VAR.LabelMeasurementValue.ToString();
      ctrlProcessDataOutput.NotUsedVariableName = VAR.LabelNotUsed.ToString();
      ctrlProcessDataOutput.Value1VariableName = VAR.LabelEmitterOff.ToString();
      ctrlProcessDataOutput.Value2VariableName = VAR.LabelHoldMode.ToString();
      ctrlProcessDataOutput.VariableName = VAR.VarProcessDataOutput.ToString();

      // The handler acts only on clicks at bit indices 6 and 7, which the output editor's
      // BitNotUsedRange of 6 places after the unused bits.
      ctrlProcessDataOutput.BitClicked += new EventHandler<BaseEventArgs<int>>(ctrlProcessDataOutput_BitClicked);

      // Set after InitializeComponent so the minimum scroll area is the designed size, and scroll
      // bars appear once the display is made smaller.
      AutoScrollMinSize = Size;
    }


    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.lblCProcessDataOutput = new BaseUI.GenericControl.BaseLabel();
      this.ctrlProcessDataOutput = new SELBERO.PF.OqtOmt.UI.Controls.ctrlProcessData();
      this.ctrlProcessDataInput = new SELBERO.PF.OqtOmt.UI.Controls.ctrlProcessData();
      this.SuspendLayout();
      // 
      // panelTop
      // 
      this.panelTop.Size = new System.Drawing.Size(1080, 36);
      // 
      // lblCProcessDataOutput
      // 
      this.lblCProcessDataOutput.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblCProcessDataOutput.Location = new System.Drawing.Point(12, 217);
      this.lblCProcessDataOutput.Name = "lblCProcessDataOutput";
      this.lblCProcessDataOutput.Size = new System.Drawing.Size(268, 36);
      this.lblCProcessDataOutput.TabIndex = 142;
      this.lblCProcessDataOutput.Text = "#ProcessDataOutput#";
      this.lblCProcessDataOutput.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.lblCProcessDataOutput.UseMnemonic = false;
      this.lblCProcessDataOutput.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.wvmOnLeave;
      // 
      // ctrlProcessDataOutput
      // 
      this.ctrlProcessDataOutput.AccessType = default(SDKTYPELIBLib.enumSDKAccessType);
      this.ctrlProcessDataOutput.AutoWrite = true;
      this.ctrlProcessDataOutput.BitNotUsedRange = 6;
      this.ctrlProcessDataOutput.BitNumberRange = 0;
      this.ctrlProcessDataOutput.BitRange = 8;
      this.ctrlProcessDataOutput.BitScaleRange = 0;
      this.ctrlProcessDataOutput.LabelUsage = default(SELBERO.BaseUI.enumSDKLabelUsage);
      this.ctrlProcessDataOutput.Location = new System.Drawing.Point(16, 256);
      this.ctrlProcessDataOutput.Name = "ctrlProcessDataOutput";
      this.ctrlProcessDataOutput.Scope = "GLOBAL";
      this.ctrlProcessDataOutput.ShowBorder = false;
      this.ctrlProcessDataOutput.ShowStatus = false;
      this.ctrlProcessDataOutput.Size = new System.Drawing.Size(342, 138);
      this.ctrlProcessDataOutput.TabIndex = 144;
      this.ctrlProcessDataOutput.UseValidity = true;
      this.ctrlProcessDataOutput.Value = null;
      // 
      // ctrlProcessDataInput
      // 
      this.ctrlProcessDataInput.AccessType = default(SDKTYPELIBLib.enumSDKAccessType);
      this.ctrlProcessDataInput.AutoWrite = true;
      this.ctrlProcessDataInput.BitNotUsedRange = 4;
      this.ctrlProcessDataInput.BitNumberRange = 16;
      this.ctrlProcessDataInput.BitRange = 32;
      this.ctrlProcessDataInput.BitScaleRange = 8;
      this.ctrlProcessDataInput.LabelUsage = default(SELBERO.BaseUI.enumSDKLabelUsage);
      this.ctrlProcessDataInput.Location = new System.Drawing.Point(16, 42);
      this.ctrlProcessDataInput.Name = "ctrlProcessDataInput";
      this.ctrlProcessDataInput.Scope = "GLOBAL";
      this.ctrlProcessDataInput.ShowBorder = false;
      this.ctrlProcessDataInput.ShowStatus = false;
      this.ctrlProcessDataInput.Size = new System.Drawing.Size(1055, 172);
      this.ctrlProcessDataInput.TabIndex = 143;
      this.ctrlProcessDataInput.UseValidity = true;
      this.ctrlProcessDataInput.Value = null;
      this.ctrlProcessDataInput.Value3VariableName = "Test";
      // 
      // ctrlDisplayDiagnosisProcessData
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.Controls.Add(this.ctrlProcessDataOutput);
      this.Controls.Add(this.ctrlProcessDataInput);
      this.Controls.Add(this.lblCProcessDataOutput);
      this.Name = "ctrlDisplayDiagnosisProcessData";
      this.ShowHeadline = true;
      this.Size = new System.Drawing.Size(1080, 402);
      
      this.Controls.SetChildIndex(this.panelTop, 0);
      this.Controls.SetChildIndex(this.lblCProcessDataOutput, 0);
      this.Controls.SetChildIndex(this.ctrlProcessDataInput, 0);
      this.Controls.SetChildIndex(this.ctrlProcessDataOutput, 0);
      this.ResumeLayout(false);

    }

    private void ctrlProcessDataOutput_BitClicked(object sender, BaseEventArgs<int> e)
    {
      // Clicks are ignored while there is no value or the value is not exactly one byte.
      if (ctrlProcessDataOutput.Value != null
        && ctrlProcessDataOutput.Value.Length == 1)
      {
        if (e.Value == 6 || e.Value == 7)
        {
          byte v = ctrlProcessDataOutput.Value[0];
          // Indices map in reverse: a click on 7 flips bit 0 and a click on 6 flips bit 1.
          byte bit = (byte) (e.Value == 7 ? 0 : 1);
          byte bitvalue = ToolFunctions.GetBit(v, bit);

          if (bitvalue == 1)
            bitvalue = 0;
          else
            bitvalue = 1;

          ToolFunctions.PutBit(ref v, bit, bitvalue);
          byte[] nv = new byte[] { v };
          // The editor gets the new byte before the write, so the toggled state shows at once.
          ctrlProcessDataOutput.Value = nv;

          // The changed byte is sent as a string through ConvertByteArrayToString to the output
          // editor's variable.
          WriteVariable(default(enumSDKAccessType), DisplayName, ctrlProcessDataOutput.VariableName, ToolFunctions.ConvertByteArrayToString(nv));
        }

      }
    }
  }
}
