// Stand-in for the DTM framework's IO-Link business object (SELBERO.PROTOCOL.IOLINK.BusinessObject):
// the variables in their CLIENT and DEVICE datasets, the Validator, the commands and readers, the
// language file, persistence, export and print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CWBaseDefinitions;
using CWBaseSDKControl;
using CWGenericBase;
using CWIoLinkCommunication;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Cmds;
using SELBERO.DTM.Communication;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Printing;
using SELBERO.PROTOCOL.IOLINK.Cmds;
using SELBERO.PROTOCOL.IOLINK.Communication;

namespace SELBERO.PROTOCOL.IOLINK.BusinessObject
{
    /// <summary>
    /// What a variable is, shared by its CLIENT and DEVICE objects.
    /// </summary>
    internal class VariableDefinition
    {
        public IoLinkBaseBo Bo;
        public int Id;
        public object Default;
        public string Unit;
        public PERSISTENT Persistent;
        public Action<CWGenericDataType> Handler;
        public enumExtensionVariable Extension;
        public int[] ValidEnums;
        public CWGenericDataType Client;
        public CWGenericDataType Device;

        public bool Exported
        {
            get { return Persistent == PERSISTENT.Nonvolatile && Extension != enumExtensionVariable.NoExport; }
        }
    }

    public abstract class IoLinkBaseBo
    {
        private class CmdEntry
        {
            public IoLinkBaseCmd Cmd;
            public bool Upload, Download, ReadOnline;
        }

        private readonly List<VariableDefinition> m_Variables = new List<VariableDefinition>();
        private readonly Dictionary<int, VariableDefinition> m_VariableById = new Dictionary<int, VariableDefinition>();
        private readonly List<CmdEntry> m_Cmds = new List<CmdEntry>();
        private readonly List<PrintRootMenu> m_PrintMenus = new List<PrintRootMenu>();
        private Dictionary<string, string> m_Language;
        private int m_ValidationMessageId = -1;
        private int m_ValidationResultId = -1;

        internal readonly List<CyclicCmdReader> CyclicReaders = new List<CyclicCmdReader>();
        internal DeviceDescriptor DeviceDescriptor;
        internal event Action<CWGenericDataType> VariableChanged;

        protected IoLinkBaseBo(string dataPath, bool option1, bool option2)
        {
            DataPath = dataPath;
            Tracer = new Tracer();
            Validator = new Validator(this);
            CommModule = new IoLinkDeviceComm(this);
        }

        public string DataPath { get; private set; }
        public Tracer Tracer { get; private set; }
        public DtmModule DTMModule { get; internal set; }
        public DtmComm CommModule { get; private set; }
        public Validator Validator { get; private set; }

        #region Variables
        public CWGenericDataType GetObject(DATASET dataSet, int id)
        {
            VariableDefinition def = GetDefinition(id);
            return def == null ? null : (dataSet == DATASET.CLIENT ? def.Client : def.Device);
        }

        public CWGenericDataType AddObjectInt(int id, object defaultValue, string unit, PERSISTENT persistent)
        {
            return AddObjectInt(id, defaultValue, unit, persistent, true, null);
        }

        public CWGenericDataType AddObjectInt(int id, object defaultValue, string unit, PERSISTENT persistent,
            bool validity, Action<CWGenericDataType> handler)
        {
            return AddObjectInt(id, defaultValue, unit, persistent, validity, handler, enumReadOnlyHandling.Parameter, false);
        }

        public CWGenericDataType AddObjectInt(int id, object defaultValue, string unit, PERSISTENT persistent,
            bool validity, Action<CWGenericDataType> handler, bool option)
        {
            return AddObjectInt(id, defaultValue, unit, persistent, validity, handler, enumReadOnlyHandling.Parameter, option);
        }

        public CWGenericDataType AddObjectInt(int id, object defaultValue, string unit, PERSISTENT persistent,
            bool validity, Action<CWGenericDataType> handler, enumReadOnlyHandling readOnly, bool option1)
        {
            return AddObjectInt(id, defaultValue, unit, persistent, validity, handler, readOnly, option1, false, null);
        }

        public CWGenericDataType AddObjectInt(int id, object defaultValue, string unit, PERSISTENT persistent,
            bool validity, Action<CWGenericDataType> handler, enumReadOnlyHandling readOnly, bool option1, bool option2,
            object resetValue)
        {
            return AddObjectInt(id, defaultValue, unit, persistent, validity, handler, readOnly, option1, option2,
                resetValue, enumExtensionVariable.None);
        }

        /// <summary>
        /// Registers a variable once, with a CLIENT and a DEVICE object; returns the CLIENT object.
        /// </summary>
        public CWGenericDataType AddObjectInt(int id, object defaultValue, string unit, PERSISTENT persistent,
            bool validity, Action<CWGenericDataType> handler, enumReadOnlyHandling readOnly, bool option1, bool option2,
            object resetValue, enumExtensionVariable extension)
        {
            VariableDefinition def = new VariableDefinition
            {
                Bo = this, Id = id, Default = defaultValue, Unit = unit, Persistent = persistent,
                Handler = handler, Extension = extension
            };
            HANDLING handling = readOnly == enumReadOnlyHandling.ReadOnlyUI ? HANDLING.ReadOnly : HANDLING.Normal;
            def.Client = new CWGenericDataType(def, DATASET.CLIENT) { Validity = validity, Handling = handling };
            def.Device = new CWGenericDataType(def, DATASET.DEVICE) { Validity = validity, Handling = handling };
            m_Variables.Add(def);
            m_VariableById[id] = def;
            return def.Client;
        }

        internal VariableDefinition GetDefinition(int id)
        {
            VariableDefinition def;
            return m_VariableById.TryGetValue(id, out def) ? def : null;
        }

        internal IEnumerable<VariableDefinition> Variables { get { return m_Variables; } }

        internal string GetName(int id)
        {
            return GetVariableName(id);
        }

        /// <summary>
        /// The id of the variable of that name, -1 where none has it.
        /// </summary>
        public int GetVariableId(string name)
        {
            VariableDefinition def = m_Variables.FirstOrDefault(v => GetVariableName(v.Id) == name);
            return def == null ? -1 : def.Id;
        }

        internal void RaiseVariableChanged(CWGenericDataType changed)
        {
            Action<CWGenericDataType> handler = VariableChanged;
            if (handler != null)
            {
                handler(changed);
            }
        }

        public void SetValidationVariables(int messageId, int resultId)
        {
            m_ValidationMessageId = messageId;
            m_ValidationResultId = resultId;
        }

        internal void SetValidationFailure(string message)
        {
            if (GetObject(DATASET.CLIENT, m_ValidationMessageId) != null)
            {
                GetObject(DATASET.CLIENT, m_ValidationMessageId).Value = message;
            }
            if (GetObject(DATASET.CLIENT, m_ValidationResultId) != null)
            {
                GetObject(DATASET.CLIENT, m_ValidationResultId).Value = "Invalid";
            }
        }
        #endregion

        #region Commands
        public void AddCmd(IoLinkBaseCmd cmd, bool upload, bool download, bool readOnline)
        {
            m_Cmds.Add(new CmdEntry { Cmd = cmd, Upload = upload, Download = download, ReadOnline = readOnline });
        }

        /// <summary>
        /// The command that holds the variable, null where none does.
        /// </summary>
        public IoLinkBaseCmd GetCmd(int id)
        {
            CmdEntry entry = m_Cmds.FirstOrDefault(c => c.Cmd.VariableIds.Contains(id));
            return entry == null ? null : entry.Cmd;
        }

        internal IEnumerable<IoLinkBaseCmd> UploadCmds { get { return m_Cmds.Where(c => c.Upload).Select(c => c.Cmd); } }
        internal IEnumerable<IoLinkBaseCmd> DownloadCmds { get { return m_Cmds.Where(c => c.Download).Select(c => c.Cmd); } }
        internal IEnumerable<IoLinkBaseCmd> ReadOnlineCmds { get { return m_Cmds.Where(c => c.ReadOnline).Select(c => c.Cmd); } }

        public void AddCyclicDataReader(CyclicCmdReader reader)
        {
            CyclicReaders.Add(reader);
        }

        /// <summary>
        /// Writes the command that holds the variable.
        /// </summary>
        public void DownloadValue(int id, DATASET dataSet)
        {
            IoLinkBaseCmd cmd = GetCmd(id);
            if (cmd != null)
            {
                CommModule.TransactionRequest(cmd.GetWriteTransaction(CommModule.CommunicationReference), this);
            }
        }

        /// <summary>
        /// Hands a read's answer to the command that asked; it fills the DEVICE values (and the
        /// CLIENT values on an upload).
        /// </summary>
        public virtual void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            IOLinkReadTransactionInfo read = TInfo as IOLinkReadTransactionInfo;
            if (read != null && read.Cmd != null && read.CommError == ERROR_CODE.ECNONE && read.IoLinkErrorCode == 0)
            {
                read.Cmd.Fill(read.DataResponse, read.Upload);
            }
        }
        #endregion

        #region Language, print
        /// <summary>
        /// The language file's text for key, with the parameter put in at {0}; the key where the
        /// file has none.
        /// </summary>
        public string GetLangStringMsg(string key, string parameter)
        {
            if (m_Language == null)
            {
                m_Language = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(Path.Combine(DataPath, "language.txt")))
                {
                    int pos = line.IndexOf('=');
                    if (pos > 0 && !line.StartsWith("#"))
                    {
                        m_Language[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                    }
                }
            }
            string text;
            return m_Language.TryGetValue(key, out text) ? text.Replace("{0}", parameter) : key;
        }

        public void AddPrintMenu(PrintRootMenu menu)
        {
            m_PrintMenus.Add(menu);
        }

        internal string Print()
        {
            StringBuilder sb = new StringBuilder();
            foreach (PrintRootMenu menu in m_PrintMenus)
            {
                menu.Render(this, sb, 0);
            }
            return sb.ToString();
        }
        #endregion

        #region Values for the frame
        /// <summary>
        /// Asks with the message of that key; on yes every non-volatile CLIENT value goes back to
        /// its default.
        /// </summary>
        public void ResetAllValuesToDefault(string messageKey)
        {
            if (DTMModule.Dialog.FdtMessageBox(GetLangStringMsg(messageKey, ""), MSGBOXTYPE.MSGBOX_QUESTION,
                MSGBOXBTNGROUP.MSGBOXBTN_YESNO, MSGBOXBTN.MSGBOXBTN_NO) == MSGBOXBTN.MSGBOXBTN_YES)
            {
                foreach (VariableDefinition def in m_Variables.Where(v => v.Persistent == PERSISTENT.Nonvolatile))
                {
                    def.Client.Value = def.Default;
                }
            }
        }

        /// <summary>
        /// The base writes the exported variables under rootNode.
        /// </summary>
        public virtual bool ExportVariables(XmlDocument xmldoc, XmlNode rootNode, EXPORT exportMode)
        {
            foreach (VariableDefinition def in m_Variables.Where(v => v.Exported))
            {
                XmlElement element = xmldoc.CreateElement("Variable");
                element.SetAttribute("Name", GetVariableName(def.Id));
                element.SetAttribute("Value", Convert.ToString(def.Client.Value, CultureInfo.InvariantCulture));
                rootNode.AppendChild(element);
            }
            return true;
        }

        internal Hashtable SavePersistentData()
        {
            Hashtable dict = new Hashtable();
            foreach (VariableDefinition def in m_Variables.Where(v => v.Persistent == PERSISTENT.Nonvolatile))
            {
                dict[GetVariableName(def.Id)] = def.Client.Value;
            }
            return dict;
        }

        /// <summary>
        /// Sets the non-volatile CLIENT values from the frame's table; no change handler runs.
        /// </summary>
        public virtual void LoadPersistentData(Hashtable dict)
        {
            foreach (VariableDefinition def in m_Variables.Where(v => v.Persistent == PERSISTENT.Nonvolatile))
            {
                string name = GetVariableName(def.Id);
                if (dict.ContainsKey(name))
                {
                    def.Client.SetValue(dict[name], false);
                }
            }
        }
        #endregion

        #region Overridables
        protected virtual DeviceDescriptorList GetDeviceDescriptorList()
        {
            return new DeviceDescriptorList(DataPath);
        }

        protected virtual void OnInitializeDataset(DeviceDescriptor devdesc)
        {
        }

        protected virtual string GetVariableName(int var)
        {
            return var.ToString();
        }

        /// <summary>
        /// Validates the value and sets the CLIENT value; false for an unknown id, a read-only or
        /// invalid variable, or a value the Validator refuses.
        /// </summary>
        public virtual bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value)
        {
            CWGenericDataType obj = GetObject(DATASET.CLIENT, ObjectId);
            if (obj == null || !obj.Validity || obj.Handling == HANDLING.ReadOnly)
            {
                return false;
            }
            bool invalid = false;
            if (!Validator.ValidateValue(ObjectId, ref Value, ref invalid, true, null))
            {
                return false;
            }
            obj.Value = Value;
            return true;
        }

        protected virtual void OnCommunicationSet()
        {
        }

        protected virtual void OnCommunicationReleased()
        {
        }

        protected virtual void OnInitialized()
        {
        }
        #endregion

        #region Calls of the DTM runtime
        internal bool Initialize(DtmModule module)
        {
            DTMModule = module;
            DeviceDescriptor = GetDeviceDescriptorList().Find(module.DtmDeviceName);
            if (DeviceDescriptor == null)
            {
                return false;
            }
            OnInitializeDataset(DeviceDescriptor);
            return true;
        }

        internal void Initialized() { OnInitialized(); }
        internal void CommunicationSet() { OnCommunicationSet(); }
        internal void CommunicationReleased() { OnCommunicationReleased(); }
        #endregion
    }

    /// <summary>
    /// Converts a value to its variable's type and checks it against the variable's valid enums
    /// and the limits of the device description.
    /// </summary>
    public class Validator
    {
        private readonly IoLinkBaseBo m_Bo;

        internal Validator(IoLinkBaseBo bo)
        {
            m_Bo = bo;
        }

        public bool ValidateValue(int id, ref object value, ref bool invalid, bool convert, object context)
        {
            VariableDefinition def = m_Bo.GetDefinition(id);
            string name = m_Bo.GetName(id);
            object converted = value;
            string failure = null;
            try
            {
                if (def == null)
                {
                    failure = "is not a variable";
                }
                else
                {
                    if (convert)
                    {
                        converted = ConvertTo(def, value);
                    }
                    double[] limits;
                    if (def.ValidEnums != null && !def.ValidEnums.Contains(Convert.ToInt32(converted, CultureInfo.InvariantCulture)))
                    {
                        failure = "is not one of the valid values";
                    }
                    else if (m_Bo.DeviceDescriptor.Limits.TryGetValue(name, out limits))
                    {
                        double d = Convert.ToDouble(converted, CultureInfo.InvariantCulture);
                        if (d < limits[0] || d > limits[1])
                        {
                            failure = string.Format(CultureInfo.InvariantCulture, "is outside {0} .. {1}", limits[0], limits[1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (!(ex is FormatException || ex is InvalidCastException || ex is OverflowException))
                {
                    throw;
                }
                failure = "cannot be converted";
            }
            if (failure != null)
            {
                invalid = true;
                m_Bo.SetValidationFailure(name + ": " + Convert.ToString(value, CultureInfo.InvariantCulture) + " " + failure);
                return false;
            }
            value = converted;
            return true;
        }

        /// <summary>
        /// The value in the type of the variable's default.
        /// </summary>
        internal static object ConvertTo(VariableDefinition def, object value)
        {
            if (def.Default == null || value == null)
            {
                return value;
            }
            return Convert.ChangeType(value, def.Default.GetType(), CultureInfo.InvariantCulture);
        }
    }
}
