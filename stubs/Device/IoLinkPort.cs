// Stand-in for the IO-Link master port and the sensor behind it. The frame hands the DTM a port; a
// simulated sensor made from one entry of the device description file may be plugged in. Without a
// sensor every transaction answers a communication error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CWGenericBase;
using CWIoLinkCommunication;
using SELBERO.PROTOCOL.IOLINK.Events;

namespace IoLinkSimulation
{
    public class IoLinkPort
    {
        internal Action<List<IoLinkEventData>> EventSink;

        public IoLinkPort(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The sensor plugged in, null for none.
        /// </summary>
        public SimulatedSensor Sensor { get; set; }

        internal void Execute(BaseTransactionInfo tinfo)
        {
            SimulatedSensor sensor = Sensor;
            if (sensor == null)
            {
                tinfo.CommError = ERROR_CODE.ECNODEVICE;
                return;
            }
            sensor.Execute(tinfo);
        }

        internal void Deliver(IoLinkEventData data)
        {
            Action<List<IoLinkEventData>> sink = EventSink;
            if (sink != null)
            {
                sink(new List<IoLinkEventData> { data });
            }
        }
    }

    /// <summary>
    /// A distance sensor: a parameter memory (index, subindex -> bytes) that starts with factory
    /// values, read-only identification, a measurement its user sets, process data and events.
    /// </summary>
    public class SimulatedSensor
    {
        private const byte ERROR_CODE_DEVICE = 0x80;
        public const byte ERROR_INDEX_NOT_AVAILABLE = 0x11;
        public const byte ERROR_ACCESS_DENIED = 0x23;
        private readonly object m_Lock = new object();
        private readonly Dictionary<int, byte[]> m_Memory = new Dictionary<int, byte[]>();
        private readonly Dictionary<int, byte[]> m_Factory = new Dictionary<int, byte[]>();
        private readonly HashSet<int> m_ReadOnly = new HashSet<int>();
        private readonly IoLinkPort m_Port;
        private readonly int m_Factor;

        /// <summary>
        /// The sensor of the entry named deviceName in the device description file of dataPath,
        /// plugged into port.
        /// </summary>
        public SimulatedSensor(string dataPath, string deviceName, IoLinkPort port)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dataPath, "xmldevice.xml"));
            XmlElement entry = doc.DocumentElement.GetElementsByTagName("Device").Cast<XmlElement>()
                .First(e => e.GetAttribute("Name") == deviceName);
            Func<string, int> attr = name => int.Parse(entry.GetAttribute(name), CultureInfo.InvariantCulture);
            m_Factor = attr("ResolutionFactor");
            RangeMin = attr("RangeMin");
            RangeMax = attr("RangeMax");
            Measurement = (RangeMin + RangeMax) / 2f;
            OperatingHours = 1234;
            Temperature = 25;
            ProcessDataOut = new byte[1];
            bool analog = entry.GetAttribute("OutputType") == "Analog";
            int mid = (RangeMin + RangeMax) / 2 * m_Factor;

            // Identification, read-only
            Identification(0, 0, new byte[] { 0, 100, 23, 0x2B, 0x11, 0xC3, 0x08,
                (byte)attr("VendorId1"), (byte)attr("VendorId2"),
                (byte)attr("DeviceId1"), (byte)attr("DeviceId2"), (byte)attr("DeviceId3"), 0, 0, 0, 0 });
            Identification(8, 0x16, Text("1.0.0"));
            Identification(8, 0x17, Text("1.2.0"));
            Identification(16, 0, Text("SELBERO"));
            Identification(18, 0, Text(deviceName));
            Identification(19, 0, Text(deviceName + "-01"));
            Identification(20, 0, Text("Distance sensor " + entry.GetAttribute("DeviceType")));
            Identification(21, 0, Text("00012345"));
            Identification(0xE8, 0, Concat(Int(RangeMax * m_Factor, 4), Int(RangeMin * m_Factor, 4), Int(analog ? 20000 : 0, 2)));
            Identification(0xEE, 0, new byte[1]);
            Identification(0xEF, 0, new byte[2]);

            // Parameters with their factory values
            Parameter(12, new byte[2]);
            Parameter(24, Text("***"));
            Parameter(25, Text("***"));
            Parameter(26, Text("***"));
            Parameter(60, Concat(Int(mid, 4), Int(RangeMin * m_Factor, 4)));
            Parameter(62, Concat(Int(mid, 4), Int(RangeMin * m_Factor, 4)));
            Parameter(61, new byte[] { 0, 1, 0, 2 });
            Parameter(63, new byte[] { 0, 1, 0, 2 });
            Parameter(64, new byte[5]);
            Parameter(65, new byte[5]);
            Parameter(66, Int(m_Factor, 4));
            Parameter(67, Int(m_Factor, 4));
            if (analog)
            {
                Parameter(72, Concat(Int(RangeMin * m_Factor, 4), Int(RangeMax * m_Factor, 4)));
                Parameter(73, new byte[] { 1, 0 });
            }
            Parameter(97, new byte[1]);
            Parameter(0x68, new byte[1]);
            Parameter(0x71, new byte[] { (byte)(analog ? 7 : 0) });
            Parameter(0x75, new byte[1]);
            Parameter(0x76, new byte[1]);
            Parameter(0x78, new byte[2]);
            Parameter(0x7D, new byte[1]);
            Parameter(0x7E, new byte[1]);
            Parameter(0x7F, new byte[1]);
            m_Port = port;
            port.Sensor = this;
        }

        public int RangeMin { get; private set; }
        public int RangeMax { get; private set; }
        /// <summary>
        /// The distance the sensor measures, in mm; its user sets it.
        /// </summary>
        public float Measurement { get; set; }
        public uint OperatingHours { get; private set; }
        public sbyte Temperature { get; set; }
        public byte[] ProcessDataOut { get; private set; }

        /// <summary>
        /// The stored bytes of a parameter, null where there are none.
        /// </summary>
        public byte[] GetParameter(ushort index, byte subIndex)
        {
            lock (m_Lock)
            {
                byte[] data;
                return m_Memory.TryGetValue(Key(index, subIndex), out data) ? (byte[])data.Clone() : null;
            }
        }

        /// <summary>
        /// Raises an IO-Link event; the port delivers it.
        /// </summary>
        public void RaiseEvent(ushort code, bool appear)
        {
            m_Port.Deliver(new IoLinkEventData { Code = code, Mode = appear ? enumIoLinkMode.Appear : enumIoLinkMode.Disappear });
        }

        /// <summary>
        /// Process data in: 16 bits of measurement, 8 bits of scale, 4 bits not used, then switching
        /// signal 1, switching signal 2, signal quality and one free bit.
        /// </summary>
        public byte[] ProcessDataIn
        {
            get
            {
                lock (m_Lock)
                {
                    int scale = -(int)Math.Round(Math.Log10(m_Factor));
                    int bits = (Switching(60, 61) ? 8 : 0) | (Switching(62, 63) ? 4 : 0)
                        | (Measurement >= RangeMin && Measurement <= RangeMax ? 2 : 0);
                    return Concat(Int(Raw(Measurement), 2), new byte[] { (byte)(sbyte)scale, (byte)bits });
                }
            }
        }

        internal void Execute(BaseTransactionInfo tinfo)
        {
            lock (m_Lock)
            {
                if (tinfo is IOLinkReadProcessDataInfo)
                {
                    IOLinkReadProcessDataInfo read = (IOLinkReadProcessDataInfo)tinfo;
                    read.DataResponse = read.Direction == enumIOLinkDirection.Input ? ProcessDataIn : (byte[])ProcessDataOut.Clone();
                }
                else if (tinfo is IOLinkReadTransactionInfo)
                {
                    IOLinkReadTransactionInfo read = (IOLinkReadTransactionInfo)tinfo;
                    read.DataResponse = Read(read.ReadIndex, read.SubIndex);
                    if (read.DataResponse == null)
                    {
                        read.IoLinkErrorCode = ERROR_CODE_DEVICE;
                        read.IoLinkAdditionalCode = ERROR_INDEX_NOT_AVAILABLE;
                    }
                }
                else if (tinfo is IOLinkWriteOutputProcessDataInfo)
                {
                    ProcessDataOut = (byte[])((IOLinkWriteOutputProcessDataInfo)tinfo).DataRequest.Clone();
                }
                else if (tinfo is IOLinkWriteTransactionInfo)
                {
                    IOLinkWriteTransactionInfo write = (IOLinkWriteTransactionInfo)tinfo;
                    write.IoLinkAdditionalCode = Write(write.WriteIndex, write.SubIndex, write.DataRequest);
                    write.IoLinkErrorCode = write.IoLinkAdditionalCode == 0 ? (byte)0 : ERROR_CODE_DEVICE;
                }
            }
        }

        private byte[] Read(ushort index, byte subIndex)
        {
            switch (index)
            {
                case 237:
                    return Concat(Int(Raw(Measurement), 4), Int(OperatingHours & 0xFFFF, 2), Int(OperatingHours >> 16, 2),
                        new byte[] { (byte)(sbyte)(Temperature - 5), (byte)(sbyte)(Temperature + 10), 0, (byte)Temperature, 0 });
                case 0xE0:
                    return Int(OperatingHours, 4);
                case 0xE1:
                    return new byte[] { (byte)Temperature };
                case 0x24:
                    return new byte[] { 0 };
            }
            byte[] data;
            return m_Memory.TryGetValue(Key(index, subIndex), out data) ? (byte[])data.Clone() : null;
        }

        /// <summary>
        /// Stores a parameter; index 2 takes system commands, 130 restores the factory values.
        /// Returns the additional error code, 0 for none.
        /// </summary>
        private byte Write(ushort index, byte subIndex, byte[] data)
        {
            int key = Key(index, subIndex);
            if (index == 2)
            {
                if (data.Length != 1 || data[0] != 130)
                {
                    return ERROR_ACCESS_DENIED;
                }
                foreach (KeyValuePair<int, byte[]> factory in m_Factory)
                {
                    m_Memory[factory.Key] = (byte[])factory.Value.Clone();
                }
                return 0;
            }
            if (!m_Memory.ContainsKey(key))
            {
                return ERROR_INDEX_NOT_AVAILABLE;
            }
            if (m_ReadOnly.Contains(key))
            {
                return ERROR_ACCESS_DENIED;
            }
            m_Memory[key] = (byte[])data.Clone();
            return 0;
        }

        /// <summary>
        /// The state of a switching signal from its set points and its configuration (logic, mode).
        /// </summary>
        private bool Switching(ushort setPointIndex, ushort configurationIndex)
        {
            byte[] sp = m_Memory[Key(setPointIndex, 0)];
            byte[] config = m_Memory[Key(configurationIndex, 0)];
            long value = Raw(Measurement);
            long sp1 = (int)((sp[0] << 24) | (sp[1] << 16) | (sp[2] << 8) | sp[3]);
            long sp2 = (int)((sp[4] << 24) | (sp[5] << 16) | (sp[6] << 8) | sp[7]);
            bool inWindow = value >= Math.Min(sp1, sp2) && value <= Math.Max(sp1, sp2);
            bool on;
            switch (config[1])
            {
                case 0: on = false; break;
                case 2: on = inWindow; break;
                case 3: on = !inWindow; break;
                default: on = value <= sp1; break;
            }
            return config[0] == 0 ? on : !on;
        }

        private long Raw(float mm)
        {
            return (long)Math.Round(mm * m_Factor);
        }

        private void Identification(ushort index, byte subIndex, byte[] data)
        {
            m_Memory[Key(index, subIndex)] = data;
            m_ReadOnly.Add(Key(index, subIndex));
        }

        private void Parameter(ushort index, byte[] data)
        {
            m_Memory[Key(index, 0)] = data;
            m_Factory[Key(index, 0)] = (byte[])data.Clone();
        }

        private static int Key(ushort index, byte subIndex)
        {
            return (index << 8) | subIndex;
        }

        private static byte[] Text(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        private static byte[] Int(long value, int length)
        {
            byte[] data = new byte[length];
            for (int i = length - 1; i >= 0; i--, value >>= 8)
            {
                data[i] = (byte)value;
            }
            return data;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }
    }
}
