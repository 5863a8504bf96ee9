/*
 * Defines the settings object that the application edits in a property grid and persists as JSON,
 * along with nested notification defaults, a modal multi-line string editor for the grid and a set
 * of extension helpers. The helpers read string-array properties from WMI objects, convert objects
 * to and from XML and JSON, and wrap string.Format. Globals holds the single ApplicationSettings
 * instance and saves it with ToJson. On load, Globals replaces that instance with the FromJson
 * result and then copies the log folder and file name into the logger.
 */
namespace NEM
{
    using System;
    using System.Collections.Generic;
    using System.Management;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;

    using System.Text;
    using Newtonsoft.Json;
    using System.Drawing.Design;
    using System.ComponentModel;

    /// <summary>
    /// This class holds all the global settings for the Application.
    /// </summary>
    [Serializable]
    public class ApplicationSettings
    {
        #region Properties

        #region Main Auto Start

        private bool _AutoStart = true;

        [CategoryAttribute("General Settings"),
        DisplayName("Automatically Start Application"),
        Description("On windows startup Start this Application.")]
        public bool AutoStart
        {
            get { return _AutoStart; }
            set { _AutoStart = value; }
        }

        #endregion

        #region Save Type

        /// <summary>
        /// There is no initializer, so a new instance holds the enum's zero member until a setter
        /// or loaded JSON changes it.
        /// </summary>
        private SaveType _MainSaveType;

        [Description("Select if settings should be saved to File or Registry."),
        Category("Configuration Saving"),
        DisplayName("1 - Save Method")]
        public SaveType MainSaveType
        {
            get { return _MainSaveType; }
            set { _MainSaveType = value; }
        }
        #endregion

        #region Network Connections Settings
        /// <summary>
        /// Atribute to be outputted to in devicePropertyGrid
        /// </summary>
        private bool _OnlyIPEnabled = true;

        /// <summary>
        /// NetworkConnections.GetConnectionsUpdate reads this flag: when it is true, adapters whose
        /// WMI IPEnabled flag is false are not added as new entries.
        /// </summary>
        [
        DisplayName("IP Enabled only"),
        Category("Network Connection Settings"),
        Description("Show Only IP Enabled Network Connections or All Connections like VMWare connection VPN Connection etc..")]
        public bool OnlyIPEnabled
        {
            get { return _OnlyIPEnabled; }
            set { _OnlyIPEnabled = value; }
        }

        #endregion

        #region --Logging --

        #region bool _EnableLog

        /// <summary>
        /// Starts false, and Log.LogMessage reads this flag directly, so nothing is written to the
        /// log until it is set true.
        /// </summary>
        private bool _EnableLog;

        [Category("Log Settings"),
        DisplayName("1 -Enable Log"),
        Description("Will Log event that occur in this Application.")]
        public bool EnableLog
        {
            get { return _EnableLog; }
            set { _EnableLog = value; }
        }

        #endregion

        #region Folder Path

        /// <summary>
        /// When it is left empty, the logger falls back to the executable's folder once Globals
        /// copies this value into Log.FolderPath after loading.
        /// </summary>
        private string _LogFolderPath = string.Empty;

        [Description("The Folder Path to where the log should be written. If Blank it will write to Application location."),
        DisplayName("2 - Log Folder Path"),
        Category("Log Settings")]
        public string LogFolderPath
        {
            get { return _LogFolderPath; }
            set { _LogFolderPath = value; }
        }
        #endregion

        #region File Name

        /// <summary>
        /// An empty name, or one with invalid file name characters, becomes NEM_LOG.LOG when
        /// Globals copies it into Log.FileName.
        /// </summary>
        private string _LogFileName = string.Empty;

        [DisplayName("3 - Log File Name"),
        Category("Log Settings"),
        Description("Name of the log file.")]
        public string LogFileName
        {
            get { return _LogFileName; }
            set { _LogFileName = value; }
        }
        #endregion

        #endregion

        #region Form Settings

        private bool _StartHiddenForm;

        [Category("Startup"),
        DisplayName("Start Hidden"),
        Description("Start the application with the Form Hidden.")]
        public bool StartHidden
        {
            get { return _StartHiddenForm; }
            set { _StartHiddenForm = value; }
        }

        #endregion

        #region Notification Settings

        /// <summary>
        /// Created here so the grid always has an object to expand, and the
        /// ExpandableObjectConverter shows its properties as nested rows.
        /// </summary>
        private Notifications _NotificationSettings = new Notifications();
        [Category("Notifications"),
        Description("Default Notification Settings."),
        TypeConverter(typeof(ExpandableObjectConverter)),
        DisplayName("Notification Settings")]
        public Notifications NotificationSettings
        {
            get { return _NotificationSettings; }
            set { _NotificationSettings = value; }
        }

        #endregion

        #endregion
        /// <summary>
        /// Returns a fixed label whenever the object is rendered as text.
        /// </summary>
        public override string ToString()
        {
            return "Application Settings";
        }


    }

    /// <summary>
    /// Holds the nested notification defaults that appear under
    /// ApplicationSettings.NotificationSettings and are serialized together with it.
    /// </summary>
    [Serializable]
    public class Notifications
    {
        #region Properties
        #region Enable

        private bool _Enable = true;

        [Description("Should Notification be Enabled by default."),
        Category("Notifications"),
        DisplayName("1 - Default Enabled")]
        public bool Enable
        {
            get { return _Enable; }
            set { _Enable = value; }
        }

        #endregion

        #region ShowTIme

        private int _ShowTime = 1500;

        [Category("Notifications"),
        DisplayName("2 - Default ShowTime"),
        Description("Default time to show the pop-up.")]
        public int ShowTIme
        {
            get { return _ShowTime; }
            set { _ShowTime = value; }
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns a fixed label when the object is shown as text, which happens as the collapsed
        /// value of the expandable row.
        /// </summary>
        public override string ToString()
        {
            return "Notification Settings";
        }
    }

    /// <summary>
    /// Property-grid editor that opens a dialog with a multi-line text box; returning Modal makes
    /// the grid show an ellipsis button that calls EditValue.
    /// </summary>
    internal class FancyStringEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The grid supplies the editor service, and if it is absent the value is returned
            // untouched.
            IWindowsFormsEditorService service =
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (service != null)
            {
                using (Form form = new Form())
                using (TextBox box = new TextBox())
                using (Button buttonOk = new Button())
                {
                    form.Text = "String Editor";
                    // No accept button is set, so Enter is not routed to OK, and the dialog closes
                    // through the button.
                    form.AcceptButton = null;

                    // The cast requires a string value, and a null value leaves the box empty.
                    box.Text = (string)value;
                    box.Dock = DockStyle.Fill;
                    box.Multiline = true;

                    buttonOk.Text = "OK";
                    buttonOk.Dock = DockStyle.Bottom;

                    // Adding the fill text box before the button keeps the box at the front of the
                    // z-order, so docking places the bottom button first and the box fills what
                    // remains.
                    form.Controls.Add(box);
                    form.Controls.Add(buttonOk);

                    // Setting DialogResult on the button makes a click close the modal form with
                    // an OK result.
                    buttonOk.DialogResult = DialogResult.OK;

                    // Any other way of closing, such as the window's close box, leaves value as it
                    // was.
                    if (service.ShowDialog(form) == DialogResult.OK)
                    {
                        value = box.Text;
                    }
                }
            }

            return value;
        }
    }

    internal static class Extensions
    {
        /// <summary>
        /// Reads a WMI property that holds a string array and returns only its first element.
        /// </summary>
        public static string GetProp(this ManagementObject pManObj, string pName)
        {
            string lvValue = string.Empty;
            try
            {
                // A null property, a non-array type or an empty array all throw here and end as an
                // empty string. For example, an adapter with one IPv4 and one IPv6 address yields
                // just the first entry.
                var lvItems = (string[])pManObj[pName];
                lvValue = lvItems[0];
            }
            catch (Exception)
            {
                lvValue = string.Empty;
            }

            return lvValue;
        }

        /// <summary>
        /// Copies every element of a string-array WMI property into a new list.
        /// </summary>
        public static List<string> GetPropList(this ManagementObject pManObj, string pName)
        {
            List<string> lvValue = new List<string>();
            try
            {
                var lvItems = (string[])pManObj[pName];
                foreach (var lvItem in lvItems)
                {
                    lvValue.Add(lvItem);
                }
            }
            catch (Exception)
            {
                // If any step throws, even after some items were added, a fresh empty list
                // replaces them, so the result holds all elements or none.
                lvValue = new List<string>();
            }

            return lvValue;
        }

        /// <summary>
        /// Convert a Object toa XML Serialize String used for storing data.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serialize(this object obj)
        {
            
            // Only types marked Serializable pass; a null obj throws on GetType before this check.
            if (obj.GetType().IsSerializable)
            {
                string serializedString;
                using (MemoryStream stream = new MemoryStream())
                {
                    XmlSerializer xs = new XmlSerializer(obj.GetType());
                    xs.Serialize(stream, obj);
                    byte[] buffer = new byte[stream.Length];
                    // Rewinds after writing; without this, Read would start at the end of the
                    // stream and return no bytes.
                    stream.Position = 0;
                    stream.Read(buffer, 0, buffer.Length);
                    serializedString = Encoding.UTF8.GetString(buffer);
                }
                return serializedString;
            }
            else
                throw new NotSupportedException(String.Format("{0} is not serialize.", obj.GetType()));
        }

        /// <summary>
        /// Deserialize a String To a object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serializedData"></param>
        /// <returns></returns>
        public static T Deserialize<T>(this string serializedData)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlTextReader reader = new XmlTextReader(new StringReader(serializedData));
            // A null resolver stops the reader from fetching external resources, such as DTDs,
            // that the text refers to.
            reader.XmlResolver = null;
            return (T)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Convert a Object To Json String
        /// </summary>
        /// <param name="pObj"></param>
        /// <returns></returns>
        public static string ToJson(this object pObj)
        {
            string lvValue = string.Empty;
            try
            {
                // Any serializer exception is swallowed and yields an empty string, so
                // SaveApplicationSettings stores empty text rather than failing.
                lvValue = JsonConvert.SerializeObject(pObj);
            }
            catch (Exception)
            {
                lvValue = string.Empty;
            }

            return lvValue;
        }

        /// <summary>
        /// Convert a Json String to a Object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pStr"></param>
        /// <returns></returns>
        public static T FromJson<T>(this string pStr)
        {
            object lvValue = null;
            try
            {
                // On a parse failure the error appears in a message box and the method returns
                // null; for a value-type T, the final cast of null throws instead.
                lvValue = JsonConvert.DeserializeObject<T>(pStr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                lvValue = null;
            }

            return (T)lvValue;
        }

        /// <summary>
        /// Same as the Format String
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string FormatString(this string sender, params object[] args)
        {
            // Example: "{0}-{1}".FormatString(1, 2) returns "1-2".
            return string.Format(sender, args);
        }
    }

}
