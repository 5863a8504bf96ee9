/*
 * Appends timestamped entries to a text log file and retries briefly when the file cannot be
 * opened. The global EnableLog setting gates all writing. The target is always the folder and file
 * name of Globals.Logger, whose properties fall back to the executable folder and NEM_LOG.LOG when
 * given empty or unusable values.
 */
namespace NEM
{
    using System;
    using System.Linq;

    using System.Xml.Serialization;
    using System.IO;
    using Newtonsoft.Json;
    using System.Text.RegularExpressions;
    using System.ComponentModel;
    using System.Threading;

    [Serializable]
    public class Log
    {
        /// <summary>
        /// Holds settings read in from Global Settings Class
        /// </summary>
        private bool _Enabled = Globals.ApplicationSettings.EnableLog;
        /// <summary>
        /// These initializers copy the settings when the object is constructed. For Globals.Logger
        /// that happens during the static setup of Globals, before any settings load, which is why
        /// LoadApplicationSettings sets the folder and name explicitly later.
        /// </summary>
        private string _FolderPath = Globals.ApplicationSettings.LogFolderPath;
        private string _FileName = Globals.ApplicationSettings.LogFileName;

        [CategoryAttribute("Settings"),
        DisplayNameAttribute("Enable"),
        DescriptionAttribute("Enable Logging.")]
        public bool Enable
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        [DescriptionAttribute("Path of the Folder where the log should be written to."),
        CategoryAttribute("Settings"),
        DisplayName("Folder Path")]
        public string FolderPath
        {
            get
            {
                // The getter repairs the stored path: an empty or nonexistent folder becomes the
                // executable's folder, and a trailing backslash is added so FileName can be
                // appended directly.
                if (_FolderPath == string.Empty || !System.IO.Directory.Exists(_FolderPath))
                {
                    _FolderPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                }

                if (!_FolderPath.EndsWith(@"\"))
                {
                    _FolderPath = _FolderPath + @"\";
                }

                return _FolderPath;

            }
            set
            {
                // The setter applies the same fallback, so a folder that does not exist when set
                // is never stored.
                if (value == string.Empty || !System.IO.Directory.Exists(value))
                {
                     _FolderPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                }
                else
                {
                    _FolderPath = value;
                }

                if (!_FolderPath.EndsWith(@"\"))
                {
                    _FolderPath = _FolderPath + @"\";
                }
            }
        }

        [DisplayName("File Name"),
        CategoryAttribute("Settings"),
        DescriptionAttribute("The name of the log file.")]
        public string FileName
        {
            get
            {
                // A name containing any character from Path.GetInvalidFileNameChars is replaced
                // with the default.
                if (_FileName == string.Empty || !IsValidFilename(_FileName))
                {
                    _FileName = "NEM_LOG.LOG";
                }

                return _FileName;
            }
            set
            {
                if (value == string.Empty || !IsValidFilename(value))
                {
                    _FileName = "NEM_LOG.LOG";
                }
                else
                {
                    _FileName = value;
                }
            }
        }

        /// <summary>
        /// Utilized to write a entry into the Log file.
        /// </summary>
        /// <param name="pMessage"></param>
        /// <param name="pEx"></param>
        /// <returns></returns>
        public bool LogMessage(string pMessage, Exception pEx = null)
        {
            bool lvReturn = false;

            // Checks the global setting, not this instance's Enable property.
            if (!Globals.ApplicationSettings.EnableLog)
                return false;

            // Makes up to three attempts and sleeps 100 ms after each failed one, so a lasting
            // failure costs about 300 ms and returns false.
            for (int x = 0; x < 3; x++)
            {
                try
                {
                    // The path comes from Globals.Logger, so any Log instance writes to the shared
                    // logger's file, and true opens it in append mode.
                    StreamWriter sw = new StreamWriter(Globals.Logger.FolderPath + Globals.Logger.FileName, true);
                    sw.AutoFlush = false;
                    // Each value ends with its own newline and the entry starts with one, so
                    // entries are separated by a blank line. Only the exception's Message is
                    // written, and with no exception the last line holds just its label.
                    sw.WriteLine(String.Format(Environment.NewLine + "TimeStamp: {0}" +
                    "Message: {1}" +
                    "Exception Message: {2}",
                    (DateTime.Now.ToString() + Environment.NewLine),
                    (pMessage + Environment.NewLine),
                    ((pEx == null) ? "" : pEx.Message + Environment.NewLine)));
                    sw.Flush();
                    sw.Close();

                    lvReturn = true;
                    
                }
                catch (System.Exception)
                {
                }

                if (lvReturn)
                    break;

                Thread.Sleep(100);
            }

            return lvReturn;
        }

        /// <summary>
        /// Check the a string value to see if it is a vaild filename.
        /// </summary>
        /// <param name="testName"></param>
        /// <returns></returns>
        private bool IsValidFilename(string testName)
        {
            // Builds a regex character class of every invalid file name character, escaped; for
            // example, "app.log" passes and "log?.txt" fails.
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())) + "]");
            if (containsABadCharacter.IsMatch(testName)) 
            { 
                return false; 
            }

            return true;
        }
    }
}
