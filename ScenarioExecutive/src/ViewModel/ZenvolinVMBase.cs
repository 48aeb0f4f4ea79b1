using CommunityToolkit.Mvvm.ComponentModel;

namespace zenvoLin.ViewModel
{
    /// <summary>
    /// Base of the Scenario Executive's view models: display scaling.
    /// </summary>
    public class ZenvolinVMBase : ObservableRecipient
    {
        private double _transformScaleContext = 1.0;
        private double _transformScale = 1.0;
        private const double _chromeHeightBase = 30.0;

        /// <summary>
        /// Always reads the main view model's scale; the setter stores a copy and raises the change
        /// so bindings read the main value again.
        /// </summary>
        public double TransformScaleContext
        {
            get { return ViewModelLocator.Main.TransformScale; }
            set
            {
                if (value != _transformScaleContext)
                {
                    _transformScaleContext = value;
                    OnPropertyChanged("TransformScaleContext");
                }
            }
        }

        public double TransformScale
        {
            get => _transformScale;
            set
            {
                if (value != _transformScale)
                {
                    _transformScale = value;
                    OnPropertyChanged("TransformScale");
                    OnPropertyChanged("ChromeHeight");
                }
            }
        }

        /// <summary>
        /// Base height 30 times the scale.
        /// </summary>
        public double ChromeHeight => _chromeHeightBase * TransformScale;
    }
}
