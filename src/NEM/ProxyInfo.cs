/*
 * Holds a profile's proxy switch, address and port so that a PropertyGrid can edit them, with the
 * numbered display names setting the order of the fields. Validate checks them before a profile is
 * activated and reports at most one problem, checking the address before the port.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace NEM {
    /// <summary>
    /// Proxy settings of a profile, written to the current user's Internet Settings by
    /// NetworkProfileClass.AcitvateProfile.
    /// </summary>
    [Serializable]
    public class ProxyInfo {
        private bool _EnableProxy = false;
        private string _IPAddress = string.Empty;
        private int _Port = 0;

        [Category("Proxy Information")]
        [DisplayName("1 - Enable Proxy")]
        [Description("Should the Proxy be used.")]
        public bool EnableProxy {
            get {
                return _EnableProxy;
            }
            set {
                _EnableProxy = value;
            }
        }

        [Category("Proxy Information")]
        [DisplayName("2 - Proxy Address")]
        [Description("The IP Address of the Proxy Server.")]
        public string IPAddress {
            get {
                return _IPAddress;
            }
            set {
                _IPAddress = value;
            }
        }

        [Category("Proxy Information")]
        [DisplayName("3 - Proxy Port")]
        [Description("The Port of the Proxy Server.")]
        public int Port {
            get {
                return _Port;
            }
            set {
                _Port = value;
            }
        }

        /// <summary>
        /// A disabled proxy always passes; an enabled one needs a valid address and a port from 1
        /// to 65535.
        /// </summary>
        /// <param name="pReturnMessage"></param>
        /// <returns></returns>
        public bool Validate(out string pReturnMessage) {
            bool lvReturn = true;
            string lvMessage = string.Empty;

            // When the proxy is off, neither field is checked, so an empty address with port 0
            // still passes.
            if (_EnableProxy) {
                if (!Globals.isVlaidIP(_IPAddress)) {
                    lvReturn = false;
                    lvMessage = "Please check Proxy Address as it did not pass validation.";
                }
                else if (_Port < 1 || _Port > IPEndPoint.MaxPort) {
                    lvReturn = false;
                    lvMessage = "Please check Proxy Port as it must be between 1 and 65535.";
                }
            }

            // The message is empty whenever the result is true.
            pReturnMessage = lvMessage;
            return lvReturn;
        }

        public override string ToString() {
            // This text is the same whatever the settings, so neither the address nor the port
            // shows in it.
            return "Setup Proxy Settings";
        }
    }
}
