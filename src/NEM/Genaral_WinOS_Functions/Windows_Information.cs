/*
 * Maps the platform and version numbers that the runtime reports to an OSVersion value, shows
 * those details in a message box and returns the mapped value. Every call displays the box,
 * whatever the result.
 */
namespace NEM.Genaral_WinOS_Functions
{
    using System;
    using System.Management;
    using System.Windows;
    using System.Windows.Forms;
    using System.Net.NetworkInformation;

    class Windows_Information
    {
        public Windows_Information()
        {
            
        }

        public OSVersion WindowsVersion()
        {
            //https://social.msdn.microsoft.com/Forums/vstudio/en-US/cfea7f2f-d448-4089-ad54-a6a01b902ee6/c-how-to-get-windows-os-version?forum=netfxbcl

            OSVersion lvValue = OSVersion.Unknown;
            // Environment.OSVersion supplies the platform family and the major and minor numbers
            // that the switches below test.
            OperatingSystem lvInfo = Environment.OSVersion;
            Version lvVersion = lvInfo.Version;
            if (lvInfo.Platform == PlatformID.Win32Windows)
            {
                // Older 9x-family systems are told apart only by the minor number, and any minor
                // other than 0, 10 or 90 leaves Unknown.
                switch (lvVersion.Minor)
                {

                    case 0:
                        lvValue = OSVersion.Windows_95;
                        break;

                    case 10:
                        lvValue = OSVersion.Windows_98;
                        break;

                    case 90:
                        lvValue = OSVersion.Windows_ME;
                        break;
                }
            }
            else if (lvInfo.Platform == PlatformID.Win32NT)
            {
                // The NT family switches on major: 3 and 4 map to NT, 5.0 to 2000, any other 5.x
                // to XP, and 6.x as below, while majors outside 3 to 6 leave Unknown. Example:
                // version 6.1 takes case 6 and then case 1, and returns Windows_7.
                switch (lvVersion.Major)
                {
                    case 3:
                    case 4:
                        lvValue = OSVersion.Windows_NT;
                        break;

                    case 5:
                        if (lvVersion.Minor == 0)
                        {
                            lvValue = OSVersion.Windows_2000;
                        }
                        else
                        {
                            lvValue = OSVersion.Windows_XP;
                        }
                        break;

                    case 6:
                        // Minor values above 3 under major 6 leave the result as Unknown.
                        switch (lvVersion.Minor)
                        {
                            case 0:
                                lvValue = OSVersion.Windows_Vista;
                                break;

                            case 1:
                                lvValue = OSVersion.Windows_7;
                                break;

                            case 2:
                                lvValue = OSVersion.Windows_8;
                                break;

                            case 3:
                                lvValue = OSVersion.Windows_8_1;
                                break;
                        }
                        break;
                }
            }

            // The box appears before the value is returned, on every call and for every result,
            // including Unknown.
            MessageBox.Show("operating System: " + (lvValue.ToString()) + "\n" +
                                      "OS Version: " + lvInfo.Version.ToString() + "\n" +
                                                "OS Platoform: " + lvInfo.Platform.ToString() + "\n" +
                                               "OS SP: " + lvInfo.ServicePack + "\n" +
                                                                 "OS Version String: " + lvInfo.VersionString);

            return lvValue;

        }

        

        /// <summary>
        /// Returns an empty string rather than a description.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

    
}
