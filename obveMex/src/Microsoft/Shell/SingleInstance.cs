namespace Microsoft.Shell
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Window message ids as NativeMethods.MessageHandler receives them; no message is handled, so
    /// none is named.
    /// </summary>
    internal enum WM
    {
    }

    /// <summary>
    /// Keeps one running instance per user. The first instance holds a named mutex and serves an
    /// IPC channel; a later launch sends its command line there (to SignalExternalCommandLineArgs
    /// on the first instance's dispatcher) and returns false.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string RemoteServiceName = "SingleInstanceApplicationService";

        private static Mutex singleInstanceMutex;
        private static IpcServerChannel channel;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + Environment.UserName;
            string channelName = applicationIdentifier + ":SingleInstanceIPCChannel";

            bool firstInstance;
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                channel = new IpcServerChannel(channelName);
                ChannelServices.RegisterChannel(channel, true);
                RemotingServices.Marshal(new IPCRemoteService(), RemoteServiceName);
            }
            else
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), true);
                var firstInstanceService = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), "ipc://" + channelName + "/" + RemoteServiceName);
                firstInstanceService.InvokeFirstInstance(NativeMethods.CommandLineToArgvW(Environment.CommandLine));
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }

        private class IPCRemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Func<IList<string>, bool>(((TApplication)Application.Current).SignalExternalCommandLineArgs), args);
            }

            // The service lives as long as the first instance.
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
