using System.Reflection;
using System.Windows;
using CommonNamespace;

namespace BelmeRex
{
    /// <summary>
    /// Help > About. Name, description, company and copyright come from the language resources
    /// (StringProvider.AppName, AppDescr, AppCompany, AppCopyright); the version line is the
    /// AppVersion caption followed by the assembly version.
    /// </summary>
    public partial class WindowAbout : Window
    {
        public WindowAbout()
        {
            InitializeComponent();
            textVersion.Text = string.Format("{0} {1}", StringProvider.GetString(StringProvider.AppVersion), Assembly.GetExecutingAssembly().GetName().Version);
        }
    }
}
