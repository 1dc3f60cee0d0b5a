/*
 * Declares enumerations for a DTM's variable collection and its event list. enumDtmInstance
 * numbers protocol layers and adds one negative entry, communication. VAR gives each
 * user-interface variable, label, menu and button, each value read from the device, and each
 * internal flag or command its own fixed number. enumDtmEventListItemType tags an event list entry
 * as an IO-Link event, or as a communication being set or released. Every member has an explicit
 * value, so changing an existing value changes the number that member stands for.
 */
using System.Windows.Forms;

using SELBERO.PF.OqtOmt.General;
using SELBERO.PF.OqtOmt.DeviceDescription;

namespace SELBERO.PF.OqtOmt.Dtm
{
	#region enums doing with DtmVarCollection

	/// <summary>
	/// Members 2 to 4 rise from physical layer through data link layer to application layer, and
	/// application follows at 5.
	/// </summary>
	public enum enumDtmInstance
	{
		/// <summary>
		/// notset is 0, so a field of this type that is never assigned reads as notset, which is
		/// kept apart from unknown (1).
		/// </summary>
		notset = 0,
		unknown = 1,
		physicalLayer = 2,
		dataLinkLayer = 3,
		applicationLayer = 4,
		application = 5,
		/// <summary>
		/// This is the only negative member, so a test such as value &gt;= 0 is false for it, and
		/// its value does not follow the layer numbering.
		/// </summary>
		communication = -1,
	}

	/// <summary>
	/// Identifiers for user-interface variables, menus, labels and buttons. Every member has an
	/// explicit, unique value from 1 to 258, so inserting a member means picking an unused number,
	/// not shifting the rest.
	/// </summary>
	enum VAR
	{
		/// <summary>
		/// No member is 0, so default(VAR) and a new VAR field hold 0, which names no member and
		/// fails Enum.IsDefined; the lowest named value is Invalid at 1.
		/// </summary>
		Invalid = 1,
		// - Global --------------------------------------
		VarValidateVariable = 2,
		VarLastValidationFailVariable = 3,

		// - parameters --------------------------------------
		VarRangeMax = 4,
		/// <summary>
		/// Each bound pair differs by one, but the order flips. VarRangeMax is 4 and VarRangeMin is
		/// 5, while VarSPOffsetMin is 6 and VarSPOffsetMax is 7. One bound's id therefore can't be
		/// reached from the other by a fixed +1.
		/// </summary>
		VarRangeMin = 5,
		VarSPOffsetMin = 6,
		VarSPOffsetMax = 7,
		VarDeviceType = 8,
		VarOutputKind = 9,

		VarTag = 10,
		VarWriteValue = 11,
		VarResolutionFactor = 12,
		VarDeviceName = 13,

		/// <summary>
		/// Ids 14 to 26 cover the logos, the header labels and the buttons, running from
		/// ButtonClose at 18 to ButtonCompareData at 26.
		/// </summary>
		PictureDeviceLogo = 14,
		PictureSubManufacturerLogo = 15,
		LabelDeviceDescription = 16,
		LabelDeviceFamily = 17,
		ButtonClose = 18,
		ButtonApply = 19,
		ButtonDiscard = 20,
		ButtonDefault = 21,
		ButtonDownload = 22,
		ButtonUpload = 23,
		ButtonSaveData = 24,
		ButtonLoadData = 25,
		ButtonCompareData = 26,

		// - Menu Tree --------------------------------
		ButtonExtendedFunctions = 27,

		MenuExtendedFunctions = 28,
		MenuParameter = 29,
		MenuSensorInformation = 30,

		// - Menu Extended Functions --------------------------------
		LabelDeviceIdentification = 31,
		VarDeviceManufacturer = 32,
		VarDeviceFamily = 33,
		VarDevicePartNumber = 34,
		VarDeviceSerial = 35,
		VarDeviceProductName = 36,

		LabelIOLinkDeviceInfo = 37,
		LabelDecimal = 38,
		LabelHexaDecimal = 39,

		LabelUserSpecificInfo = 40,
		VarApplicationTag = 41,
		VarFunctionTag = 42,
		VarLocationTag = 43,

		// - Menu Parameter --------------------------------
		LabelOperationParameter = 44,

		MenuParameterSwitchingSignal1 = 45,

		LabelSwitchingSignal1 = 46,
		LabelSwitchingConfiguration1 = 47,
		/// <summary>
		/// In the switching-signal sections the last digit of a name is the signal and the digit
		/// before it is the set point. VarSetPoint21 (52) sits under signal 1, and VarSetPoint12
		/// (61) under signal 2.
		/// </summary>
		ButtonTeachSetPoint11 = 48,
		ButtonTeachSetPoint21 = 49,
		VarSwitchMode1 = 50,
		VarSetPoint11 = 51,
		VarSetPoint21 = 52,
		VarPolarity1 = 53,
		VarSetPointOffset1 = 54,

		// - Menu Parameter Switching Signal 2 ----------
		MenuParameterSwitchingSignal2 = 55,

		/// <summary>
		/// Signal 2 lists its configuration label before its signal label, the reverse of signal 1.
		/// LabelSwitchingSignal1 to LabelSwitchingSignal2 is 46 to 57, a step of 11, while the Var
		/// members step by 10.
		/// </summary>
		LabelSwitchingConfiguration2 = 56,
		LabelSwitchingSignal2 = 57,
		ButtonTeachSetPoint12 = 58,
		ButtonTeachSetPoint22 = 59,

		/// <summary>
		/// VarSwitchMode through VarSetPointOffset sit exactly 10 apart between the two signals: 50
		/// to 54 and 60 to 64.
		/// </summary>
		VarSwitchMode2 = 60,
		VarSetPoint12 = 61,
		VarSetPoint22 = 62,
		VarPolarity2 = 63,
		VarSetPointOffset2 = 64,

		// - Menu Parameter Analog Output ----------
		MenuParameterAnalogOutput = 65,

		LabelAnalogOutput = 66,
		LabelAnalogOutputConfiguration = 67,
		ButtonTeachSetPointAnalog1 = 68,
		ButtonTeachSetPointAnalog2 = 69,
		VarAnalogMode = 70,
		VarSetPointAnalog1 = 71,
		VarSetPointAnalog2 = 72,
		VarAnalogOutputType = 73,
		VarSubstitutedValues = 74,

		// - Menu Parameter Advanced Configuration ----------
		MenuParameterAdvancedConfiguration = 75,

		LabelAdvancedConfiguration = 76,
		LabelLocalControl = 77,
		VarLocalControl = 78,
		/// <summary>
		/// Hysteresis, delay mode and the on and off delay times repeat per signal: 79 to 82 for
		/// signal 1 and 83 to 86 for signal 2.
		/// </summary>
		VarHysteresis1 = 79,
		VarDelayMode1 = 80,
		VarOnDelayTime1 = 81,
		VarOffDelayTime1 = 82,
		VarHysteresis2 = 83,
		VarDelayMode2 = 84,
		VarOnDelayTime2 = 85,
		VarOffDelayTime2 = 86,

		// - Menu Sensor Configuration ----------
		MenuSensorConfiguration = 87,

		VarSignalFilterAveraging = 88,
		VarSignalFilterAveragingOQT = 89,

		VarMeasurementOffset = 90,

		MenuSensorEvaluation = 91,

		MenuSensorProcessData = 92,

		LabelIOConfiguration = 93,
		LabelProcessDataOutput = 94,

		VarIQType = 95,
		VarOutputFunction = 96,

		VarInputFunction = 97,

		VarEmitterControl = 98,
		VarEvaluationHoldControl = 99,

		MenuSensorEvent = 100,
		VarEventMearsurementInvalid = 101,
		VarEventEmitterOff = 102,

		// - Menu Sensor Parameterization --------------------------
		MenuSensorParameterization = 103,

		LabelDeviceParameterAccess = 104,
		VarLocalParameterization = 105,

		// - Menu Diagnosis --------------------
		MenuDiagnosis = 106,

		MenuDiagnosisDevice = 107,
		LabelOperationMonitor = 108,
		VarOperationHours = 109,
		VarTemperatureIndication = 110,

		LabelDeviceDiagnosis = 111,
		VarDeviceStatus = 112,

		LabelDeviceState = 113,
		VarEmitterDisabled = 114,
		VarLocalControlEnabled = 115,

		MenuDiagnosisEvents = 116,

		VarEventListActive = 117,
		VarEventListHistory = 118,

		LabelActiveEvents = 119,
		LabelEventHistory = 120,
		ButtonEventSave = 121,
		ButtonEventClear = 122,
		LabelEventMode = 123,
		LabelEventInstance = 124,
		LabelEventName = 125,
		LabelEventDescription = 126,
		LabelHistoryEventType = 127,
		LabelHistoryEventTypeDescription = 128,

		MenuDiagnosisProcessData = 129,
		LabelProcessDataInput = 130,
		LabelDiagnosisProcessDataOutput = 131,

		LabelMeasurementValue = 132,
		LabelNotUsed = 133,
		LabelScaleRange = 134,
		LabelSignalQuality = 135,
		LabelHoldMode = 136,
		LabelEmitterOff = 137,
		LabelSwitchSignal1 = 138,
		LabelSwitchSignal2 = 139,

		VarProcessDataInput = 140,
		VarProcessDataOutput = 141,

		MenuDiagnosisUserInterface = 142,
		VarModeSwitchStatus = 143,
		VarButtonStatus = 144,

		// - Menu Observe -----------------------
		MenuObserve = 145,

		MenuObserveMeasurement = 146,
		VarSignalQuality = 147,
		VarSignalQualitySmall = 148,
		VarSSC1 = 149,
		VarSSC2 = 150,
		VarDistanceText = 151,
		VarDistance = 152,
		LabelMeasurement = 153,

		MenuObserveTrend = 154,
		VarTrendCycleTime = 155,
		VarTrendFollowMode = 156,
		VarTrendData = 157,
		ButtonTrendSave = 158,
		ButtonTrendOpen = 159,
		/// <summary>
		/// The four trend channels are consecutive, from 160 to 163.
		/// </summary>
		VarTrendDISTANCE = 160,
		VarTrendQUALITY = 161,
		VarTrendSWSIGNAL1 = 162,
		VarTrendSWSIGNAL2 = 163,

		// - Menu Service -----------------------
		MenuService = 164,

		MenuServiceService = 165,

		LabelServiceOperation = 166,
		LabelFactorySettings = 167,
		ButtonRestoreFactorySettings = 168,
		VarLocatorIndication = 169,
		VarDeviceControl = 170,

		MenuServiceSensorDetails = 171,

		LabelDeviceCharacteristic = 172,
		VarSensingRangeMax = 173,
		VarSensingRangeMin = 174,

		LabelDeviceFeatures = 175,
		VarConfigurableInOutput = 176,
		VarAnalogOutput = 177,
		VarSupplyCurrentMax = 178,
		VarConfigurableInput = 179,

		LabelDeviceRevision = 180,
		VarHardwareRevision = 181,
		VarFirmwareRevision = 182,

		MenuServiceIoLinkDetails = 183,

		LabelIOLinkIdentification = 184,
		VarIOLinkVendorId = 185,
		VarIOLinkVendorIdHex = 186,
		VarIOLinkDeviceId = 187,
		VarIOLinkDeviceIdHex = 188,
		VarIOLinkProtocolVersion = 189,
		VarIOLinkSIOSupport = 190,
		VarIOLinkMinCylceTime = 191,

		VarIOLinkMasterCylceTime = 192,

		LabelIOLinkCommunicationParameter = 193,
		VarIOLinkDataInput = 194,
		VarIOLinkDataOutput = 195,

		// -  Menu Info -----------------
		MenuInfo = 196,

		MenuInfoAbout = 197,

		MenuAbout = 198,

		LabelDtmInfo = 199,
		LabelDtmInfoName = 200,
		VarDtmVersion = 201,
		VarDtmBuildDate = 202,

		MenuHelp = 203,
		MenuExport = 204,

		LabelDeviceValue = 205,
		LabelDTMValue = 206,
		ButtonDeviceValue = 207,
		ButtonDTMValue = 208,

		// - Values read from the device (commands take them as byte, so they stay up to 255) -----
		BitfieldPRDataComplemented = 209,
		/// <summary>
		/// This block, 209 to 223, is sorted by name rather than grouped by menu. It ends at 223,
		/// below 255.
		/// </summary>
		BitfieldPRTime = 210,
		VarAnalogOutputCurrent = 211,
		VarApplicationFW = 212,
		VarBaseFW = 213,
		VarBatteryAlert = 214,
		VarDIEvents = 215,
		/// <summary>
		/// Operation hours appear here as separate high and low word members, 216 and 217, apart
		/// from the single VarOperationHours (109) of the diagnosis menu.
		/// </summary>
		VarOperationHoursHighWord = 216,
		VarOperationHoursLowWord = 217,
		VarPRSensorEvents = 218,
		VarSensorEvents = 219,
		VarTemperatureCurrent = 220,
		VarTemperatureFlags = 221,
		VarTemperatureMax = 222,
		VarTemperatureMin = 223,

		// - Further variables, labels, flags and commands of the business object -----
		CmdBtnPrint = 224,
		/// <summary>
		/// This block, 224 to 258, is also sorted by name and mixes commands, labels, flags and
		/// variables.
		/// </summary>
		CmdBtnRefresh = 225,
		CmdDownloadSingleValue = 226,
		CmdUploadSingleValue = 227,
		DeviceIOLinkIcon = 228,
		LabelIdParameter = 229,
		LabelProcessData = 230,
		LabelProcessDataBits = 231,
		LabelSensorSettings = 232,
		LabelSwitchPointFlags = 233,
		LabelSwitchingState = 234,
		LabelTemperature = 235,
		/// <summary>
		/// The ValFlag members take 236 to 240 and the two validation values take 241 and 242.
		/// </summary>
		ValFlagAnalogModeChanged = 236,
		ValFlagMeasurementModeChanged = 237,
		ValFlagNewData = 238,
		ValFlagNewDevice = 239,
		ValFlagNewIQType = 240,
		ValValidationMessage = 241,
		ValValidationResult = 242,
		VarDqOutput1 = 243,
		VarDqOutputALL = 244,
		VarHysteresis = 245,
		VarHysteresisHex = 246,
		VarNumericFormat = 247,
		VarNumericFormatHex = 248,
		VarOnDelay = 249,
		VarOperationTimeAllModule = 250,
		VarOperationTimeOneModule = 251,
		VarPdBitfield = 252,
		VarPdBitfield1 = 253,
		VarPdBitfield2 = 254,
		/// <summary>
		/// The highest value is VarSwitchPointFlags2 at 258. With Invalid at 1, VAR covers 1 to 258
		/// without gaps, which the default int underlying type holds.
		/// </summary>
		VarPdBitfieldAnalog = 255,
		VarSuppType = 256,
		VarSwitchPointFlags1 = 257,
		VarSwitchPointFlags2 = 258
	}
	#endregion

	#region dtm event items

	/// <summary>
	/// IoLinkEvent is 0, so an unassigned field of this type reads as an IO-Link event.
	/// </summary>
	public enum enumDtmEventListItemType
	{
		IoLinkEvent = 0,
		CommunicationSet = 1,
		CommunicationReleased = 2,
	}
	#endregion
}
