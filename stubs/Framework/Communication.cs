// Stand-in for the DTM framework's communication (SELBERO.DTM.Communication, SELBERO.DTM.Cmds,
// SELBERO.PROTOCOL.IOLINK.Communication, SELBERO.PROTOCOL.IOLINK.Events, CWIoLinkCommunication):
// transactions to the IO-Link port that the frame hands in, upload, download, cyclic reads and
// IO-Link events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CWGenericBase;
using IoLinkSimulation;
using SELBERO.DTM.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.Cmds;
using SELBERO.PROTOCOL.IOLINK.Events;

namespace CWIoLinkCommunication
{
    public enum enumIOLinkDirection { Input, Output }

    /// <summary>
    /// An ISDU read; the command that asked takes the answer.
    /// </summary>
    public class IOLinkReadTransactionInfo : BaseTransactionInfo
    {
        public ushort ReadIndex;
        public byte SubIndex;
        public byte[] DataResponse;
        public byte IoLinkErrorCode;
        public byte IoLinkAdditionalCode;
        internal IoLinkBaseCmd Cmd;
        internal bool Upload;
    }

    public class IOLinkReadProcessDataInfo : IOLinkReadTransactionInfo
    {
        public enumIOLinkDirection Direction;
    }

    public class IOLinkWriteTransactionInfo : BaseTransactionInfo
    {
        public ushort WriteIndex;
        public byte SubIndex;
        public byte[] DataRequest;
        public byte IoLinkErrorCode;
        public byte IoLinkAdditionalCode;

        public static IOLinkWriteTransactionInfo MakeWriteTransaction(string commRef, ushort index, byte subIndex, byte[] data)
        {
            return new IOLinkWriteTransactionInfo { WriteIndex = index, SubIndex = subIndex, DataRequest = data };
        }
    }

    public class IOLinkWriteOutputProcessDataInfo : BaseTransactionInfo
    {
        public byte[] DataRequest;

        public static IOLinkWriteOutputProcessDataInfo MakeWriteTransaction(string commRef, bool valid, byte[] data)
        {
            return new IOLinkWriteOutputProcessDataInfo { DataRequest = data };
        }
    }
}

namespace SELBERO.PROTOCOL.IOLINK.Events
{
    public enum enumIoLinkMode { Appear, Disappear }

    public class IoLinkEventData
    {
        public ushort Code;
        public enumIoLinkMode Mode;

        /// <summary>
        /// The same for an event's appear and its disappear.
        /// </summary>
        public string Hashkey { get { return Code.ToString("X4"); } }

        public string Serialize()
        {
            return Mode + " 0x" + Hashkey;
        }
    }

    public class EventArgsIoLinkEventData : EventArgs
    {
        public List<IoLinkEventData> EventList;
    }
}

namespace SELBERO.DTM.Communication
{
    public class DtmComm
    {
        protected readonly IoLinkBaseBo m_Bo;
        internal IoLinkPort Port;

        internal DtmComm(IoLinkBaseBo bo)
        {
            m_Bo = bo;
        }

        public string CommunicationReference { get { return Port == null ? "" : Port.Name; } }

        /// <summary>
        /// Sends the transaction to the port and hands the answered one to the business object.
        /// </summary>
        public void TransactionRequest(BaseTransactionInfo tinfo, IoLinkBaseBo bo)
        {
            IoLinkPort port = Port;
            if (port == null)
            {
                tinfo.CommError = ERROR_CODE.ECNOTCONNECTED;
            }
            else
            {
                port.Execute(tinfo);
            }
            bo.OnTransactionResponse(tinfo);
        }

        internal void Read(IoLinkBaseCmd cmd, bool upload)
        {
            TransactionRequest(cmd.GetReadTransaction(CommunicationReference, upload), m_Bo);
        }

        /// <summary>
        /// Reads each command registered for upload into the DEVICE and CLIENT values.
        /// </summary>
        public void PerformUpload()
        {
            foreach (IoLinkBaseCmd cmd in m_Bo.UploadCmds.ToList())
            {
                Read(cmd, true);
            }
        }

        /// <summary>
        /// Writes each command registered for download from the CLIENT values.
        /// </summary>
        public void PerformDownload()
        {
            foreach (IoLinkBaseCmd cmd in m_Bo.DownloadCmds.ToList())
            {
                TransactionRequest(cmd.GetWriteTransaction(CommunicationReference), m_Bo);
            }
        }

        public void DisconnectRequest()
        {
            m_Bo.DTMModule.GoOffline();
        }

        internal virtual void OnPortEvents(List<IoLinkEventData> events)
        {
        }
    }
}

namespace SELBERO.PROTOCOL.IOLINK.Communication
{
    public class IoLinkDeviceComm : SELBERO.DTM.Communication.DtmComm
    {
        internal IoLinkDeviceComm(IoLinkBaseBo bo) : base(bo)
        {
        }

        /// <summary>
        /// The IO-Link events that the port delivers.
        /// </summary>
        public event EventHandler<EventArgsIoLinkEventData> IoLinkEventListChanged;

        internal override void OnPortEvents(List<IoLinkEventData> events)
        {
            EventHandler<EventArgsIoLinkEventData> handler = IoLinkEventListChanged;
            if (handler != null)
            {
                handler(this, new EventArgsIoLinkEventData { EventList = events });
            }
        }
    }
}

namespace SELBERO.DTM.Cmds
{
    /// <summary>
    /// While the DTM is online, reads its command each period.
    /// </summary>
    public class CyclicCmdReader
    {
        private readonly DtmModule m_Module;
        private readonly IoLinkBaseCmd m_Cmd;
        private readonly int m_Period;
        private Timer m_Timer;

        public CyclicCmdReader(DtmModule module, IoLinkBaseCmd cmd, int milliseconds)
        {
            m_Module = module;
            m_Cmd = cmd;
            m_Period = milliseconds;
        }

        internal void Start()
        {
            m_Timer = new Timer(Tick, null, Timeout.Infinite, Timeout.Infinite);
            m_Timer.Change(0, Timeout.Infinite);
        }

        internal void Stop()
        {
            Timer timer = m_Timer;
            m_Timer = null;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        private void Tick(object state)
        {
            Timer timer = m_Timer;
            if (timer == null || !m_Module.Online)
            {
                return;
            }
            try
            {
                m_Module.BusinessObject.CommModule.Read(m_Cmd, false);
            }
            catch (Exception ex)
            {
                m_Module.BusinessObject.Tracer.Exception(TRACE_MODULE.TRACE_MODULE_DTM, ex);
            }
            try
            {
                timer.Change(m_Period, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
