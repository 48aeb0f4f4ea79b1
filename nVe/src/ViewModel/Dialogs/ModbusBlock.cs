/*
 * Holds a Modbus block's name, master flag and index, all set by the constructor and still
 * writable through public setters.
 */
using System;

using nVe.Utils;

namespace nVe.ViewModel.Dialogs
{
    public class ModbusBlock
    {
        public String Name { get; set; }
        public bool IsMaster { get; set; }
        public int Index { get; set; }

        public ModbusBlock(string name, bool isMaster, int index)
        {
            Name = name;
            IsMaster = isMaster;
            Index = index;
        }

    }


}
