/*
 * An application exception type plus static helpers that log an exception and optionally show its
 * message in a message box. Each generic handler picks its branch by the exact static type
 * argument, not the runtime type. TException must be Exception or NveException
 * (HandleCriticalException also takes DllNotFoundException); otherwise ArgumentException is
 * thrown. The shorter overloads only supply a default title string and forward. Logging goes
 * through the protected static hooks at the top, and the NveException branches usually call both
 * the App and plain variants.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;

namespace nVe.Utils
{
    /// <summary>
    /// Marked serializable together with the protected serialization constructor below, which
    /// serialization calls to rebuild the exception.
    /// </summary>
    [Serializable]
    public class NveException : Exception
    {
        /// <summary>
        /// These are the hooks the handlers below pass the exception message to.
        /// HandleWarningException and HandleErrorException use the W pair, and every other handler
        /// uses the E pair.
        /// </summary>
        protected static void ILog(string msg)
        {
        }

        protected static void WLog(string msg)
        {
        }

        protected static void ELog(string msg)
        {
        }

        protected static void VLog(string msg)
        {
        }

        protected static void NLog(string msg)
        {
        }

        protected static void ILogApp(string msg)
        {
        }

        protected static void WLogApp(string msg)
        {
        }

        protected static void ELogApp(string msg)
        {
        }

        protected static void VLogApp(string msg)
        {
        }

        protected static void NLogApp(string msg)
        {
        }

        /// <summary>
        /// A null ex is rejected with ArgumentNullException before anything is logged. Otherwise
        /// the message goes to both E hooks and, unless bShowMessage is false, to a plain message
        /// box.
        /// </summary>
        public static void HandleCfgDataException(NveException ex, string errTitle, bool bShowMessage = true)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }

            ELogApp(ex.Message);
            ELog(ex.Message);

            if (bShowMessage == true)
            {
                // present user with simple message rather than technical error message
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Forwards with "Configuration Error" as the title argument.
        /// </summary>
        public static void HandleCfgDataException(NveException ex, bool ShowOnUser = true)
        {
            HandleCfgDataException(ex, "Configuration Error", ShowOnUser);
        }

        /// <summary>
        /// Example: passing a caught IOException directly infers TException as IOException and
        /// throws ArgumentException; passing it typed as Exception reaches the first branch. A null
        /// t of an accepted type passes the type check and then throws at ex.Message.
        /// </summary>
        public static void HandleNodeDataException<TException>(TException t, string errTitle, bool bShowMessage = true)
        {
            if (typeof(TException) == typeof(Exception))
            {
                // The double cast through object is needed because C# will not convert an
                // unconstrained type parameter straight to a class type.
                Exception ex = (Exception)(object)t;
                ELogApp(ex.Message);
                // present user with simple message rather than technical error message
                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else if (typeof(TException) == typeof(NveException))
            {
                NveException ex = (NveException)(object)t;
                ELogApp(ex.Message);
                ELog(ex.Message);

                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                throw new ArgumentException("NveException::HandleDataException bad argument type");
            }
        }

        /// <summary>
        /// Forwards with "Node Data Error" as the title argument.
        /// </summary>
        public static void HandleNodeDataException<TException>(TException t, bool ShowOnUser = true)
        {
            HandleNodeDataException(t, "Node Data Error", ShowOnUser);
        }


        /// <summary>
        /// Unlike the other handlers, both branches here write only to the App hook.
        /// </summary>
        public static void HandleLogDataException<TException>(TException t, bool bShowMessage = true)
        {
            if (typeof(TException) == typeof(Exception))
            {
                Exception ex = (Exception)(object)t;
                ELogApp(ex.Message);
                // present user with simple message rather than technical error message
                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else if (typeof(TException) == typeof(NveException))
            {
                NveException ex = (NveException)(object)t;
                ELogApp(ex.Message);

                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                throw new ArgumentException("NveException::HandleLogDataException bad argument type");
            }
        }

        /// <summary>
        /// Always shows a box, with no option to suppress it. NveException and Exception get a
        /// "Critical Error" caption and error icon. DllNotFoundException gets a plain box and, like
        /// Exception, is logged only through the App hook.
        /// </summary>
        public static void HandleCriticalException<TException>(TException t)
        {
            if (typeof(TException) == typeof(DllNotFoundException))
            {
                DllNotFoundException ex = (DllNotFoundException)(object)t;
                ELogApp(ex.Message);
                MessageBox.Show(ex.Message);
            }
            else if (typeof(TException) == typeof(NveException))
            {
                NveException ex = (NveException)(object)t;
                ELogApp(ex.Message);
                ELog(ex.Message);
                MessageBox.Show(ex.Message, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (typeof(TException) == typeof(Exception))
            {
                Exception ex = (Exception)(object)t;
                ELogApp(ex.Message);
                MessageBox.Show(ex.Message, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                throw new ArgumentException("NveException::HandleCriticalException bad argument type");
            }
        }

        // == Warnings ==

        public static void HandleWarningException<TException>(TException t, bool bShowMessage = true)
        {
            // Forwards with "Warning" as the title argument. The call resolves to the
            // three-parameter overload because the string fits errTitle.
            HandleWarningException(t, "Warning", bShowMessage);
        }

        public static void HandleWarningException<TException>(TException t, string errTitle, bool bShowMessage = true)
        {
            if (typeof(TException) == typeof(Exception))
            {
                Exception ex = (Exception)(object)t;
                WLogApp(ex.Message);
                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else if (typeof(TException) == typeof(NveException))
            {
                NveException ex = (NveException)(object)t;
                WLogApp(ex.Message);
                WLog(ex.Message);

                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                throw new ArgumentException("NveException::HandleDataException bad argument type");
            }
        }

        // == Errors ==

        public static void HandleErrorException<TException>(TException t, string errTitle, bool bShowMessage = true)
        {
            // Follows the same branches as HandleWarningException, logging through the W hooks.
            if (typeof(TException) == typeof(Exception))
            {
                Exception ex = (Exception)(object)t;
                WLogApp(ex.Message);
                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else if (typeof(TException) == typeof(NveException))
            {
                NveException ex = (NveException)(object)t;
                WLogApp(ex.Message);
                WLog(ex.Message);

                if (bShowMessage == true)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                throw new ArgumentException("NveException::HandleDataException bad argument type");
            }
        }

        public NveException()
        { }

        /// <summary>
        /// The message and inner-exception constructors pass their arguments to Exception
        /// unchanged.
        /// </summary>
        public NveException(string message) : base(message)
        { }

        public NveException(string message, Exception inner) : base(message, inner)
        { }

        // Constructor needed for serialization 
        // when exception propagates from a remoting server to the client.  
        protected NveException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
