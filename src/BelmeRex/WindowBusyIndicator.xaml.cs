using System.Windows;

namespace BelmeRex
{
    /// <summary>
    /// Modeless indicator that MainWindow shows over its centre while a write or read runs. It has
    /// no logic of its own: MainWindow creates, places, shows, hides and closes it.
    /// </summary>
    public partial class WindowBusyIndicator : Window
    {
        public WindowBusyIndicator()
        {
            InitializeComponent();
        }
    }
}
