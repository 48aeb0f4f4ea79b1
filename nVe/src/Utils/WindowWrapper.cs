using System;
using System.Windows;
using System.Windows.Interop;

namespace nVe.Utils
{
    /// <summary>
    /// A WPF window as a Win32 window handle (for native calls that take an owner window).
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public WindowWrapper(Window window)
        {
            Handle = new WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle { get; }
    }
}
