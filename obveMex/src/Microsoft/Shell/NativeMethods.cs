/*
 * Splits a Windows command line into separate argument strings through shell32's
 * CommandLineToArgvW. Each returned wide string is copied into a managed array, and the native
 * block is released with LocalFree afterward. It also declares a delegate shape for window-message
 * handlers that report through an out flag whether they handled the message.
 */
namespace Microsoft.Shell
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.ComponentModel;

    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        [DllImport(
            "shell32.dll",
            CharSet = CharSet.Unicode,
            EntryPoint = "CommandLineToArgvW")]
        private static extern IntPtr _CommandLineToArgvW(
            [MarshalAs(UnmanagedType.LPWStr)] string cmdLine,
            out int numArgs);

        public static string[] CommandLineToArgvW(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                var numArgs = 0;
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                var result = new string[numArgs];

                for (var i = 0; i < numArgs; i++)
                {
                    // Each slot of the native array is one pointer wide, so argument i sits at i
                    // times the pointer size; in a 64-bit process the third argument is read at
                    // offset 16.
                    var currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }

                return result;
            }
            finally
            {
                var ptrAfterFree = _LocalFree(argv);
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);

        public delegate IntPtr MessageHandler(
            WM uMsg,
            IntPtr wParam,
            IntPtr lParam,
            out bool handled);
    }
}
