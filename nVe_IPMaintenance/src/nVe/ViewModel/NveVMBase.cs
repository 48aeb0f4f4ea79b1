/*
 * Base for the view models: it holds a display scale and the chrome height derived from it.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace nVe.ViewModel
{
    public class NveVMBase : ObservableRecipient
    {
        public double TransformScaleContext {
            get {
                // Reads the main view model's scale, not the field that the setter writes.
                return ViewModelLocator.Main.TransformScale;
            }
            set {
                if (value != _transformScaleContext) {
                    _transformScaleContext = value;
                    OnPropertyChanged(nameof(TransformScaleContext));
                }
            }
        }
        public double TransformScale {
            get => _transformScale;
            set {
                if (value != _transformScale) {
                    _transformScale = value;
                    OnPropertyChanged(nameof(TransformScale));
                    // ChromeHeight depends on the scale, so its binding is refreshed as well.
                    OnPropertyChanged(nameof(ChromeHeight));
                }
            }
        }

        /// <summary>
        /// The base height of 30 times the scale; for example, 1.5 gives 45.
        /// </summary>
        public double ChromeHeight => _chromeHeightBase * TransformScale;

        private double _transformScaleContext = 1.0;
        private double _transformScale = 1.0;
        private const double _chromeHeightBase = 30.0;
    }
}
