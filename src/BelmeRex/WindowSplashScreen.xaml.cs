/*
 * Splash window that only loads its XAML layout and has no logic of its own.
 */
using System.Windows;



namespace BelmeRex {
    /// <summary>
    /// Interaction logic for WindowSplashScreen.xaml
    /// </summary>
    public partial class WindowSplashScreen : Window {
        #region Class context

        #region Class lifecycle

        public WindowSplashScreen() {
            InitializeComponent();
        }

        #endregion

        #endregion
    }
}
