/*
 * Modem settings dialog. The constructor finds the ModemSettingsControl in its container, enables
 * optional sections based on the version's manufacturer field, and loads the current settings into
 * the control. OK closes with a true result without collecting anything. Apply first runs the
 * caller-supplied delegate to copy the control's values into the settings, then sets
 * ApplyToWorkSettings. Escape closes with a false result. Callers read ApplyToWorkSettings to tell
 * Apply from OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using BelmeRex.Controls;
using BelmeRex.Modem;
using CommonNamespace;

namespace BelmeRex
{
    public partial class WindowModemSettingsDlg : Window
    {
        /// <summary>
        /// Returns false to reject the collected values, which keeps the dialog open.
        /// </summary>
        internal delegate Boolean CollectSettingsDelegate(ModemSettingsControl ctrl, ModemDevice_Settings settings, ModemDevice_Version version);

        private Boolean _applyToWorkSettings = false;
        public Boolean ApplyToWorkSettings { get { return _applyToWorkSettings; } }

        private CollectSettingsDelegate _callCollectSettings;

        private ModemDevice_Settings _settings;
        internal ModemDevice_Settings Settings { get { return _settings; } }

        private ModemDevice_Version _version;
        internal ModemDevice_Version Version { get { return _version; } }

        private ModemSettingsControl _ctrlModemSettings = null;


        //==========================================================================================================
        //----------------------------------------------------------------------------------------------------------
        internal WindowModemSettingsDlg(ModemDevice_Version version, ModemDevice_Settings settings, CollectSettingsDelegate callCollectSettings)
        {
            InitializeComponent();

            try
            {
                _version = version;
                _settings = settings;
                _callCollectSettings = callCollectSettings;

                // Errors while searching are swallowed and leave the control null; the setup below
                // is then skipped.
                if (this.settingsContainer.Children != null)
                {
                    for (int i = 0; i < this.settingsContainer.Children.Count; i++)
                    {
                        if (this.settingsContainer.Children[i].GetType() == typeof(ModemSettingsControl))
                        {
                            _ctrlModemSettings = (ModemSettingsControl)this.settingsContainer.Children[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

            if (_ctrlModemSettings != null)
            {
                // Each optional section depends on the manufacturer reported in the version
                // object.
                _ctrlModemSettings.EnableShoeBLEConst = MainWindow.IsEnabled_BLEConst(_version.Manuf);
                _ctrlModemSettings.EnableShowDevList = MainWindow.IsEnabled_DeviceList(_version.Manuf);
                _ctrlModemSettings.EnableShowPSens = MainWindow.IsEnabled_PSensor(_version.Manuf);
                _ctrlModemSettings.SetValues(_settings);
            }
        }

        //==========================================================================================================
        //==========================================================================================================
        //==========================================================================================================
        //==========================================================================================================

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape is caught in the preview phase, before focused controls see the key, and
            // closes the dialog with a false result.
            if (e.Key == Key.Escape)
                this.DialogResult = false;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            // A null delegate skips collection but still marks the settings as applied.
            if (_callCollectSettings != null)
                if (!_callCollectSettings(_ctrlModemSettings, _settings, _version))
                    return;

            // Set only after a successful collection, so a rejected Apply leaves the dialog open
            // with the flag unchanged.
            this._applyToWorkSettings = true;

            this.DialogResult = true;
        }
    }
}
