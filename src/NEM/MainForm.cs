namespace NEM
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using NEM.Genaral_WinOS_Functions;
    using NEM.Networking_Classes;

    /// <summary>
    /// Main window: Profiles, Network Connections, Application Settings and Tools tabs, and a tray
    /// icon for as long as the program runs.
    /// </summary>
    internal class MainForm : Form
    {
        /// <summary>
        /// Profiles live for the run only.
        /// </summary>
        internal BindingList<NetworkProfileClass> Profiles = new BindingList<NetworkProfileClass>();
        internal NotifyIcon TrayIcon = new NotifyIcon();
        internal PropertyGrid devicePropertyGrid = new PropertyGrid();
        private ListBox profileListBox = new ListBox();
        private PropertyGrid profilePropertyGrid = new PropertyGrid();
        private PropertyGrid settingsPropertyGrid = new PropertyGrid();
        private TextBox toolsTextBox = new TextBox();
        private NetworkConnections _NetworkConnections = new NetworkConnections();

        public MainForm()
        {
            Text = "Network Environment Manager";
            Size = new Size(720, 520);
            TabControl lvTabs = new TabControl { Dock = DockStyle.Fill };
            Controls.Add(lvTabs);

            //Profiles
            TabPage lvPage = AddTab(lvTabs, "Profiles", profilePropertyGrid);
            Panel lvListPanel = new Panel { Dock = DockStyle.Left, Width = 220 };
            profileListBox.Dock = DockStyle.Fill;
            profileListBox.DataSource = Profiles;
            profileListBox.SelectedIndexChanged += (sender, e) => profilePropertyGrid.SelectedObject = profileListBox.SelectedItem;
            profilePropertyGrid.PropertyValueChanged += (sender, e) => Profiles.ResetItem(profileListBox.SelectedIndex);
            lvListPanel.Controls.Add(profileListBox);
            lvListPanel.Controls.Add(ButtonBar(
                NewButton("Add", (sender, e) => Profiles.Add(new NetworkProfileClass())),
                NewButton("Remove", (sender, e) => { if (profileListBox.SelectedItem != null) Profiles.Remove((NetworkProfileClass)profileListBox.SelectedItem); }),
                NewButton("Activate", (sender, e) => { if (profileListBox.SelectedItem != null) ActivateProfile((NetworkProfileClass)profileListBox.SelectedItem); })));
            lvPage.Controls.Add(lvListPanel);

            //Network Connections
            devicePropertyGrid.SelectedObject = _NetworkConnections;
            AddTab(lvTabs, "Network Connections", devicePropertyGrid).Controls.Add(ButtonBar(
                NewButton("Refresh", (sender, e) => { _NetworkConnections.GetConnectionsUpdate(); devicePropertyGrid.Refresh(); })));

            //Application Settings
            settingsPropertyGrid.SelectedObject = Globals.ApplicationSettings;
            AddTab(lvTabs, "Application Settings", settingsPropertyGrid).Controls.Add(ButtonBar(
                NewButton("Save", (sender, e) => SaveSettings())));

            //Tools
            toolsTextBox.Dock = DockStyle.Top;
            AddTab(lvTabs, "Tools", ButtonBar(
                NewButton("Ping", (sender, e) => Ping()),
                NewButton("Get MAC Address", (sender, e) => GetMacAddress()),
                NewButton("Test Proxy Credentials", (sender, e) => NetworkFunctions.TestProxyCredentials(toolsTextBox.Text)),
                NewButton("Windows Version", (sender, e) => new Windows_Information().WindowsVersion()))).Controls.Add(toolsTextBox);

            TrayIcon.Icon = SystemIcons.Application;
            TrayIcon.Text = Text;
            TrayIcon.Visible = true;
            TrayIcon.DoubleClick += (sender, e) => { Show(); WindowState = FormWindowState.Normal; Activate(); };

            NetworkChange.NetworkAddressChanged += NetworkAddressChanged;
            FormClosed += (sender, e) => { NetworkChange.NetworkAddressChanged -= NetworkAddressChanged; TrayIcon.Dispose(); };
        }

        /// <summary>
        /// With Start Hidden on, the first show only creates the window, so that the tray icon is
        /// all that shows until it is double clicked.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (!IsHandleCreated && Globals.ApplicationSettings.StartHidden)
            {
                CreateHandle();
                value = false;
            }

            base.SetVisibleCore(value);
        }

        /// <summary>
        /// Validates the profile and shows why when it fails; otherwise applies it through the
        /// network connection chosen in its IP settings and shows the notification pop-up.
        /// </summary>
        /// <param name="pProfile"></param>
        /// <returns></returns>
        internal bool ActivateProfile(NetworkProfileClass pProfile)
        {
            string lvMessage;
            if (!pProfile.Validate(out lvMessage))
            {
                MessageBox.Show(lvMessage);
                return false;
            }

            //AcitvateProfile applies the IP settings through NetwrokConnection.
            pProfile.NetwrokConnection = pProfile.IPAddressInfo.NetworkCard;
            pProfile.AcitvateProfile();

            if (pProfile.AllowNotification)
            {
                TrayIcon.ShowBalloonTip(pProfile.NotificationShowTime, pProfile.ProfileName, "Profile Activated." + Environment.NewLine + pProfile.DisplayMessage, ToolTipIcon.Info);
            }

            return true;
        }

        /// <summary>
        /// Activates the first profile set to Auto Activate whose Network Identity matches.
        /// </summary>
        internal void AutoActivateProfile()
        {
            NetworkProfileClass lvProfile = Profiles.FirstOrDefault(lvItem => lvItem.AutoActivateSettings.Enable && lvItem.AutoActivateSettings.NetworkIdentity.Matches());
            if (lvProfile != null)
            {
                ActivateProfile(lvProfile);
            }
        }

        /// <summary>
        /// Raised on a thread of the network change listener, so the work moves to the window's.
        /// </summary>
        private void NetworkAddressChanged(object sender, EventArgs e)
        {
            BeginInvoke(new Action(AutoActivateProfile));
        }

        /// <summary>
        /// Saves the Application Settings by their Save Method, and adds the program to or removes
        /// it from the current user's Run key by Automatically Start Application.
        /// </summary>
        internal void SaveSettings()
        {
            if (!Globals.SaveApplicationSettings(Globals.ApplicationSettings.MainSaveType))
            {
                MessageBox.Show("Application Settings could not be saved.");
            }

            using (RegistryKey lvKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                if (Globals.ApplicationSettings.AutoStart)
                {
                    lvKey.SetValue("Network Environment Manager", Application.ExecutablePath);
                }
                else
                {
                    lvKey.DeleteValue("Network Environment Manager", false);
                }
            }

            Globals.Logger.FolderPath = Globals.ApplicationSettings.LogFolderPath;
            Globals.Logger.FileName = Globals.ApplicationSettings.LogFileName;
        }

        private void Ping()
        {
            bool lvSuccess;
            NetworkFunctions.PingAddress(toolsTextBox.Text, out lvSuccess);
            MessageBox.Show(lvSuccess ? $"Ping to {toolsTextBox.Text} succeeded." : $"Ping to {toolsTextBox.Text} failed.");
        }

        private void GetMacAddress()
        {
            bool lvSuccess;
            string lvMacAddress = NetworkFunctions.GetMacAddress(toolsTextBox.Text, out lvSuccess);
            MessageBox.Show(lvSuccess ? $"MAC Address of {toolsTextBox.Text}: {lvMacAddress}" : $"No MAC Address found for {toolsTextBox.Text}.");
        }

        private static TabPage AddTab(TabControl pTabs, string pText, Control pFill)
        {
            TabPage lvPage = new TabPage(pText);
            pFill.Dock = DockStyle.Fill;
            lvPage.Controls.Add(pFill);
            pTabs.TabPages.Add(lvPage);
            return lvPage;
        }

        private static FlowLayoutPanel ButtonBar(params Button[] pButtons)
        {
            FlowLayoutPanel lvBar = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            lvBar.Controls.AddRange(pButtons);
            return lvBar;
        }

        private static Button NewButton(string pText, EventHandler pClick)
        {
            Button lvButton = new Button { Text = pText, AutoSize = true };
            lvButton.Click += pClick;
            return lvButton;
        }
    }
}
