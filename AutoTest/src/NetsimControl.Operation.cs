using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace AutoTest
{
    public partial class NetsimControl
    {
        /// <summary>
        /// The editor of a NETSIM step: the CE operation and the values of every operation's
        /// control (each operation's control shows its own).
        /// </summary>
        public NetsimControl(List<string> availableNCENumbers, IList[] comms, string projectScriptLocation, string nceOperationString,
            string nceNumberString, string commsChannelString, string startStopString, string datalogCmdString, string fileString,
            string datalogRateString, bool withTimeZero, bool noCat, bool noField, bool commentOnly, string overwriteString,
            string speedString, string ip1, string ip2, string ip3, string ip4, string ip5, string ip6, string errorActString,
            bool inOverrideRangeMode, bool inBackToFutureMode)
        {
            InitializeComponent();
            m_AvailableNCENumbers = availableNCENumbers;
            m_Comms = comms;
            m_projectScriptLocation = projectScriptLocation;
            m_NceNumberString = nceNumberString;
            m_CommsChannelString = commsChannelString;
            m_StartStopString = startStopString;
            m_DatalogCmdString = datalogCmdString;
            m_FileString = fileString;
            m_DatalogRateString = datalogRateString;
            m_DatalogWithTimeZero = withTimeZero;
            m_DatalogNoCat = noCat;
            m_datalogNoField = noField;
            m_DatalogCommentOnly = commentOnly;
            m_datalogOverwriteString = overwriteString;
            m_SpeedString = speedString;
            m_ip1String = ip1; m_ip2String = ip2; m_ip3String = ip3;
            m_ip4String = ip4; m_ip5String = ip5; m_ip6String = ip6;
            m_ErrorActString = errorActString;
            m_inOverrideRangeMode = inOverrideRangeMode;
            m_inBackToFutureMode = inBackToFutureMode;
            NceOperationCombo.Items.AddRange(s_operationNames);
            NceOperationCombo.SelectedItem = Array.IndexOf(s_operationNames, nceOperationString) >= 0 ? nceOperationString : "RUN";
        }

        /// <summary>
        /// The CE operations of the operation combo and the type each one hosts a control for.
        /// </summary>
        private static readonly string[] s_operationNames = { "BACK TO THE FUTURE", "COMMUNICATIONS", "DATA LOG", "DELETE EE",
            "DELETE SNAPSHOTS", "OTD TO CSV", "OVERRIDE RANGE", "PAUSE", "READ_TC", "RESTORE TUNABLES", "RUN", "SAVE TUNABLES",
            "SET IP", "SPEED", "TMD TO OTD" };
        private static readonly NETSIM_TYPE[] s_operationTypes = { NETSIM_TYPE.INBACK_TO_THE_FUTURE, NETSIM_TYPE.COMMS_NETSIM,
            NETSIM_TYPE.DATALOG_NETSIM, NETSIM_TYPE.DELETE_EE, NETSIM_TYPE.DELETE_SNAPSHOTS, NETSIM_TYPE.XCP_TO_CSV,
            NETSIM_TYPE.OVERRIDERANGE, NETSIM_TYPE.PAUSE, NETSIM_TYPE.READTC, NETSIM_TYPE.RESTORETUNABLES, NETSIM_TYPE.RUN,
            NETSIM_TYPE.SAVETUNABLES, NETSIM_TYPE.SET_IP, NETSIM_TYPE.CHANGESPEED, NETSIM_TYPE.UIF_TO_CSV };

        /// <summary>
        /// Keeps the values of the hosted control, then hosts the control of the chosen operation
        /// (none for the operations that take no parameters).
        /// </summary>
        private void NceOperationCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Control != null)
            {
                m_NceNumberString = GetNceNumberString();
                m_CommsChannelString = GetCommsChannelString();
                m_StartStopString = GetStartStopString();
                m_DatalogCmdString = GetDatalogCmdString();
                m_FileString = GetFileString();
                m_DatalogRateString = GetDatalogRateString();
                m_DatalogWithTimeZero = GetDatalogWithTimeZero();
                m_DatalogNoCat = GetDatalogNoCat();
                m_datalogNoField = GetdatalogNoField();
                m_DatalogCommentOnly = GetDatalogCommentOnly();
                m_datalogOverwriteString = GetdatalogOverwriteString();
                m_SpeedString = GetSpeedString();
                m_inOverrideRangeMode = GetInOverrideRange();
                m_inBackToFutureMode = GetInBackToFuture();
                if (m_Type == NETSIM_TYPE.SET_IP)
                {
                    m_ip1String = GetIp1String(); m_ip2String = GetIp2String(); m_ip3String = GetIp3String();
                    m_ip4String = GetIp4String(); m_ip5String = GetIp5String(); m_ip6String = GetIp6String();
                }
                if (m_Type == NETSIM_TYPE.READTC)
                {
                    m_ErrorActString = GetErrorActString();
                }
                splitContainer1.Panel2.Controls.Remove(m_Control);
                m_Control.Dispose();
                m_Control = null;
            }
            int index = Array.IndexOf(s_operationNames, NceOperationCombo.Text);
            m_Type = (index >= 0) ? s_operationTypes[index] : NETSIM_TYPE.PAUSE;
            switch (m_Type)
            {
                case NETSIM_TYPE.COMMS_NETSIM:
                    m_Control = new NetsimCommsControl(m_AvailableNCENumbers, m_Comms, m_NceNumberString, m_CommsChannelString, m_StartStopString);
                    break;
                case NETSIM_TYPE.DATALOG_NETSIM:
                    m_Control = new NetsimDatalogControl(m_AvailableNCENumbers, m_projectScriptLocation, m_NceNumberString, m_DatalogCmdString,
                        m_FileString, m_DatalogRateString, m_DatalogWithTimeZero, m_DatalogNoCat, m_datalogNoField, m_DatalogCommentOnly,
                        m_datalogOverwriteString);
                    break;
                case NETSIM_TYPE.SAVETUNABLES:
                case NETSIM_TYPE.RESTORETUNABLES:
                    m_Control = new NetsimSaveTunablesControl(m_AvailableNCENumbers, m_NceNumberString);
                    break;
                case NETSIM_TYPE.READTC:
                    m_Control = new NetsimReadTcControl(m_AvailableNCENumbers, m_projectScriptLocation, m_NceNumberString, m_FileString, m_ErrorActString);
                    break;
                case NETSIM_TYPE.OVERRIDERANGE:
                    m_Control = new NetsimOverrideRangeControl(m_AvailableNCENumbers, m_NceNumberString, m_inOverrideRangeMode);
                    break;
                case NETSIM_TYPE.CHANGESPEED:
                    m_Control = new NetSimSpeedControl(m_SpeedString);
                    break;
                case NETSIM_TYPE.SET_IP:
                    m_Control = new NetsimSetIpControl(m_AvailableNCENumbers, m_NceNumberString, m_ip1String, m_ip2String, m_ip3String,
                        m_ip4String, m_ip5String, m_ip6String);
                    break;
                case NETSIM_TYPE.XCP_TO_CSV:
                    m_Control = new NetsimFileConvertControl(m_projectScriptLocation, m_FileString, "OTD files (*.otd)|*.otd");
                    break;
                case NETSIM_TYPE.UIF_TO_CSV:
                    m_Control = new NetsimFileConvertControl(m_projectScriptLocation, m_FileString, "TMD files (*.tmd)|*.tmd");
                    break;
                case NETSIM_TYPE.INBACK_TO_THE_FUTURE:
                    m_Control = new NetsimBackToFutureControl(m_inBackToFutureMode);
                    break;
            }
            if (m_Control != null)
            {
                splitContainer1.Panel2.Controls.Add(m_Control);
                m_Control.Size = new Size(this.Size.Width, m_Control.Size.Height);
            }
        }
    }
}
