/*
 * Names the two kinds of output a device can have: switching or analog.
 */
using SELBERO.PF.OqtOmt;
using SELBERO.PF.OqtOmt.Dtm;
using SELBERO.PF.OqtOmt.General;


namespace SELBERO.PF.OqtOmt.DeviceDescription
{
	public enum enumOutputKind
	{
		Switch = 0x0,
		Analog = 0x1
	}
}
