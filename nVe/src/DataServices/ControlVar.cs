using CommunityToolkit.Mvvm.ComponentModel;
using System;
using VWF;

namespace nVe.DataServices
{
	/// <summary>
	/// Limited record of GAP and sim variables.  Used to calibrate and monitor vehicle software
	/// </summary>
	public class ControlVar : ObservableObject
	{
		public EnControlVar EVarType { get; set; } = EnControlVar.NOT_SET;

		public int Index { get; set; } = -1;

		public string VarName { get; set; } = "";

		/// <summary>
		/// This is our parsed GAP variable type ("CNT_T", "REAL", etc.) which is not necessarily our linear C# Data Type!
		/// </summary>
		public string VarType { get; set; } = "";

		public string Comment { get; set; } = "";

		public string Description { get; set; } = "";

		public string Extra { get; set; } = "";

		public uint NodeID { get; set; }


		public bool IsTunable { get; set; }

		public bool IsLogging { get; set; }

		/// <summary>
		/// Display flag: an asterisk marks a tunable variable, and the string is empty otherwise.
		/// </summary>
		public string IsTunableString
		{
			get
			{
				if (IsTunable)
					return "*";
				else
					return "";
			}
		}

		private string _varValue = string.Empty;
		public string VarValue
		{
			get => _varValue;
			set
			{
				if (_varValue != value)
				{
					_varValue = value;
					OnPropertyChanged(nameof(VarValue));
				}
			}
		}

		public ControlVar() { }

		/// <summary>
		/// Writes the backing field so no change notification fires during construction. A null
		/// source leaves the defaults, NOT_SET and Index -1.
		/// </summary>
		public ControlVar(GapVar gvar)
		{
			if (gvar != null)
			{
				NodeID = gvar.NodeID;
				Index = gvar.Index;
				VarName = gvar.VarName;
				VarType = gvar.VarType;
				_varValue = gvar.VarValue;
				EVarType = EnControlVar.GAP;
			}
		}

		/// <summary>
		/// Same as the GapVar overload, but the caller chooses EVarType. A null source also leaves
		/// EVarType as NOT_SET.
		/// </summary>
		public ControlVar(IOVar iovar, EnControlVar type)
		{
			if (iovar != null)
			{
				NodeID = iovar.NodeID;
				Index = iovar.Index;
				VarName = iovar.VarName;
				VarType = iovar.VarType;
				_varValue = iovar.VarValue;
				EVarType = type;
			}
		}

		public virtual bool GetTunableFlag()
		{ return false; }
	}
}
