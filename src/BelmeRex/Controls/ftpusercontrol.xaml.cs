/*
 * Edits an FTP server's URL, login and password. SetValues copies them from a settings object into
 * three text boxes, and GetValues copies the text back; the URL is held in textBoxApn.
 */
using System;
using System.Windows.Controls;

namespace BelmeRex.Controls
{
    public partial class FTPUserControl : UserControl
    {
        public FTPUserControl()
        {
            InitializeComponent();
            // Typed URL text is capped at one less than SETTINGS_FTP_FTP_LENGTH; text assigned
            // from code in SetValues is not limited by MaxLength.
            textBoxApn.MaxLength = Modem.ModemDevice_Settings.ModemDevice_Settings_FtpServer.SETTINGS_FTP_FTP_LENGTH - 1;
        }
        /// <summary>
        /// A null argument leaves the boxes unchanged. Each field is set in its own try block, so
        /// one failure does not stop the others.
        /// </summary>
        internal void SetValues(Modem.ModemDevice_Settings.ModemDevice_Settings_FtpServer settings)
        {
            if (settings == null)
                return;
            try
            {
                textBoxApn.Text = settings.Url;
            }
            catch (System.Exception) { }
            try
            {
                textBoxLogin.Text = settings.Login;
            }
            catch (System.Exception) { }
            try
            {
                textBoxPassword.Text = settings.Password;
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Returns false only for null settings. If a property setter throws, a message naming the
        /// field is shown, that field keeps its old value, and the method still returns true.
        /// </summary>
        internal bool GetValues(Modem.ModemDevice_Settings.ModemDevice_Settings_FtpServer settings)
        {
            if (settings == null)
                return false;

            try
            {
                settings.Url = textBoxApn.Text;                
            }
            catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(String.Format("{0} {1}: {2}", "FTP", CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_Common_SIM_Apn"), ex.Message)); }

            try
            {
                settings.Login = textBoxLogin.Text;
            }
            catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(String.Format("{0} {1}: {2}", "FTP", CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_Common_SIM_Login"), ex.Message)); }
            
            try
            {
                settings.Password = textBoxPassword.Text;
            }
            catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(String.Format("{0} {1}: {2}", "FTP", CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_Common_SIM_Password"), ex.Message)); }
            
            return true;
        }
    }
}
