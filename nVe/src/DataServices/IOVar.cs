/*
 * An I/O variable that adds an override mode, a primary flag and a pinned flag to ControlVar. The
 * override mode is stored twice, as an int code and as a string label. Each setter writes the
 * other's backing field and raises change notifications for both, so bindings to either stay in
 * step. The copy constructor copies from another IOVar but always starts unpinned.
 */
using System;
using VWF;

namespace nVe.DataServices
{
	public class IOVar : ControlVar
	{
		private int _override;
		private bool _isPinned;

		public bool IsPrimary { get; set; }

		public int Override
		{
			get => _override;
			set
			{
				if (_override != value)
				{
					_override = value;
					_overrideStr = GetOverrideStr(_override);
					OnPropertyChanged(nameof(Override));
					OnPropertyChanged(nameof(OverrideStr));
				}
			}
		}

		private string _overrideStr = "";
		public string OverrideStr
		{
			get => _overrideStr;
			set
			{
				if (_overrideStr != value)
				{
					_overrideStr = value;
					// An unrecognized label such as "X" gives code 0, while the label itself is
					// kept as "X".
					_override = GetOverrideInt(_overrideStr);
					OnPropertyChanged(nameof(Override));
					OnPropertyChanged(nameof(OverrideStr));
				}
			}
		}

		public bool IsPinned
		{
			get => _isPinned;
			set
			{
				if (_isPinned != value)
				{
					_isPinned = value;
					OnPropertyChanged(nameof(IsPinned));
				}
			}
		}

		public IOVar() : base()
		{
		}

		public IOVar(IOVar iovar, EnControlVar type) : base(iovar, type)
		{
			if (iovar == null)
				throw new ArgumentNullException(nameof(iovar));

			Override = iovar.Override;
			Description = iovar.Description;
			IsPrimary = iovar.IsPrimary;
			IsPinned = false;
		}

		private static string GetOverrideStr(int ovrd)
		{
			return ovrd switch
			{
				1 => "OVRD",
				2 => "BIAS",
				_ => "",
			};
		}

		public static int GetOverrideInt(string ovrd)
		{
			return ovrd switch
			{
				"OVRD" => 1,
				"BIAS" => 2,
				_ => 0,
			};
		}

		public void PinToTop()
		{
			IsPinned = true;
		}

		public void UnPinFromTop()
		{
			IsPinned = false;
		}
	}
}
