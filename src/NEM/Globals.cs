/*
 * Holds the process-wide settings instance, the shared logger and the application folder, and
 * moves settings between memory and storage. SaveApplicationSettings writes the ToJson output
 * either to a registry value under the current user or to a file named Application Settings in the
 * application folder. LoadApplicationSettings reads the same place back with FromJson and then
 * pushes the log folder and file name into Logger. Call Load at startup before relying on the
 * logger's path, because Logger is built before any settings are loaded.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Management;

namespace NEM
{
    /// <summary>
    /// Static field initializers run in textual order, so ApplicationSettings is created before
    /// Logger, whose own field initializers read Globals.ApplicationSettings. Moving Logger above
    /// it would give the Log a null settings object.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Main Application Settings
        /// </summary>
        public static ApplicationSettings ApplicationSettings = new ApplicationSettings();
        /// <summary>
        /// PRIVATE Application Folder Path. This is the default startup folder
        /// </summary>
        private static string _ApplicationFolderPath = Path.GetDirectoryName(Application.ExecutablePath);


        /// <summary>
        /// Logger for this App Domain
        /// </summary>
        public static Log Logger = new Log();

        #region Properties
        [Description("Application Folder Path"), Category("Info"), DisplayName("Application FolderPath")]
        public static string ApplicationFolderPath
        {
            // The getter appends a trailing backslash to the stored field itself so callers can
            // concatenate file names; a folder set without a slash gains one on the next read.
            get
            {
                //Ensure that the path has a trailing slash
                if (!_ApplicationFolderPath.EndsWith(@"\"))
                {
                    _ApplicationFolderPath += @"\";
                }
                return _ApplicationFolderPath;
            }
            set
            {
                _ApplicationFolderPath = value;
            }
        }
        #endregion
        #region Application Settings
        /// <summary>
        /// Save Application Settings to either the Registry or File
        /// </summary>
        /// <param name="pSaveType"></param>
        /// <returns></returns>
        public static bool SaveApplicationSettings(SaveType pSaveType = SaveType.Registry)
        {
            bool result = true; //assume
            // This entry, like every LogMessage call, is written only when EnableLog is true.
            Logger.LogMessage($"*****Enter Function***** \nFunction: [{nameof(SaveApplicationSettings)}] \n Parameters: [{pSaveType}]");
            
            if(pSaveType == SaveType.Registry)
            {
                Logger.LogMessage("Will be trying to Save Application Settings to Registry.");
                try
                {
                    // CreateSubKey opens the key, creating it if needed, and returns it writable
                    // under the current user hive.
                    RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\\\Sample Company\\\\Network Environment Manager");
                    Logger.LogMessage("Open/Create SubKey");
                    // The whole settings object is stored as one JSON string in the value named
                    // Application Settings.
                    key.SetValue("Application Settings", ApplicationSettings.ToJson(), RegistryValueKind.ExpandString);
                    key.Close();
                    Logger.LogMessage("Saved settings to Registry key.");
                }
                catch(Exception registryx)
                {

                    Logger.LogMessage("Error. Was trying to Save to registry.", registryx);

                    // A registry failure is recorded in result but does not stop the file step
                    // below.
                    result = false;
                }

                // After a registry save, an existing settings file is renamed to .bak, so it no
                // longer sits at the path that the file branch of LoadApplicationSettings reads.
                if (File.Exists(ApplicationFolderPath + "Application Settings"))
                {
                    Logger.LogMessage("Found File Configuration for Application Settings. Will now try to rename File.");
                    try
                    {
                        // File.Delete does not throw for a missing file, and removing the old
                        // backup first frees the target that File.Move would otherwise fail on.
                        File.Delete(ApplicationFolderPath + "Application Settings.bak");
                        //Make File a BAK
                        File.Move(ApplicationFolderPath + "Application Settings", ApplicationFolderPath + "Application Settings.bak");
                    }
                    catch(Exception MoveFielx)
                    {
                        Logger.LogMessage("Failed to Rename Application Settings File. Exception.", MoveFielx);
                        MessageBox.Show($"Error Removing Old Config File: {MoveFielx.Message}");
                        // Unlike the other failures, this one is rethrown after the message box,
                        // so the caller gets an exception rather than false.
                        throw;
                    }

                    
                }
            }
            else
            {
                //Save to Application Setting File
                try
                {
                    // The append flag is false, so each save overwrites the file.
                    StreamWriter sw = new StreamWriter(ApplicationFolderPath + "Application Settings", false);
                    sw.WriteLine(ApplicationSettings.ToJson());
                    sw.Flush();
                    sw.Close();
                    result = true;
                }
                catch (Exception)
                {
                    // File errors return false without being logged.
                    result = false;
                }
            }
            return result;

        }

        /// <summary>
        /// Load Application Settings from save point. This should occur on start up 
        /// </summary>
        /// <param name="pSaveType">File or Registry</param>
        /// <param name="pFullFilePath">Where was the file loaded from</param>
        /// <returns></returns>
        public static bool LoadApplicationSettings(SaveType pSaveType = SaveType.Registry, string pFullFilePath = "")
        {
            bool result = true; //Assume
            Logger.LogMessage($"*****Enter Function***** \nFunction: [{nameof(LoadApplicationSettings)}] \n Parameters: [{pSaveType}]");
            if (pSaveType == SaveType.Registry)
            {
                try
                {
                    Logger.LogMessage("Try to Open Registry Key Holding Proxy Info");
                    // The key is opened writable; a missing key returns null, and the method then
                    // reports false and keeps the current settings.
                    RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\\\Sample Company\\\\Network Environment Manager", true);
                    if (key == null)
                    {
                        result = false;
                        Logger.LogMessage("ERROR Could not find the Registry SubKey");
                    }
                    else
                    {
                        //We have found the sub key, attempt to load into application data
                        //load json into ApplicationSettings
                       
                       string appsettingJson = key.GetValue("Application Settings").ToString();
                       // A missing value makes ToString throw, which the catch below records as a
                       // failure. Text that does not parse makes FromJson show its error and
                       // return null.
                       ApplicationSettings = appsettingJson.FromJson<ApplicationSettings>();
                       key.Close();
                    }
                }
                catch (Exception registryloadx)
                {
                    
                    result = false;
                    Logger.LogMessage("Error Was trying to load form registry.", registryloadx);
                }
            }
            else
            {
                try
                {
                    Logger.LogMessage("Trying to load settings form File.");
                    //Find the files
                    if (File.Exists(ApplicationFolderPath + "Application Settings"))
                    {
                        //Load settings from the data file
                        string jsonfile = string.Empty;
                        StreamReader sr = new StreamReader(ApplicationFolderPath + "Application Settings");
                        jsonfile = sr.ReadToEnd();
                        sr.Close();


                        // A read or parse failure is handled the same way as in the registry
                        // branch.
                        ApplicationSettings = jsonfile.FromJson<ApplicationSettings>();


                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (Exception fileloadx)
                {
                    result = false;
                    Logger.LogMessage("Failed to load Application Settings from file. ", fileloadx);
                }
            }
            // Runs whatever the outcome, so the logger picks up the loaded names or the defaults,
            // and Log's setters replace empty or invalid ones. Enabling is not copied here because
            // LogMessage reads EnableLog from the settings directly.
            Logger.FolderPath = ApplicationSettings.LogFolderPath;
            Logger.FileName = ApplicationSettings.LogFileName;
            return result;
        }
        #endregion
        /// <summary>
        /// Uses the same IPv4/IPv6 test as IPAddressInfo.isVlaidIP, and IPAddressInfo.Validate
        /// calls this one. Text that fails TryParse, or parses to another family, returns false.
        /// </summary>
        static public bool isVlaidIP(string pIPAddress)
        {
            bool result = true;

            IPAddress address;
            if (IPAddress.TryParse(pIPAddress, out address))
            {
                switch (address.AddressFamily)
                {
                    case AddressFamily.InterNetwork:
                        // we have IPv4
                        break;
                    case AddressFamily.InterNetworkV6:
                        // we have IPv6
                        break;

                    default:
                        result = false;
                        break;
                }
            }
            else
            {
                result = false;
            }

            return result;

        }

    }//eoc
}//eon
