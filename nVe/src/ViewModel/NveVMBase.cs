/*
 * Base view model that adds display-scale properties and static logging helpers. TransformScale
 * drives the derived ChromeHeight, while TransformScaleContext reads its value from the main view
 * model. The ten log helpers differ only in level and in whether they tag a message as controller
 * or application. Each helper looks up the log service from the default container on every call.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using nVe.DataServices;

namespace nVe.ViewModel
{
    /// <summary>
    /// ViewModelBase contains minimal (optional) functionality:
    /// display scaling and logging helpers
    /// </summary>
    public class NveVMBase : ObservableRecipient
    {
        #region Fields
        private double _transformScaleContext = 1.0;
        private double _transformScale = 1.0;
        /// <summary>
        /// Unscaled chrome height; ChromeHeight multiplies it by TransformScale.
        /// </summary>
        private const Double _chromeHeightBase = 30.0;
        #endregion Fields

        #region Properties
        public double TransformScaleContext
        {
            // The getter returns the main view model's TransformScale, while the setter stores
            // into the field and raises the notification.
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
                    // ChromeHeight is computed from this value, so its change is announced as
                    // well.
                    OnPropertyChanged("ChromeHeight");
                }
            }
        }

        /// <summary>
        /// For example, at scale 1.5 this gives 30 × 1.5 = 45.
        /// </summary>
        public double ChromeHeight => _chromeHeightBase * TransformScale;

        #endregion Properties

        #region Log Functions
        static public void ILog(string msg)
        {
            // If no ILogDataService is registered, GetService yields null and the message is
            // dropped without error.
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_CONTROLLER, VWF.EnLogLevel.LLEVEL_INFO, msg);
        }
        static public void WLog(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_CONTROLLER, VWF.EnLogLevel.LLEVEL_WARNING, msg);
        }
        static public void ELog(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_CONTROLLER, VWF.EnLogLevel.LLEVEL_ERROR, msg);
        }
        static public void VLog(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_CONTROLLER, VWF.EnLogLevel.LLEVEL_VERBOSE, msg);
        }
        static public void NLog(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_CONTROLLER, VWF.EnLogLevel.LLEVEL_NOTICE, msg);
        }
        /// <summary>
        /// The App variants tag messages as LTYPE_APPLICATION instead of LTYPE_CONTROLLER; each
        /// maps to the same level as its controller counterpart.
        /// </summary>
        static public void ILogApp(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_APPLICATION, VWF.EnLogLevel.LLEVEL_INFO, msg);
        }
        static public void WLogApp(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_APPLICATION, VWF.EnLogLevel.LLEVEL_WARNING, msg);
        }
        static public void ELogApp(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_APPLICATION, VWF.EnLogLevel.LLEVEL_ERROR, msg);
        }
        static public void VLogApp(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_APPLICATION, VWF.EnLogLevel.LLEVEL_VERBOSE, msg);
        }
        static public void NLogApp(string msg)
        {
            var logsds = Ioc.Default.GetService<ILogDataService>();
            logsds?.LogMessage(VWF.EnLogType.LTYPE_APPLICATION, VWF.EnLogLevel.LLEVEL_NOTICE, msg);
        }
        #endregion
    }
}
