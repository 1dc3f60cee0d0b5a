using System;

namespace SELBERO.PF.OqtOmt.Dtm
{
	/// <summary>
	/// The DTM's build date, kept with the version in VarDtmVersion.
	/// </summary>
	static class DtmVersion
	{
		public static readonly DateTime CDEV_DATE = new DateTime(2026, 12, 13);
	}
}
