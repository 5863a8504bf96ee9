using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NEM.Networking_Classes;
using Xunit;

// The tests share the program's static settings, the registry and the WMI stand-in's adapters.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NEM.Tests
{
    internal static class Helpers
    {
        /// <summary>
        /// Runs pAction, closing each message box it shows from a timer on this thread; returns how
        /// many were shown.
        /// </summary>
        internal static int CloseMessageBoxes(Action pAction)
        {
            int lvOpen = Application.OpenForms.Count, lvShown = 0;
            using (Timer lvTimer = new Timer { Interval = 300 })
            {
                lvTimer.Tick += (sender, e) =>
                {
                    if (Application.OpenForms.Count > lvOpen)
                    {
                        lvShown++;
                        Application.OpenForms[Application.OpenForms.Count - 1].Close();
                    }
                };
                lvTimer.Start();
                pAction();
            }
            return lvShown;
        }

        /// <summary>
        /// The loopback adapter as NetworkConnections finds it.
        /// </summary>
        internal static NetworkConnection Loopback()
        {
            return new NetworkConnections().Connections.Single(lvConnection => lvConnection.Name == "lo");
        }

        /// <summary>
        /// Points the arp stand-in at a table that holds 127.0.0.1 with pMac (colon-separated).
        /// </summary>
        internal static void ArpTable(string pMac)
        {
            string lvTable = Path.GetTempFileName();
            File.WriteAllText(lvTable, "IP address       HW type     Flags       HW address            Mask     Device\n" +
                "127.0.0.1        0x1         0x2         " + pMac + "     *        lo\n");
            Environment.SetEnvironmentVariable("NEM_ARP_TABLE", lvTable);
        }

        internal static object InternetSetting(string pName)
        {
            using (var lvKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
            {
                return lvKey.GetValue(pName);
            }
        }
    }
}
