// Stand-in for the DTM framework's general helpers (SELBERO.DTM.General) and its device
// description list (SELBERO.DTM.DeviceDescription).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace SELBERO.DTM.General
{
    public static class ToolFunctions
    {
        public static ushort MakeWord(byte high, byte low)
        {
            return (ushort)((high << 8) | low);
        }

        public static uint MakeDWord(ushort high, ushort low)
        {
            return ((uint)high << 16) | low;
        }

        public static T ParseEnum<T>(string value, T fallback) where T : struct
        {
            T result;
            return Enum.TryParse(value, out result) && Enum.IsDefined(typeof(T), result) ? result : fallback;
        }

        /// <summary>
        /// The text form of process data: each byte as two hex digits, separated by blanks.
        /// </summary>
        public static string ConvertByteArrayToString(byte[] data)
        {
            return string.Join(" ", data.Select(b => b.ToString("X2")));
        }

        public static byte[] ConvertStringToByteArray(string text)
        {
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => byte.Parse(s, NumberStyles.HexNumber)).ToArray();
        }

        public static byte GetBit(byte value, byte bit)
        {
            return (byte)((value >> bit) & 1);
        }

        public static void PutBit(ref byte value, byte bit, byte bitvalue)
        {
            value = (byte)(bitvalue == 0 ? value & ~(1 << bit) : value | (1 << bit));
        }
    }

    public class BaseEventArgs<T> : EventArgs
    {
        public BaseEventArgs(T value) { Value = value; }
        public T Value { get; private set; }
    }
}

namespace SELBERO.DTM.DeviceDescription
{
    /// <summary>
    /// One entry of the device description file, with the limits the Validator checks.
    /// </summary>
    public class DeviceDescriptor
    {
        public string DeviceName = "";
        public string DevicePicture = "";
        internal Dictionary<string, double[]> Limits = new Dictionary<string, double[]>();
    }

    /// <summary>
    /// Reads the device description file xmldevice.xml in the data folder: one Device element an
    /// entry, with Limit elements (Variable, Min, Max).
    /// </summary>
    public class DeviceDescriptorList
    {
        public List<DeviceDescriptor> Devices = new List<DeviceDescriptor>();

        public DeviceDescriptorList(string dataPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dataPath, "xmldevice.xml"));
            foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("Device"))
            {
                DeviceDescriptor desc = CreateDescriptor(element);
                desc.DeviceName = element.GetAttribute("Name");
                desc.DevicePicture = element.GetAttribute("Picture");
                foreach (XmlElement limit in element.GetElementsByTagName("Limit"))
                {
                    desc.Limits[limit.GetAttribute("Variable")] = new double[] {
                        double.Parse(limit.GetAttribute("Min"), CultureInfo.InvariantCulture),
                        double.Parse(limit.GetAttribute("Max"), CultureInfo.InvariantCulture) };
                }
                Devices.Add(desc);
            }
        }

        /// <summary>
        /// Makes the descriptor of one entry; a DTM's list reads its own attributes here.
        /// </summary>
        protected virtual DeviceDescriptor CreateDescriptor(XmlElement element)
        {
            return new DeviceDescriptor();
        }

        public DeviceDescriptor Find(string deviceName)
        {
            return Devices.FirstOrDefault(d => d.DeviceName == deviceName);
        }
    }
}
