/*
 * Holds one local variable's name and value as strings for display, raising a change notification
 * only when a setter receives a different value.
 */
namespace zenvoLin.ViewModel
{
    public class LocalVarsData : ZenvolinVMBase
    {

        /// <summary>
        /// Value raises its notification under this name, which must stay equal to the property
        /// name for bindings to update.
        /// </summary>
        public const string ValuePropertyValue = "Value";
        private string _name = string.Empty;
        private string _value = string.Empty;

        public LocalVarsData(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                _value = value;
                OnPropertyChanged(ValuePropertyValue);
            }
        }

      }
}
