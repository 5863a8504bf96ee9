/*
 * Lists the machine's network adapters through WMI's Win32_NetworkAdapterConfiguration class and
 * applies address settings to one of them. NetworkConnections fills its list on construction and
 * on each GetConnectionsUpdate, matching adapters to existing entries by caption. Each
 * NetworkConnection copies the first IP, subnet and gateway and all DNS servers from its WMI
 * object, and keeps that object. SetIPSettings uses the kept object to switch the adapter to DHCP
 * or to the static values of an IPAddressInfo, and when no object is held it finds one by matching
 * the card name.
 */
namespace NEM.Networking_Classes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.Windows.Forms;
    using System.Windows;
    using Microsoft.Win32;
    using System.ComponentModel;

    [Serializable]
    public class NetworkConnections
    {
        /// <summary>
        /// List of Network Connetions Found.
        /// </summary>
        private List<NetworkConnection> _NetworkConnections = new List<NetworkConnection>();

        public NetworkConnections()
        {
            // Constructing the collection queries WMI immediately.
            GetConnectionsUpdate();
        }

        #region Properties

        [DisplayName("Network Connection"),
        Description("List of all the network connections to be used."),
        Category("Network Connections")]
        public List<NetworkConnection> Connections
        {
            get { return _NetworkConnections; }
            set { _NetworkConnections = value; }
        }
        #endregion

        /// <summary>
        /// Pull list of Network Connects using WMI Objects.
        /// </summary>
        /// <returns></returns>
        public bool GetConnectionsUpdate()
        {
            // lvReturn drops to false if any adapter throws, but the loop goes on with the rest.
            bool lvReturn = true;
            bool lvAddConnection = true;

            ManagementClass lvClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection lvInstances = lvClass.GetInstances();
            foreach (ManagementObject lvCurrentObj in lvInstances)
            {
                try
                {
                    // An entry whose Name equals the adapter's Caption is refreshed and moved to
                    // the end. After an update, refreshed and new entries therefore follow WMI's
                    // order, while entries that no adapter matched stay at the front, unchanged.
                    if (_NetworkConnections.Where(lvConnection => lvConnection.Name == (string)lvCurrentObj["Caption"]).Count() > 0)
                    {
                        var lvTempConnection = _NetworkConnections.Where(lvConnection => lvConnection.Name == (string)lvCurrentObj["Caption"]).FirstOrDefault();
                        lvTempConnection.PopulateFromObj(lvCurrentObj);
                        _NetworkConnections.Remove(lvTempConnection);
                        _NetworkConnections.Add(lvTempConnection);
                    }
                    else
                    {
                        // The IPEnabled filter applies only to adapters not already listed;
                        // existing entries are refreshed regardless.
                        if (Globals.ApplicationSettings.OnlyIPEnabled)
                        {
                            if ((bool)lvCurrentObj["IPEnabled"])
                            {
                                lvAddConnection = true;
                            }
                            else
                            {
                                lvAddConnection = false;
                            }
                        }

                        if (lvAddConnection)
                        {
                            NetworkConnection lvConn = new NetworkConnection();
                            lvConn.PopulateFromObj(lvCurrentObj);
                            _NetworkConnections.Add(lvConn);
                            
                        }
                    }
                }
                catch (Exception)
                {
                    lvReturn = false;
                }

            }

            return lvReturn;
        }

        public override string ToString()
        {
            return "Network Connections.";
        }
    }

    [Serializable]
    public class NetworkConnection
    {
        /// <summary>
        /// Holds the WMI object from the last PopulateFromObj call, or from the lookup in
        /// SetIPSettings, and SetIPSettings invokes its methods.
        /// </summary>
        private ManagementObject _Connection;

        public NetworkConnection()
        {

        }

        #region Properties

        /// <summary>
        /// Name Of Connections
        /// </summary>
        private string _Name = string.Empty;

        [Category("Network Connection Info"),
        DisplayName("Network Connection Name"),
        Description("Name of the Network Connection")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }


        private string _IPAddress = string.Empty;

        [Category("IP Settings"),
        DisplayName("IP Address"),
        Description("IP Address")]
        public string IPAddress
        {
            get { return _IPAddress; }
            set { _IPAddress = value; }
        }

        private string _Subnet = string.Empty;

        [Category("IP Settings"),
        DisplayName("Subnet"),
        Description("Subnet")]
        public String Subnet
        {
            get { return _Subnet; }
            set { _Subnet = value; }
        }

        private string _Gateway = string.Empty;

        /// <summary>
        /// Gateway Address
        /// </summary>
        [Category("IP Settings"),
        DisplayName("Gateway"),
        Description("Gateway Address")]
        public String Gateway
        {
            get { return _Gateway; }
            set { _Gateway = value; }
        }

        private List<string> _DNSServers = new List<string>();

        [Category("IP Settings"),
        DisplayName("DNS Servers"),
        Description("List of DNS Servers")]
        public List<string> DnsServers
        {
            get { return _DNSServers; }
            set { _DNSServers = value; }
        }


        private string _DNSHostName = string.Empty;

        [Category("DNS Information"),
        DisplayName("DNS Host Name"),
        Description("Host Name of the DNS Server if found.")]
        public string DNSHostName
        {
            get { return _DNSHostName; }
            set { _DNSHostName = value; }
        }

        #endregion


        /// <summary>
        /// Load Data into Network Conenction class from a WMI Management Object
        /// </summary>
        /// <param name="pCurrentObj"></param>
        public void PopulateFromObj(ManagementObject pCurrentObj)
        {

            // Stored before the reads, so it stays set even if a read below throws, and the catch
            // passes that exception on to the caller.
            _Connection = pCurrentObj;
            try
            {
                _Name = pCurrentObj["Caption"].ToString();
                // GetProp keeps only the first element of each WMI array, such as the first of an
                // adapter's IPv4 and IPv6 addresses, and gives an empty string when the property
                // is null.
                _IPAddress = pCurrentObj.GetProp("IPAddress");
                _Subnet = pCurrentObj.GetProp("IPSubnet");
                _Gateway = pCurrentObj.GetProp("DefaultIPGateway");
                _DNSServers = pCurrentObj.GetPropList("DNSServerSearchOrder");
                // A null DNSHostName, as on an adapter without IP, gives an empty string.
                _DNSHostName = Convert.ToString(pCurrentObj["DNSHostName"]);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Set the IP Setting for this object using IPAddressInfo class.
        /// </summary>
        /// <param name="pAddressInfo"></param>
        /// <returns></returns>
        public bool SetIPSettings(IPAddressInfo pAddressInfo)
        {
            bool lvReturn = true;

            // The lookup runs only when no WMI object is held, and it keeps the first adapter
            // whose Caption equals the card's Name. If none matches, _Connection stays null and
            // the calls below throw into their catch blocks.
            if (_Connection == null)
            {
                var lvClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                var lvInstances = lvClass.GetInstances();

                foreach (ManagementObject lvCurrentObj in lvInstances)
                {
                    try
                    {
                        if (lvCurrentObj["Caption"].ToString() == pAddressInfo.NetworkCard.Name)
                        {
                            _Connection = lvCurrentObj;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        lvReturn = false;
                        MessageBox.Show(ex.Message);
                    }
                }
            }

            if (pAddressInfo.UseDHCP)
            {
                try
                {
                    // The DNS search order is cleared before EnableDHCP, so no static DNS entries
                    // remain once the adapter uses DHCP.
                    _Connection.InvokeMethod("SetDNSServerSearchOrder", new object[] { new string[] { } });
                    _Connection.InvokeMethod("EnableDHCP", null);
                }
                catch (Exception ex)
                {
                    lvReturn = false;
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                try
                {
                    // SettingID names the adapter's interface key under the Tcpip parameters in
                    // the local machine hive; if that key is missing, OpenSubKey returns null and
                    // the first SetValue throws.
                    object settingID = _Connection.GetPropertyValue("SettingID");
                    using (RegistryKey lvKey = Registry.LocalMachine
                    .OpenSubKey(@"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\Interfaces\" + settingID, true))
                    {
                        lvKey.SetValue("EnableDHCP", 0);
                        lvKey.SetValue("IPAddress", pAddressInfo.IP);
                        lvKey.SetValue("SubnetMask", pAddressInfo.Subnet);
                        lvKey.SetValue("DefaultIPGateway", pAddressInfo.Gateway);
                        // Only the first DNS server, or an empty string when the list is empty,
                        // goes into NameServer, while the full list goes to
                        // SetDNSServerSearchOrder below.
                        lvKey.SetValue("NameServer", (pAddressInfo.DnsServer.FirstOrDefault() == null) ? "" : pAddressInfo.DnsServer.FirstOrDefault());
                    }
                    // The WMI methods take arrays: here one address with one mask, then one
                    // gateway with metric 1.
                    _Connection.InvokeMethod("EnableStatic", new object[] { new string[] { pAddressInfo.IP }, new string[] { pAddressInfo.Subnet } });
                    _Connection.InvokeMethod("SetGateways", new object[] { new string[] { pAddressInfo.Gateway }, new ushort[] { 1 } });
                    _Connection.InvokeMethod("SetDNSServerSearchOrder", new object[] { pAddressInfo.DnsServer.ToArray() });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    lvReturn = false;
                    
                    // lvReturn is set, but the exception is rethrown, so in the static case
                    // callers see the exception rather than false.
                    throw;
                }
            }

            // The result reports only whether an exception was caught; the values that
            // InvokeMethod returns are not read.
            return lvReturn;
        }

        

        /// <summary>
        /// An empty name gives a prompt text instead.
        /// </summary>
        public override string ToString()
        {
            if (_Name != String.Empty)
            {
                return _Name;
            }

            return "Select Network Connection.";
        }
    }
}
