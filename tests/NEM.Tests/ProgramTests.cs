/*
 * Tests MainForm and Program against the shared static settings and the current user's registry.
 * They cover the hidden start, saving settings to a file or the registry together with the Run
 * key, loading with the file taking priority, activation only after validation, and auto
 * activation by network identity. Tests that change Globals.ApplicationSettings put back a default
 * or fresh value when they finish.
 */
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace NEM.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartHiddenShowsOnlyTheTrayIcon()
        {
            Globals.ApplicationSettings.StartHidden = true;
            try
            {
                using (MainForm lvForm = new MainForm())
                {
                    // The first Show finds no window handle yet, so SetVisibleCore creates one and
                    // keeps the form hidden while the tray icon is visible.
                    lvForm.Show();
                    Assert.False(lvForm.Visible);
                    Assert.True(lvForm.TrayIcon.Visible);

                    // The handle now exists, so this Show is not held back, just as with the tray
                    // icon's double click.
                    lvForm.Show();
                    Assert.True(lvForm.Visible);
                }
            }
            finally
            {
                // Resetting in finally keeps a failed assert from leaving later forms hidden.
                Globals.ApplicationSettings.StartHidden = false;
            }
        }

        [Fact]
        public void SavedSettingsLoadAtStartFileFirst()
        {
            // The test host's folder stands for the program's.
            Globals.ApplicationFolderPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // The settings file path is the folder path followed directly by Application Settings,
            // with no extension.
            string lvFile = Globals.ApplicationFolderPath + "Application Settings";
            using (MainForm lvForm = new MainForm())
            {
                // With AutoStart true, saving must put the executable path under the Run key.
                Globals.ApplicationSettings = new ApplicationSettings { MainSaveType = SaveType.Registry, LogFileName = "registry.log", AutoStart = true };
                lvForm.SaveSettings();
                using (RegistryKey lvRun = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    Assert.Equal(Application.ExecutablePath, lvRun.GetValue("Network Environment Manager"));
                }

                // With AutoStart false, the value is deleted. Passing false to DeleteValue means a
                // missing value does not throw.
                Globals.ApplicationSettings = new ApplicationSettings { MainSaveType = SaveType.File, LogFileName = "file.log", AutoStart = false };
                lvForm.SaveSettings();
                using (RegistryKey lvRun = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    Assert.Null(lvRun.GetValue("Network Environment Manager"));
                }
            }

            // A fresh ApplicationSettings clears LogFileName, so reading file.log shows that the
            // file won over the earlier registry save.
            Globals.ApplicationSettings = new ApplicationSettings();
            Assert.True(Program.LoadSettings());
            Assert.Equal("file.log", Globals.ApplicationSettings.LogFileName);

            Globals.ApplicationSettings.LogFileName = "registry again.log";
            // The two asserts after this save check the rename to .bak, so the next load finds no
            // file and falls back to the registry.
            Assert.True(Globals.SaveApplicationSettings(SaveType.Registry));
            Assert.False(File.Exists(lvFile));
            Assert.True(File.Exists(lvFile + ".bak"));
            Globals.ApplicationSettings = new ApplicationSettings();
            Assert.True(Program.LoadSettings());
            Assert.Equal("registry again.log", Globals.ApplicationSettings.LogFileName);
            // The reset keeps later tests from inheriting the loaded settings.
            Globals.ApplicationSettings = new ApplicationSettings();
        }

        [Fact]
        public void ActivateAppliesOnlyAValidProfile()
        {
            using (MainForm lvForm = new MainForm())
            {
                NetworkProfileClass lvProfile = new NetworkProfileClass { AllowNotification = true };
                lvProfile.IPAddressInfo.NetworkCard = Helpers.Loopback();
                // Port 0 fails ProxyInfo.Validate, so this activation must stop after exactly one
                // message box and change nothing.
                lvProfile.ProxyInformation = new ProxyInfo { EnableProxy = true, IPAddress = "127.0.0.1", Port = 0 };
                object lvProxyBefore = Helpers.InternetSetting("ProxyServer");

                Assert.Equal(1, Helpers.CloseMessageBoxes(() => Assert.False(lvForm.ActivateProfile(lvProfile))));
                Assert.Equal(lvProxyBefore, Helpers.InternetSetting("ProxyServer"));
                // NotSame shows that ActivateProfile returned before copying the card into
                // NetwrokConnection.
                Assert.NotSame(lvProfile.IPAddressInfo.NetworkCard, lvProfile.NetwrokConnection);

                // Port 8080 passes validation. The notification that follows is a balloon tip, not
                // a message box, so this call does not need CloseMessageBoxes.
                lvProfile.ProxyInformation.Port = 8080;
                Assert.True(lvForm.ActivateProfile(lvProfile));
                Assert.Equal("127.0.0.1:8080", Helpers.InternetSetting("ProxyServer"));
                Assert.Same(lvProfile.IPAddressInfo.NetworkCard, lvProfile.NetwrokConnection);
            }
        }

        [Fact]
        public void AutoActivateTakesTheProfileWhoseIdentityMatches()
        {
            Helpers.ArpTable("02:00:5e:10:00:02");
            using (MainForm lvForm = new MainForm())
            {
                // This profile keeps its defaults and is not expected to match, as the assert
                // below checks.
                lvForm.Profiles.Add(new NetworkProfileClass());
                foreach (string lvMac in new[] { "02-00-5E-10-00-03", "02-00-5E-10-00-02" })
                {
                    NetworkProfileClass lvProfile = new NetworkProfileClass { AllowNotification = false };
                    lvProfile.IPAddressInfo.NetworkCard = Helpers.Loopback();
                    // The port is the profile count before adding, 1 for the first identity and 2
                    // for the second, so the ProxyServer value written shows which profile was
                    // activated.
                    lvProfile.ProxyInformation = new ProxyInfo { EnableProxy = true, IPAddress = "127.0.0.1", Port = lvForm.Profiles.Count };
                    lvProfile.AutoActivateSettings.Enable = true;
                    lvProfile.AutoActivateSettings.NetworkIdentity.DhcpAddress = "127.0.0.1";
                    lvProfile.AutoActivateSettings.NetworkIdentity.DhcpMacAddress = lvMac;
                    lvForm.Profiles.Add(lvProfile);
                }

                // The profile with MAC ending 03 does not match. The one ending 02 differs from
                // the table only in letter case and separators, and it is expected to match.
                Assert.False(lvForm.Profiles[0].AutoActivateSettings.NetworkIdentity.Matches());
                Assert.False(lvForm.Profiles[1].AutoActivateSettings.NetworkIdentity.Matches());
                lvForm.AutoActivateProfile();
                // The port 2 shows that FirstOrDefault skipped the two profiles that do not match
                // and activated the third.
                Assert.Equal("127.0.0.1:2", Helpers.InternetSetting("ProxyServer"));
            }
        }
    }
}
