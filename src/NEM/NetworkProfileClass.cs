/*
 * Defines one network profile: its name, notes, IP settings, proxy settings, notification options
 * and auto-activate settings, marked [Serializable] and shown in a property grid through its
 * attributes. AcitvateProfile applies the profile in a fixed order. It first pushes IP settings to
 * the network connection, then writes the proxy address and on/off flag into the current user's
 * Internet Settings registry key, then tells WinINet to pick up the change. Validate gathers the
 * error messages of the proxy and IP parts into one string. Notification defaults are copied from
 * the global application settings when a profile object is created.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using NEM.Networking_Classes;
using Microsoft.Win32;
using System.Windows.Forms;

namespace NEM {
     [Serializable]
    class NetworkProfileClass {
        
        /// <summary>
        /// P/Invoke into WinINet; with a zero handle and no buffer, InternetSetOption is called
        /// here only to signal an option to all WinINet sessions of the process.
        /// </summary>
        [DllImport("wininet.dll")]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);
        public const int INTERNET_OPTION_SETTINGS_CHANGED = 39;
        public const int INTERNET_OPTION_REFRESH = 37;
        /// <summary>
        /// Results of the two InternetSetOption calls made by the most recent activation.
        /// </summary>
        bool settingsReturn, refreshReturn;

        private string _ProfileName = "New Profile";
        private string _PofileDescription = string.Empty;
        private string _Notes = string.Empty;
        private NetworkConnection _NetworkConnection = new NetworkConnection();
        private IPAddressInfo _IPAddressInfo = new IPAddressInfo();
        private ProxyInfo _ProxyInformation = new ProxyInfo();
        /// <summary>
        /// Both notification values are copied from Globals.ApplicationSettings when the profile is
        /// constructed, so later changes to the global settings leave existing profiles as they
        /// were.
        /// </summary>
        private bool _AllowNotifications = Globals.ApplicationSettings.NotificationSettings.Enable;
        private int _NotificationShowTime = Globals.ApplicationSettings.NotificationSettings.ShowTIme;
        private string _DisplayMessage = string.Empty;
        private AutoActivate _AutoActivateSettings = new AutoActivate();

        public NetworkProfileClass() {
        }

        [Description("Name of the Network Profile.")]
        [Category("0 - Network Profile Information")]
        [DisplayName("1 - Name")]
        public string ProfileName { 
            get {
                return _ProfileName;
            }
            set {
                _ProfileName = value;
            }
        }

        [Category("0 - Network Profile Information")]
        [Description("Information about this Profile.")]
        [DisplayName("2 - Description")]
        public string ProfileDescription {
            get {
                return _PofileDescription;
            }
            set {
                _PofileDescription = value;
            }
        }

        [Category("0 - Network Profile Information")]
        [Description("Extra Notes for this Profile.")]
        [Editor(typeof(FancyStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("3 - Profile Notes")]
        public string ProfileNotes {
            get {
                return _Notes;
            }
            set {
                _Notes = value;
            }
        }

        /// <summary>
        /// Browsable(false) keeps the connection out of the property grid, unlike the IP and proxy
        /// objects below.
        /// </summary>
        [Description("Network Connection")]
        [Browsable(false)]
        [Category("1 - Network Connection Info")]
        [DisplayName("Network Connection")]
        public NetworkConnection NetwrokConnection {
            get {
                return _NetworkConnection;
            }
            set {
                _NetworkConnection = value;
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("1 - Network Connection Info")]
        [DisplayName("IP Address Information")]
        [Description("Settings for the IP Address")]
        public IPAddressInfo IPAddressInfo {
            get {
                return _IPAddressInfo;
            }
            set {
                _IPAddressInfo = value;
            }
        }

        [Description("Information that will be used for Proxy.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("2 - Proxy Information")]
        [DisplayName("Proxy Information")]
        public ProxyInfo ProxyInformation {
            get {
                return _ProxyInformation;
            }
            set {
                _ProxyInformation = value;
            }
        }

        //NOTIFICATION
        [Category("3 - Notification")]
        [Description("Enable/Disable Notifications pop-ups for this Profile")]
        [DisplayName("1 - Enable Notifications")]
        public bool AllowNotification { 
            get
            {
                return _AllowNotifications;
            }
            set
            {
                _AllowNotifications = value;
            }
        }

        [Category("3 - Notification")]
        [DisplayName("2 - Show Time")]
        [Description("Time in Milliseconds for the pop-up to show.")]
        public int NotificationShowTime {
            get {
                return _NotificationShowTime;
            }
            set {
                _NotificationShowTime = value;
            }
        }

        [Description("Extra information to be displayed in the pop-up.")]
        [DisplayName("3 - Display Message")]
        [Category("3 - Notification")]
        public string DisplayMessage {
            get {
                return _DisplayMessage;
            }
            set {
                _DisplayMessage = value;
            }
        }
        
        [DisplayName("AutoActivate Settings")]
        [Category("4 - Auto Activate Profile")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Description("Settings to allow this profile to AutoActivate.")]
        public AutoActivate AutoActivateSettings {
            get {
                return _AutoActivateSettings;
            }
            set {
                _AutoActivateSettings = value;
            }
        }


        /// <summary>
        /// IP settings are applied outside the try block, so a failure there reaches the caller and
        /// the proxy registry is left untouched. Proxy failures are only shown in a message box.
        /// </summary>
        public void AcitvateProfile() {
            //Sets IPSettings to Adapter
            NetwrokConnection.SetIPSettings(IPAddressInfo);

            //Set Proxy Settings
            try {
                // Opened writable; if the key is missing OpenSubKey returns null, and the next
                // SetValue then throws into the catch below.
                RegistryKey registry = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", true);

                registry.SetValue("ProxyServer", ProxyInformation.IPAddress + ":" + ProxyInformation.Port);
                // An int value makes RegistryKey store ProxyEnable as a DWORD, 1 or 0.
                registry.SetValue("ProxyEnable", ProxyInformation.EnableProxy ? 1 : 0);
                registry.Close();

                //Successfully changes, wininet doesn't recognize the change without doing this.
                settingsReturn = InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SETTINGS_CHANGED, IntPtr.Zero, 0);
                // REFRESH follows SETTINGS_CHANGED, so WinINet first marks its settings as changed
                // and then reloads them.
                refreshReturn = InternetSetOption(IntPtr.Zero, INTERNET_OPTION_REFRESH, IntPtr.Zero, 0);
            }
            catch (Exception ex) {
                // The exception is reported to the user and swallowed, so the caller of this void
                // method cannot tell that the proxy step failed.
                MessageBox.Show(ex.Message);
            }
        }

        //VALIDATION
        public bool Validate(out string pReturnMessage) {
            // Both checks always run, so the message lists every failing part rather than only the
            // first one.
            bool _success = true;
            StringBuilder _stringBuilder = new StringBuilder();
            string _message = string.Empty;

            //Validate Proxy Info
            if (!ProxyInformation.Validate(out _message)) {
                _success = false;
                _stringBuilder.Append(_message + Environment.NewLine);
            }

            //Validate IP Address Info
            if (!IPAddressInfo.Validate(out _message)) {
                _success = false;
                _stringBuilder.Append(_message + Environment.NewLine);
            }

            // Each failing part adds its message plus a newline; when both pass, the message is an
            // empty string and the result is true.
            pReturnMessage = _stringBuilder.ToString();
            return _success;
        }

        public override string ToString() {
            // An empty name falls back to placeholder text, so the profile still shows a label in
            // lists and the grid.
            if (ProfileName != string.Empty) {
                return ProfileName;
            }
            else {
                return "Setup Network Profile";
            }
        }

    }
}
