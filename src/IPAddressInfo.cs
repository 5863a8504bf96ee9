/*
 * Holds one adapter's address settings for editing in a property grid and for
 * NetworkConnection.SetIPSettings, which reads UseDHCP, IP, Subnet, Gateway and DnsServer from it.
 * The IP and Gateway setters accept only text that parses as an IPv4 or IPv6 address. When the
 * text does not parse, they keep the old value and show a message box, while Subnet and DnsServer
 * accept anything. Validate is the check to run before applying the settings: it needs a
 * NetworkCard, and when UseDHCP is false it needs non-empty IP, Subnet and Gateway and an IP that
 * parses.
 */
using System;
using System.Collections.Generic;

using System.Management;

using NEM.Networking_Classes;
using System.ComponentModel;
using System.Drawing.Design;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

/// <summary>
/// Marked serializable so the XML Serialize extension, which throws NotSupportedException for types
/// without this flag, accepts it.
/// </summary>
[Serializable]
public class IPAddressInfo
{
    #region Properties
    /// <summary>
    /// This the Network connection we are going to bind this proxy instance to when used.
    /// </summary>
    private NetworkConnection _NetworkCard = new NetworkConnection();

    /// <summary>
    /// The numeric prefixes in the display names make the grid's alphabetical listing follow the 0
    /// to 4 order.
    /// </summary>
    [TypeConverter(typeof(NEM.NetworkCardConverter)),
    DisplayName("0 - Network Connection"),
    Category("Address Information"),
    Description("Connection used to Set IP Address Info on.")]
    public NetworkConnection NetworkCard
    {
        get { return _NetworkCard; }
        set { _NetworkCard = value; }
    }

    private string _IP = string.Empty;

    [Category("Address Information"),
    DisplayName("2 - IP Address"),
    Description("The IP Address to be used with this Proxy")]
    public string IP
    {
        get { return _IP; }
        set
        {
            // A rejected value is not stored, so the property keeps whatever it held before,
            // starting from an empty string.
            if (isVlaidIP(value))
            {
                _IP = value;
            }
            else
            {
                MessageBox.Show("IP Address is Not Valid, did not Update value.");
            }
        }
    }

    private string _SubNet = string.Empty;

    [Category("Address Information "),
    DisplayName("3 - Subnet"),
    Description("Subnet Address to be used with this proxy")]
    public string Subnet
    {
        get { return _SubNet; }
        set { _SubNet = value; }
    }

    private string _GateWay = string.Empty;
    [DisplayName("4 -Gateway Address"),
    Category("Address Information "),
    Description("The Gateway Address used for this proxy")]
    public string Gateway
    {
        get { return _GateWay; }
        set 
        {
            if (isVlaidIP(value))
            {
                _GateWay = value;
            }
            else
            {
                MessageBox.Show("Gateway IP Address is Not Valid, did not Update value.");
            }
        }
    }

    private List<string> _DNSServers = new List<string>();
    /// <summary>
    /// The editor is named by its assembly-qualified type name, so the grid edits the list with the
    /// framework's string collection editor.
    /// </summary>
    [Category("Address Information"),
    DisplayName("DNS Server Address"),
    Description("Address of the DNS Server"),
    Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
    public List<string> DnsServer
    {
        get { return _DNSServers; }
        set { _DNSServers = value; }
    }


    private bool _UseDHCP = true;

    [DisplayName("1 - Use DHCP"),
    Description("Should DHCP or Static IP address be used."),
    Category("Address Information")]
    public bool UseDHCP
    {
        get { return _UseDHCP; }
        set { _UseDHCP = value; }
    }
    #endregion

    /// <summary>
    /// Check to see if a IP is vaild.
    /// </summary>
    /// <param name="pIPAddress"></param>
    /// <returns></returns>
    public bool isVlaidIP(string pIPAddress)
    {
        // Starts true and is cleared only when parsing fails or the parsed family is neither IPv4
        // nor IPv6. For example, a colon-separated IPv6 string returns true through the
        // InterNetworkV6 case, and "abc" fails TryParse and returns false.
        bool lvReturn = true;
        IPAddress lvValue;

        //Check user input
        if (IPAddress.TryParse(pIPAddress, out lvValue))
        {
            //Switch for IP version.
            switch (lvValue.AddressFamily)
            {
                case AddressFamily.InterNetwork:
                    break;
                   
                case AddressFamily.InterNetworkV6:
                    break;
                   
                default:
                    lvReturn = false;
                    break;
                    
            }
        }
        else
        {
            lvReturn = false;
        }

        return lvReturn;
    }

    /// <summary>
    /// Validate the IPAddressInfo Input.
    /// </summary>
    /// <param name="pRetrunMessage"></param>
    /// <returns></returns>
    internal bool Validate(out string pRetrunMessage)
    {
        bool lvReturn = true;
        string lvMessage = string.Empty;
        // Each later check is guarded by lvReturn, so only the first failure's message reaches
        // pRetrunMessage, and on success the message is empty.
        if (NetworkCard == null)
        {
            lvMessage = "IP Information missing network device.";
            lvReturn  =false;
        }

        // With DHCP on, only the network card is checked, and the address fields may stay empty.
        if (lvReturn && !_UseDHCP)
        {
            if (IP == string.Empty || Subnet == string.Empty || Gateway == string.Empty)
            {
                lvReturn = false;
                lvMessage = "Please Check the IP address information as it failed validation.";
            }

            // Uses the shared Globals.isVlaidIP, which applies the same IPv4/IPv6 parse test as
            // this class's own method.
            if (lvReturn && !NEM.Globals.isVlaidIP(IP))
            {
                lvReturn = false;
                lvMessage = "Please check IP Address as it did not pass validation.";
            }
        }

        pRetrunMessage = lvMessage;
        return lvReturn;
    }
    public override string ToString()
    {
        // An empty IP gives a prompt text instead, so an unset instance still renders as readable
        // text.
        if (IP != String.Empty)
        {
            return IP;
        }

        return "Setup Network Address Settings";
    }
}
