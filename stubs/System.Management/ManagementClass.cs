// Stand-in for WMI (System.Management) away from Windows, where Mono's System.Management throws
// NotImplementedException. It serves only Win32_NetworkAdapterConfiguration, built from this
// machine's interfaces; the adapter methods change the stand-in's own copy of an adapter, never
// this machine's network settings.
namespace System.Management
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using Microsoft.Win32;

    /// <summary>
    /// A WMI class, of which only Win32_NetworkAdapterConfiguration has instances.
    /// </summary>
    public class ManagementClass
    {
        /// <summary>
        /// Adapters changed through InvokeMethod, by SettingID; they stay as changed for the life of
        /// the process.
        /// </summary>
        internal static Dictionary<string, ManagementObject> ChangedAdapters = new Dictionary<string, ManagementObject>();

        private string _ClassName;

        public ManagementClass(string pClassName)
        {
            _ClassName = pClassName;
        }

        /// <summary>
        /// One instance for each interface of this machine. As on Windows, the registry keys the
        /// program writes into exist for each adapter reported.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            ManagementObjectCollection lvInstances = new ManagementObjectCollection();
            if (_ClassName != "Win32_NetworkAdapterConfiguration")
            {
                return lvInstances;
            }

            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings").Close();
            foreach (NetworkInterface lvInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\Interfaces\" + lvInterface.Id).Close();
                ManagementObject lvAdapter;
                if (!ChangedAdapters.TryGetValue(lvInterface.Id, out lvAdapter))
                {
                    lvAdapter = FromInterface(lvInterface);
                }
                lvInstances.Add(lvAdapter);
            }

            return lvInstances;
        }

        /// <summary>
        /// The properties WMI gives for an adapter, as string arrays where WMI has them. Only the
        /// IPv4 addresses are given, since Mono does not tell the IPv6 prefix lengths.
        /// </summary>
        private static ManagementObject FromInterface(NetworkInterface pInterface)
        {
            IPInterfaceProperties lvProperties = pInterface.GetIPProperties();
            List<UnicastIPAddressInformation> lvAddresses = lvProperties.UnicastAddresses
                .Where(lvAddress => lvAddress.Address.AddressFamily == AddressFamily.InterNetwork).ToList();

            ManagementObject lvAdapter = new ManagementObject();
            lvAdapter.Properties["Caption"] = pInterface.Name;
            lvAdapter.Properties["SettingID"] = pInterface.Id;
            lvAdapter.Properties["IPEnabled"] = pInterface.OperationalStatus != OperationalStatus.Down && lvProperties.UnicastAddresses.Count > 0;
            lvAdapter.Properties["IPAddress"] = lvAddresses.Select(lvAddress => lvAddress.Address.ToString()).ToArray();
            lvAdapter.Properties["IPSubnet"] = lvAddresses.Select(lvAddress => lvAddress.IPv4Mask.ToString()).ToArray();
            lvAdapter.Properties["DefaultIPGateway"] = lvProperties.GatewayAddresses.Select(lvGateway => lvGateway.Address.ToString()).ToArray();
            lvAdapter.Properties["DNSServerSearchOrder"] = lvProperties.DnsAddresses.Select(lvServer => lvServer.ToString()).ToArray();
            lvAdapter.Properties["DNSHostName"] = Dns.GetHostName();
            return lvAdapter;
        }
    }

    /// <summary>
    /// The instances that GetInstances returns.
    /// </summary>
    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    /// <summary>
    /// One Win32_NetworkAdapterConfiguration instance.
    /// </summary>
    public class ManagementObject
    {
        internal Dictionary<string, object> Properties = new Dictionary<string, object>();

        /// <summary>
        /// The value of a property, or null where the adapter has none, as WMI gives it.
        /// </summary>
        public object this[string pName]
        {
            get
            {
                object lvValue;
                Properties.TryGetValue(pName, out lvValue);
                return lvValue;
            }
        }

        public object GetPropertyValue(string pName)
        {
            return this[pName];
        }

        /// <summary>
        /// Changes this adapter's copy as the WMI method would and keeps it for later GetInstances;
        /// returns 0, WMI's success.
        /// </summary>
        public object InvokeMethod(string pMethodName, object[] pArgs)
        {
            switch (pMethodName)
            {
                case "EnableDHCP":
                    Properties["DHCPEnabled"] = true;
                    break;

                case "EnableStatic":
                    Properties["DHCPEnabled"] = false;
                    Properties["IPAddress"] = pArgs[0];
                    Properties["IPSubnet"] = pArgs[1];
                    break;

                case "SetGateways":
                    Properties["DefaultIPGateway"] = pArgs[0];
                    Properties["GatewayCostMetric"] = pArgs[1];
                    break;

                case "SetDNSServerSearchOrder":
                    Properties["DNSServerSearchOrder"] = pArgs[0];
                    break;

                default:
                    throw new NotSupportedException(pMethodName);
            }

            ManagementClass.ChangedAdapters[(string)Properties["SettingID"]] = this;
            return 0u;
        }
    }
}
