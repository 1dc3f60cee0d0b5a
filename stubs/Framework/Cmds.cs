// Stand-in for the DTM framework's IO-Link commands (SELBERO.PROTOCOL.IOLINK.Cmds): a parameter
// at an index and subindex, held in variables; the derived classes encode and decode it.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using CWBaseDefinitions;
using CWBaseSDKControl;
using CWGenericBase;
using CWIoLinkCommunication;
using SELBERO.DTM.General;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;

namespace SELBERO.PROTOCOL.IOLINK.Cmds
{
    public abstract class IoLinkBaseCmd
    {
        protected readonly IoLinkBaseBo m_Bo;

        protected IoLinkBaseCmd(IoLinkBaseBo bo, ushort index, byte subIndex, params int[] variableIds)
        {
            m_Bo = bo;
            Index = index;
            SubIndex = subIndex;
            VariableIds = variableIds;
        }

        public ushort Index { get; private set; }
        public byte SubIndex { get; private set; }
        /// <summary>
        /// The variables the parameter's fields go to, in field order; -1 for a field no variable takes.
        /// </summary>
        public int[] VariableIds { get; private set; }

        /// <summary>
        /// The parameter's bytes from the values of VariableIds (null for -1).
        /// </summary>
        protected abstract byte[] Encode(object[] values);

        /// <summary>
        /// The values of VariableIds from the parameter's bytes.
        /// </summary>
        protected abstract object[] Decode(byte[] data);

        public virtual BaseTransactionInfo GetReadTransaction(string commRef, bool upload)
        {
            return new IOLinkReadTransactionInfo { ReadIndex = Index, SubIndex = SubIndex, Cmd = this, Upload = upload };
        }

        /// <summary>
        /// A write of the CLIENT values.
        /// </summary>
        public virtual BaseTransactionInfo GetWriteTransaction(string commRef)
        {
            object[] values = VariableIds.Select(id => id < 0 || m_Bo.GetObject(DATASET.CLIENT, id) == null
                ? null : m_Bo.GetObject(DATASET.CLIENT, id).Value).ToArray();
            return IOLinkWriteTransactionInfo.MakeWriteTransaction(commRef, Index, SubIndex, Encode(values));
        }

        /// <summary>
        /// Sets the DEVICE values from a read's answer, and on an upload the CLIENT values too.
        /// </summary>
        internal void Fill(byte[] data, bool upload)
        {
            object[] values = Decode(data);
            for (int i = 0; i < VariableIds.Length; i++)
            {
                VariableDefinition def = m_Bo.GetDefinition(VariableIds[i]);
                if (def == null)
                {
                    continue;
                }
                object value = Validator.ConvertTo(def, values[i]);
                def.Device.Value = value;
                if (upload)
                {
                    def.Client.Value = value;
                }
            }
        }

        #region Byte order helpers (IO-Link is big-endian)
        protected static long GetValue(byte[] data, int offset, int length)
        {
            long value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        protected static byte[] PutValue(long value, int length)
        {
            byte[] data = new byte[length];
            for (int i = length - 1; i >= 0; i--)
            {
                data[i] = (byte)value;
                value >>= 8;
            }
            return data;
        }

        protected static long ToLong(object value)
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
        #endregion
    }

    public class IoLinkCmdByte : IoLinkBaseCmd
    {
        public IoLinkCmdByte(IoLinkBaseBo bo, ushort index, int variable) : base(bo, index, 0, variable)
        {
        }

        protected override byte[] Encode(object[] values) { return PutValue(ToLong(values[0]), 1); }
        protected override object[] Decode(byte[] data) { return new object[] { (int)data[0] }; }
    }

    public class IoLinkCmdLong : IoLinkBaseCmd
    {
        public IoLinkCmdLong(IoLinkBaseBo bo, ushort index, int variable) : base(bo, index, 0, variable)
        {
        }

        protected override byte[] Encode(object[] values) { return PutValue(ToLong(values[0]), 4); }
        protected override object[] Decode(byte[] data) { return new object[] { GetValue(data, 0, 4) }; }
    }

    public class IoLinkCmdString : IoLinkBaseCmd
    {
        public IoLinkCmdString(IoLinkBaseBo bo, ushort index, int variable) : base(bo, index, 0, variable)
        {
        }

        public IoLinkCmdString(IoLinkBaseBo bo, ushort index, byte subIndex, int variable) : base(bo, index, subIndex, variable)
        {
        }

        protected override byte[] Encode(object[] values) { return Encoding.ASCII.GetBytes(Convert.ToString(values[0], CultureInfo.InvariantCulture)); }
        protected override object[] Decode(byte[] data) { return new object[] { Encoding.ASCII.GetString(data) }; }
    }

    /// <summary>
    /// One byte whose bits 0..7 are variables (0 or 1).
    /// </summary>
    public class IoLinkCmdBitEnumerated1Byte : IoLinkBaseCmd
    {
        public IoLinkCmdBitEnumerated1Byte(IoLinkBaseBo bo, ushort index, int bit0, int bit1, int bit2, int bit3,
            int bit4, int bit5, int bit6, int bit7, bool option)
            : base(bo, index, 0, bit0, bit1, bit2, bit3, bit4, bit5, bit6, bit7)
        {
        }

        protected override byte[] Encode(object[] values) { return PutValue(EncodeBits(values), 1); }
        protected override object[] Decode(byte[] data) { return DecodeBits(GetValue(data, 0, 1), 8); }

        internal static long EncodeBits(object[] values)
        {
            long word = 0;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null && ToLong(values[i]) != 0)
                {
                    word |= 1L << i;
                }
            }
            return word;
        }

        internal static object[] DecodeBits(long word, int bits)
        {
            return Enumerable.Range(0, bits).Select(i => (object)(int)((word >> i) & 1)).ToArray();
        }
    }

    /// <summary>
    /// Two bytes whose bits 0..15 are variables (0 or 1).
    /// </summary>
    public class IoLinkCmdBitEnumerated2Byte : IoLinkBaseCmd
    {
        public IoLinkCmdBitEnumerated2Byte(IoLinkBaseBo bo, ushort index, int bit0, int bit1, int bit2, int bit3,
            int bit4, int bit5, int bit6, int bit7, int bit8, int bit9, int bit10, int bit11, int bit12, int bit13,
            int bit14, int bit15, bool option)
            : base(bo, index, 0, bit0, bit1, bit2, bit3, bit4, bit5, bit6, bit7, bit8, bit9, bit10, bit11, bit12,
                  bit13, bit14, bit15)
        {
        }

        protected override byte[] Encode(object[] values) { return PutValue(IoLinkCmdBitEnumerated1Byte.EncodeBits(values), 2); }
        protected override object[] Decode(byte[] data) { return IoLinkCmdBitEnumerated1Byte.DecodeBits(GetValue(data, 0, 2), 16); }
    }

    /// <summary>
    /// Process data in or out, in ToolFunctions' text form.
    /// </summary>
    public class IoLinkCmdProcessData : IoLinkBaseCmd
    {
        private readonly enumIOLinkDirection m_Direction;

        public IoLinkCmdProcessData(IoLinkBaseBo bo, enumIOLinkDirection direction, int variable) : base(bo, 0, 0, variable)
        {
            m_Direction = direction;
        }

        public override BaseTransactionInfo GetReadTransaction(string commRef, bool upload)
        {
            return new IOLinkReadProcessDataInfo { Direction = m_Direction, Cmd = this, Upload = upload };
        }

        protected override byte[] Encode(object[] values) { return ToolFunctions.ConvertStringToByteArray(Convert.ToString(values[0])); }
        protected override object[] Decode(byte[] data) { return new object[] { ToolFunctions.ConvertByteArrayToString(data) }; }
    }
}
