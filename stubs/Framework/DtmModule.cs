// Stand-in for the DTM framework's runtime (SELBERO.DTM.BusinessObject): the DTM module with the
// calls a frame makes, the frame's dialogs, the export and import of device data, and the print
// tree (SELBERO.DTM.Printing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CWBaseDefinitions;
using CWGenericBase;
using CWGenericSDKModule;
using SDKTYPELIBLib;
using IoLinkSimulation;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;

namespace SELBERO.DTM.BusinessObject
{
    /// <summary>
    /// The frame's dialogs, handed in by the frame.
    /// </summary>
    public interface IFdtDialog
    {
        MSGBOXBTN FdtMessageBox(string text, MSGBOXTYPE type, MSGBOXBTNGROUP buttons, MSGBOXBTN defaultButton);
        /// <summary>
        /// A file name for export (save) or import; empty where the user cancels.
        /// </summary>
        string GetFileName(bool save, string filter, string title);
    }

    public class DtmEvents
    {
        /// <summary>
        /// The DTM's error messages, shown by the frame.
        /// </summary>
        public event Action<string> ErrorMessage;

        public void OnErrorMessage(string message)
        {
            Action<string> handler = ErrorMessage;
            if (handler != null)
            {
                handler(message);
            }
        }
    }

    public class DtmDelegates
    {
        public event DelegateStateChanged DelegateStateChanged;

        internal void Raise(FDT_STATE oldState, FDT_STATE newState)
        {
            DelegateStateChanged handler = DelegateStateChanged;
            if (handler != null)
            {
                handler(oldState, newState);
            }
        }
    }

    public delegate void DelegateFunctionInstance(bool opened, int functionId, string instanceId, int instances);

    public class DtmActiveX
    {
        private readonly List<DelegateFunctionInstance> m_Handlers = new List<DelegateFunctionInstance>();

        /// <summary>
        /// The handler is called when the frame opens or closes an instance of a DTM function.
        /// </summary>
        public void AddDelegate(DelegateFunctionInstance handler)
        {
            m_Handlers.Add(handler);
        }

        internal void Raise(bool opened, int functionId, string instanceId, int instances)
        {
            foreach (DelegateFunctionInstance handler in m_Handlers.ToList())
            {
                handler(opened, functionId, instanceId, instances);
            }
        }
    }

    /// <summary>
    /// The DTM as the frame sees it. A DTM derives from it, makes its business object and names
    /// its displays.
    /// </summary>
    public abstract class DtmModule
    {
        private const string DEVICE_NAME_KEY = "DtmDeviceName";
        private readonly Dictionary<string, Func<ctrlBaseDisplayControl>> m_DisplayFactories = new Dictionary<string, Func<ctrlBaseDisplayControl>>();
        private readonly List<ctrlBaseDisplayControl> m_Displays = new List<ctrlBaseDisplayControl>();
        private readonly Dictionary<int, List<string>> m_FunctionInstances = new Dictionary<int, List<string>>();
        private ComponentManager m_ComponentManager;

        protected DtmModule()
        {
            Events = new DtmEvents();
            Delegates = new DtmDelegates();
            ActiveX = new DtmActiveX();
            State = FDT_STATE.CREATED;
        }

        public string DtmDeviceName { get; private set; }
        public IFdtDialog Dialog { get; set; }
        public DtmEvents Events { get; private set; }
        public DtmDelegates Delegates { get; private set; }
        public DtmActiveX ActiveX { get; private set; }
        public FDT_STATE State { get; private set; }
        public IoLinkBaseBo BusinessObject { get; private set; }
        public bool Online { get; private set; }

        protected abstract IoLinkBaseBo CreateBusinessObject();

        protected void AddDisplay(string menuName, Func<ctrlBaseDisplayControl> factory)
        {
            m_DisplayFactories[menuName] = factory;
        }

        #region Start, save and load
        /// <summary>
        /// Starts the DTM for the device of that name; false where the description has none.
        /// </summary>
        public bool InitNew(string deviceName)
        {
            return Start(deviceName, null);
        }

        public Hashtable Save()
        {
            Hashtable data = BusinessObject.SavePersistentData();
            data[DEVICE_NAME_KEY] = DtmDeviceName;
            return data;
        }

        public bool Load(Hashtable data)
        {
            return Start((string)data[DEVICE_NAME_KEY], data);
        }

        private bool Start(string deviceName, Hashtable data)
        {
            DtmDeviceName = deviceName;
            BusinessObject = CreateBusinessObject();
            if (!BusinessObject.Initialize(this))
            {
                return false;
            }
            if (data != null)
            {
                BusinessObject.LoadPersistentData(data);
            }
            m_ComponentManager = new ComponentManager(BusinessObject);
            BusinessObject.Initialized();
            ChangeState(FDT_STATE.TERMINATED);
            return true;
        }

        private void ChangeState(FDT_STATE newState)
        {
            FDT_STATE oldState = State;
            State = newState;
            Delegates.Raise(oldState, newState);
        }
        #endregion

        #region Communication
        public void SetCommunication(IoLinkPort port)
        {
            BusinessObject.CommModule.Port = port;
            port.EventSink = BusinessObject.CommModule.OnPortEvents;
            BusinessObject.CommunicationSet();
        }

        public void ReleaseCommunication()
        {
            GoOffline();
            BusinessObject.CommModule.Port.EventSink = null;
            BusinessObject.CommModule.Port = null;
            BusinessObject.CommunicationReleased();
        }

        /// <summary>
        /// Reads the commands marked for it, then starts the cyclic readers, unless a read took the
        /// DTM offline again.
        /// </summary>
        public void GoOnline()
        {
            Online = true;
            foreach (SELBERO.PROTOCOL.IOLINK.Cmds.IoLinkBaseCmd cmd in BusinessObject.ReadOnlineCmds.ToList())
            {
                if (!Online)
                {
                    return;
                }
                BusinessObject.CommModule.Read(cmd, false);
            }
            if (Online)
            {
                BusinessObject.CyclicReaders.ForEach(r => r.Start());
                ChangeState(FDT_STATE.ONLINE);
                NotifyConnection(enumSDKConnectionState.UpAndRunning);
            }
        }

        public void GoOffline()
        {
            if (Online)
            {
                Online = false;
                BusinessObject.CyclicReaders.ForEach(r => r.Stop());
                ChangeState(FDT_STATE.OFFLINE);
                NotifyConnection(enumSDKConnectionState.NotConnected);
            }
        }

        public void Upload()
        {
            BusinessObject.CommModule.PerformUpload();
        }

        public void Download()
        {
            BusinessObject.CommModule.PerformDownload();
        }
        #endregion

        #region Functions and displays
        public void OpenFunction(int functionId, string instanceId)
        {
            ChangeFunction(true, functionId, instanceId);
        }

        public void CloseFunction(int functionId, string instanceId)
        {
            ChangeFunction(false, functionId, instanceId);
        }

        private void ChangeFunction(bool opened, int functionId, string instanceId)
        {
            List<string> instances;
            if (!m_FunctionInstances.TryGetValue(functionId, out instances))
            {
                m_FunctionInstances[functionId] = instances = new List<string>();
            }
            if (opened)
            {
                instances.Add(instanceId);
            }
            else
            {
                instances.Remove(instanceId);
            }
            ActiveX.Raise(opened, functionId, instanceId, instances.Count);
        }

        /// <summary>
        /// Makes the display of that menu and joins it to the business object; null where the DTM
        /// has none.
        /// </summary>
        public ctrlBaseDisplayControl OpenDisplay(string menuName)
        {
            Func<ctrlBaseDisplayControl> factory;
            if (!m_DisplayFactories.TryGetValue(menuName, out factory))
            {
                return null;
            }
            ctrlBaseDisplayControl display = factory();
            AttachDisplay(display);
            return display;
        }

        /// <summary>
        /// Joins a display to the business object: its controls observe their variables, its
        /// labels get their texts, and it hears of each connection change.
        /// </summary>
        public void AttachDisplay(ctrlBaseDisplayControl display)
        {
            display.Attach(m_ComponentManager, BusinessObject);
            m_Displays.Add(display);
            display.NotifyConnection(Online ? enumSDKConnectionState.UpAndRunning : enumSDKConnectionState.NotConnected);
        }

        private void NotifyConnection(enumSDKConnectionState state)
        {
            foreach (ctrlBaseDisplayControl display in m_Displays.Where(d => !d.IsDisposed).ToList())
            {
                display.NotifyConnection(state);
            }
        }
        #endregion

        #region Export and print
        /// <summary>
        /// The DTM library export: a DtmDeviceType element with the variables under it.
        /// </summary>
        public XmlDocument ExportLibrary()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("DtmLibrary"));
            XmlElement deviceType = doc.CreateElement("DtmDeviceType");
            deviceType.SetAttribute("name", DtmDeviceName);
            doc.DocumentElement.AppendChild(deviceType);
            BusinessObject.ExportVariables(doc, deviceType, EXPORT.Library);
            return doc;
        }

        /// <summary>
        /// The print tree rendered as text.
        /// </summary>
        public string Print()
        {
            return BusinessObject.Print();
        }
        #endregion
    }

    /// <summary>
    /// The exported, non-volatile CLIENT values as an XML file.
    /// </summary>
    public class ExportImportDeviceData
    {
        private readonly IoLinkBaseBo m_Bo;

        public ExportImportDeviceData(Tracer tracer, IoLinkBaseBo bo)
        {
            m_Bo = bo;
        }

        /// <summary>
        /// An empty path asks the frame's dialog for one.
        /// </summary>
        public bool ExportToFile(string path)
        {
            if (path == "")
            {
                path = m_Bo.DTMModule.Dialog.GetFileName(true, "", "");
            }
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("DeviceData");
            root.SetAttribute("Device", m_Bo.DTMModule.DtmDeviceName);
            doc.AppendChild(root);
            foreach (VariableDefinition def in m_Bo.Variables.Where(v => v.Exported))
            {
                XmlElement element = doc.CreateElement("Variable");
                element.SetAttribute("Name", m_Bo.GetName(def.Id));
                element.SetAttribute("Value", Convert.ToString(def.Client.Value, CultureInfo.InvariantCulture));
                root.AppendChild(element);
            }
            doc.Save(path);
            return true;
        }

        /// <summary>
        /// Sets the CLIENT values the file holds; their change handlers run. An empty path asks the
        /// frame's dialog, with that filter and title.
        /// </summary>
        public bool ImportFromFile(string path, string filter, string title)
        {
            if (path == "")
            {
                path = m_Bo.DTMModule.Dialog.GetFileName(false, filter, title);
            }
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("Variable"))
            {
                VariableDefinition def = m_Bo.GetDefinition(m_Bo.GetVariableId(element.GetAttribute("Name")));
                if (def != null && def.Exported)
                {
                    def.Client.Value = Validator.ConvertTo(def, element.GetAttribute("Value"));
                }
            }
            return true;
        }
    }
}

namespace SELBERO.DTM.Printing
{
    public class PrintNode
    {
        protected readonly string m_Name;

        protected PrintNode(Tracer tracer, string name)
        {
            m_Name = name;
        }

        internal virtual void Render(IoLinkBaseBo bo, StringBuilder sb, int level)
        {
        }
    }

    /// <summary>
    /// A menu: a heading with its label, then its nodes.
    /// </summary>
    public class PrintMenu : PrintNode
    {
        private readonly List<PrintNode> m_SubNodes = new List<PrintNode>();

        public PrintMenu(Tracer tracer, string name) : base(tracer, name)
        {
        }

        public void AddSubNode(PrintNode node)
        {
            m_SubNodes.Add(node);
        }

        internal override void Render(IoLinkBaseBo bo, StringBuilder sb, int level)
        {
            sb.Append(' ', 2 * level).AppendLine(bo.GetLangStringMsg(m_Name, ""));
            foreach (PrintNode node in m_SubNodes)
            {
                node.Render(bo, sb, level + 1);
            }
        }
    }

    public class PrintRootMenu : PrintMenu
    {
        public PrintRootMenu(Tracer tracer, string name) : base(tracer, name)
        {
        }
    }

    /// <summary>
    /// A variable: its label and its value in the dataset named.
    /// </summary>
    public class PrintVariable : PrintNode
    {
        private readonly DATASET m_DataSet;

        public PrintVariable(Tracer tracer, string name) : this(tracer, name, DATASET.CLIENT, "")
        {
        }

        /// <summary>
        /// The last argument is accepted and not interpreted: no caller needs it.
        /// </summary>
        public PrintVariable(Tracer tracer, string name, DATASET dataSet, string labelVariable) : base(tracer, name)
        {
            m_DataSet = dataSet;
        }

        internal override void Render(IoLinkBaseBo bo, StringBuilder sb, int level)
        {
            VariableDefinition def = bo.GetDefinition(bo.GetVariableId(m_Name));
            string value = def == null ? "" : Convert.ToString(bo.GetObject(m_DataSet, def.Id).Value, CultureInfo.InvariantCulture)
                + (def.Unit == "" ? "" : " " + def.Unit);
            sb.Append(' ', 2 * level).Append(bo.GetLangStringMsg(m_Name, ""))
                .Append(": ").AppendLine(value);
        }
    }
}
