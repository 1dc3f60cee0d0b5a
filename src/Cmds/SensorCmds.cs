using System;
using System.Globalization;

using SELBERO.DTM.General;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.Cmds;

namespace SELBERO.PF.OqtOmt.Cmds
{
	/// <summary>
	/// The sensor's own parameter layouts. IO-Link byte order (big-endian); distances are in mm and
	/// go over the line multiplied by the resolution factor.
	/// </summary>
	public abstract class IoLinkCmdScaled : IoLinkBaseCmd
	{
		private int m_ResolutionFactor;

		protected IoLinkCmdScaled(IoLinkBaseBo bo, ushort index, int resolutionFactor, params int[] variableIds)
			: base(bo, index, 0, variableIds)
		{
			m_ResolutionFactor = resolutionFactor;
		}

		protected byte[] Scale(object mm)
		{
			return PutValue((long)Math.Round(Convert.ToDouble(mm, CultureInfo.InvariantCulture) * m_ResolutionFactor), 4);
		}

		protected float Unscale(byte[] data, int offset)
		{
			return (float)((int)GetValue(data, offset, 4) / (double)m_ResolutionFactor);
		}

		protected static byte[] Concat(params byte[][] parts)
		{
			byte[] result = new byte[0];
			foreach (byte[] part in parts)
			{
				int length = result.Length;
				Array.Resize(ref result, length + part.Length);
				part.CopyTo(result, length);
			}
			return result;
		}
	}

	/// <summary>
	/// Index 237, read only: measurement (int32, scaled) and its text, operation hours low and high
	/// word, temperature min, max, flags and current (signed bytes), DI events.
	/// </summary>
	public class IoLinkCmdBulkData : IoLinkCmdScaled
	{
		public IoLinkCmdBulkData(IoLinkBaseBo bo, ushort index, int resolutionFactor, int measurement, int measurementText,
			int operationHoursLow, int operationHoursHigh, int temperatureMin, int temperatureMax, int temperatureFlags,
			int temperatureCurrent, int diEvents)
			: base(bo, index, resolutionFactor, measurement, measurementText, operationHoursLow, operationHoursHigh,
				temperatureMin, temperatureMax, temperatureFlags, temperatureCurrent, diEvents)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			throw new NotSupportedException("Index " + Index + " is read only.");
		}

		protected override object[] Decode(byte[] data)
		{
			float measurement = Unscale(data, 0);
			return new object[] { measurement, measurement.ToString("0.0", CultureInfo.InvariantCulture) + " mm",
				(int)GetValue(data, 4, 2), (int)GetValue(data, 6, 2), (int)(sbyte)data[8], (int)(sbyte)data[9],
				(int)data[10], (int)(sbyte)data[11], (int)data[12] };
		}
	}

	/// <summary>
	/// Indexes 60, 62, 72: set point 1 and set point 2 (int32 each, scaled).
	/// </summary>
	public class IoLinkCmdSwitchingSignalParameter : IoLinkCmdScaled
	{
		public IoLinkCmdSwitchingSignalParameter(IoLinkBaseBo bo, ushort index, int resolutionFactor, int setPoint1, int setPoint2)
			: base(bo, index, resolutionFactor, setPoint1, setPoint2)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			return Concat(Scale(values[0]), Scale(values[1]));
		}

		protected override object[] Decode(byte[] data)
		{
			return new object[] { Unscale(data, 0), Unscale(data, 4) };
		}
	}

	/// <summary>
	/// Indexes 61, 63: logic (the polarity), mode (bytes), hysteresis (uint16).
	/// </summary>
	public class IoLinkCmdSwitchingSignalConfiguration : IoLinkBaseCmd
	{
		public IoLinkCmdSwitchingSignalConfiguration(IoLinkBaseBo bo, ushort index, int polarity, int mode, int hysteresis)
			: base(bo, index, 0, polarity, mode, hysteresis)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			return new byte[] { (byte)ToLong(values[0]), (byte)ToLong(values[1]), (byte)(ToLong(values[2]) >> 8), (byte)ToLong(values[2]) };
		}

		protected override object[] Decode(byte[] data)
		{
			return new object[] { (int)data[0], (int)data[1], (int)GetValue(data, 2, 2) };
		}
	}

	/// <summary>
	/// Indexes 64, 65: off delay, on delay (uint16, ms), delay mode (byte).
	/// </summary>
	public class IoLinkCmdSwitchingSignalConfigurationExtended : IoLinkBaseCmd
	{
		public IoLinkCmdSwitchingSignalConfigurationExtended(IoLinkBaseBo bo, ushort index, int offDelay, int onDelay, int delayMode)
			: base(bo, index, 0, offDelay, onDelay, delayMode)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			byte[] data = new byte[5];
			PutValue(ToLong(values[0]), 2).CopyTo(data, 0);
			PutValue(ToLong(values[1]), 2).CopyTo(data, 2);
			data[4] = (byte)ToLong(values[2]);
			return data;
		}

		protected override object[] Decode(byte[] data)
		{
			return new object[] { (int)GetValue(data, 0, 2), (int)GetValue(data, 2, 2), (int)data[4] };
		}
	}

	/// <summary>
	/// Indexes 66, 67: the set point offset (int32, scaled).
	/// </summary>
	public class IoLinkCmdSwitchOffset : IoLinkCmdScaled
	{
		public IoLinkCmdSwitchOffset(IoLinkBaseBo bo, ushort index, int resolutionFactor, int offset)
			: base(bo, index, resolutionFactor, offset)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			return Scale(values[0]);
		}

		protected override object[] Decode(byte[] data)
		{
			return new object[] { Unscale(data, 0) };
		}
	}

	/// <summary>
	/// Index 73: analog mode, substituted values (bytes).
	/// </summary>
	public class IoLinkCmdAnalogSignalConfiguration : IoLinkBaseCmd
	{
		public IoLinkCmdAnalogSignalConfiguration(IoLinkBaseBo bo, ushort index, int analogMode, int substitutedValues)
			: base(bo, index, 0, analogMode, substitutedValues)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			return new byte[] { (byte)ToLong(values[0]), (byte)ToLong(values[1]) };
		}

		protected override object[] Decode(byte[] data)
		{
			return new object[] { (int)data[0], (int)data[1] };
		}
	}

	/// <summary>
	/// Index 0xE8, read only: measuring range max and min (int32, scaled) and the analog output
	/// current (uint16, uA), as texts.
	/// </summary>
	public class IoLinkCmdDeviceCharacteristics : IoLinkCmdScaled
	{
		public IoLinkCmdDeviceCharacteristics(IoLinkBaseBo bo, ushort index, int resolutionFactor, int rangeMax, int rangeMin, int current)
			: base(bo, index, resolutionFactor, rangeMax, rangeMin, current)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			throw new NotSupportedException("Index " + Index + " is read only.");
		}

		protected override object[] Decode(byte[] data)
		{
			return new object[] { Unscale(data, 0).ToString("0.0", CultureInfo.InvariantCulture),
				Unscale(data, 4).ToString("0.0", CultureInfo.InvariantCulture),
				(GetValue(data, 8, 2) / 1000.0).ToString("0.000", CultureInfo.InvariantCulture) };
		}
	}

	/// <summary>
	/// Index 0, read only: the direct parameter page. Vendor id and device id in decimal and hex,
	/// protocol revision, min and master cycle time, process data in and out length, SIO support.
	/// </summary>
	public class IoLinkCmdIdParameter : IoLinkBaseCmd
	{
		public IoLinkCmdIdParameter(IoLinkBaseBo bo, ushort index, int vendorId, int vendorIdHex, int deviceId, int deviceIdHex,
			int protocolVersion, int minCycleTime, int masterCycleTime, int dataInput, int dataOutput, int sioSupport)
			: base(bo, index, 0, vendorId, vendorIdHex, deviceId, deviceIdHex, protocolVersion, minCycleTime, masterCycleTime,
				dataInput, dataOutput, sioSupport)
		{
		}

		protected override byte[] Encode(object[] values)
		{
			throw new NotSupportedException("Index " + Index + " is read only.");
		}

		protected override object[] Decode(byte[] data)
		{
			int vendorId = ToolFunctions.MakeWord(data[7], data[8]);
			long deviceId = GetValue(data, 9, 3);
			return new object[] { vendorId.ToString(), "0x" + vendorId.ToString("X4"), deviceId.ToString(), "0x" + deviceId.ToString("X6"),
				(data[4] >> 4) + "." + (data[4] & 0x0F), CycleTime(data[2]), CycleTime(data[1]),
				ProcessDataLength(data[5]), ProcessDataLength(data[6]), (data[5] & 0x40) != 0 ? "yes" : "no" };
		}

		/// <summary>
		/// Time base in bits 7..6 (0.1 ms, 6.4 ms + 0.4 ms, 32 ms + 1.6 ms steps), multiplier in bits 5..0.
		/// </summary>
		private static string CycleTime(byte value)
		{
			int multiplier = value & 0x3F;
			double ms = (value >> 6) == 0 ? 0.1 * multiplier : (value >> 6) == 1 ? 6.4 + 0.4 * multiplier : 32 + 1.6 * multiplier;
			return ms.ToString("0.0", CultureInfo.InvariantCulture) + " ms";
		}

		/// <summary>
		/// Bit 7 set: bits 4..0 + 1 bytes; clear: bits 4..0 bits.
		/// </summary>
		private static string ProcessDataLength(byte value)
		{
			int length = value & 0x1F;
			return (value & 0x80) != 0 ? (length + 1) + " Byte" : length + " Bit";
		}
	}
}
