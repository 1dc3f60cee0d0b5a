// Stand-in for the DTM framework's definitions (CWBaseDefinitions, CWGenericBase, SDKTYPELIBLib):
// the enums, delegates, transaction base and tracer that the DTM is written on.
using System;

namespace CWBaseDefinitions
{
    public enum DATASET { CLIENT, DEVICE }
    public enum HANDLING { Normal, ReadOnly }
    public enum PERSISTENT { Volatile, Nonvolatile }
    public enum EXPORT { Library }
    /// <summary>
    /// States through which the frame drives the DTM. TERMINATED is entered when the start-up
    /// (InitNew or load, then OnInitialized) has terminated.
    /// </summary>
    public enum FDT_STATE { CREATED, TERMINATED, ONLINE, OFFLINE }
    public enum MSGBOXTYPE { MSGBOX_QUESTION }
    public enum MSGBOXBTNGROUP { MSGBOXBTN_YESNO }
    public enum MSGBOXBTN { MSGBOXBTN_YES, MSGBOXBTN_NO }
    /// <summary>
    /// ReadOnlyUI variables start read-only; the others may be written by the UI.
    /// </summary>
    public enum enumReadOnlyHandling { ReadOnlyUI, Parameter, ReadOnlyConfig }
    public enum enumExtensionVariable { None, NoExport }

    public delegate void DelegateStateChanged(FDT_STATE oldState, FDT_STATE newState);
}

namespace CWGenericBase
{
    public enum TRACE_MODULE { TRACE_MODULE_DTM }
    /// <summary>
    /// ECNOTCONNECTED: no communication is set; ECNODEVICE: no sensor answers on the port.
    /// </summary>
    public enum ERROR_CODE { ECNONE, ECNOTCONNECTED, ECNODEVICE }

    /// <summary>
    /// One transaction to the device; the port fills CommError.
    /// </summary>
    public class BaseTransactionInfo
    {
        public ERROR_CODE CommError = ERROR_CODE.ECNONE;
    }

    /// <summary>
    /// The tracer behind the business object's Tracer. Exceptions go to standard error, so that
    /// one a handler's catch swallows is still seen.
    /// </summary>
    public class Tracer
    {
        public void TraceIn() { }
        public void TraceOut() { }
        public void Exception(TRACE_MODULE module, Exception ex)
        {
            Console.Error.WriteLine(module + ": " + ex);
        }
    }
}

namespace SDKTYPELIBLib
{
    /// <summary>
    /// SDKAT_SUBSCRIBE observes the DEVICE dataset (the live value); the others the CLIENT dataset.
    /// </summary>
    public enum enumSDKAccessType { SDKAT_READ, SDKAT_SUBSCRIBE, ACCESS_TYPE_VARIABLE }
    public enum enumSDKStdAttributeObserver { SDKSAOA_VALUE, EVT_DISPLAYED_VALUE_CHANGED }
    public enum enumSDKConnectionState { NotConnected, UpAndRunning }
    public enum enumLabelModuleObserverType { Label }
}
