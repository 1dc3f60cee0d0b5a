/*
 * Names index positions of switching curve points on both axes.
 */
using System.Drawing.Drawing2D;

using SELBERO.PF.OqtOmt;
using SELBERO.PF.OqtOmt.Dtm;


namespace SELBERO.PF.OqtOmt.General
{
	#region switching curve points

	enum enumSwitchXPoint
	{
		Min = 0,
		SetPoint1PreOffset = 1,
		SetPoint1 = 2,
		SetPoint1PostOffset = 3,
		SetPoint2 = 4,
		Max = 5
	}

	enum enumSwitchYPoint
	{
		Min = 0,
		/// <summary>
		/// Only the ends are named; 1 and 2 are left unnamed.
		/// </summary>
		Max = 3
	}
	#endregion
}
