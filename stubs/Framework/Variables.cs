// Stand-in for the DTM SDK's variable object (CWBaseSDKControl): one variable in one dataset.
using System;
using System.Globalization;
using CWBaseDefinitions;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;

namespace CWBaseSDKControl
{
    public class CWGenericDataType
    {
        private readonly VariableDefinition m_Definition;
        private object m_Value;

        internal CWGenericDataType(VariableDefinition definition, DATASET dataSet)
        {
            m_Definition = definition;
            DataSet = dataSet;
            m_Value = definition.Default;
        }

        public int ID { get { return m_Definition.Id; } }
        public string Name { get { return m_Definition.Bo.GetName(m_Definition.Id); } }
        public DATASET DataSet { get; private set; }
        public bool Validity { get; set; }
        public HANDLING Handling { get; set; }

        /// <summary>
        /// A new value calls the variable's change handler with this object, then its observers.
        /// </summary>
        public object Value
        {
            get { return m_Value; }
            set { SetValue(value, true); }
        }

        public int Int { get { return Convert.ToInt32(m_Value, CultureInfo.InvariantCulture); } }
        public string String { get { return Convert.ToString(m_Value, CultureInfo.InvariantCulture); } }

        public void SetValidEnums(int[] validEnums)
        {
            m_Definition.ValidEnums = validEnums;
        }

        internal void SetValue(object value, bool callHandler)
        {
            m_Value = value;
            if (callHandler && m_Definition.Handler != null)
            {
                m_Definition.Handler(this);
            }
            m_Definition.Bo.RaiseVariableChanged(this);
        }
    }
}
