/*
 * Tests the networking code against this machine's interfaces and the process-wide registry. They
 * cover listing connections, applying static and DHCP settings to the loopback adapter, writing
 * proxy settings, reading a MAC address from an arp table file, and checking a proxy through a
 * local HTTP listener. Registry values these tests write, such as ProxyServer, stay in place after
 * each test ends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Microsoft.Win32;
using NEM.Networking_Classes;
using Xunit;

namespace NEM.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void ConnectionsListTheLoopbackAndLeaveADownAdapterOut()
        {
            Globals.ApplicationSettings.OnlyIPEnabled = true;
            // First throws when no interface is down, so the test needs a machine with at least
            // one interface that is down.
            NetworkInterface lvDown = NetworkInterface.GetAllNetworkInterfaces().First(lvInterface => lvInterface.OperationalStatus == OperationalStatus.Down);

            List<NetworkConnection> lvConnections = new NetworkConnections().Connections;

            Assert.Contains(lvConnections, lvConnection => lvConnection.Name == "lo" && lvConnection.IPAddress.StartsWith("127."));
            Assert.DoesNotContain(lvConnections, lvConnection => lvConnection.Name == lvDown.Name);
            // Assert.Equal compares sequences element by element, so the converter must list the
            // same names in the same order as NetworkConnections.
            Assert.Equal(lvConnections.Select(lvConnection => lvConnection.Name),
                new NetworkCardConverter().GetStandardValues(null).Cast<NetworkConnection>().Select(lvConnection => lvConnection.Name));
        }

        [Fact]
        public void SetIPSettingsAppliesStaticSettingsAndDhcpClearsDns()
        {
            NetworkConnection lvLoopback = Helpers.Loopback();
            // With UseDHCP false, SetIPSettings is expected to apply the static IP, subnet and
            // gateway given here.
            IPAddressInfo lvInfo = new IPAddressInfo { NetworkCard = lvLoopback, UseDHCP = false, IP = "127.0.0.9", Subnet = "255.0.0.0", Gateway = "127.0.0.1" };
            lvInfo.DnsServer.Add("127.0.0.53");

            Assert.True(lvLoopback.SetIPSettings(lvInfo));
            // Looking the adapter up again checks what later readers see, not the object that was
            // passed in.
            NetworkConnection lvFound = Helpers.Loopback();
            Assert.Equal("127.0.0.9", lvFound.IPAddress);
            Assert.Equal("127.0.0.1", lvFound.Gateway);
            Assert.Equal(new[] { "127.0.0.53" }, lvFound.DnsServers);
            // The key is named after the interface id, which is lo here. The static settings are
            // expected to be mirrored there, with EnableDHCP set to 0.
            using (RegistryKey lvKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\Interfaces\lo"))
            {
                Assert.Equal(0, lvKey.GetValue("EnableDHCP"));
                Assert.Equal("127.0.0.9", lvKey.GetValue("IPAddress"));
                Assert.Equal("255.0.0.0", lvKey.GetValue("SubnetMask"));
                Assert.Equal("127.0.0.1", lvKey.GetValue("DefaultIPGateway"));
                Assert.Equal("127.0.0.53", lvKey.GetValue("NameServer"));
            }

            // The same info switched to DHCP must leave no DNS servers on the adapter, even though
            // DnsServer still holds 127.0.0.53.
            lvInfo.UseDHCP = true;
            Assert.True(lvLoopback.SetIPSettings(lvInfo));
            Assert.Empty(Helpers.Loopback().DnsServers);
        }

        [Fact]
        public void AcitvateProfileWritesTheProxyWithoutAnError()
        {
            NetworkProfileClass lvProfile = new NetworkProfileClass();
            // Both fields are set by hand because MainForm.ActivateProfile, which normally copies
            // the card into NetwrokConnection, is bypassed here.
            lvProfile.NetwrokConnection = lvProfile.IPAddressInfo.NetworkCard = Helpers.Loopback();
            lvProfile.ProxyInformation = new ProxyInfo { EnableProxy = true, IPAddress = "127.0.0.1", Port = 3128 };

            // A count of zero means AcitvateProfile showed no message box.
            Assert.Equal(0, Helpers.CloseMessageBoxes(lvProfile.AcitvateProfile));
            // The address and port are stored joined by a colon, and ProxyEnable 1 turns the proxy
            // on.
            Assert.Equal("127.0.0.1:3128", Helpers.InternetSetting("ProxyServer"));
            Assert.Equal(1, Helpers.InternetSetting("ProxyEnable"));
        }

        [Fact]
        public void GetMacAddressCutsTheMacFromArp()
        {
            bool lvSuccess;
            // Helpers.ArpTable writes the table and puts its path in NEM_ARP_TABLE. The colons in
            // the table are expected to come back as dashes, with the letter case unchanged.
            Helpers.ArpTable("02:00:5e:10:00:01");

            Assert.Equal("02-00-5e-10-00-01", NetworkFunctions.GetMacAddress("127.0.0.1", out lvSuccess));
            Assert.True(lvSuccess);
            // An address missing from the table and text that is not an address both give an empty
            // string with success set to false.
            Assert.Equal(string.Empty, NetworkFunctions.GetMacAddress("127.0.0.2", out lvSuccess));
            Assert.False(lvSuccess);
            Assert.Equal(string.Empty, NetworkFunctions.GetMacAddress("not an address", out lvSuccess));
            Assert.False(lvSuccess);
        }

        [Fact]
        public void TestProxyCredentialsAnswersEveryRepeatedCheck()
        {
            using (HttpListener lvListener = new HttpListener())
            {
                // The test needs port 48080 to be free on this machine.
                lvListener.Prefixes.Add("http://127.0.0.1:48080/");
                lvListener.Start();
                // Each request is answered 200 until the listener closes.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // Once the using block closes the listener, GetContext throws
                            // HttpListenerException, which ends this loop and the thread.
                            lvListener.GetContext().Response.Close();
                        }
                    }
                    catch (HttpListenerException)
                    {
                    }
                }) { IsBackground = true }.Start();

                // Three checks in a row make sure every repeated request gets an answer, not just
                // the first one.
                for (int lvCheck = 0; lvCheck < 3; lvCheck++)
                {
                    // Any message box that TestProxyCredentials shows is closed so that the loop
                    // does not block.
                    Helpers.CloseMessageBoxes(() => Assert.True(NetworkFunctions.TestProxyCredentials("http://127.0.0.1:48080/")));
                }
            }
        }
    }
}
