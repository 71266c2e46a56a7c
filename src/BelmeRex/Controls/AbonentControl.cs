/*
 * Edits one abonent settings block: an active check box, an attempt count, a disconnect timeout,
 * three per-server child controls and a schedule control. The constructor finds each
 * OneServerControl inside its group box, numbers it 0 to 2 and hooks its check callback to
 * onServerChecked. SetValues seeds _serversChecked from each server's active flag and pushes every
 * field to the UI. GetValues parses the UI back into the same settings object and stops at the
 * first child that reports failure. Ticking or unticking any server recomputes the master active
 * box from _serversChecked, so SetValues should run before the user interacts.
 */
using static BelmeRex.Modem.ModemDevice_Settings;
using System;
using System.Windows.Controls;

namespace BelmeRex.Controls
{
    public partial class AbonentControl : UserControl
    {
        /// <summary>
        /// Child editors for servers 0, 1 and 2. Each stays null when its group box does not hold a
        /// OneServerControl, and every later call skips a null one.
        /// </summary>
        private OneServerControl _serverCtrl1 = null;
        private OneServerControl _serverCtrl2 = null;
        private OneServerControl _serverCtrl3 = null;
        /// <summary>
        /// Last known active state per server, indexed by the Number given to each child. SetValues
        /// fills it and onServerChecked updates it.
        /// </summary>
        private bool[] _serversChecked = new bool[3];

        public AbonentControl()
        {
            this.InitializeComponent();

            // An exact type match is required, so content of a derived type is not picked up. The
            // Number set here is the index that onServerChecked receives back.
            if (groupServer1.Content != null)
            {
                if (groupServer1.Content.GetType() == typeof(OneServerControl))
                {
                    _serverCtrl1 = groupServer1.Content as OneServerControl;
                    _serverCtrl1.Number = 0;
                    _serverCtrl1.callonServerChecked = onServerChecked;
                }
            }

            if (groupServer2.Content != null)
            {
                if (groupServer2.Content.GetType() == typeof(OneServerControl))
                {
                    _serverCtrl2 = groupServer2.Content as OneServerControl;
                    _serverCtrl2.Number = 1;
                    _serverCtrl2.callonServerChecked = onServerChecked;
                }
            }

            if (groupServer3.Content != null)
            {
                if (groupServer3.Content.GetType() == typeof(OneServerControl))
                {
                    _serverCtrl3 = groupServer3.Content as OneServerControl;
                    _serverCtrl3.Number = 2;
                    _serverCtrl3.callonServerChecked = onServerChecked;
                }
            }
        }

        public void UpdateNames()
        {
            GroupBox[] groupsServers =
                {
                    groupServer1,
                    groupServer2,
                    groupServer3
                };

            string[] serversNames =
                {
                    "WindowCategoriesSettings_Connectivity_Abonent_Server1",
                    "WindowCategoriesSettings_Connectivity_Abonent_Server2",
                    "WindowCategoriesSettings_Connectivity_Abonent_Server3"
                };

            try
            {
                for (int i = 0; i < groupsServers.Length; i++)
                {
                    // The header is the localized text plus the 1-based index, so index 0 becomes
                    // "<text> 1". An exception here leaves this header and the later ones
                    // unchanged.
                    groupsServers[i].Header = string.Format("{0} {1}",
                        CommonNamespace.StringProvider.GetString(serversNames[i]),
                        i + 1);
                }
            }
            catch (Exception)
            {
            }
        }

        internal void SetValues(ModemDevice_Settings_Abonent settings)
        {
            if (settings == null)
                return;

            // Any exception, such as fewer than three Server entries, is swallowed and leaves the
            // remaining controls with their old values.
            try
            {
                // A server counts as active when SERVER_ACTIVE_FLAG is set in its Flags bits. This
                // is the state onServerChecked counts against later.
                _serversChecked[0] = (((settings.Server[0].Flags) & ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SERVER_ACTIVE_FLAG) != 0) ? true : false;
                _serversChecked[1] = (((settings.Server[1].Flags) & ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SERVER_ACTIVE_FLAG) != 0) ? true : false;
                _serversChecked[2] = (((settings.Server[2].Flags) & ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SERVER_ACTIVE_FLAG) != 0) ? true : false;

                checkActive.IsChecked = settings.Active;
                textBoxAttempts.Text = settings.MaxTry.ToString();
                textBoxDisconnectTout.Text = settings.SilenceTimeout.ToString();

                if (_serverCtrl1 != null)
                    _serverCtrl1.SetValues(settings.Server[0]);

                if (_serverCtrl2 != null)
                    _serverCtrl2.SetValues(settings.Server[1]);

                if (_serverCtrl3 != null)
                    _serverCtrl3.SetValues(settings.Server[2]);

                if (ctrlSchedule != null)
                    ctrlSchedule.SetValues(settings.Schedule);
            }
            catch (Exception)
            {
            }
        }

        internal bool GetValues(ModemDevice_Settings_Abonent settings)
        {
            try
            {
                if (settings == null)
                    return false;

                // Fields are written in order, so a later failure leaves the earlier ones already
                // changed in settings. IsChecked.Value throws if the check box holds no value, and
                // byte.Parse throws for text outside 0 to 255, such as "300". Both land in the
                // catch below and yield false.
                settings.Active = checkActive.IsChecked.Value;
                settings.MaxTry = byte.Parse(textBoxAttempts.Text);
                settings.SilenceTimeout = uint.Parse(textBoxDisconnectTout.Text);

                if (_serverCtrl1 != null)
                    if (!_serverCtrl1.GetValues(settings.Server[0]))
                        return false;

                if (_serverCtrl2 != null)
                    if (!_serverCtrl2.GetValues(settings.Server[1]))
                        return false;

                if (_serverCtrl3 != null)
                    if (!_serverCtrl3.GetValues(settings.Server[2]))
                        return false;

                if (ctrlSchedule != null)
                    if (!ctrlSchedule.GetValues(settings.Schedule))
                        return false;
            }
            catch (Exception ex)
            {
                WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Callback from a child server control; numbers outside 0 to 2 are ignored. Example: with
        /// flags true, false, false, unticking server 0 gives a count of 0, so the active box
        /// clears. Ticking server 2 then gives a count of 1 and sets it again.
        /// </summary>
        private void onServerChecked(bool isChecked, int number)
        {
            if ((number >= 0) && (number < _serversChecked.Length))
            {
                int countActive = 0;

                _serversChecked[number] = isChecked;
                for (int i = 0; i < _serversChecked.Length; i++)
                {
                    if (_serversChecked[i])
                        countActive++;
                }

                checkActive.IsChecked = (countActive > 0) ? true : false;
            }
        }
    }
}
