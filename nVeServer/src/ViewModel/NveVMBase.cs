/*
 * Base view model that provides UI scale factors with change notification. TransformScale sets the
 * chrome height, which is derived as 30 times the scale, while the TransformScaleContext getter
 * reads the main view model's TransformScale instead of its own field.
 */
using CommunityToolkit.Mvvm.ComponentModel;


namespace nVe.ViewModel
{
	public class NveVMBase : ObservableRecipient
	{
		private double _transformScaleContext = 1.0;	//appliex to un-zoomable context menus
		public double TransformScaleContext
		{
			get
			{
				return ViewModelLocator.Main!.TransformScale;
			}
			set
			{
				if (value != _transformScaleContext)
				{
					_transformScaleContext = value;
					OnPropertyChanged(nameof(TransformScaleContext));
				}
			}
		}

		/// <summary>
		/// controls the transform Scale all the UI elements 
		/// </summary>
		private double _transformScale = 1.0;
		public double TransformScale
		{
			get { return _transformScale; }
			set
			{
				if (value != _transformScale)
				{
					_transformScale = value;
					OnPropertyChanged(nameof(TransformScale));
					// ChromeHeight is computed from TransformScale, so it must be re-announced
					// here; at scale 0.75 it becomes 22.5.
					OnPropertyChanged(nameof(ChromeHeight));
				}
			}
		}

		private const double _chromeHeightBase = 30.0;
		public double ChromeHeight => _chromeHeightBase * TransformScale;
	}
}
