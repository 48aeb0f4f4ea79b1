/*
 * Base view model that gives each derived view model a display scale and a chrome height that
 * follows that scale.
 */
using nVe.ViewModel;

namespace nVe.ViewModel
{
    public class NveVMBase : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        private double _transformScaleContext = 1;
        public double TransformScaleContext
        {
            // Returns the main view model's scale rather than the stored field, so setting a new
            // value only raises the notification that makes bindings read that shared scale again.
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
        private double _transformScale = 1;
        public double TransformScale {
            get { return _transformScale; }
            set
            {
                if (value != _transformScale)
                {
                    _transformScale = value;
                    OnPropertyChanged("TransformScale");
                    // ChromeHeight is derived from the scale, so it is announced here too; for a
                    // scale of 1.5 it becomes 30 * 1.5 = 45.
                    OnPropertyChanged("ChromeHeight");
                }
            }
        }

        private const double _chromeHeightBase = 30;
        public double ChromeHeight {
            get { return _chromeHeightBase * this.TransformScale; }
        }
    }
}
