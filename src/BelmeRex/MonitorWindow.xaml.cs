using System.ComponentModel;
using System.Windows;

namespace BelmeRex
{
    /// <summary>
    /// Exchange monitor of View > Monitor. MainWindow creates it once; closing it only hides it,
    /// and Kill closes it for good when the main window closes.
    /// </summary>
    public partial class MonitorWindow : Window
    {
        private bool _killed = false;
        private bool _myIsVisible = false;

        /// <summary>
        /// Follows IsVisible through IsVisibleChanged. MainWindow adds lines only while it is set.
        /// </summary>
        public bool MyIsVisible { get { return _myIsVisible; } }

        public MonitorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The line is appended as it is (callers end it with CRLF) and the view scrolls to it.
        /// Callers run on the UI thread: MainWindow's LogInformation and LogException call it only
        /// after Dispatcher.CheckAccess.
        /// </summary>
        public void AddLine(string str)
        {
            textBoxMonitor.AppendText(str);
            textBoxMonitor.ScrollToEnd();
        }

        /// <summary>
        /// Really closes the window; after this Closing no longer turns into Hide.
        /// </summary>
        public void Kill()
        {
            _killed = true;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!_killed)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _myIsVisible = IsVisible;
        }
    }
}
