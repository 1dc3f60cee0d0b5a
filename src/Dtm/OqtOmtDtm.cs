using System;
using System.IO;

using SELBERO.DTM.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;
using SELBERO.PF.OqtOmt.UI.Display;

namespace SELBERO.PF.OqtOmt.Dtm
{
	/// <summary>
	/// The class the frame creates: it hands the DTM runtime the business object and the displays.
	/// </summary>
	public class OqtOmtDtm : DtmModule
	{
		public OqtOmtDtm()
		{
			AddDisplay(VAR.MenuDiagnosisProcessData.ToString(), () => new ctrlDisplayDiagnosisProcessData());
		}

		protected override IoLinkBaseBo CreateBusinessObject()
		{
			// CodeBase, not Location: a frame may run the DTM from a shadow copy without its data.
			return new DtmBo(Path.Combine(Path.GetDirectoryName(new Uri(typeof(OqtOmtDtm).Assembly.CodeBase).LocalPath), "Data"));
		}
	}
}
