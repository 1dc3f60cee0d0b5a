using System;

using SELBERO.PROTOCOL.IOLINK.Events;

namespace SELBERO.PF.OqtOmt.Dtm
{
	/// <summary>
	/// One entry of the DTM's event history: an IO-Link event, or the communication being set or
	/// released.
	/// </summary>
	public class DtmEventListItem
	{
		private DateTime m_Time;
		private enumDtmEventListItemType m_Type;
		private IoLinkEventData m_EventData;

		public DtmEventListItem(enumDtmEventListItemType type, IoLinkEventData eventdata)
		{
			m_Time = DateTime.Now;
			m_Type = type;
			m_EventData = eventdata;
		}

		/// <summary>
		/// One line ending in a newline: time, type and, for an IO-Link event, its own
		/// serialization.
		/// </summary>
		public string Serialize()
		{
			return m_Time.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + m_Type
				+ (m_EventData == null ? "" : " " + m_EventData.Serialize()) + "\n";
		}
	}
}
