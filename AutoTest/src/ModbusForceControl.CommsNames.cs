using System.Collections;

namespace AutoTest
{
    public partial class ModbusForceControl
    {
        /// <summary>
        /// Lists the Modbus names of the chosen node (node n is entry n-1 of m_Comms) and shows the
        /// name saved at construction.
        /// </summary>
        private void UpdateCommsCombo()
        {
            this.m_nceNumber = Module1.NodeIndex(this.nceNumberCombo.Text, this.m_Comms.Length);
            this.modbusNameCombo.Items.Clear();
            IList names = this.m_Comms[this.m_nceNumber];
            foreach (object name in names)
            {
                this.modbusNameCombo.Items.Add(name);
            }
            this.modbusNameCombo.Text = this.m_CommsString;
        }
    }
}
