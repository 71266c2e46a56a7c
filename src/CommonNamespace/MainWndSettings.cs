using System;
using System.Windows;

namespace CommonNamespace
{
    /// <summary>
    /// Language, size, position and state of the main window, kept in mainwndsettings.txt as XML.
    /// The defaults are those of MainWindow.xaml: 900 x 600, position left to the system (NaN),
    /// no culture chosen yet.
    /// </summary>
    public class MainWndSettings
    {
        public string Culture = "";
        public double Width = 900;
        public double Height = 600;
        public double XPosition = double.NaN;
        public double YPosition = double.NaN;
        public WindowState WindowState = WindowState.Normal;

        public MainWndSettings()
        {
        }

        /// <summary>
        /// Null when the file is missing or unreadable.
        /// </summary>
        public static MainWndSettings Load(string filename)
        {
            return (MainWndSettings)Serializer.Load(typeof(MainWndSettings), filename);
        }

        public bool Save(string filename)
        {
            return Serializer.Save(this, filename);
        }
    }
}
