using nVe.ViewModel.Dialogs;
using nVe.ViewModel;
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;

namespace IPMaintenance
{
    /// <summary>
    /// Command-line entry that validates its arguments, skips an IPv4 address already present on
    /// the adapter, and otherwise adds it through the IP helper API; DELETE removes an address the
    /// adapter holds the way the window does. Every failure is reported in a dialog, except with
    /// ADD_NODIALOG, which reports through the exit code alone.
    /// </summary>
    internal class CommandLine
    {
        /// <summary>
        /// Returns 0 on success, when the address to add already exists or when the address to
        /// delete is not there, -1 for bad arguments, -3 when no adapter matched, and 2 when the add
        /// or delete fails.
        /// </summary>
        public static int CmdLineProcessor(string command, string ip, string mask, string adapterName)
        {
            Action<string, string, DIALOG_ICON> show = command.ToUpperInvariant() == "ADD_NODIALOG" ? (title, message, icon) => { } : ViewModelLocator.Main.ShowOkDialog;

            // Upper-casing makes the command match regardless of case, so "add" and "Add" both
            // pass the check below.
            command = command.ToUpperInvariant();
            if (command != "ADD" && command != "ADD_NODIALOG" && command != "DELETE")
            {
                show("IP Configuration Error", command + " is not a supported command", DIALOG_ICON.Error);
                return -1;
            }

            if (!IPAddress.TryParse(ip, out IPAddress ipadr))
            {
                show("IP Configuration Error", ip + " is not in proper IP notation", DIALOG_ICON.Error);
                return -1;
            }

            if (!IPAddress.TryParse(mask, out IPAddress ipmask))
            {
                show("IP Configuration Error", mask + " is not in proper IP mask notation", DIALOG_ICON.Error);
                return -1;
            }

            bool ipExists = false;
            int index = -1;
            string foundAdapterName = string.Empty;
            // IPInfo's return value is ignored; only the ref outputs are used.
            IPInfo(ipadr, adapterName, ref ipExists, ref index, ref foundAdapterName);
            if (ipExists && command != "DELETE")
            {
                // An address already present counts as success, so running the same command twice
                // does nothing the second time.
                return 0;
            }
            else if (index == -1)
            {
                show("IP Configuration Error", "Could not find an adapter with a valid Gateway. Please run IPMaintenance and add the IP manually", DIALOG_ICON.Error);
                return -3;
            }

            int NTE = 0;
            int rc = 0;
            if (command == "DELETE")
            {
                // An address the adapter does not hold leaves nothing to delete, so running the
                // same command twice does nothing the second time.
                if (!ipExists)
                {
                    return 0;
                }
                try
                {
                    // As the window's Delete: the address's context from the adapter list, then
                    // the delete itself.
                    int context = MainViewModel.GetContext(ip);
                    if (context != -1 && Iphlpapi.DeleteIPAddress(context) == 0)
                    {
                        return 0;
                    }
                    show("IP Configuration Error", $"Unable to delete the IP address {ip}", DIALOG_ICON.Error);
                }
                catch (Exception ex)
                {
                    show("IP Configuration Error", $"\n****\nException: {ex}", DIALOG_ICON.Error);
                }
                return 2;
            }
            if (command == "ADD" || command == "ADD_NODIALOG")
            {
                try
                {
                    int a = BitConverter.ToInt32(ipadr.GetAddressBytes(), 0);
                    int b = BitConverter.ToInt32(ipmask.GetAddressBytes(), 0);
                    var result = Iphlpapi.AddIPAddress(a, b, index, ref NTE, ref rc);
                    if (result != 0)
                    {
                        if (result == 0x5)
                        {
                            show("IP Configuration Error", $"Could not add {ip}, error code is: access denied", DIALOG_ICON.Error);
                            return 2;
                        }

                        // 1221 is treated as success; the add is not reported as an error in that
                        // case.
                        if (result != 1221)
                        {
                            show("IP Configuration Error", $"Could not add {ip}, error code is: {result}.", DIALOG_ICON.Error);
                            return 2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    show("IP Configuration Error", $"\n****\nException: {ex}", DIALOG_ICON.Error);
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Retrieves information about the IP specified. If the IP address exists on a network
        /// adapter, true is returned and parameters are filled in with adapter information.
        /// </summary>
        /// <param name="ip">IP to test for existance</param>
        /// <param name="ipExists">TRUE if the IP address exists on the adapter</param>
        /// <param name="index">Index of adapter where this IP address is/will be added.</param>
        /// <param name="foundAdapterName">Name of the adapter found</param>
        public static int IPInfo(IPAddress ip, string adapter, ref bool ipExists, ref int index, ref string foundAdapterName)
        {
            bool found = false;
            ipExists = false;
            index = -1;
            // Accepts names in the "Ethernet adapter X" form used by ipconfig output by stripping
            // that prefix.
            string targetName = adapter.Replace("Ethernet adapter ", "");
            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // An empty adapter name matches every interface, so the first one enumerated
                // supplies the index, and every adapter is searched for the address.
                if (adapter.Length == 0 || targetName.Equals(ni.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!found)
                    {
                        found = true;
                        // Only the first match sets the index, so later matches cannot change
                        // which adapter the add targets unless one of them already holds the
                        // address.
                        index = ni.GetIPProperties().GetIPv4Properties().Index; // will be used in add, just setting it now
                        foundAdapterName = ni.Name;
                    }
                    if (ni.GetIPProperties().UnicastAddresses.Count > 0)
                    {
                        foreach (var unicast in ni.GetIPProperties().UnicastAddresses)
                        {
                            // Only consider operational IP4 adapters
                            if (unicast.Address.AddressFamily == AddressFamily.InterNetwork
                                && unicast.IPv4Mask != default
                                && unicast.DuplicateAddressDetectionState != DuplicateAddressDetectionState.Tentative)
                            {
                                if (ip.ToString() == unicast.Address.ToString())
                                {
                                    ipExists = true;
                                    index = ni.GetIPProperties().GetIPv4Properties().Index;
                                    foundAdapterName = ni.Name;
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }
            return 0;
        }
    }
}
