// Stand-in for the DTM SDK's display base (SELBERO.PF.BaseUi.UI.Display): a page with a headline
// that writes its controls' values to the business object.
using System.Drawing;
using System.Windows.Forms;
using CWBaseDefinitions;
using CWGenericSDKModule;
using SDKTYPELIBLib;
using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;

namespace SELBERO.PF.BaseUi.UI.Display
{
    public class ctrlBaseDisplayControl : UserControl, IBaseVariableWriter, IBaseDisplayManager
    {
        protected Panel panelTop;
        private readonly BaseLabel m_Headline;
        private IoLinkBaseBo m_Bo;

        public ctrlBaseDisplayControl(string displayName, bool option1, bool option2, string headlineVariableName)
        {
            DisplayName = displayName;
            m_Headline = new BaseLabel
            {
                VariableName = headlineVariableName,
                Dock = DockStyle.Fill,
                Font = new Font("Arial", 12F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
            panelTop = new Panel { Dock = DockStyle.Top, Height = 36 };
            panelTop.Controls.Add(m_Headline);
            Controls.Add(panelTop);
        }

        public string DisplayName { get; private set; }

        public bool ShowHeadline
        {
            get { return panelTop.Visible; }
            set { panelTop.Visible = value; }
        }

        public string WriteMenuName { get { return DisplayName; } }

        /// <summary>
        /// Writes the CLIENT value of the variable of that name through WriteGUIValue.
        /// </summary>
        public bool WriteVariable(enumSDKAccessType accessType, string menuName, string variableName, object value)
        {
            return m_Bo != null && m_Bo.WriteGUIValue(DATASET.CLIENT, m_Bo.GetVariableId(variableName), value);
        }

        internal void Attach(IXPComponentManager componentManager, IoLinkBaseBo bo)
        {
            m_Bo = bo;
            Visit(this, c =>
            {
                if (c is IBaseVariableManager)
                {
                    ((IBaseVariableManager)c).InitializeControl(componentManager, this);
                }
                if (c is BaseLabel && !string.IsNullOrEmpty(((BaseLabel)c).VariableName))
                {
                    c.Text = bo.GetLangStringMsg(((BaseLabel)c).VariableName, "");
                }
            });
        }

        internal void NotifyConnection(enumSDKConnectionState state)
        {
            Visit(this, c =>
            {
                if (c is IBaseVariableManager)
                {
                    ((IBaseVariableManager)c).OnConnectionStatusChange(state);
                }
            });
        }

        private static void Visit(Control parent, System.Action<Control> action)
        {
            foreach (Control c in parent.Controls)
            {
                action(c);
                Visit(c, action);
            }
        }
    }
}
