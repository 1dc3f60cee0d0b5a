/*
 * Builds and runs the parameter model for one IO-Link distance sensor type. OnInitializeDataset
 * takes an OQTDeviceDescriptor, registers every UI variable, binds the variables to IO-Link
 * commands by index, starts the cyclic readers and builds the print menu tree. GUI writes come
 * back through WriteGUIValue, which acts on buttons and direct variables only after the base class
 * accepts the write. Mode callbacks switch setpoint inputs between editable and read-only. IO-Link
 * events from the communication object feed a history list and an active-event dictionary, both
 * guarded by one lock and serialized into client variables. The descriptor must be processed
 * before ExportVariables, UpdateHandling and the teach buttons run, because they rely on the
 * cached ids, the output kind and the variables created there.
 */
using System;
using System.Text;
using System.Collections.Generic;
using CWBaseSDKControl;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Communication;
using SELBERO.PF.OqtOmt.Cmds;
using SELBERO.PROTOCOL.IOLINK.Cmds;

using CWBaseDefinitions;
using CWGenericBase;
using CWIoLinkCommunication;
using SELBERO.PROTOCOL.IOLINK.Communication;
using SELBERO.PF.OqtOmt.DeviceDescription;
using SELBERO.PROTOCOL.IOLINK.Events;
using SELBERO.DTM.Cmds;
using SELBERO.DTM.DeviceDescription;
using System.IO;
using SELBERO.DTM.General;
using SELBERO.DTM.Printing;


namespace SELBERO.PF.OqtOmt.Dtm
{
	/// <summary>
	/// Business Object (BO) is the central part of the DTM and implements the core functions.
    /// DtmBo is derived from class IoLinkBaseBo and overrides some implementations.
    /// The displayed variables are defined in the enum VAR.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DtmBo : SELBERO.PROTOCOL.IOLINK.BusinessObject.IoLinkBaseBo
    {
        /// <summary>
        /// Sensor range limits copied from the descriptor in OnInitializeDataset. The same values
        /// are also published as VarRangeMax and VarRangeMin, and RangeMin seeds the default of
        /// every setpoint.
        /// </summary>
        private int m_RangeMax;
        private int m_RangeMin;

        /// <summary>
        /// Kept as fields because WriteGUIValue sends an immediate write through these exact
        /// command objects when VarLocatorIndication or VarDeviceControl changes. VarLocalControl
        /// instead looks up its command with GetCmd.
        /// </summary>
        private IoLinkBaseCmd m_CmdLocatorIndication;
        private IoLinkBaseCmd m_CmdDeviceControl;

        /// <summary>
        /// Raw IO-Link identity bytes. OnInitializeDataset stores them from the descriptor, and
        /// within this class only ExportVariables reads them, to stamp manufacturerId and
        /// deviceTypeId. As byte fields they hold zero until initialization, so an earlier export
        /// would write ids built from zeros.
        /// </summary>
        byte m_IOLinkVendorId1;
        byte m_IOLinkVendorId2;
        byte m_IOLinkDeviceId1;
        byte m_IOLinkDeviceId2;
        byte m_IOLinkDeviceId3;
        /// <summary>
        /// Output kind of the loaded descriptor. It gates the analog handling in UpdateHandling and
        /// limits OnIQTypeChanged to switch devices.
        /// </summary>
        enumOutputKind m_OutputType;
        /// <summary>
        /// Currently active IO-Link events keyed by each event's Hashkey, so one key holds at most
        /// one entry. The dictionary is replaced by an empty one when communication is released.
        /// </summary>
        private Dictionary<string, IoLinkEventData> m_EventActiveList;
        /// <summary>
        /// Chronological log of communication and IO-Link entries, oldest first. It grows with
        /// every AddEventHistoryListItem call until ButtonEventClear empties it.
        /// </summary>
        private List<DtmEventListItem> m_EventHistoryList;
        /// <summary>
        /// One lock guards both event collections. The client variables derived from them are
        /// always assigned after the lock has been released.
        /// </summary>
        private object m_LockObject = new object();

        /// <summary>
        /// Creates a new BO
        /// </summary>
        /// <param name="datapath"></param>
        public DtmBo(string datapath)
            : base(datapath, true, false)
		{
            // Both collections are created up front because the event callback, OnCommunicationSet
            // and OnCommunicationReleased all assume they exist. Later m_EventActiveList is
            // replaced rather than cleared, while m_EventHistoryList is cleared in place.
            m_EventHistoryList = new List<DtmEventListItem>();
            m_EventActiveList = new Dictionary<string, IoLinkEventData>();
		}

        /// <summary>
        /// Adds an event to the history list of events.
        /// The new entry is serialized into var 118 which is bound to the log-tab.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="eventdata"></param>
        private void AddEventHistoryListItem(enumDtmEventListItemType type, IoLinkEventData eventdata)
        {
            // eventdata is null for the CommunicationSet and CommunicationReleased entries. The
            // item type alone tells those entries apart from IO-Link events.
            DtmEventListItem _event = new DtmEventListItem(type, eventdata);
            lock (m_LockObject)
            {
                m_EventHistoryList.Add(_event);
            }
            // VarEventListHistory receives only the newest entry's serialization, not the whole log. The
            // full log is rebuilt newest-first only in OnActiveXChange.
            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarEventListHistory).Value = _event.Serialize();
        }

        /// <summary>
        /// Update the GUI parts for an updated device
        /// </summary>
        private void UpdateHandling()
        {
            // VarAnalogMode is registered only for analog devices, so its handler is replayed only
            // then. The switch mode and IQ type handlers are replayed for every device, and each
            // applies its rules to the current client value as if that value had just changed.
            if (m_OutputType == enumOutputKind.Analog)
            {
                OnAnalogModeChanged(GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarAnalogMode));
            }
            // Both switch channels go through the same handler, which tells them apart by the
            // variable's Name.
            OnSwitchModeChanged(GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSwitchMode1));
            OnSwitchModeChanged(GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSwitchMode2));
            OnIQTypeChanged(GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarIQType));
        }

        /// <summary>
        /// If a handshake is specified before the actual connection to
        /// the sensor is established than this callback method can be used.
        /// </summary>
        /// <param name="Changed"></param>
        public void OnDeviceTypeConnectedChanged(CWGenericDataType Changed)
        {
            // Registered as the change callback of VarDeviceProductName, which the string command
            // at index 18 fills. Any product name other than DTMModule.DtmDeviceName leads to a
            // disconnect request. The composed text only marks that a mismatch was seen and is
            // never used further.
            try
            {
                Tracer.TraceIn();
                string name = "";
                // Example: if DtmDeviceName is "A" and the device reports "B", name becomes "Other
                // device connected (B)" and the disconnect follows. An equal name leaves name
                // empty and nothing happens.
                if (Changed.String != DTMModule.DtmDeviceName)
                {
                    name = "Other device connected (" + Changed.String + ")";
                }
                if (name != "")
                {
                    CommModule.DisconnectRequest();
                }


                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                // Exceptions are traced and not rethrown, so a failing check leaves the connection
                // as it is.
                Tracer.Exception(CWGenericBase.TRACE_MODULE.TRACE_MODULE_DTM, ex);
            }
        }

		/// <summary>
        /// This loads the device description list (all supported devices)
		/// </summary>
		/// <returns></returns>
		protected override DeviceDescriptorList GetDeviceDescriptorList()
		{
			// The list is built from the DTM data path. OnInitializeDataset later casts each
			// descriptor it receives to OQTDeviceDescriptor, so entries of this list are expected
			// to be of that type.
			return new OQTDeviceDescriptorList(this.DataPath);
		}
         
        /// <summary>
        /// This method should be overriden by a DTM so that the exported data file
        /// can be identified in the import of the DTM-Library
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        public override bool ExportVariables(System.Xml.XmlDocument xmldoc, System.Xml.XmlNode rootNode, CWBaseDefinitions.EXPORT exportMode)
        {
            // Only the first element named DtmDeviceType among the root's direct children is
            // stamped, and the break stops the search after it. A document without such a child
            // goes to the base export unchanged.
            foreach (System.Xml.XmlNode parent in xmldoc.DocumentElement.ChildNodes)
            {
                if (parent.LocalName == "DtmDeviceType")
                {
                    System.Xml.XmlElement parentel = parent as System.Xml.XmlElement;
                    if (parentel != null)
                    {
                        System.Xml.XmlAttribute attr = null;
                        long myid = 0;
                        // manufacturerId
                        myid = ToolFunctions.MakeWord(m_IOLinkVendorId1, m_IOLinkVendorId2);
                        // The word that MakeWord forms from the two vendor id bytes either
                        // overwrites an existing manufacturerId or creates it. Either way the
                        // attribute ends up holding the same decimal text.
                        if (parentel.HasAttribute("manufacturerId"))
                        {
                            attr = parentel.Attributes["manufacturerId"];
                            attr.Value = myid.ToString();
                        }
                        else
                        {
                            parentel.SetAttribute("manufacturerId", myid.ToString());
                        }
                        // deviceTypeId
                        myid = ToolFunctions.MakeDWord(ToolFunctions.MakeWord(0x00, m_IOLinkDeviceId1), ToolFunctions.MakeWord(m_IOLinkDeviceId2, m_IOLinkDeviceId3));
                        // deviceTypeId is built from a zero byte and the three device id bytes, in
                        // that argument order. They are combined into two words and then one
                        // double word, and written as decimal with the same overwrite-or-create
                        // rule as manufacturerId.
                        if (parentel.HasAttribute("deviceTypeId"))
                        {
                            attr = parentel.Attributes["deviceTypeId"];
                            attr.Value = myid.ToString();
                        }
                        else
                        {
                            parentel.SetAttribute("deviceTypeId", myid.ToString());
                        }
                        break;
                    }
                }
            }


            // The identity attributes are stamped first, then the base export runs on the same
            // document, and its result is returned as is.
            return base.ExportVariables(xmldoc, rootNode, exportMode);
        }

        /// <summary>
        /// This method is called at the end of CreateDeviceDataSet. The classes DeviceDataSet and ObjectManager are available 
        /// so that all data of the device description can be accessed. The execution of CreateDataSet is triggered by the Load-
        /// method. 
        /// Further parameters of a device description can be extracted and made available in a BO by overiding this method.
        /// This method should therefore never be called explicitly.
        /// </summary>
        /// <param name="devdesc">Parsed device description (eg. xmldevice.xml)</param>
        protected override void OnInitializeDataset(DeviceDescriptor devdesc)
        {
            try
            {
                Tracer.TraceIn();
                // This assumes the descriptor list returns OQTDeviceDescriptor instances. A
                // different type makes oqtDevDesc null, and the first dereference throws into the
                // catch, leaving initialization incomplete.
                OQTDeviceDescriptor oqtDevDesc = devdesc as OQTDeviceDescriptor;
                // Reused for both switch mode variables so that each one's valid value list can be
                // set right after it is created.
                CWGenericDataType enumSwHandler = null;

                // Overwritten from the output kind before its first use further down.
                bool IsSwitch = true;
                // Identity, range and output kind are cached in fields first. ExportVariables,
                // UpdateHandling and OnIQTypeChanged read them later, when the descriptor is no
                // longer at hand.
                m_IOLinkVendorId1 = oqtDevDesc.IoLinkVendorId1;
                m_IOLinkVendorId2 = oqtDevDesc.IoLinkVendorId2;
                m_IOLinkDeviceId1 = oqtDevDesc.IoLinkDeviceId1;
                m_IOLinkDeviceId2 = oqtDevDesc.IoLinkDeviceId2;
                m_IOLinkDeviceId3 = oqtDevDesc.IoLinkDeviceId3;
                m_RangeMax = oqtDevDesc.RangeMax;
                m_RangeMin = oqtDevDesc.RangeMin;
                m_OutputType = oqtDevDesc.OutputType;

                // Each AddObjectInt call registers one variable under its VAR id with a default
                // value and a unit. Later GetObject calls, commands and print entries find the
                // variable through that same id or its enum name.
                AddObjectInt((int)VAR.VarDeviceName, devdesc.DeviceName, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false);
                AddObjectInt((int)VAR.PictureDeviceLogo, devdesc.DevicePicture, "", PERSISTENT.Volatile);
                // The icon path is built from DataPath, the same folder passed to the descriptor
                // list.
                AddObjectInt((int)VAR.DeviceIOLinkIcon, Path.Combine(DataPath, "IOLINK.PNG"), "", PERSISTENT.Volatile);

                // RangeMin also becomes the float default of every setpoint below. Example: a
                // descriptor with RangeMin 30 starts each switch and analog setpoint at 30.0 mm.
                AddObjectInt((int)VAR.VarRangeMax, oqtDevDesc.RangeMax, "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.VarRangeMin, oqtDevDesc.RangeMin, "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.VarSPOffsetMax, oqtDevDesc.SPOffsetMax, "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.VarSPOffsetMin, oqtDevDesc.SPOffsetMin, "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.VarResolutionFactor, oqtDevDesc.ResolutionFactor, "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.VarDeviceType, oqtDevDesc.DeviceType, "", PERSISTENT.Volatile);
                // The output kind is stored as its enum member name, such as Analog or Switch, not
                // as a number.
                AddObjectInt((int)VAR.VarOutputKind, oqtDevDesc.OutputType.ToString(), "", PERSISTENT.Volatile);

                // These two variables carry a variable name as their value. WriteGUIValue handles
                // the download one by parsing that name back into a VAR id.
                AddObjectInt((int)VAR.CmdUploadSingleValue, "", "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, false, false, null, enumExtensionVariable.NoExport);
                AddObjectInt((int)VAR.CmdDownloadSingleValue, "", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.Parameter, false, false, null, enumExtensionVariable.NoExport);

                AddObjectInt((int)VAR.ValFlagNewData, 0, "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.ValFlagMeasurementModeChanged, 0, "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.ValFlagAnalogModeChanged, 0, "", PERSISTENT.Volatile);
                // ValFlagNewDevice is the only flag variable that WriteGUIValue reacts to. A
                // handled write to it resets all values to their defaults.
                AddObjectInt((int)VAR.ValFlagNewDevice, 0, "", PERSISTENT.Volatile);

                // Button variables keep a constant default. WriteGUIValue reacts to the write
                // itself, not to the value written, once the base class reports the write as
                // handled.
                AddObjectInt((int)VAR.CmdBtnRefresh, 1, "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, false, null);
                AddObjectInt((int)VAR.ButtonUpload, 1, "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.ReadOnlyConfig, true, false, null);
                AddObjectInt((int)VAR.ButtonDownload, 1, "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.ReadOnlyConfig, true, false, null);
                AddObjectInt((int)VAR.ButtonSaveData, 1, "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, false, null);
                AddObjectInt((int)VAR.ButtonLoadData, 1, "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, false, null);
                AddObjectInt((int)VAR.CmdBtnPrint, 1, "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, true, false, null);
                AddObjectInt((int)VAR.ButtonEventClear, 1, "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, false, null);

                // Both validation variables must exist before SetValidationVariables is handed
                // their ids.
                AddObjectInt((int)VAR.ValValidationMessage, "", "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.ValValidationResult, "", "", PERSISTENT.Volatile);
                SetValidationVariables((int)VAR.ValValidationMessage, (int)VAR.ValValidationResult);

                AddObjectInt((int)VAR.MenuSensorInformation, "", "", PERSISTENT.Volatile);
                AddObjectInt((int)VAR.LabelDeviceIdentification, "", "", PERSISTENT.Volatile);

                // The identification strings default to "-/-". The string commands registered
                // further down target these same ids, and only the product name carries the device
                // check callback.
                AddObjectInt((int)VAR.VarDeviceManufacturer, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");
                AddObjectInt((int)VAR.VarDeviceFamily, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");
                AddObjectInt((int)VAR.VarDevicePartNumber, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");
                AddObjectInt((int)VAR.VarDeviceSerial, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");
                AddObjectInt((int)VAR.VarDeviceProductName, "-/-", "", PERSISTENT.Volatile,
                    true, OnDeviceTypeConnectedChanged, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                // The three user tags are bound to the string commands at indexes 0x19, 0x1A and
                // 0x18 below. Those commands use the full parameter flag pattern, unlike the
                // read-only identification strings.
                AddObjectInt((int)VAR.VarFunctionTag, "-/-", "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, false, true, null);
                AddObjectInt((int)VAR.VarLocationTag, "-/-", "", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, false, true, null);
                AddObjectInt((int)VAR.VarApplicationTag, "-/- ", "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarDistanceText, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");
                // VarDistance is the float that the bulk data command fills. Every teach button
                // copies it from the DEVICE dataset into a setpoint.
                AddObjectInt((int)VAR.VarDistance, 0.0f, "mm", PERSISTENT.Volatile,
                    true, null, true);

                // The variables in this block exist only for analog devices. UpdateHandling, the
                // analog commands and the analog print group test the same condition, so none of
                // them refers to a variable that was never created.
                if (oqtDevDesc.OutputType == enumOutputKind.Analog)
                {
                    AddObjectInt((int)VAR.MenuParameterAnalogOutput, "", "", PERSISTENT.Volatile);

                    AddObjectInt((int)VAR.ButtonTeachSetPointAnalog1, 0, "", PERSISTENT.Volatile,
                     true, null, enumReadOnlyHandling.ReadOnlyConfig, false);

                    AddObjectInt((int)VAR.ButtonTeachSetPointAnalog2, 0, "", PERSISTENT.Volatile,
                     true, null, enumReadOnlyHandling.ReadOnlyConfig, false);

                    // The default 0 falls into the OnAnalogModeChanged case that makes the
                    // substitute value and both analog setpoints read-only.
                    AddObjectInt((int)VAR.VarAnalogMode, 0, "", PERSISTENT.Nonvolatile,
                     true, OnAnalogModeChanged, enumReadOnlyHandling.Parameter, true, true, -1);

                    AddObjectInt((int)VAR.VarSetPointAnalog1, (float)oqtDevDesc.RangeMin, "mm", PERSISTENT.Nonvolatile,
                      true, null, enumReadOnlyHandling.Parameter, true, true, 0);

                    AddObjectInt((int)VAR.VarSetPointAnalog2, (float)oqtDevDesc.RangeMin, "mm", PERSISTENT.Nonvolatile,
                      true, null, enumReadOnlyHandling.Parameter, true, true, 0);

                    AddObjectInt((int)VAR.VarAnalogOutputType, 7, "", PERSISTENT.Nonvolatile,
                     true, null, true);

                    AddObjectInt((int)VAR.VarSubstitutedValues, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);
                }

                AddObjectInt((int)VAR.MenuParameterSwitchingSignal1, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.ButtonTeachSetPoint11, 0, "", PERSISTENT.Volatile,
                     true, null, enumReadOnlyHandling.ReadOnlyConfig, false);
                AddObjectInt((int)VAR.ButtonTeachSetPoint21, 0, "", PERSISTENT.Volatile,
                     true, null, enumReadOnlyHandling.ReadOnlyConfig, false);

                // The switch mode callback controls which setpoint inputs of channel 1 are
                // editable. Its allowed values depend on the device type.
                enumSwHandler = AddObjectInt((int)VAR.VarSwitchMode1, 0, "", PERSISTENT.Nonvolatile,
                    true, OnSwitchModeChanged, enumReadOnlyHandling.Parameter,
                    true, true, -1);

                // OMT devices accept modes 0 to 3 and 128, while other types also accept 129 and
                // 130. OnSwitchModeChanged has a case for all seven values, and any other value
                // matches none and leaves the input handling as it was.
                if (oqtDevDesc.DeviceType == "OMT")
                {
                    enumSwHandler.SetValidEnums(new int[] { 0, 1, 2, 3, 128 });
                }
                else
                {
                    enumSwHandler.SetValidEnums(new int[] { 0, 1, 2, 3, 128, 129, 130 });
                }
                
                // Both setpoints of channel 1 are written together by the parameter command at
                // index 60 below.
                AddObjectInt((int)VAR.VarSetPoint11, (float)oqtDevDesc.RangeMin, "mm", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, true, 0);

                AddObjectInt((int)VAR.VarSetPoint21, (float)oqtDevDesc.RangeMin, "mm", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, true, 0);

                AddObjectInt((int)VAR.VarPolarity1, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                // The offset defaults to 1.0 mm and is bound to the offset command at index 66.
                // OnSwitchModeChanged makes it editable only for modes 128 to 130.
                AddObjectInt((int)VAR.VarSetPointOffset1, 1.0f, "mm", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.MenuParameterSwitchingSignal2, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.ButtonTeachSetPoint12, 0, "", PERSISTENT.Volatile,
                     true, null, enumReadOnlyHandling.ReadOnlyConfig, false);
                AddObjectInt((int)VAR.ButtonTeachSetPoint22, 0, "", PERSISTENT.Volatile,
                     true, null, enumReadOnlyHandling.ReadOnlyConfig, false);

                // Channel 2 repeats the channel 1 setup on its own variables, including the same
                // device-type split of valid modes.
                enumSwHandler = AddObjectInt((int)VAR.VarSwitchMode2, 0, "", PERSISTENT.Nonvolatile,
                    true, OnSwitchModeChanged, enumReadOnlyHandling.Parameter,
                    true, true, -1);

                if (oqtDevDesc.DeviceType == "OMT")
                {
                    enumSwHandler.SetValidEnums(new int[] { 0, 1, 2, 3, 128 });
                }
                else
                {
                    enumSwHandler.SetValidEnums(new int[] { 0, 1, 2, 3, 128, 129, 130 });
                }
                AddObjectInt((int)VAR.VarSetPoint12, (float)oqtDevDesc.RangeMin, "mm", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, true, 0);

                AddObjectInt((int)VAR.VarSetPoint22, (float)oqtDevDesc.RangeMin, "mm", PERSISTENT.Nonvolatile,
                    true, null, enumReadOnlyHandling.Parameter, true, true, 0);

                AddObjectInt((int)VAR.VarPolarity2, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarSetPointOffset2, 1.0f, "mm", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.MenuParameterAdvancedConfiguration, "", "", PERSISTENT.Volatile);

                // VarLocalControl mirrors device reads into the client through
                // OnDirectVariableChanged. WriteGUIValue writes it to the device at once instead
                // of leaving it to a parameter download.
                AddObjectInt((int)VAR.VarLocalControl, 0, "", PERSISTENT.Nonvolatile,
                    true, OnDirectVariableChanged, enumReadOnlyHandling.ReadOnlyConfig, true, false, 0);

                AddObjectInt((int)VAR.VarHysteresis1, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarDelayMode1, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarOnDelayTime1, 0, "ms", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarOffDelayTime1, 0, "ms", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarHysteresis2, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarDelayMode2, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarOnDelayTime2, 0, "ms", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarOffDelayTime2, 0, "ms", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.MenuSensorConfiguration, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.LabelSensorSettings, "", "", PERSISTENT.Volatile);

                // The boolean argument is true only for OMT, but Validity is set to false right
                // after creation for every device type.
                AddObjectInt((int)VAR.VarMeasurementOffset, 0.0f, "mm", PERSISTENT.Nonvolatile,
                    oqtDevDesc.DeviceType == "OMT", null, true).Validity = false;

                // The two filter-averaging variables get opposite booleans: the first is true for
                // OMT and the OQT variant for all other types. The command at index 97 is bound to
                // whichever one matches the device.
                AddObjectInt((int)VAR.VarSignalFilterAveraging, 0, "", PERSISTENT.Nonvolatile,
                    oqtDevDesc.DeviceType == "OMT", null, true);

                AddObjectInt((int)VAR.VarSignalFilterAveragingOQT, 0, "", PERSISTENT.Nonvolatile,
                    oqtDevDesc.DeviceType != "OMT", null, true);

                AddObjectInt((int)VAR.LabelIOConfiguration, "", "", PERSISTENT.Volatile);

                // IsSwitch is true only when the output kind is Switch. The new-IQ flag, IQ type
                // and output function receive it, while the input function always receives false.
                IsSwitch = oqtDevDesc.OutputType == enumOutputKind.Switch;

                AddObjectInt((int)VAR.ValFlagNewIQType, 0, "", PERSISTENT.Volatile,
                    IsSwitch, null);

                // OnIQTypeChanged decides whether the output or the input function is valid.
                // UpdateHandling replays it once all variables exist.
                AddObjectInt((int)VAR.VarIQType, 0, "", PERSISTENT.Nonvolatile,
                    IsSwitch, OnIQTypeChanged, true);

                AddObjectInt((int)VAR.VarOutputFunction, 0, "", PERSISTENT.Nonvolatile,
                    IsSwitch, null, true);

                AddObjectInt((int)VAR.VarInputFunction, 0, "", PERSISTENT.Nonvolatile,
                    false, null, true);

                AddObjectInt((int)VAR.BitfieldPRTime, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.BitfieldPRDataComplemented, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.LabelProcessDataOutput, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarEmitterControl, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarEvaluationHoldControl, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.LabelDeviceParameterAccess, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarLocalParameterization, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.LabelOperationMonitor, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.LabelDeviceDiagnosis, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarOperationHours, "-/-", "h", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarTemperatureIndication, -1, "", PERSISTENT.Volatile, 
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarDeviceStatus, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarSensorEvents, 0, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, 0);

                AddObjectInt((int)VAR.VarPRSensorEvents, 0, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, 0);

                AddObjectInt((int)VAR.LabelEventHistory, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarEventListHistory, "", "", PERSISTENT.Volatile);

                // Right after this variable, the event callback is subscribed, and it writes the
                // serialized active list here. The subscription casts CommModule to
                // IoLinkDeviceComm, which throws for any other type and skips the rest of this
                // setup through the catch.
                AddObjectInt((int)VAR.VarEventListActive, "", "", PERSISTENT.Volatile, 
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "");

                ((IoLinkDeviceComm)CommModule).IoLinkEventListChanged += new EventHandler<EventArgsIoLinkEventData>(DtmBo_IoLinkEventListChanged);

                // Both process data variables are filled by the process data commands below. A GUI
                // write to the output one is sent to the device at once by WriteGUIValue, as bytes
                // parsed from its string.
                AddObjectInt((int)VAR.VarProcessDataInput, "", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "");

                AddObjectInt((int)VAR.VarProcessDataOutput, "", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.Parameter, false, false, "");

                AddObjectInt((int)VAR.LabelProcessData, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarTemperatureFlags, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarTemperatureCurrent, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.LabelMeasurement, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.LabelTemperature, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarOperationHoursLowWord, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarOperationHoursHighWord, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarTemperatureMin, 0, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, 0);

                AddObjectInt((int)VAR.VarTemperatureMax, 0, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, 0);

                AddObjectInt((int)VAR.LabelSwitchingState, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarSwitchPointFlags1, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarSwitchPointFlags2, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarDIEvents, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarPdBitfield, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarPdBitfield1, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarPdBitfield2, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.VarPdBitfieldAnalog, 0, "", PERSISTENT.Nonvolatile,
                    true, null, true);

                AddObjectInt((int)VAR.LabelProcessDataBits, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.LabelSwitchPointFlags, "", "", PERSISTENT.Volatile);

                // Writing this button opens a confirmation in WriteGUIValue. The reply to the
                // resulting device write is handled in OnTransactionResponse.
                AddObjectInt((int)VAR.ButtonRestoreFactorySettings, 0, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyConfig, false, false, -1);

                // Locator indication and device control mirror device reads into the client
                // through OnDirectVariableChanged. They are written immediately through the
                // command fields m_CmdLocatorIndication and m_CmdDeviceControl.
                AddObjectInt((int)VAR.VarLocatorIndication, 0, "", PERSISTENT.Volatile,
                    true, OnDirectVariableChanged, enumReadOnlyHandling.ReadOnlyConfig, false, false, 0);

                AddObjectInt((int)VAR.VarDeviceControl, 0, "", PERSISTENT.Volatile,
                    true, OnDirectVariableChanged, enumReadOnlyHandling.ReadOnlyConfig, false, false, 0);

                AddObjectInt((int)VAR.LabelDeviceCharacteristic, "", "", PERSISTENT.Volatile);

                AddObjectInt((int)VAR.VarSensingRangeMin, "-/-", "mm", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarSensingRangeMax, "-/-", "mm", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarEventEmitterOff, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarEventMearsurementInvalid, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarAnalogOutputCurrent, "-/-", "mA", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarBatteryAlert, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarBaseFW, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarApplicationFW, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                // The direct parameter page that IoLinkCmdIdParameter reads below.
                foreach (VAR idParameter in new VAR[] { VAR.VarIOLinkVendorId, VAR.VarIOLinkVendorIdHex, VAR.VarIOLinkDeviceId,
                    VAR.VarIOLinkDeviceIdHex, VAR.VarIOLinkProtocolVersion, VAR.VarIOLinkSIOSupport, VAR.VarIOLinkMinCylceTime,
                    VAR.VarIOLinkMasterCylceTime, VAR.VarIOLinkDataInput, VAR.VarIOLinkDataOutput })
                {
                    // All ten id parameter variables get the same read-only "-/-" placeholder
                    // setup.
                    AddObjectInt((int)idParameter, "-/-", "", PERSISTENT.Volatile,
                        true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");
                }

                AddObjectInt((int)VAR.LabelIdParameter, "", "", PERSISTENT.Volatile);
              
                AddObjectInt((int)VAR.VarNumericFormat, "-/-", "dec", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarNumericFormatHex, "-/-", "hex", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarHysteresis, "-/-", "dec", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarHysteresisHex, "-/-", "hex", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarSuppType, "-/-", "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarOnDelay, -1, "", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, -1);

                AddObjectInt((int)VAR.VarOperationTimeAllModule, "-/-", "ms", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarOperationTimeOneModule, "-/-", "ms", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarDqOutputALL, "-/-", "bit", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarDqOutput1, "-/-", "bit", PERSISTENT.Volatile,
                    true, null, enumReadOnlyHandling.ReadOnlyUI, false, false, "-/-");

                AddObjectInt((int)VAR.VarDtmVersion, "1.0.0.3", "", PERSISTENT.Volatile);

                // ToShortDateString formats with the current culture, so the displayed build date
                // text depends on the system locale.
                AddObjectInt((int)VAR.VarDtmBuildDate, DtmVersion.CDEV_DATE.ToShortDateString(), "", PERSISTENT.Volatile);

                // Runs only after every variable it touches has been registered. Placed earlier,
                // its GetObject calls would ask for ids that do not exist yet.
                UpdateHandling();

                IoLinkBaseCmd cmd1 = null;
                // One bulk command at index 237 fills nine variables and is also given the
                // descriptor's resolution factor. Every VAR id is narrowed to byte here and in the
                // other commands, so ids passed to commands must fit into 0 to 255, or the cast
                // drops their upper bits.
                cmd1 = new IoLinkCmdBulkData(this, 237, oqtDevDesc.ResolutionFactor,
                    (byte)VAR.VarDistance, (byte)VAR.VarDistanceText,
                    (byte)VAR.VarOperationHoursLowWord, (byte)VAR.VarOperationHoursHighWord,
                    (byte)VAR.VarTemperatureMin, (byte)VAR.VarTemperatureMax,
                    (byte)VAR.VarTemperatureFlags, (byte)VAR.VarTemperatureCurrent,
                    (byte)VAR.VarDIEvents);
                // The three AddCmd flags follow fixed patterns in this method. Cyclic bulk and
                // process data commands use false, false, false; identification and diagnostic
                // reads use false, false, true; downloadable parameters use true, true, true; and
                // the immediately written local control, locator and device control use true,
                // false, true.
                AddCmd(cmd1, false, false, false);
                // Each CyclicCmdReader gets the command and a number. It is 100 for bulk data and
                // both process data commands, 500 for sensor events, 1000 for temperature and
                // device status, and 60000 for operating hours.
                AddCyclicDataReader(new CyclicCmdReader(DTMModule, cmd1, 100));

                cmd1 = new IoLinkCmdProcessData(this, CWIoLinkCommunication.enumIOLinkDirection.Input,
                    (byte)VAR.VarProcessDataInput);
                AddCmd(cmd1, false, false, false);
                AddCyclicDataReader(new CyclicCmdReader(DTMModule, cmd1, 100));

                cmd1 = new IoLinkCmdProcessData(this, CWIoLinkCommunication.enumIOLinkDirection.Output,
                    (byte)VAR.VarProcessDataOutput);
                AddCmd(cmd1, false, false, false);
                AddCyclicDataReader(new CyclicCmdReader(DTMModule, cmd1, 100));
                
                // Identification strings are read from indexes 16, 18, 19, 20 and 21 into their
                // variables. The product name at 18 also triggers OnDeviceTypeConnectedChanged
                // through the callback registered on its variable.
                AddCmd(new IoLinkCmdString(this, 18, (byte)VAR.VarDeviceProductName), false, false, true);
                AddCmd(new IoLinkCmdString(this, 16, (byte)VAR.VarDeviceManufacturer), false, false, true);
                AddCmd(new IoLinkCmdString(this, 20, (byte)VAR.VarDeviceFamily), false, false, true);
                AddCmd(new IoLinkCmdString(this, 19, (byte)VAR.VarDevicePartNumber), false, false, true);
                AddCmd(new IoLinkCmdString(this, 21, (byte)VAR.VarDeviceSerial), false, false, true);

                // Analog-only commands. They reference the analog setpoints, VarAnalogMode and
                // VarSubstitutedValues, which exist only under the same condition above.
                if (oqtDevDesc.OutputType == enumOutputKind.Analog)
                {
                    AddCmd(new IoLinkCmdSwitchingSignalParameter(this, 72, oqtDevDesc.ResolutionFactor, (byte)VAR.VarSetPointAnalog1, (byte)VAR.VarSetPointAnalog2), true, true, true);
                    AddCmd(new IoLinkCmdAnalogSignalConfiguration(this,73,(byte)VAR.VarAnalogMode, (byte)VAR.VarSubstitutedValues), true, true, true);
                }

                // Each switching channel has a setpoint command (60 and 62) and a configuration
                // command for polarity, mode and hysteresis (61 and 63). It also has an offset
                // command (66 and 67) and an extended configuration for the delays (64 and 65).
                // The setpoint and offset commands also receive the resolution factor.
                AddCmd(new IoLinkCmdSwitchingSignalParameter(this, 60, oqtDevDesc.ResolutionFactor, (byte)VAR.VarSetPoint11, (byte)VAR.VarSetPoint21), true, true, true);
                AddCmd(new IoLinkCmdSwitchingSignalParameter(this, 62, oqtDevDesc.ResolutionFactor, (byte)VAR.VarSetPoint12, (byte)VAR.VarSetPoint22), true, true, true);
                AddCmd(new IoLinkCmdSwitchingSignalConfiguration(this, 61, (byte)VAR.VarPolarity1, (byte)VAR.VarSwitchMode1, (byte)VAR.VarHysteresis1), true, true, true);
                AddCmd(new IoLinkCmdSwitchingSignalConfiguration(this, 63, (byte)VAR.VarPolarity2, (byte)VAR.VarSwitchMode2, (byte)VAR.VarHysteresis2), true, true, true);
                AddCmd(new IoLinkCmdSwitchOffset(this, 66,oqtDevDesc.ResolutionFactor,(byte)VAR.VarSetPointOffset1), true,true,true);
                AddCmd(new IoLinkCmdSwitchOffset(this, 67,oqtDevDesc.ResolutionFactor,(byte)VAR.VarSetPointOffset2), true,true,true);
                // Argument order here is off-delay time, on-delay time, then delay mode, which
                // differs from the order in which these variables were registered.
                AddCmd(new IoLinkCmdSwitchingSignalConfigurationExtended(this, 64,(byte)VAR.VarOffDelayTime1,(byte)VAR.VarOnDelayTime1,(byte)VAR.VarDelayMode1),true,true,true);
                AddCmd(new IoLinkCmdSwitchingSignalConfigurationExtended(this, 65,(byte)VAR.VarOffDelayTime2,(byte)VAR.VarOnDelayTime2,(byte)VAR.VarDelayMode2),true,true,true);

                // Index 97 is bound to VarSignalFilterAveraging on OMT and to
                // VarSignalFilterAveragingOQT otherwise, matching the variable that got true for
                // this device type.
                if(oqtDevDesc.DeviceType == "OMT")       
                { 
                AddCmd(new IoLinkCmdByte(this, 97, (byte)VAR.VarSignalFilterAveraging), true, true, true);
                }
                else
                {
                    AddCmd(new IoLinkCmdByte(this, 97, (byte)VAR.VarSignalFilterAveragingOQT), true, true, true);
                }

                // Bit-enumerated commands map their positional arguments to variables, with -1
                // marking a position that feeds no variable. Here the first two positions of index
                // 0x68 go to the two bitfield variables.
                AddCmd(new IoLinkCmdBitEnumerated1Byte(this, 0x68, (byte)VAR.BitfieldPRTime, (byte)VAR.BitfieldPRDataComplemented, -1, -1, -1, -1, -1, -1, false), true, true, true);

                // Index 0x71 carries the analog output type on analog devices and the IQ type on
                // all others. Output and input function at 0x75 and 0x76 are registered only for
                // non-analog devices.
                if (oqtDevDesc.OutputType == enumOutputKind.Analog)
                {
                    AddCmd(new IoLinkCmdByte(this, 0x71, (byte)VAR.VarAnalogOutputType), true, true, true);
                }
                else
                {
                    AddCmd(new IoLinkCmdByte(this, 0x71, (byte)VAR.VarIQType), true, true, true);
                    AddCmd(new IoLinkCmdByte(this, 0x75, (byte)VAR.VarOutputFunction), true, true, true);
                    AddCmd(new IoLinkCmdByte(this, 0x76, (byte)VAR.VarInputFunction), true, true, true);
                }
                // Local control, locator and device control use the pattern true, false, true.
                // WriteGUIValue sends their writes as soon as the GUI changes them.
                AddCmd(new IoLinkCmdByte(this, 0x007E, (byte)VAR.VarLocalControl), true, false, true);
                
                // The command object is kept so that WriteGUIValue builds its write transaction
                // from the same object that holds the variable binding.
                m_CmdLocatorIndication = new IoLinkCmdByte(this, 0x007F, (byte)VAR.VarLocatorIndication);
                AddCmd(m_CmdLocatorIndication, true,false, true);

                m_CmdDeviceControl = new IoLinkCmdByte(this, 0x007D, (byte)VAR.VarDeviceControl);
                AddCmd(m_CmdDeviceControl, true,false, true);

                // Only the third position of index 0x0C and the second and ninth positions of 0x78
                // feed variables. Every other position is -1.
                AddCmd(new IoLinkCmdBitEnumerated2Byte(this, 0x000C, -1, -1, (byte)VAR.VarLocalParameterization, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, false), true, true, true);
                AddCmd(new IoLinkCmdBitEnumerated2Byte(this, 0x0078, -1, (byte)VAR.VarEmitterControl, -1, -1, -1, -1, -1, -1, (byte)VAR.VarEvaluationHoldControl, -1, -1, -1, -1, -1, -1, -1, false), true, true, true);
           
                AddCmd(new IoLinkCmdString(this, 0x0019, (byte)VAR.VarFunctionTag), true, true, true);
                AddCmd(new IoLinkCmdString(this, 0x001A, (byte)VAR.VarLocationTag), true, true, true);
                AddCmd(new IoLinkCmdString(this, 0x0018, (byte)VAR.VarApplicationTag), true, true, true);

                // Operating hours are read from 0xE0 and get 60000, the largest number given to
                // any cyclic reader here.
                cmd1 = new IoLinkCmdLong(this, 0x00E0, (byte)VAR.VarOperationHours);
                AddCmd(cmd1, false, false, true);
                AddCyclicDataReader(new CyclicCmdReader(DTMModule, cmd1, 60000));

                cmd1 = new IoLinkCmdByte(this, 0x00E1, (byte)VAR.VarTemperatureIndication);
                AddCmd(cmd1, false, false, true);
                AddCyclicDataReader(new CyclicCmdReader(DTMModule, cmd1, 1000));

                cmd1 = new IoLinkCmdByte(this, 0x0024, (byte)VAR.VarDeviceStatus);
                AddCmd(cmd1, false, false, true);
                AddCyclicDataReader(new CyclicCmdReader(DTMModule, cmd1, 1000));

                // Device characteristics at 0xE8 fill the sensing range limits and the analog
                // output current, using the resolution factor. No cyclic reader is attached to
                // this command.
                AddCmd(new IoLinkCmdDeviceCharacteristics(this, 0xE8, oqtDevDesc.ResolutionFactor, (byte)VAR.VarSensingRangeMax, (byte)VAR.VarSensingRangeMin, (byte)VAR.VarAnalogOutputCurrent), false, false, true);

                // Sensor events at 0xEE fill two variables and are polled with the number 500.
                cmd1 = new IoLinkCmdBitEnumerated1Byte(this, 0x00EE, (byte)VAR.VarSensorEvents, (byte)VAR.VarPRSensorEvents, -1, -1, -1, -1, -1, -1, false);
                AddCmd(cmd1, false, false, true);
                AddCyclicDataReader(new CyclicCmdReader(DTMModule, cmd1, 500));

                // The event flags at 0xEF use the first three positions; like the firmware strings
                // and id parameters that follow, this command gets no cyclic reader.
                AddCmd(new IoLinkCmdBitEnumerated2Byte(this, 0x00EF, (byte)VAR.VarEventMearsurementInvalid, (byte)VAR.VarEventEmitterOff, (byte)VAR.VarBatteryAlert, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, false), false, false, true);
                AddCmd(new IoLinkCmdString(this, 8, 0x16, (byte)VAR.VarBaseFW), false, false, true);
                AddCmd(new IoLinkCmdString(this, 8, 0x17, (byte)VAR.VarApplicationFW), false, false, true);
                AddCmd(new IoLinkCmdIdParameter(this, 0x00, 0x00B9, 0x00BA, 0x00BB, 0x00BC, 0x00BD, 0x00BF, 0x00C0, 0x00C2, 0x00C3, 0x00BE), false, false, true);
                   
                // The print tree is a PrintRootMenu with PrintMenu groups beneath and
                // PrintVariable leaves that name variables by their VAR member name. Renaming a
                // VAR member therefore changes which variable a print entry finds.
                PrintRootMenu menu1 = new PrintRootMenu(Tracer, VAR.MenuParameter.ToString());
                PrintMenu subMenu1 = null;
                PrintMenu subSubMenu1 = null;
                AddPrintMenu(menu1);

                  // Sensor information
                  subMenu1 = new PrintMenu(Tracer, VAR.MenuSensorInformation.ToString());
                  // The sensor-information menu is the root's only child, and every group built
                  // below is attached to it.
                  menu1.AddSubNode(subMenu1);

                    // device identification
                    subSubMenu1 = new PrintMenu(Tracer, VAR.LabelDeviceIdentification.ToString());
                    // These entries pass DATASET.DEVICE and a third name, while the user-specific
                    // entries further down pass only the variable name.
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceManufacturer.ToString(), CWBaseDefinitions.DATASET.DEVICE, ""));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceProductName.ToString(), CWBaseDefinitions.DATASET.DEVICE, VAR.VarDeviceName.ToString()));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceFamily.ToString(), CWBaseDefinitions.DATASET.DEVICE, ""));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDevicePartNumber.ToString(), CWBaseDefinitions.DATASET.DEVICE, ""));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceSerial.ToString(), CWBaseDefinitions.DATASET.DEVICE, ""));
                    subMenu1.AddSubNode(subSubMenu1);

                    // user specific information
                    subSubMenu1 = new PrintMenu(Tracer, VAR.LabelUserSpecificInfo.ToString());
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarApplicationTag.ToString()));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarFunctionTag.ToString()));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarLocationTag.ToString()));
                    subMenu1.AddSubNode(subSubMenu1);

                    // operation parameter
                    subSubMenu1 = new PrintMenu(Tracer, VAR.LabelOperationParameter.ToString());
                    // This group is attached with no entries of its own. Despite the deeper
                    // indentation, the switching, advanced, analog, sensor, I/O, process data,
                    // event and access groups that follow are all added to subMenu1 as its
                    // siblings.
                    subMenu1.AddSubNode(subSubMenu1);

                        // switch signal 1
                        subSubMenu1 = new PrintMenu(Tracer, VAR.MenuParameterSwitchingSignal1.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPoint11.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPoint21.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSwitchMode1.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        subSubMenu1 = new PrintMenu(Tracer, VAR.LabelSwitchingConfiguration1.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarPolarity1.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPointOffset1.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // switch signal 2
                        subSubMenu1 = new PrintMenu(Tracer, VAR.MenuParameterSwitchingSignal2.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPoint12.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPoint22.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSwitchMode2.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        subSubMenu1 = new PrintMenu(Tracer, VAR.LabelSwitchingConfiguration2.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarPolarity2.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPointOffset2.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // advanced configuration
                        subSubMenu1 = new PrintMenu(Tracer, VAR.MenuParameterAdvancedConfiguration.ToString());
                        subMenu1.AddSubNode(subSubMenu1);

                        // switch signal 1
                        subSubMenu1 = new PrintMenu(Tracer, VAR.LabelSwitchingSignal1.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarHysteresis1.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDelayMode1.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarOnDelayTime1.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarOffDelayTime1.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // switch signal 2
                        subSubMenu1 = new PrintMenu(Tracer, VAR.LabelSwitchingSignal2.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarHysteresis2.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDelayMode2.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarOnDelayTime2.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarOffDelayTime2.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // analog output
                        if (oqtDevDesc.OutputType == enumOutputKind.Analog)
                        {
                            subSubMenu1 = new PrintMenu(Tracer, VAR.MenuParameterAnalogOutput.ToString());
                            subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPointAnalog1.ToString()));
                            subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSetPointAnalog2.ToString()));
                            subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarAnalogMode.ToString()));
                            subMenu1.AddSubNode(subSubMenu1);

                            subSubMenu1 = new PrintMenu(Tracer, VAR.LabelAnalogOutputConfiguration.ToString());
                            subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarAnalogOutputType.ToString()));
                            subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSubstitutedValues.ToString()));
                            subMenu1.AddSubNode(subSubMenu1);
                        }

                        // sensor configuration
                        subSubMenu1 = new PrintMenu(Tracer, VAR.MenuSensorConfiguration.ToString());
                        // Both filter-averaging variables and the measurement offset are listed
                        // for every device type, including the one not used by that type.
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSignalFilterAveraging.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarSignalFilterAveragingOQT.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarMeasurementOffset.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // i/o configuration
                        subSubMenu1 = new PrintMenu(Tracer, VAR.LabelIOConfiguration.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarIQType.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarOutputFunction.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarInputFunction.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // process data output
                        subSubMenu1 = new PrintMenu(Tracer, VAR.LabelProcessDataOutput.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarEmitterControl.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarEvaluationHoldControl.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // sensor event
                        subSubMenu1 = new PrintMenu(Tracer, VAR.MenuSensorEvent.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarEventMearsurementInvalid.ToString()));
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarEventEmitterOff.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                        // device parameter access
                        subSubMenu1 = new PrintMenu(Tracer, VAR.LabelDeviceParameterAccess.ToString());
                        subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarLocalParameterization.ToString()));
                        subMenu1.AddSubNode(subSubMenu1);

                    // operation monitor
                    subSubMenu1 = new PrintMenu(Tracer, VAR.LabelOperationMonitor.ToString());
                    // The operation monitor group lists the manufacturer as well as operating
                    // hours and temperature, each from the DEVICE dataset.
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceManufacturer.ToString(), CWBaseDefinitions.DATASET.DEVICE, ""));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarOperationHours.ToString(), CWBaseDefinitions.DATASET.DEVICE, VAR.VarDeviceName.ToString()));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarTemperatureIndication.ToString(), CWBaseDefinitions.DATASET.DEVICE, ""));
                    subMenu1.AddSubNode(subSubMenu1);

                    // diagnosis
                    subSubMenu1 = new PrintMenu(Tracer, VAR.LabelDeviceDiagnosis.ToString());
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceStatus.ToString(), CWBaseDefinitions.DATASET.DEVICE, ""));
                    subSubMenu1.AddSubNode(new PrintVariable(Tracer, VAR.LabelDeviceState.ToString(), CWBaseDefinitions.DATASET.DEVICE, VAR.VarDeviceName.ToString()));
                    subMenu1.AddSubNode(subSubMenu1);

                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(CWGenericBase.TRACE_MODULE.TRACE_MODULE_DTM, ex);
            }

        }
       
        /// <summary>
        /// Gets and returns the string name of the var which will be filled in the client part
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        protected override string GetVariableName(int var)
		{
            // Casts the id to VAR and returns its member name, the same form used by the print
            // entries and parsed back by CmdDownloadSingleValue. Example: the id of VarDistance
            // yields "VarDistance". An id with no VAR member comes back as its number in text.
            return ((VAR)var).ToString();
		}


        /// <summary>
        /// The method handles a write of UI components.
        /// 
        /// The element in the GUI can be triggered by the changing the value. 
        /// Buttons, however, do not change their values.
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public override bool WriteGUIValue(CWBaseDefinitions.DATASET enDataSet, int ObjectId, object Value)
		{
            bool handled = false;

            // The base class is asked first, and only writes it reports as handled start the
            // actions below. Its result is returned unchanged, so no case here alters what the
            // caller is told.
            handled = base.WriteGUIValue(enDataSet, ObjectId, Value);
 
			if (handled)
			{
                switch (ObjectId)
                {
                    case (int)VAR.ButtonUpload:
                        {
                            // Upload and download are handed over as a whole to the communication
                            // module.
                            CommModule.PerformUpload();
                            break;
                        }
                    case (int)VAR.ButtonDownload:
                        {
                            CommModule.PerformDownload();
                            break;
                        }
                    case (int)VAR.ButtonSaveData:
                        {
                            // Save and load each create a fresh ExportImportDeviceData and pass
                            // empty strings for its file arguments.
                            ExportImportDeviceData ExpData = new ExportImportDeviceData(Tracer, this);
                            ExpData.ExportToFile("");
                            break;
                        }
                    case (int)VAR.ButtonLoadData:
                        {
                            ExportImportDeviceData ImpData = new ExportImportDeviceData(Tracer, this);
                            ImpData.ImportFromFile("","","");
                            break;
                        }

                    case (int)VAR.CmdDownloadSingleValue:
                        {
                            // The value must be a VAR member name; anything else maps to
                            // VAR.Invalid and is dropped. Example: "VarSetPoint11" downloads only
                            // that client value, while "Foo" sends nothing.
                            VAR _tmpvar = ToolFunctions.ParseEnum<VAR>(Value.ToString(), VAR.Invalid);
                            if (_tmpvar == VAR.Invalid)
                            {
                                break;
                            }
                            DownloadValue((int)_tmpvar, CWBaseDefinitions.DATASET.CLIENT);
                            break;
                        }

                    case (int)VAR.ButtonTeachSetPoint11:
                        {
                            // Teaching copies the current distance from the DEVICE dataset into
                            // the CLIENT setpoint and downloads only that value. ValidateValue may
                            // adjust myobj through ref and returns false to reject it, and then
                            // nothing is written or sent. Example: an accepted reading of 150.0
                            // becomes VarSetPoint11 and is downloaded alone.
                            object myobj = GetObject(CWBaseDefinitions.DATASET.DEVICE, (int)VAR.VarDistance).Value;
                            bool invalid = false;
                            if (!Validator.ValidateValue((int)VAR.VarSetPoint11, ref myobj, ref invalid, true, null))
                            {
                                break;
                            }

                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Value = myobj;
                            DownloadValue((int)VAR.VarSetPoint11, CWBaseDefinitions.DATASET.CLIENT);

                            break;
                        }
                    case (int)VAR.ButtonTeachSetPoint21:
                        {
                            // Same teach sequence as above, targeting the second setpoint of
                            // channel 1 and validated against that variable's own rules.
                            object myobj = GetObject(CWBaseDefinitions.DATASET.DEVICE, (int)VAR.VarDistance).Value;
                            bool invalid = false;
                            if (!Validator.ValidateValue((int)VAR.VarSetPoint21, ref myobj, ref invalid, true, null))
                            {
                                break;
                            }

                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Value = myobj;
                            DownloadValue((int)VAR.VarSetPoint21, CWBaseDefinitions.DATASET.CLIENT);

                            break;
                        }
                    case (int)VAR.ButtonTeachSetPoint12:
                        {
                            // Same teach sequence for the first setpoint of channel 2.
                            object myobj = GetObject(CWBaseDefinitions.DATASET.DEVICE, (int)VAR.VarDistance).Value;
                            bool invalid = false;
                            if (!Validator.ValidateValue((int)VAR.VarSetPoint12, ref myobj, ref invalid, true, null))
                            {
                                break;
                            }

                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Value = myobj;
                            DownloadValue((int)VAR.VarSetPoint12, CWBaseDefinitions.DATASET.CLIENT);

                            break;
                        }
                    case (int)VAR.ButtonTeachSetPoint22:
                        {
                            // Same teach sequence for the second setpoint of channel 2.
                            object myobj = GetObject(CWBaseDefinitions.DATASET.DEVICE, (int)VAR.VarDistance).Value;
                            bool invalid = false;
                            if (!Validator.ValidateValue((int)VAR.VarSetPoint22, ref myobj, ref invalid, true, null))
                            {
                                break;
                            }

                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Value = myobj;
                            DownloadValue((int)VAR.VarSetPoint22, CWBaseDefinitions.DATASET.CLIENT);

                            break;
                        }

                    case (int)VAR.ButtonTeachSetPointAnalog1:
                        {
                            // Same teach sequence for the analog setpoints. These button variables
                            // are registered only on analog devices.
                            object myobj = GetObject(CWBaseDefinitions.DATASET.DEVICE, (int)VAR.VarDistance).Value;
                            bool invalid = false;
                            if (!Validator.ValidateValue((int)VAR.VarSetPointAnalog1, ref myobj, ref invalid, true, null))
                            {
                                break;
                            }

                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog1).Value = myobj;
                            DownloadValue((int)VAR.VarSetPointAnalog1, CWBaseDefinitions.DATASET.CLIENT);

                            break;
                        }
                    case (int)VAR.ButtonTeachSetPointAnalog2:
                        {
                            object myobj = GetObject(CWBaseDefinitions.DATASET.DEVICE, (int)VAR.VarDistance).Value;
                            bool invalid = false;
                            if (!Validator.ValidateValue((int)VAR.VarSetPointAnalog2, ref myobj, ref invalid, true, null))
                            {
                                break;
                            }

                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog2).Value = myobj;
                            DownloadValue((int)VAR.VarSetPointAnalog2, CWBaseDefinitions.DATASET.CLIENT);

                            break;
                        }

                    case (int)VAR.ButtonRestoreFactorySettings:
                        // The write is sent only when the user picks Yes, and No is the default
                        // button. It goes to index 2 with the single byte 130, and
                        // OnTransactionResponse recognizes its reply by exactly that index and
                        // first byte.
                        if(DTMModule.Dialog.FdtMessageBox(GetLangStringMsg("MsgRestoreFactorySettings", ""), MSGBOXTYPE.MSGBOX_QUESTION, MSGBOXBTNGROUP.MSGBOXBTN_YESNO, MSGBOXBTN.MSGBOXBTN_NO) == MSGBOXBTN.MSGBOXBTN_YES)
                        {
                            ((DtmComm)CommModule).TransactionRequest(IOLinkWriteTransactionInfo.MakeWriteTransaction(
                                CommModule.CommunicationReference, 2, 
                                0, new byte[] { 130 }), this);
                        }
                        break;
                    // The GUI string is converted to bytes by
                    // ToolFunctions.ConvertStringToByteArray and written as output process data
                    // right away, instead of going through DownloadValue.
                    case (int)VAR.VarProcessDataOutput:
                        {
                            ((DtmComm)CommModule).TransactionRequest(IOLinkWriteOutputProcessDataInfo.MakeWriteTransaction(
                                CommModule.CommunicationReference, true, ToolFunctions.ConvertStringToByteArray(Value.ToString())), this);
                            break;
                        }
                    // Built from the stored command object. OnTransactionResponse gives this reply
                    // no special treatment, because only the factory reset write is matched there.
                    case (int)VAR.VarLocatorIndication:
                        {
                            ((DtmComm)CommModule).TransactionRequest(m_CmdLocatorIndication.GetWriteTransaction(
                                CommModule.CommunicationReference), this);
                            break;
                        }
                    case (int)VAR.VarDeviceControl:
                        {
                            ((DtmComm)CommModule).TransactionRequest(m_CmdDeviceControl.GetWriteTransaction(
                                CommModule.CommunicationReference), this);
                            break;
                        }
                    // Local control has no field of its own, so its command is fetched by VAR id
                    // with GetCmd. This depends on the AddCmd registration for VarLocalControl in
                    // OnInitializeDataset.
                    case (int)VAR.VarLocalControl:
                        {
                            ((DtmComm)CommModule).TransactionRequest(
                                GetCmd((int)VAR.VarLocalControl).GetWriteTransaction(CommModule.CommunicationReference), this);
                            break;
                        }
                    case (int)VAR.ValFlagNewDevice:
                        {
                            // The text key is handed to ResetAllValuesToDefault along with the
                            // request.
                            ResetAllValuesToDefault("MsgResetDtmToDefaults");
                            break;
                        }
                    case (int)VAR.ButtonEventClear:
                        {
                            // The history is emptied under the lock, and its client variable is
                            // cleared afterwards.
                            lock (m_LockObject)
                            {
                                m_EventHistoryList.Clear();
                            }
                            // VarEventListHistory is cleared together with the history so the log view does
                            // not show removed entries.
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarEventListHistory).Value = "";
                            break;
                        }
                }
			}
			return handled;
		}
        /// <summary>
        /// Watches for the reply to the factory reset write, index 2 with first data byte 130, and
        /// passes every response, that one included, on to the base class. Success means no
        /// communication error and IO-Link error code 0, and it triggers a full upload. Any other
        /// outcome is reported as an error message.
        /// </summary>
        public override void OnTransactionResponse(CWGenericBase.BaseTransactionInfo TInfo)
        {
            bool handled = false;

            if (TInfo is IOLinkWriteTransactionInfo)
            {
                IOLinkWriteTransactionInfo writetransaction = TInfo as IOLinkWriteTransactionInfo;
                // WriteIndex is checked first, so DataRequest is indexed only for writes to index
                // 2.
                if (writetransaction.WriteIndex == 2
                    && writetransaction.DataRequest[0] == 130)
                {
                    if (writetransaction.CommError == CWGenericBase.ERROR_CODE.ECNONE && writetransaction.IoLinkErrorCode == 0)
                    {
                        ((DtmComm)CommModule).PerformUpload();
                    }
                    else
                    {
                        // Failure
                        string error = "";
                        // Without a communication error, the failure lies in the IO-Link reply, so
                        // its error and additional code are reported; otherwise the communication
                        // error name is reported. Example: codes 5 and 17 give "ErrorCode: 5
                        // AdditionalCode: 17".
                        if (writetransaction.CommError == CWGenericBase.ERROR_CODE.ECNONE)
                        {
                            error = "ErrorCode: " + writetransaction.IoLinkErrorCode.ToString() + " " +
                                "AdditionalCode: " + writetransaction.IoLinkAdditionalCode.ToString();
                        }
                        else
                        {
                            error = writetransaction.CommError.ToString();
                        }
                        DTMModule.Events.OnErrorMessage(GetLangStringMsg("MsgRestoreFactorySettingsFail", error));
                    }
                }
            }

            // handled is never set to true here, so the base class always sees every response,
            // including the factory-reset one handled above.
            if (!handled)
            {
                base.OnTransactionResponse(TInfo);
            }
        }

        /// <summary>
        /// This event handler is called if the DTM is closed and opened again at a later time point.
        /// The include here updating all variables, images or other resources etc., since data might 
        /// have changed due to the sensor connection in the meanwhile.
        /// 
        /// </summary>
        /// <param name="dict"></param>
        public override void LoadPersistentData(System.Collections.Hashtable dict)
        {
            // The base load replaces the stored values first. UpdateHandling then re-derives the
            // editable and validity states from those values, which would not happen if it ran
            // before the load.
            base.LoadPersistentData(dict);         
            UpdateHandling();
        }

        /// <summary>
        /// This method is called after the communication is set.
        /// </summary>
        protected override void OnCommunicationSet()
        {
            // Logged with null event data, so only the entry type marks it, and the entry is added
            // before the base class reacts.
            AddEventHistoryListItem(enumDtmEventListItemType.CommunicationSet, null);
            base.OnCommunicationSet();
        }

        /// <summary>
        /// This method is called after the communication is released.
        /// </summary>
        protected override void OnCommunicationReleased()
        {
            // Logged before the active events are dropped. A new empty dictionary replaces the old
            // one under the lock, so active events do not carry over to the next communication.
            AddEventHistoryListItem(enumDtmEventListItemType.CommunicationReleased, null);
            lock (m_LockObject)
            {
                m_EventActiveList = new Dictionary<String, IoLinkEventData>();
            }
            base.OnCommunicationReleased();
        }

        /// <summary>
        /// Override the implementation that is called when the BO has been initialized
        /// </summary>
        protected override void OnInitialized()
        {
            // The state handler is attached after base initialization. OnStateChange then
            // registers the event log callback once the DTM reaches TERMINATED.
            base.OnInitialized();
            DTMModule.Delegates.DelegateStateChanged += new DelegateStateChanged(OnStateChange);
        }

        /// <summary>
        /// This is a callback method called by the communication whenever 
        /// an io-link event has been fetched during communication.
        /// The individual events are added into the history list and the detected events
        /// are updated within a socalled active list.       
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DtmBo_IoLinkEventListChanged(object sender, EventArgsIoLinkEventData e)
        {
            StringBuilder _sb = new StringBuilder();
            // History entries are added outside the lock because AddEventHistoryListItem takes
            // m_LockObject itself. Each call also overwrites VarEventListHistory with just that single
            // entry.
            foreach (IoLinkEventData _event in e.EventList)
            {
                AddEventHistoryListItem(enumDtmEventListItemType.IoLinkEvent, _event);
            }
            // update the active list
            lock (m_LockObject)
            {
                // Each event first removes any entry with its Hashkey and is re-added only when
                // its mode is Appear. A repeated Appear therefore replaces the old entry instead
                // of throwing on a duplicate key, and any other mode clears it. Example: X
                // appears, Y appears, then X arrives with another mode, and only Y remains.
                foreach (IoLinkEventData _event in e.EventList)
                {
                    if (m_EventActiveList.ContainsKey(_event.Hashkey))
                    {
                        m_EventActiveList.Remove(_event.Hashkey);
                    }
                    if (_event.Mode == enumIoLinkMode.Appear)
                    {
                        m_EventActiveList.Add(_event.Hashkey, _event);
                    }
                }
                // build update serialized string
                foreach (KeyValuePair<String, IoLinkEventData> _event in m_EventActiveList)
                {
                    // Each remaining active event is serialized and followed by a newline. With no
                    // active events, the client variable becomes an empty string.
                    _sb.Append(_event.Value.Serialize() + "\n");
                }
            }
            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarEventListActive).Value = _sb.ToString();
        }

        /// <summary>
        /// Callback method called when the IQ type has been changed.
        /// 
        /// Depending on the IQ type either the output function or the
        /// input function becomes valid.
        /// </summary>
        /// <param name="Changed"></param>
        private void OnIQTypeChanged(CWGenericDataType Changed)
        {
            try
            {
                Tracer.TraceIn();
                // Only client-side changes on switch devices are acted on. IQ type 0 makes the
                // output function valid and the input function invalid, and any other value, such
                // as 1, does the reverse.
                if (Changed.DataSet == CWBaseDefinitions.DATASET.CLIENT)
                {
                    if (m_OutputType == enumOutputKind.Switch)
                    {
                        if (Changed.Int == 0)
                        {
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarOutputFunction).Validity = true;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarInputFunction).Validity = false;
                        }
                        else
                        {
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarOutputFunction).Validity = false;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarInputFunction).Validity = true;
                        }
                    }
                }

                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(CWGenericBase.TRACE_MODULE.TRACE_MODULE_DTM, ex);
            }
        }
        /// <summary>
        /// Used to copy a direct parameter read from the device to the UI (no extra updates are performed)
        /// </summary>
        /// <param name="Changed"></param>
        private void OnDirectVariableChanged(CWGenericDataType Changed)
        {
            // Device reads are mirrored into the client variable with the same ID. Client-side
            // changes pass through untouched here, because WriteGUIValue sends those to the
            // device.
            if (Changed.DataSet == CWBaseDefinitions.DATASET.DEVICE)
            {
                GetObject(CWBaseDefinitions.DATASET.CLIENT, Changed.ID).Value = Changed.Value;
            }
        }

        /// <summary>
        /// The callback method is called when the switching mode of one of the two
        /// switching points has been changed.
        /// 
        /// This leads to a handling change of the setpoint input of the same switch point.
        /// </summary>
        /// <param name="Changed"></param>
        private void OnSwitchModeChanged(CWGenericDataType Changed)
        {
            try
            {
                Tracer.TraceIn();
                // Any name other than VarSwitchMode1 is treated as channel 2, so only the two
                // switch mode variables should use this handler. In both channels, 0 locks the
                // offset and both setpoints, 1 opens only the first setpoint, 2 and 3 open both
                // setpoints, and 128 to 130 open the offset and the first setpoint.
                if (Changed.DataSet == CWBaseDefinitions.DATASET.CLIENT)
                {
                    if (Changed.Name == VAR.VarSwitchMode1.ToString())
                    {
                        switch (Changed.Int)
                        {
                            // Example: mode 2 on channel 1 makes VarSetPoint11 and VarSetPoint21
                            // editable and leaves VarSetPointOffset1 read-only.
                            case 0:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset1).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 1:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset1).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 2:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset1).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Handling = CWBaseDefinitions.HANDLING.Normal;
                                break;
                            case 3:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset1).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Handling = CWBaseDefinitions.HANDLING.Normal;
                                break;
                            case 128:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset1).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 129:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset1).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 130:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset1).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint11).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint21).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                        }
                    }
                    else
                    {
                        // Channel 2 uses the same table on VarSetPointOffset2, VarSetPoint12 and
                        // VarSetPoint22. A value outside the seven cases leaves all three
                        // unchanged.
                        switch (Changed.Int)
                        {
                            case 0:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset2).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 1:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset2).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 2:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset2).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling = CWBaseDefinitions.HANDLING.Normal;
                                break;
                            case 3:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset2).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling = CWBaseDefinitions.HANDLING.Normal;
                                break;
                            case 128:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset2).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 129:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset2).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                            case 130:
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointOffset2).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint12).Handling = CWBaseDefinitions.HANDLING.Normal;
                                GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPoint22).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                                break;
                        }
                    }
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(CWGenericBase.TRACE_MODULE.TRACE_MODULE_DTM, ex);
            }
        }

        /// <summary>
        /// The callback method is called when the analog mode has been changed.
        /// 
        /// This leads to a handling change of the analog setpoint inputs.
        /// </summary>
        /// <param name="Changed"></param>
        private void OnAnalogModeChanged(CWGenericDataType Changed)
        {
            try
            {
                Tracer.TraceIn();
                if (Changed.DataSet == CWBaseDefinitions.DATASET.CLIENT)
                {
                    // Mode 0 locks the substitute value and both analog setpoints, and mode 1
                    // opens the substitute value and the first setpoint. Every other value, for
                    // example 2, opens all three, so unlike the switch handler no value leaves the
                    // states unchanged.
                    switch (Changed.Int)
                    {
                        case 0:
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSubstitutedValues).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog1).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog2).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                            break;
                        case 1:
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSubstitutedValues).Handling = CWBaseDefinitions.HANDLING.Normal;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog1).Handling = CWBaseDefinitions.HANDLING.Normal;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog2).Handling = CWBaseDefinitions.HANDLING.ReadOnly;
                            break;
                        default:
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSubstitutedValues).Handling = CWBaseDefinitions.HANDLING.Normal;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog1).Handling = CWBaseDefinitions.HANDLING.Normal;
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarSetPointAnalog2).Handling = CWBaseDefinitions.HANDLING.Normal;
                            break;
                    }
                }

                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(CWGenericBase.TRACE_MODULE.TRACE_MODULE_DTM, ex);
            }
        }


        /// <summary>
        /// This callback method is called when a state change in the communication
        /// or DTM takes place.  
        /// </summary>
        /// <param name="oldState"></param>
        /// <param name="newState"></param>
        private void OnStateChange(FDT_STATE oldState, FDT_STATE newState)
        {
            // Only TERMINATED is acted on, by registering OnActiveXChange with the ActiveX
            // delegates. All other states are ignored.
            switch (newState)
            {
                case CWBaseDefinitions.FDT_STATE.TERMINATED:
                    DTMModule.ActiveX.AddDelegate(OnActiveXChange);
                    break;
            }
        }

        /// <summary>
        /// This callback method writes the event history (newest first)
        /// into the event variable when the event log instance is closed.
        /// </summary>
        /// <param name="bOpened"></param>
        /// <param name="functionId"></param>
        /// <param name="instanceId"></param>
        /// <param name="nInstances"></param>
        private void OnActiveXChange(bool bOpened, int functionId, string instanceId, int nInstances)
        {
            StringBuilder _sb;
            int i;
            // Only a close (bOpened false) of function id 100 rebuilds the history text. Openings
            // and other ids are ignored, and instanceId and nInstances are never read. Example:
            // the history CommunicationSet, event A, event B is written as B, A, CommunicationSet.
            switch (functionId)
            {
                case 100:
                    {
                        if (bOpened == false)
                        {
                            _sb = new StringBuilder();
                            lock (m_LockObject)
                            {
                                // The list is walked from the last index down so the newest entry
                                // comes first. This replaces the single-entry text that
                                // AddEventHistoryListItem left in VarEventListHistory.
                                for (i = m_EventHistoryList.Count - 1; i >= 0; i--)
                                {
                                    _sb.Append(m_EventHistoryList[i].Serialize());
                                }
                            }
                            GetObject(CWBaseDefinitions.DATASET.CLIENT, (int)VAR.VarEventListHistory).Value = _sb.ToString();
                        }
                        break;
                    }
            }
        }
    }
}
