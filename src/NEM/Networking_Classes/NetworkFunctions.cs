/*
 * Static helpers for network tests. PingAddress pings a host, logs its call and any error, and
 * reports reachability through an out flag. GetMacAddress runs "arp -a" for an IP address and
 * rebuilds the MAC from the dash-separated output. TestProxyCredentials sends an HTTP request with
 * the default network credentials and reports whether it gets a 200 reply.
 */
using System.Net.NetworkInformation;
using System;
using System.Net;

namespace NEM.Networking_Classes {
    public static class NetworkFunctions {

        /// <summary>
        /// pSuccess is true only for an IPStatus.Success reply; any exception from Send is logged
        /// and yields false.
        /// </summary>
        public static PingReply PingAddress(string pAddress, out bool pSuccess) {
            PingReply _reply = null;
            Ping _Ping = new Ping();

            pSuccess = false;

            // Logs entry with the address before pinging.
            Globals.Logger.LogMessage(string.Format("*****Enter Function***** \nFunction: [{0}] \n Parameters: [{1}]","PingAddress(string pAddress,out bool pSuccess)",pAddress),null);

            try {
                PingReply _preply = _Ping.Send(pAddress);
                if (_preply.Status == IPStatus.Success) {
                    pSuccess = true;
                }
                else {
                    pSuccess = false;
                }
            }
            catch (Exception ex) {
                pSuccess = false;
                Globals.Logger.LogMessage(string.Format("Error trying to ping address {0}", pAddress), ex);
            }

            _Ping.Dispose();
            return _reply;
        }

        /// <summary>
        /// Only literal IP addresses are accepted; any other text returns an empty string with
        /// pSuccess false and runs no process.
        /// </summary>
        public static string GetMacAddress(string pAddress, out bool pSuccess) {

            IPAddress _ipAddress;
            if (!IPAddress.TryParse(pAddress, out _ipAddress)) {
                pSuccess = false;
                return string.Empty;
            }

            System.Diagnostics.Process newPro = new System.Diagnostics.Process();
            string _macStringAddress = string.Empty;
            string _Output = string.Empty;
            bool _Success = true;
            try {
                newPro.StartInfo.FileName = "arp";
                newPro.StartInfo.Arguments = "-a " + _ipAddress.ToString();
                newPro.StartInfo.UseShellExecute = false;
                newPro.StartInfo.RedirectStandardOutput = true;
                newPro.StartInfo.CreateNoWindow = true;
                newPro.Start();
                _Output = newPro.StandardOutput.ReadToEnd();

                string[] StrMacAddress = _Output.Split('-');

                // Too few pieces, for example when arp has no entry for the address, gives an
                // empty string and false.
                if (StrMacAddress.Length >= 8) {
                    _macStringAddress = StrMacAddress[3].Substring(Math.Max(0, StrMacAddress[3].Length - 2)) +
                                    "-" + StrMacAddress[4] + "-" + StrMacAddress[5] + "-" + StrMacAddress[6] + "-"
                                    + StrMacAddress[7] + "-" + StrMacAddress[8].Substring(0, 2);
                }
                else {
                    _Success = false;
                    _macStringAddress = string.Empty;
                }

            }
            catch(Exception ex) {
                _Success = false;
                // On an exception the returned string is the exception message, so only pSuccess
                // tells it apart from a MAC.
                _macStringAddress = ex.Message;
            }
            finally {
                newPro.Dispose();
            }

            pSuccess = _Success;

            return _macStringAddress;
        }

        /// <summary>
        /// Sends a request to pUriString with a 5-second timeout and the process's default
        /// credentials. The result is true only for HTTP 200; any exception, including error
        /// statuses that GetResponse throws as WebException, leaves it false.
        /// </summary>
        public static bool TestProxyCredentials(string pUriString) {
            bool _success = false;
            try {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(pUriString);
                req.Timeout = 5000;
                req.Credentials = CredentialCache.DefaultNetworkCredentials;
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                if (resp.StatusCode == HttpStatusCode.OK) {
                    Console.WriteLine("IsSIPServerAvailable: " + resp.StatusCode);
                    _success = true;
                }
                resp.Close();
            }
            catch (Exception) {

            }
            
            // The outcome is shown in a message box before it is returned.
            System.Windows.Forms.MessageBox.Show(_success.ToString());
            return _success;
        }

    }
}
