/*
 * Unit tests for the validation of proxy settings, IP address settings and whole network profiles,
 * and for the shared logger writing only while logging is enabled. The proxy and IP checks return
 * a bool and pass a message out, and the profile test checks that both messages appear together.
 * The logging test changes shared global state and resets it in a finally block.
 */
using System;
using System.IO;
using Xunit;

namespace NEM.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void ProxyInfoValidatesOnlyAnEnabledProxy()
        {
            string lvMessage;
            ProxyInfo lvProxy = new ProxyInfo { IPAddress = "not an address", Port = 0 };
            // A disabled proxy passes even with an unparsable address and port 0.
            Assert.True(lvProxy.Validate(out lvMessage));

            lvProxy.EnableProxy = true;
            Assert.False(lvProxy.Validate(out lvMessage));
            Assert.Contains("Proxy Address", lvMessage);

            lvProxy.IPAddress = "127.0.0.1";
            // 65536 is one past the highest TCP port, 65535, and the address is now valid, so the
            // failure message names the port.
            lvProxy.Port = 65536;
            Assert.False(lvProxy.Validate(out lvMessage));
            Assert.Contains("Proxy Port", lvMessage);

            lvProxy.Port = 8080;
            Assert.True(lvProxy.Validate(out lvMessage));
            Assert.Equal(string.Empty, lvMessage);
        }

        [Fact]
        public void ProfileValidateJoinsProxyAndIPMessages()
        {
            string lvMessage;
            NetworkProfileClass lvProfile = new NetworkProfileClass();
            lvProfile.ProxyInformation.EnableProxy = true;
            lvProfile.IPAddressInfo.UseDHCP = false;
            // A static IP with no subnet or gateway is left incomplete, so the IP check fails
            // alongside the proxy check.
            lvProfile.IPAddressInfo.IP = "127.0.0.2";

            Assert.False(lvProfile.Validate(out lvMessage));
            Assert.Contains("Proxy Address", lvMessage);
            Assert.Contains("Please Check the IP address information as it failed validation.", lvMessage);
        }

        [Fact]
        public void IPAddressInfoRefusesABadAddressAndAMissingField()
        {
            string lvMessage;
            IPAddressInfo lvInfo = new IPAddressInfo { UseDHCP = false, IP = "127.0.0.2", Subnet = "255.0.0.0" };
            Assert.False(lvInfo.Validate(out lvMessage));
            Assert.Equal("Please Check the IP address information as it failed validation.", lvMessage);

            // The helper runs both rejected assignments and returns a count, which is expected to
            // be 2, and both fields keep their earlier values.
            Assert.Equal(2, Helpers.CloseMessageBoxes(() => { lvInfo.IP = "abc"; lvInfo.Gateway = "abc"; }));
            Assert.Equal("127.0.0.2", lvInfo.IP);
            Assert.Equal(string.Empty, lvInfo.Gateway);

            // Once a gateway is added, the IP, subnet and gateway together pass.
            lvInfo.Gateway = "127.0.0.1";
            Assert.True(lvInfo.Validate(out lvMessage));
        }

        [Fact]
        public void LogMessageWritesOnlyWhileEnabled()
        {
            // A fresh folder under the temp path keeps earlier runs from affecting the file-exists
            // check.
            string lvFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(lvFolder);
            Globals.Logger.FolderPath = lvFolder;
            Globals.Logger.FileName = "test.log";
            try
            {
                Globals.ApplicationSettings.EnableLog = false;
                Assert.False(Globals.Logger.LogMessage("not written"));
                Assert.False(File.Exists(Path.Combine(lvFolder, "test.log")));

                Globals.ApplicationSettings.EnableLog = true;
                Assert.True(Globals.Logger.LogMessage("written", new Exception("the exception")));
                string lvLog = File.ReadAllText(Path.Combine(lvFolder, "test.log"));
                Assert.Contains("Message: written", lvLog);
                Assert.Contains("Exception Message: the exception", lvLog);
            }
            finally
            {
                // These values are reset even when an assertion fails, so later tests run with
                // logging off.
                Globals.ApplicationSettings.EnableLog = false;
                Globals.Logger.FolderPath = string.Empty;
                Globals.Logger.FileName = string.Empty;
            }
        }
    }
}
