namespace NEM
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Loads the Application Settings, then runs the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            LoadSettings();
            Application.Run(new MainForm());
        }

        /// <summary>
        /// A settings file beside the program wins, else the registry is read. A registry save
        /// renames the file to .bak, so what was saved last is what loads.
        /// </summary>
        internal static bool LoadSettings()
        {
            return Globals.LoadApplicationSettings(SaveType.File) || Globals.LoadApplicationSettings(SaveType.Registry);
        }
    }
}
