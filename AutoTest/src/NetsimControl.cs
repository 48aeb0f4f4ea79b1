/*
 * Builds the panel for one network-simulator operation: a fixed top strip with an operation
 * drop-down, plus a child control (m_Control) whose class depends on m_Type. Each parameter getter
 * switches on m_Type. When the type owns that parameter, the getter casts m_Control to the
 * matching class and forwards the call; otherwise it returns the cached m_ field. m_Type and
 * m_Control must therefore agree. A mismatched class makes the cast throw InvalidCastException,
 * and a null m_Control makes the forwarded call throw NullReferenceException. Resizing keeps the
 * child as wide as this control.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;            // For IList
using System.Collections.Generic;    // For List<>
using System.IO;                    // For Directory
using Common.TextBoxAscii;            // TextBoxAscii

namespace AutoTest
{
    // NetsimControl manages controls for NETSIM_TYPE specific controls
    public partial class NetsimControl : System.Windows.Forms.UserControl
	{
        // Controls
		private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ComboBox NceOperationCombo;
        private System.Windows.Forms.Label labelOvrdType;
		private System.ComponentModel.Container components;

        // Dynamic specific control
        private UserControl m_Control;
        private int m_splitterDistance;
        private NETSIM_TYPE m_Type;                  // Netsim type this control is being hosted for
        private List<string> m_AvailableNCENumbers;  // Available nodes this schedule can target
        private IList[] m_Comms;
 		/// <summary>
 		/// Fallback values that the getters return whenever m_Type is not the type whose child
 		/// control owns that parameter.
 		/// </summary>
 		private string m_NceNumberString;
		private string m_CommsChannelString;
		private string m_StartStopString;
		private string m_DatalogCmdString;
        private string m_FileString;
        private string m_DatalogRateString;
        private bool m_DatalogWithTimeZero;
        private bool m_DatalogNoCat;
        private bool m_datalogNoField;
        private bool m_DatalogCommentOnly;
        private string m_datalogOverwriteString;
		private string m_SpeedString;
        private string m_ip1String;
        private string m_ip2String;
        private string m_ip3String;
        private string m_ip4String;
        private string m_ip5String;
        private string m_ip6String;
		private string m_projectScriptLocation;
		private string m_ErrorActString;
        private bool m_inOverrideRangeMode;
        private bool m_inBackToFutureMode;

        /// <summary>
        /// Standard dispose pattern: when disposing, it releases the designer component container
        /// before base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The try/finally makes base.Dispose(true) run even if disposing the components
                // throws.
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
                // Returning here keeps base.Dispose from being called a second time with false.
                return;
            }
            base.Dispose(false);
        }

		/// <summary>
		/// Sets up the layout: Panel1 of the horizontal split container is the fixed, non-movable
		/// top strip holding the label and the operation combo, so only the other panel changes
		/// height on resize. The combo is a DropDownList, so the user can only pick listed items
		/// and cannot type.
		/// </summary>
		private void InitializeComponent()
		{
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.NceOperationCombo = new System.Windows.Forms.ComboBox();
            this.labelOvrdType = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.NceOperationCombo);
            this.splitContainer1.Panel1.Controls.Add(this.labelOvrdType);
            this.splitContainer1.Size = new System.Drawing.Size(510, 335);
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 334;
            // 
            // NceOperationCombo
            // 
            this.NceOperationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.NceOperationCombo.FormattingEnabled = true;
            this.NceOperationCombo.Location = new System.Drawing.Point(7, 20);
            this.NceOperationCombo.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.NceOperationCombo.Name = "NceOperationCombo";
            this.NceOperationCombo.Size = new System.Drawing.Size(271, 21);
            this.NceOperationCombo.TabIndex = 1;
            this.NceOperationCombo.SelectedIndexChanged += new System.EventHandler(this.NceOperationCombo_SelectedIndexChanged);
            // 
            // labelOvrdType
            // 
            this.labelOvrdType.AutoSize = true;
            this.labelOvrdType.Location = new System.Drawing.Point(7, 5);
            this.labelOvrdType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelOvrdType.Name = "labelOvrdType";
            this.labelOvrdType.Size = new System.Drawing.Size(78, 13);
            this.labelOvrdType.TabIndex = 317;
            this.labelOvrdType.Text = "CE Operation";
            // 
            // NetsimControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "NetsimControl";
            this.Size = new System.Drawing.Size(510, 335);
            this.Load += new System.EventHandler(this.NetsimControl_Load);
            this.Resize += new System.EventHandler(this.NetsimControl_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        ////////////////////////////////////////////////////////////////////////
        // Parameter get functions
        ////////////////////////////////////////////////////////////////////////
        public string GetNceOperationString()
        {
            // Because the combo is DropDownList, this is the selected item's text, or an empty
            // string when nothing is selected.
            return NceOperationCombo.Text;
        }
        public string GetNceNumberString()
        {
            string retVal;
            // Six types forward to their child control. SAVETUNABLES and RESTORETUNABLES both cast
            // to NetsimSaveTunablesControl, so both must host that class. Any other type, for
            // example CHANGESPEED, returns m_NceNumberString.
            switch (m_Type)
            {
                case NETSIM_TYPE.COMMS_NETSIM:
                    retVal = ((NetsimCommsControl)m_Control).GetNceNumberString();
                    break;
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetNceNumberString();
                    break;
                case NETSIM_TYPE.SAVETUNABLES:
                    retVal = ((NetsimSaveTunablesControl)m_Control).GetNceNumberString();
                    break;
                case NETSIM_TYPE.READTC:
                    retVal = ((NetsimReadTcControl)m_Control).GetNceNumberString();
                    break;
                case NETSIM_TYPE.OVERRIDERANGE:
                    retVal = ((NetsimOverrideRangeControl)m_Control).GetNceNumberString();
                    break;
                case NETSIM_TYPE.RESTORETUNABLES:
                    retVal = ((NetsimSaveTunablesControl)m_Control).GetNceNumberString();
                    break;
                default:
                    retVal = m_NceNumberString;
                break;
            }
            return retVal;
        }
        public string GetCommsChannelString()
        {
            string retVal;
            // Only COMMS_NETSIM has a live comms channel; every other type gets
            // m_CommsChannelString.
            switch(m_Type)
            {
                case NETSIM_TYPE.COMMS_NETSIM:
                    retVal = ((NetsimCommsControl)m_Control).GetCommsChannelString();
                    break;
                default:
                    retVal = m_CommsChannelString;
                    break;
            }
            return retVal;
        }
        public string GetStartStopString()
        {
            string retVal;
            // Only COMMS_NETSIM forwards; other types return the cached m_StartStopString.
            switch (m_Type)
            {
                case NETSIM_TYPE.COMMS_NETSIM:
                    retVal = ((NetsimCommsControl)m_Control).GetStartStopString();
                    break;
                default:
                    retVal = m_StartStopString;
                    break;
            }
            return retVal;
        }
		public string GetDatalogCmdString()
		{
			string retVal;
            // Only DATALOG_NETSIM forwards to NetsimDatalogControl; other types return
            // m_DatalogCmdString.
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetDatalogCmdString();
                    break;
                default:
                    retVal = m_DatalogCmdString;
                    break;
            }
            return retVal;
		}
        public string GetFileString()
        {
            string retVal;
            // Four types supply a file name. XCP_TO_CSV and UIF_TO_CSV share
            // NetsimFileConvertControl, READTC uses NetsimReadTcControl, and DATALOG_NETSIM uses
            // NetsimDatalogControl.
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetFileString();
                    break;
                case NETSIM_TYPE.READTC:
                    retVal = ((NetsimReadTcControl)m_Control).GetFileString();
                    break;
                case NETSIM_TYPE.XCP_TO_CSV:
                case NETSIM_TYPE.UIF_TO_CSV:
                    retVal = ((NetsimFileConvertControl)m_Control).GetFileString();
                    break;
                default:
                    retVal = m_FileString;
                    break;
            }
            return retVal;
        }
        public string GetDatalogRateString()
        {
            string retVal;
            // Only DATALOG_NETSIM forwards; other types return m_DatalogRateString.
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetDatalogRateString();
                    break;
                default:
                    retVal = m_DatalogRateString;
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// The return attribute marshals the bool as a single byte for interop callers. The same
        /// attribute appears on each bool getter below.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDatalogWithTimeZero()
        {
            bool retVal;
            // The datalog flag getters in this group all forward only for DATALOG_NETSIM and fall
            // back to their m_ fields otherwise.
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetDatalogWithTimeZero();
                    break;
                default:
                    retVal = m_DatalogWithTimeZero;
                    break;
            }
            return retVal;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDatalogNoCat()
        {
            bool retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetDatalogNoCat();
                    break;
                default:
                    retVal = m_DatalogNoCat;        
                    break;
            }
            return retVal;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetdatalogNoField()
        {
            bool retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetdatalogNoField();
                    break;
                default:
                    retVal = m_datalogNoField;
                    break;
            }
            return retVal;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDatalogCommentOnly()
        {
            bool retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetDatalogCommentOnly();
                    break;
                default:
                    retVal = m_DatalogCommentOnly;
                    break;
            }
            return retVal;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetInOverrideRange()
        {
            bool retVal;
            // Only OVERRIDERANGE reads the live state from NetsimOverrideRangeControl; other types
            // report m_inOverrideRangeMode.
            switch (m_Type)
            {
                case NETSIM_TYPE.OVERRIDERANGE:
                    retVal = ((NetsimOverrideRangeControl)m_Control).GetInOverrideRange();
                    break;
                default:
                    retVal = m_inOverrideRangeMode;
                    break;
            }
            return retVal;
        }
        public string GetdatalogOverwriteString()
        {
            string retVal;
            // Only DATALOG_NETSIM forwards; other types return m_datalogOverwriteString.
            switch (m_Type)
            {
                case NETSIM_TYPE.DATALOG_NETSIM:
                    retVal = ((NetsimDatalogControl)m_Control).GetdatalogOverwriteString();
                    break;
                default:
                    retVal = m_datalogOverwriteString;
                    break;
            }
            return retVal;
        }
        public string GetSpeedString()
        {
            string retVal;
            // Only CHANGESPEED forwards to NetSimSpeedControl; other types return m_SpeedString.
            switch (m_Type)
            {
                case NETSIM_TYPE.CHANGESPEED:
                    retVal = ((NetSimSpeedControl)m_Control).GetSpeedString();
                    break;
                default:
                    retVal = m_SpeedString;
                    break;
            }
            return retVal;
        }
        public string GetIp1String()
        {
            string retVal;
            // GetIp1String through GetIp6String follow one pattern: SET_IP reads the matching
            // field from NetsimSetIpControl, and any other type returns the matching cached
            // m_ipNString.
            switch (m_Type)
            {
                case NETSIM_TYPE.SET_IP:
                    retVal = ((NetsimSetIpControl)m_Control).GetIp1String();
                    break;
                default:
                    retVal = m_ip1String;
                    break;
            }
            return retVal;
        }
        public string GetIp2String()
        {
            string retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.SET_IP:
                    retVal = ((NetsimSetIpControl)m_Control).GetIp2String();
                    break;
                default:
                    retVal = m_ip2String;
                    break;
            }
            return retVal;
        }
        public string GetIp3String()
        {
            string retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.SET_IP:
                    retVal = ((NetsimSetIpControl)m_Control).GetIp3String();
                    break;
                default:
                    retVal = m_ip3String;
                    break;
            }
            return retVal;
        }
        public string GetIp4String()
        {
            string retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.SET_IP:
                    retVal = ((NetsimSetIpControl)m_Control).GetIp4String();
                    break;
                default:
                    retVal = m_ip4String;
                    break;
            }
            return retVal;
        }
        public string GetIp5String()
        {
            string retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.SET_IP:
                    retVal = ((NetsimSetIpControl)m_Control).GetIp5String();
                    break;
                default:
                    retVal = m_ip5String;
                    break;
            }
            return retVal;
        }
        public string GetIp6String()
        {
            string retVal;
            switch (m_Type)
            {
                case NETSIM_TYPE.SET_IP:
                    retVal = ((NetsimSetIpControl)m_Control).GetIp6String();
                    break;
                default:
                    retVal = m_ip6String;
                    break;
            }
            return retVal;
        }
        public string GetErrorActString()
        {
            string retVal;
            // Only READTC forwards to NetsimReadTcControl; other types return m_ErrorActString.
            switch (m_Type)
            {
                case NETSIM_TYPE.READTC:
                    retVal = ((NetsimReadTcControl)m_Control).GetErrorActString();
                    break;
                default:
                    retVal = m_ErrorActString;
                    break;
            }
            return retVal;
        }        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetInBackToFuture()
        {
            bool retVal;
            // Only INBACK_TO_THE_FUTURE forwards to NetsimBackToFutureControl; other types return
            // m_inBackToFutureMode.
            switch (m_Type)
            {
                case NETSIM_TYPE.INBACK_TO_THE_FUTURE:
                    retVal = ((NetsimBackToFutureControl)m_Control).GetInBackToFuture();
                    break;
                default:
                    retVal = m_inBackToFutureMode;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Exposes m_Type so callers can tell which getters return live values rather than cached
        /// ones.
        /// </summary>
        public NETSIM_TYPE GetNetsimType()
        {
            return m_Type;
        }
        //////////////////////////////////////////////////////////////////////////
        // Resizing
        //////////////////////////////////////////////////////////////////////////
        private void NetsimControl_Load(object sender, System.EventArgs e)
        {
            // Docking to Fill makes the control track its parent's size, which in turn raises
            // Resize.
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }
        private void NetsimControl_Resize(object sender, System.EventArgs e)
        {
            // The child is optional, so the null check skips resizing when no child is attached.
            if (m_Control != null)
            {
                // Only the width follows the parent; the child's height is kept. For example, at
                // 640 px wide a 510x200 child becomes 640x200.
                m_Control.Size = new Size(this.Size.Width, m_Control.Size.Height);
            }
        }
    }
}
