/*
 * Holds the auto-activation settings of one profile, laid out for a property grid through the
 * Category, DisplayName and Description attributes. AutoActivate pairs an on/off switch with a
 * nested NetworkIdentity. NetworkIdentity stores up to three markers of a network: a DNS suffix, a
 * DHCP server address and that server's MAC. Its Matches method tests them against the live
 * machine through NetworkInterface and the NetworkFunctions ping and ARP helpers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using NEM.Networking_Classes;

namespace NEM {
    public class AutoActivate {
        /// <summary>
        /// Off by default, so a new profile never auto-activates until this is set.
        /// </summary>
        private bool _Enable = false;
        private NetworkIdentity _NetworkIdentity = new NetworkIdentity();

        public AutoActivate() {
        }

        [Category("Auto Activate Settings")]
        [Description("Enable Auto Activate for this Profile.")]
        [DisplayName("1 - Enable")]
        public bool Enable {
            get {
                return _Enable;
            }
            set {
                _Enable = value;
            }
        }

        /// <summary>
        /// ExpandableObjectConverter lets the grid open the nested NetworkIdentity and edit its
        /// three fields in place.
        /// </summary>
        [Description("Network Identity will be used to Auto Activate a Profile.")]
        [DisplayName("Network Identity")]
        [Category("Network Identity")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NetworkIdentity NetworkIdentity {
            get {
                return _NetworkIdentity;
            }
            set {
                _NetworkIdentity = value;
            }
        }

        public override string ToString() {
            return "Setup Auto Activation";
        }

    }

    /// <summary>
    /// Each field treats string.Empty as "not set", and Matches skips any check whose field is
    /// empty.
    /// </summary>
    public class NetworkIdentity {
        private string _dnsSuffix = string.Empty;
        private string _DhcpAddress = string.Empty;
        private string _DhcpMacAddress = string.Empty;

        public NetworkIdentity() {
        }

        [Category("DNS Information")]
        [DisplayName("DNS Suffix Name")]
        [Description("The name of the DNS Suffix.")]
        public string DnsSuffixName
        {
            get { return _dnsSuffix; }
            set { _dnsSuffix = value; }
        }

        [DisplayName("DHCP Address")]
        [Category("DHCP Information")]
        [Description("The Address of the DHCP Server.")]
        public string DhcpAddress
        {
            get { return _DhcpAddress; }
            set { _DhcpAddress = value; }
        }

        [DisplayName("DHCP MacAddress")]
        [Description("The Mac Address of the DHCP Server.")]
        [Category("DHCP Information")]
        public string DhcpMacAddress
        {
            get { return _DhcpMacAddress; }
            set { _DhcpMacAddress = value; }
        }

        /// <summary>
        /// True when at least one value is set and each value set holds now: the DNS suffix of an
        /// interface that is up, a DHCP server that answers a ping, and that server's MAC.
        /// </summary>
        public bool Matches() {
            bool lvSuccess;
            // With nothing set there is nothing to test, so an empty identity fails rather than
            // matching every network.
            if (_dnsSuffix == string.Empty && _DhcpAddress == string.Empty && _DhcpMacAddress == string.Empty) {
                return false;
            }

            // The suffix must equal that of an interface that is currently up, compared with
            // ordinary case-sensitive string equality.
            if (_dnsSuffix != string.Empty && !NetworkInterface.GetAllNetworkInterfaces().Any(lvInterface =>
                lvInterface.OperationalStatus == OperationalStatus.Up && lvInterface.GetIPProperties().DnsSuffix == _dnsSuffix)) {
                return false;
            }

            // The DHCP address only has to answer a ping, and the outcome is read from the out
            // flag.
            if (_DhcpAddress != string.Empty) {
                NetworkFunctions.PingAddress(_DhcpAddress, out lvSuccess);
                if (!lvSuccess) {
                    return false;
                }
            }

            // The MAC is compared ignoring case, so "AA-BB-CC-DD-EE-FF" matches
            // "aa-bb-cc-dd-ee-ff" from arp. The lookup uses _DhcpAddress, so with a MAC set but no
            // address, GetMacAddress returns an empty string and the match fails.
            return _DhcpMacAddress == string.Empty ||
                string.Equals(_DhcpMacAddress, NetworkFunctions.GetMacAddress(_DhcpAddress, out lvSuccess), StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() {
            return "Setup Network Identity";
        }
    }
}
