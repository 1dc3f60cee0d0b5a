using System;
using System.Globalization;
using System.Xml;

using SELBERO.DTM.DeviceDescription;

namespace SELBERO.PF.OqtOmt.DeviceDescription
{
	/// <summary>
	/// One OMT or OQT entry of the device description: the IO-Link ids, the range in mm, the set
	/// point offset limits, the resolution factor, the type and the output kind.
	/// </summary>
	public class OQTDeviceDescriptor : DeviceDescriptor
	{
		public byte IoLinkVendorId1;
		public byte IoLinkVendorId2;
		public byte IoLinkDeviceId1;
		public byte IoLinkDeviceId2;
		public byte IoLinkDeviceId3;
		public int RangeMin;
		public int RangeMax;
		public int SPOffsetMin;
		public int SPOffsetMax;
		public int ResolutionFactor;
		public string DeviceType;
		public enumOutputKind OutputType;
	}

	/// <summary>
	/// The devices of xmldevice.xml in the data folder, as OQTDeviceDescriptor entries.
	/// </summary>
	public class OQTDeviceDescriptorList : DeviceDescriptorList
	{
		public OQTDeviceDescriptorList(string dataPath)
			: base(dataPath)
		{
		}

		protected override DeviceDescriptor CreateDescriptor(XmlElement element)
		{
			Func<string, int> attr = name => int.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture);
			return new OQTDeviceDescriptor
			{
				IoLinkVendorId1 = (byte)attr("VendorId1"),
				IoLinkVendorId2 = (byte)attr("VendorId2"),
				IoLinkDeviceId1 = (byte)attr("DeviceId1"),
				IoLinkDeviceId2 = (byte)attr("DeviceId2"),
				IoLinkDeviceId3 = (byte)attr("DeviceId3"),
				RangeMin = attr("RangeMin"),
				RangeMax = attr("RangeMax"),
				SPOffsetMin = attr("SPOffsetMin"),
				SPOffsetMax = attr("SPOffsetMax"),
				ResolutionFactor = attr("ResolutionFactor"),
				DeviceType = element.GetAttribute("DeviceType"),
				OutputType = (enumOutputKind)Enum.Parse(typeof(enumOutputKind), element.GetAttribute("OutputType"))
			};
		}
	}
}
