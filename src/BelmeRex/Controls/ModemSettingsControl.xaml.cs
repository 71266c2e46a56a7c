/*
 * Provides the modem settings panel that moves a ModemDevice_Settings object into on-screen
 * editors and back again. The constructor fills the fixed combo box choices and finds the child
 * editors placed in the XAML. SetValues then copies each settings group into its editor, and each
 * group has its own try block, so one failing group leaves the others filled. GetValues reads the
 * editors back in a fixed order and stops at the first missing choice or unparsable number,
 * showing a message and returning false. Several single-bit flag fields are packed and unpacked
 * along the way. The three EnableShow flags hide parts of the panel and also force the matching
 * bits off on save.
 */
using BelmeRex.Modem;
using static BelmeRex.Modem.ModemDevice_Settings;
using CommonNamespace;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BelmeRex.Controls
{
    /// <summary>
    /// Interaction logic for ModemSettingsControl.xaml
    /// </summary>
    public partial class ModemSettingsControl : UserControl
    {
        /// <summary>
        /// Turns every tab page's content on or off at once. Only items whose exact type is TabItem
        /// are touched, and only when their content is a subclass of UIElement. The getter returns
        /// the last value assigned, not the current state of the tabs.
        /// </summary>
        public bool EnableControls
        {
            set
            {
                _enableControls = value;
                for (int i = 0; i < tabCategories.Items.Count; i++)
                {
                    if (tabCategories.Items[i].GetType() == typeof(TabItem))
                    {
                        TabItem item = tabCategories.Items[i] as TabItem;

                        if (item.Content != null && item.Content.GetType().IsSubclassOf(typeof(UIElement))) ((UIElement)item.Content).IsEnabled = value;
                    }
                }
            }
            get
            {
                return _enableControls;
            }
        }

        /// <summary>
        /// Backing value for EnableControls. It is only read back by the getter and is not kept in
        /// step with the tabs if they are changed elsewhere.
        /// </summary>
        private bool _enableControls = false;

        /// <summary>
        /// Abonent editors in panel order: index 0 comes from groupBoxAbonent1 and index 1 from
        /// groupBoxAbonent2. SetValues and GetValues pair _abonents[i] with settings.Abonent[i].
        /// </summary>
        List<AbonentControl> _abonents = new List<AbonentControl>();
        SIMCardsUserControl _sim1Ctrl;
        SIMCardsUserControl _sim2Ctrl;
        SMSInformerControl _ctrlSMSInformerDP1;
        SMSInformerControl _ctrlSMSInformerDP2;

        FTPUserControl _ftp;

        /// <summary>
        /// Local working copy of the slave device list. SetValues fills it, the device list dialog
        /// edits it, and GetValues copies it back into the settings.
        /// </summary>
        ModemDevice_Slaves _devlist = new ModemDevice_Slaves();

        public ModemSettingsControl()
        {
            // The combo box items must exist before SetValues runs, because SetValues only selects
            // among existing items and never adds new ones.
            InitializeComponent();

            InitControls();

            // Child editors are picked up by exact type match. If the XAML holds a different
            // control, the field stays null, and the null checks in SetValues and GetValues skip
            // that group.
            if (groupSIM1.Content != null && groupSIM1.Content.GetType() == typeof(SIMCardsUserControl))
                _sim1Ctrl = groupSIM1.Content as SIMCardsUserControl;

            if (groupSIM2.Content != null && groupSIM2.Content.GetType() == typeof(SIMCardsUserControl))
                _sim2Ctrl = groupSIM2.Content as SIMCardsUserControl;

            try
            {
                // Only the first AbonentControl in each stack panel is taken, because of the
                // break. That gives at most one abonent editor per panel, two in total.
                StackPanel[] stacks = { groupBoxAbonent1, groupBoxAbonent2 };

                for (int i = 0; i < stacks.Length; i++)
                {

                    if (stacks[i].Children != null)
                    {
                        for (int j = 0; j < stacks[i].Children.Count; j++)
                        {
                            if (stacks[i].Children[j].GetType() == typeof(AbonentControl))
                            {
                                _abonents.Add(stacks[i].Children[j] as AbonentControl);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            if (groupCtrlSMSInformerDP1.Content != null && groupCtrlSMSInformerDP1.Content.GetType() == typeof(SMSInformerControl))
                _ctrlSMSInformerDP1 = groupCtrlSMSInformerDP1.Content as SMSInformerControl;

            if (groupCtrlSMSInformerDP2.Content != null && groupCtrlSMSInformerDP2.Content.GetType() == typeof(SMSInformerControl))
                _ctrlSMSInformerDP2 = groupCtrlSMSInformerDP2.Content as SMSInformerControl;

            // Takes only the first child of groupFTP as the FTP editor.
            if (groupFTP.Children != null && groupFTP.Children[0].GetType() == typeof(FTPUserControl))
                _ftp = groupFTP.Children[0] as FTPUserControl;
        }

        /// <summary>
        /// Visibility flags for the optional groups. Besides hiding UI, GetValues reads them to
        /// clear the related bits when a group is hidden.
        /// </summary>
        bool _enableShowBLEConst = false;
        bool _enableShowDevList = false;
        bool _enableShowPSens = false;

        /// <summary>
        /// Shows or hides the BLE constant-work group. When false, GetValues clears the
        /// ble_const_work_permissions bit even if its checkbox is ticked.
        /// </summary>
        public bool EnableShoeBLEConst
        {
            set
            {
                groupBLEConst.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _enableShowBLEConst = value;
            }
            get
            {
                return _enableShowBLEConst;
            }
        }

        /// <summary>
        /// Shows or hides the slave device group. The flag is only stored and is not consulted when
        /// saving, so _devlist is still written back while hidden.
        /// </summary>
        public bool EnableShowDevList
        {
            set
            {
                groupSlaves.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _enableShowDevList = value;
            }
            get
            {
                return _enableShowDevList;
            }
        }

        /// <summary>
        /// Shows or hides both pressure sensor containers, then recomputes which discrete input 1
        /// editors are enabled. That matters because the sensor takes over input 1 only while this
        /// flag is true.
        /// </summary>
        public bool EnableShowPSens
        {
            set
            {
                pressureSensorContainer.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                smdPressureContainer.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                
                _enableShowPSens = value;
                updateDP1Enable();
            }
            get
            {
                return _enableShowPSens;
            }
        }


        /// <summary>
        /// Refreshes the abonent names once the control is loaded. Design mode is skipped, and any
        /// error is swallowed so loading never fails.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            #region Load Values
            try
            {
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    UpdateNames();
                }
            }
            catch (Exception ex)
            { }
            #endregion
        }

        /// <summary>
        /// Passes the name refresh on to each abonent editor.
        /// </summary>
        public void UpdateNames()
        {
            foreach (AbonentControl abonent in _abonents)
                abonent.UpdateNames();
        }

        /// <summary>
        /// Fills the fixed choice lists and sets text length limits. Any exception is swallowed, so
        /// a failure can leave later combos empty.
        /// </summary>
        private void InitControls()
        {
            try
            {
                comboBoxRS485BaudRate.Items.Clear();
                // Each item stores the tBr enum index, 0 to 7, not the speed in bits per second.
                // For example, COM_9600 is stored as 3 and displayed as "9600".
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_1200));
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_2400));
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_4800));
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_9600));
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_19200));
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_38400));
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_57600));
                comboBoxRS485BaudRate.Items.Add(new ComboBox_BaudRate((int)ComboBox_BaudRate.tBr.COM_115200));

                comboBoxDiscrInput1Cont.Items.Clear();
                comboBoxDiscrInput1Cont.Items.Add(new ComboBox_DpCont(false));
                comboBoxDiscrInput1Cont.Items.Add(new ComboBox_DpCont(true));

                comboBoxDiscrInput2Cont.Items.Clear();
                comboBoxDiscrInput2Cont.Items.Add(new ComboBox_DpCont(false));
                comboBoxDiscrInput2Cont.Items.Add(new ComboBox_DpCont(true));

                comboBoxTimezone.Items.Clear();
                // Whole-hour offsets from -12 to +12, which makes 25 items. SetValues selects the
                // one equal to SystemSettings.Timezone.
                for(int i = -12; i <= 12; i++)
                {
                    comboBoxTimezone.Items.Add(new ComboBox_TimeZone((short)i));
                }

                comboBoxPSensInUse.Items.Clear();
                comboBoxPSensInUse.Items.Add(new ComboBox_BoolString(false));
                comboBoxPSensInUse.Items.Add(new ComboBox_BoolString(true));

                comboBoxPSensType.Items.Clear();
                comboBoxPSensType.Items.Add(new ComboBox_PSensorType(0));
                comboBoxPSensType.Items.Add(new ComboBox_PSensorType(1));


                // Text limits are one less than each field's length constant.
                comboBoxSNTPUrl.MaxLength = ModemDevice_Settings_SNTPServer.SETTINGS_URL_LENGTH - 1;
                // Five characters is enough for "65535", the largest value UInt16.Parse accepts in
                // GetValues. A five-digit entry such as 70000 still fails that parse.
                comboBoxSNTPPort.MaxLength = 5;

                textBoxObjectDescr.MaxLength = ModemDevice_Settings_Descr.OBJECT_DESCR_LENGTH - 1;

                textBoxSMSPhoneNumber.MaxLength = ModemDevice_Settings_SMS.PHONE_NUMBER_LENGTH - 1;

                textBoxSMSIdentifier.MaxLength = ModemDevice_Settings_SMS.STR_IDENTIFIER_LENGTH - 1;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Copies a settings object into the editors. A value with no matching combo item leaves
        /// that combo's selection unchanged. Each group is guarded separately, so a missing
        /// sub-object only skips its own group. It ends by recomputing the discrete input 1 enable
        /// state.
        /// </summary>
        internal void SetValues(ModemDevice_Settings settings)
        {
            try
            {
                for (int i = 0; i < comboBoxRS485BaudRate.Items.Count; i++)
                {
                    if (comboBoxRS485BaudRate.Items[i] != null && comboBoxRS485BaudRate.Items[i].GetType() == typeof(ComboBox_BaudRate))
                    {
                        // Matches the stored baud rate index with the item's enum index. For
                        // example, a stored 7 selects the item shown as "115200".
                        if (((ComboBox_BaudRate)comboBoxRS485BaudRate.Items[i]).BaudRate == settings.Rs485.BaudRate)
                        {
                            comboBoxRS485BaudRate.SelectedItem = comboBoxRS485BaudRate.Items[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            { }

            #region Timezone
            try
            {
                for(int i = 0; i < comboBoxTimezone.Items.Count; i++)
                {
                    if(comboBoxTimezone.Items[i] != null && comboBoxTimezone.Items[i].GetType() == typeof(ComboBox_TimeZone))
                    {
                        if(((ComboBox_TimeZone)comboBoxTimezone.Items[i]).Timezone == settings.SystemSettings.Timezone)
                        {
                            comboBoxTimezone.SelectedItem = comboBoxTimezone.Items[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { }
            #endregion

            try
            {
                if (_sim1Ctrl != null)
                    _sim1Ctrl.SetValues(settings.Sim[0]);
            }
            catch (Exception ex)
            { }

            try
            {
                if (_sim2Ctrl != null)
                    _sim2Ctrl.SetValues(settings.Sim[1]);
            }
            catch (Exception ex)
            { }

            try
            {
                comboBoxSNTPUrl.Text = settings.SntpServer.Url;
                comboBoxSNTPPort.Text = settings.SntpServer.Port.ToString();
            }
            catch (Exception ex) { }

            try
            {
                // Iterates over the editors found, not over settings.Abonent. If the settings
                // array is shorter, the out-of-range exception also skips the MaxDuration text
                // that follows.
                for (int i = 0; i < _abonents.Count; i++)
                    _abonents[i].SetValues(settings.Abonent[i]);

                textBoxMaxDuration.Text = settings.SystemSettings.MaxDuration.ToString();
            }
            catch (Exception ex)
            { }

            #region SMS
            try
            {
                textBoxSMSPhoneNumber.Text = settings.SMS.PhoneNumber;
            }
            catch (Exception ex) { }

            try
            {
                textBoxSMSIdentifier.Text = settings.SMS.Identifier;
            }
            catch (Exception ex) { }
            #endregion

            try
            {
                bool cont = false;

                ComboBox[] cboxes = { comboBoxDiscrInput1Cont, comboBoxDiscrInput2Cont };

                for (int x = 0; x < cboxes.Length; x++)
                {
                    // Bit x of DpLevels selects the contact type for input x+1. For example,
                    // DpLevels = 0x02 gives input 1 false and input 2 true.
                    cont = CommonNamespace.Bits.GET_BIT(settings.Inputs.DpLevels, x);

                    for (int i = 0; i < cboxes[x].Items.Count; i++)
                    {
                        if (cboxes[x].Items[i] != null && cboxes[x].Items[i].GetType() == typeof(ComboBox_DpCont))
                        {
                            if (((ComboBox_DpCont)cboxes[x].Items[i]).Cont == cont)
                            {
                                cboxes[x].SelectedItem = cboxes[x].Items[i];
                                break;
                            }
                        }
                    }
                }

                textBoxDiscrInput1Tout.Text = settings.Inputs.Dp1ConfTout.ToString();
                textBoxDiscrInput2Tout.Text = settings.Inputs.Dp2ConfTout.ToString();

                // DpConnectOn and DpConnectOff share one layout: the low nibble is abonent 1 and
                // the high nibble is abonent 2, with bit 0 for input 1 and bit 1 for input 2. For
                // example, 0x21 ticks input 1 for abonent 1 and input 2 for abonent 2.
                checkDP1OnConnectAbonent1.IsChecked = (settings.Inputs.DpConnectOn & 0x01) != 0;
                checkDP1OffConnectAbonent1.IsChecked = (settings.Inputs.DpConnectOff & 0x01) != 0;

                checkDP1OnConnectAbonent2.IsChecked = (settings.Inputs.DpConnectOn & 0x10) != 0;
                checkDP1OffConnectAbonent2.IsChecked = (settings.Inputs.DpConnectOff & 0x10) != 0;

                checkDP2OnConnectAbonent1.IsChecked = (settings.Inputs.DpConnectOn & 0x02) != 0;
                checkDP2OffConnectAbonent1.IsChecked = (settings.Inputs.DpConnectOff & 0x02) != 0;

                checkDP2OnConnectAbonent2.IsChecked = (settings.Inputs.DpConnectOn & 0x20) != 0;
                checkDP2OffConnectAbonent2.IsChecked = (settings.Inputs.DpConnectOff & 0x20) != 0;
            }
            catch (Exception ex)
            { }

            #region SMS Informers
            try
            {
                // InformerPermissions bits 0 to 3 are on/off for DP1 and DP2, 4 and 5 are the two
                // battery notices, and 6 and 7 are low and high pressure. The informer controls
                // are given their values first, and SetValues() is called after. If either
                // informer control is null, the exception skips the rest of this block, including
                // the four checkboxes.
                _ctrlSMSInformerDP1.EnableOn = Bits.GET_BIT(settings.SMS.InformerPermissions, 0);
                _ctrlSMSInformerDP1.OnMessage = settings.SMS.DpInformers[0].OnMessage;
                _ctrlSMSInformerDP1.EnableOff = Bits.GET_BIT(settings.SMS.InformerPermissions, 1);
                _ctrlSMSInformerDP1.OffMessage = settings.SMS.DpInformers[0].OffMessage;
                _ctrlSMSInformerDP1.SetValues();

                _ctrlSMSInformerDP2.EnableOn = Bits.GET_BIT(settings.SMS.InformerPermissions, 2);
                _ctrlSMSInformerDP2.OnMessage = settings.SMS.DpInformers[1].OnMessage;
                _ctrlSMSInformerDP2.EnableOff = Bits.GET_BIT(settings.SMS.InformerPermissions, 3);
                _ctrlSMSInformerDP2.OffMessage = settings.SMS.DpInformers[1].OffMessage;
                _ctrlSMSInformerDP2.SetValues();

                checkNotifyOnUBatLow.IsChecked = Bits.GET_BIT(settings.SMS.InformerPermissions, 4);
                checkNotifyOnBatRes.IsChecked = Bits.GET_BIT(settings.SMS.InformerPermissions, 5);

                checkNotifyOnLowPressure.IsChecked = Bits.GET_BIT(settings.SMS.InformerPermissions, 6);
                checkNotifyOnHighPressure.IsChecked = Bits.GET_BIT(settings.SMS.InformerPermissions, 7);
            }
            catch(Exception ex) { }
            #endregion

            try
            {
                if (_ftp != null)
                    _ftp.SetValues(settings.FTP);
            }
            catch (Exception ex) { }

            #region Permissions
            try
            {
                // Each checkbox reads the bit whose position is the tPermissions enum value.
                checkBLEAllways.IsChecked = Bits.GET_BIT(settings.Permissions.Flags, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.ble_const_work_permissions);
                checkFirmwareUpdateDisableBle.IsChecked = Bits.GET_BIT(settings.Permissions.Flags, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_ble_permissions);
                checkFirmwareUpdateDisableRs485.IsChecked = Bits.GET_BIT(settings.Permissions.Flags, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_rs485_permissions);
                checkFirmwareUpdateDisableGsm.IsChecked = Bits.GET_BIT(settings.Permissions.Flags, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_gsm_permissions);
            }
            catch (Exception ex) { }
            #endregion

            try
            {
                // Replaces the working device list, so edits made in the dialog but not yet saved
                // are lost on reload.
                _devlist.CopyFrom(settings.Slaves);
            }
            catch (Exception ex) { }


            try
            {
                textBoxObjectDescr.Text = settings.Descr.Descr;
            }
            catch (Exception ex)
            { }

            #region PSens
            try
            {
                ushort ptype;
                // Bit 0 of Dp1Conf marks the pressure sensor as in use on discrete input 1.
                bool sensinuse = (settings.Inputs.Dp1Conf & 0x01) != 0;

                for (int i = 0; i < comboBoxPSensInUse.Items.Count; i++)
                {
                    if (comboBoxPSensInUse.Items[i] != null && comboBoxPSensInUse.Items[i].GetType() == typeof(ComboBox_BoolString))
                    {
                        if (((ComboBox_BoolString)comboBoxPSensInUse.Items[i]).Value == sensinuse)
                        {
                            comboBoxPSensInUse.SelectedItem = comboBoxPSensInUse.Items[i];
                            break;
                        }
                    }
                }

                editPSensMeasPeriod.Text = settings.Inputs.ToutPMeas.ToString();
                editPSensConfTime.Text = settings.Inputs.PSensConfTime.ToString();
                // Thresholds are shown with three decimals, in FloatFormatter's number format.
                editPSensThresholdLow.Text = FloatFormatter.Set(settings.Inputs.PMeasLowLevel, "F3");
                editPSensThresholdHigh.Text = FloatFormatter.Set(settings.Inputs.PMeasHighLevel, "F3");

                // PMeasInformer layout: 0x01 is low and 0x02 is high for abonent 1, and 0x04 is
                // low and 0x08 is high for abonent 2.
                checkPSensLowConnectAbonent1.IsChecked = (settings.Inputs.PMeasInformer & (0x01)) != 0;
                checkPSensHighConnectAbonent1.IsChecked = (settings.Inputs.PMeasInformer & (0x02)) != 0;
                checkPSensLowConnectAbonent2.IsChecked = (settings.Inputs.PMeasInformer & (0x04)) != 0;
                checkPSensHighConnectAbonent2.IsChecked = (settings.Inputs.PMeasInformer & (0x08)) != 0;


                ptype = settings.Inputs.PSensType;

                for (int i = 0; i < comboBoxPSensType.Items.Count; i++)
                {
                    if (comboBoxPSensType.Items[i] != null && comboBoxPSensType.Items[i].GetType() == typeof(ComboBox_PSensorType))
                    {
                        if (((ComboBox_PSensorType)comboBoxPSensType.Items[i]).Type == ptype)
                        {
                            comboBoxPSensType.SelectedItem = comboBoxPSensType.Items[i];
                            break;
                        }
                    }
                }

            }
            catch (Exception ex) { }
            #endregion

            // Runs last, after the in-use selection has been set, so the input 1 controls and
            // sensor type combo match the loaded data.
            updateDP1Enable();
        }

        /// <summary>
        /// Writes the editor contents into settings in place. It returns false with no message when
        /// settings is null. Otherwise it returns false after a message at the first missing
        /// selection or parse failure. Groups written before the failure are already changed in
        /// settings. The informer, permissions, device list, description and pressure sensor groups
        /// swallow unexpected exceptions, so those can be left unwritten while true is still
        /// returned.
        /// </summary>
        internal bool GetValues(ModemDevice_Settings settings)
        {
            try
            {
                if (settings == null) return false;

                #region Common
                #region RS485 BaudRate
                try
                {
                    if (comboBoxRS485BaudRate.SelectedItem != null)
                        settings.Rs485.BaudRate = (byte)((ComboBox_BaudRate)comboBoxRS485BaudRate.SelectedItem).BaudRate;
                    else
                    {
                        WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage("RS-485 " + StringProvider.GetString("WindowCategoriesSettings_Common_RS485_Baudrate")));
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion

                #region Timezone
                try
                {
                    if(comboBoxTimezone.SelectedItem != null)
                        settings.SystemSettings.Timezone = ((ComboBox_TimeZone)comboBoxTimezone.SelectedItem).Timezone;
                    else
                    {
                        WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(StringProvider.GetString("WindowCategoriesSettings_Common_Timezone") + " " + StringProvider.GetString("WindowCategoriesSettings_Common_Timezone_Correction")));
                        return false;
                    }
                }
                catch(Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion

                #region SIM
                #region SIM1
                try
                {
                    // A child editor returning false stops the save here, before SIM2 and
                    // everything after it are written.
                    if (_sim1Ctrl != null && !_sim1Ctrl.GetValues(settings.Sim[0]))
                        return false;
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion
                #region SIM2
                try
                {
                    if (_sim2Ctrl != null && !_sim2Ctrl.GetValues(settings.Sim[1]))
                        return false;
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion
                #endregion
                #region SNTP
                try
                {
                    settings.SntpServer.Url = comboBoxSNTPUrl.Text;
                    // Throws on empty text, non-digits or values above 65535, and the catch turns
                    // that into a message and a false result.
                    settings.SntpServer.Port = UInt16.Parse(comboBoxSNTPPort.Text);
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion

                #region Abonents
                try
                {
                    // Each abonent is written in order. If one is rejected, the ones before it are
                    // already stored and the later ones are left untouched.
                    for (int i = 0; i < _abonents.Count; i++)
                    {
                        if (!_abonents[i].GetValues(settings.Abonent[i]))
                            return false;
                    }

                    settings.SystemSettings.MaxDuration = UInt16.Parse(textBoxMaxDuration.Text);
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion
                #region SMS
                try
                {
                    settings.SMS.PhoneNumber = textBoxSMSPhoneNumber.Text;
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }

                try
                {
                    settings.SMS.Identifier = textBoxSMSIdentifier.Text;
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion

                #region Discrete Inputs
                try
                {
                    uint levels;
                    ComboBox[] cboxes = { comboBoxDiscrInput1Cont, comboBoxDiscrInput2Cont };

                    // Starts from the stored value, so only bits 0 and 1 change. The byte cast at
                    // the end drops anything above bit 7.
                    levels = settings.Inputs.DpLevels;

                    for (int i = 0; i < cboxes.Length; i++)
                    {
                        if (cboxes[i].SelectedItem != null)
                        {
                            if (((ComboBox_DpCont)cboxes[i].SelectedItem).Cont)
                            {
                                Bits.SET_BIT(ref levels, i);
                            }
                            else
                            {
                                Bits.RESET_BIT(ref levels, i);
                            }
                        }
                        else
                        {
                            WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage("RS-485 " + StringProvider.GetString("WindowCategoriesSettings_Common_RS485_Baudrate")));
                            return false;
                        }
                    }

                    settings.Inputs.DpLevels = (byte)levels;
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }

                try
                {
                    // A timeout must be 0 to 255. Text such as "300" raises an OverflowException,
                    // which is reported and returns false.
                    settings.Inputs.Dp1ConfTout = byte.Parse(textBoxDiscrInput1Tout.Text);
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }

                try
                {
                    settings.Inputs.Dp2ConfTout = byte.Parse(textBoxDiscrInput2Tout.Text);
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }

                // Unlike DpLevels, both masks are rebuilt from zero, so bits outside 0x01, 0x02,
                // 0x10 and 0x20 are always cleared.
                settings.Inputs.DpConnectOn = 0;
                settings.Inputs.DpConnectOff = 0;

                // IsChecked.Value throws if a checkbox is in the indeterminate state. That
                // exception reaches the outer catch, which reports it and returns false.
                if (checkDP1OnConnectAbonent1.IsChecked.Value)
                    settings.Inputs.DpConnectOn |= 0x01;
                
                if(checkDP1OffConnectAbonent1.IsChecked.Value)
                    settings.Inputs.DpConnectOff |= 0x01;


                if (checkDP1OnConnectAbonent2.IsChecked.Value)
                    settings.Inputs.DpConnectOn |= 0x10;
                
                if(checkDP1OffConnectAbonent2.IsChecked.Value)
                    settings.Inputs.DpConnectOff |= 0x10;


                if (checkDP2OnConnectAbonent1.IsChecked.Value)
                    settings.Inputs.DpConnectOn |= 0x02;
                
                if(checkDP2OffConnectAbonent1.IsChecked.Value)
                    settings.Inputs.DpConnectOff |= 0x02;
                

                if (checkDP2OnConnectAbonent2.IsChecked.Value)
                    settings.Inputs.DpConnectOn |= 0x20;
                
                if(checkDP2OffConnectAbonent2.IsChecked.Value)
                    settings.Inputs.DpConnectOff |= 0x20;

                #endregion
                #endregion

                try
                {
                    // Starts from the stored permissions, so bits above 7 are kept and only bits 0
                    // to 7 are rewritten.
                    uint infperm = settings.SMS.InformerPermissions;

                    #region DP1
                    // GetValues() runs before EnableOn, EnableOff and the messages are read, so
                    // the control's properties reflect what is on screen.
                    _ctrlSMSInformerDP1.GetValues();
                    if (_ctrlSMSInformerDP1.EnableOn) Bits.SET_BIT(ref infperm, 0); else Bits.RESET_BIT(ref infperm, 0);
                    settings.SMS.DpInformers[0].OnMessage = _ctrlSMSInformerDP1.OnMessage;
                    if (_ctrlSMSInformerDP1.EnableOff) Bits.SET_BIT(ref infperm, 1); else Bits.RESET_BIT(ref infperm, 1);
                    settings.SMS.DpInformers[0].OffMessage = _ctrlSMSInformerDP1.OffMessage;

                    #endregion

                    #region DP2
                    _ctrlSMSInformerDP2.GetValues();
                    if (_ctrlSMSInformerDP2.EnableOn) Bits.SET_BIT(ref infperm, 2); else Bits.RESET_BIT(ref infperm, 2);
                    settings.SMS.DpInformers[1].OnMessage = _ctrlSMSInformerDP2.OnMessage;
                    if (_ctrlSMSInformerDP2.EnableOff) Bits.SET_BIT(ref infperm, 3); else Bits.RESET_BIT(ref infperm, 3);
                    settings.SMS.DpInformers[1].OffMessage = _ctrlSMSInformerDP2.OffMessage;

                    #endregion

                    if (checkNotifyOnUBatLow.IsChecked.Value) Bits.SET_BIT(ref infperm, 4); else Bits.RESET_BIT(ref infperm, 4);
                    if (checkNotifyOnBatRes.IsChecked.Value) Bits.SET_BIT(ref infperm, 5); else Bits.RESET_BIT(ref infperm, 5);
                    // The pressure notices are saved only while the sensor group is shown. When it
                    // is hidden, bits 6 and 7 are cleared whatever the checkbox says.
                    if (checkNotifyOnLowPressure.IsChecked.Value && _enableShowPSens) Bits.SET_BIT(ref infperm, 6); else Bits.RESET_BIT(ref infperm, 6);
                    if (checkNotifyOnHighPressure.IsChecked.Value && _enableShowPSens) Bits.SET_BIT(ref infperm, 7); else Bits.RESET_BIT(ref infperm, 7);

                    settings.SMS.InformerPermissions = infperm;
                }
                catch (Exception ex) { }
                #region FTP
                try
                {
                    if (_ftp != null && !_ftp.GetValues(settings.FTP))
                        return false;
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                    return false;
                }
                #endregion

                #region Permissions
                try
                {
                    // Starts from the stored flags, so bits not named by the four tPermissions
                    // values are kept. The BLE constant-work bit is also cleared while that group
                    // is hidden.
                    uint perm = settings.Permissions.Flags;
                    if (checkBLEAllways.IsChecked.Value && _enableShowBLEConst) Bits.SET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.ble_const_work_permissions); else Bits.RESET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.ble_const_work_permissions);
                    if (checkFirmwareUpdateDisableBle.IsChecked.Value) Bits.SET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_ble_permissions); else Bits.RESET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_ble_permissions);
                    if (checkFirmwareUpdateDisableRs485.IsChecked.Value) Bits.SET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_rs485_permissions); else Bits.RESET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_rs485_permissions);
                    if (checkFirmwareUpdateDisableGsm.IsChecked.Value) Bits.SET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_gsm_permissions); else Bits.RESET_BIT(ref perm, (int)ModemDevice_Settings.ModemDevice_Permissions.tPermissions.firmware_update_gsm_permissions);
                    settings.Permissions.Flags = perm;
                }
                catch (Exception ex) { }
                #endregion

                #region Devices
                try
                {
                    // Writes back the working list, including any edits accepted in the device
                    // list dialog.
                    settings.Slaves.CopyFrom(_devlist);
                }
                catch (Exception ex) { }
                #endregion

                try
                {
                    settings.Descr.Descr = textBoxObjectDescr.Text;
                }
                catch (Exception ex)
                {
                }

                #region PSens
                try
                {
                    if (comboBoxPSensInUse.SelectedItem != null)
                    {
                        // Bit 0 of Dp1Conf is set only when "Yes" is chosen and the sensor group
                        // is shown. Every other bit of Dp1Conf is kept.
                        if (((ComboBox_BoolString)comboBoxPSensInUse.SelectedItem).Value && _enableShowPSens)
                            settings.Inputs.Dp1Conf |= 0x01;
                        else
                            settings.Inputs.Dp1Conf &= unchecked((byte)~0x01);
                    }
                    else
                    {
                        WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(StringProvider.GetString("WindowCategoriesSettings_Common_PSens") + " " + StringProvider.GetString("WindowCategoriesSettings_Common_PSens_InUse")));
                        return false;
                    }

                    try
                    {
                        // The measurement period and confirmation time both have to fit in 0 to
                        // 65535.
                        settings.Inputs.ToutPMeas = ushort.Parse(editPSensMeasPeriod.Text);
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }

                    try
                    {
                        settings.Inputs.PSensConfTime = UInt16.Parse(editPSensConfTime.Text);
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }

                    try
                    {
                        settings.Inputs.PMeasLowLevel = FloatFormatter.Get(editPSensThresholdLow.Text);
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }

                    try
                    {
                        settings.Inputs.PMeasHighLevel = FloatFormatter.Get(editPSensThresholdHigh.Text);
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }

                    try
                    {
                        // Each bit is set or cleared on its own, so PMeasInformer bits above 0x08
                        // are kept.
                        if (checkPSensLowConnectAbonent1.IsChecked.Value)
                            settings.Inputs.PMeasInformer |= 0x01;
                        else
                            settings.Inputs.PMeasInformer &= unchecked((byte)~0x01);

                        if (checkPSensHighConnectAbonent1.IsChecked.Value)
                            settings.Inputs.PMeasInformer |= 0x02;
                        else
                            settings.Inputs.PMeasInformer &= unchecked((byte)~0x02);

                        if (checkPSensLowConnectAbonent2.IsChecked.Value)
                            settings.Inputs.PMeasInformer |= 0x04;
                        else
                            settings.Inputs.PMeasInformer &= unchecked((byte)~0x04);

                        if (checkPSensHighConnectAbonent2.IsChecked.Value)
                            settings.Inputs.PMeasInformer |= 0x08;
                        else
                            settings.Inputs.PMeasInformer &= unchecked((byte)~0x08);
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }

                    if (comboBoxPSensType.SelectedItem != null)
                    {
                        // Stores the selected type code, 0 or 1, cast to byte.
                        settings.Inputs.PSensType = (byte)((ComboBox_PSensorType)comboBoxPSensType.SelectedItem).Type;
                    }
                    else
                    {
                        WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(StringProvider.GetString("WindowCategoriesSettings_Common_PSens") + " " + StringProvider.GetString("WindowCategoriesSettings_Common_PSens_Type")));
                        return false;
                    }
                }
                catch (Exception ex) { }
                #endregion
            }
            catch (Exception ex)
            {
                WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                return false;
            }
            // Reached only when no group stopped the save.
            return true;
        }

        private void buttonDevList_Click(object sender, RoutedEventArgs e)
        {
            ShowDevList();
        }

        /// <summary>
        /// Lets the device list be edited in a modal dialog owned by the window that hosts this
        /// control. The dialog gets a copy of the working list, and the result is copied back only
        /// when ShowDialog returns true, so cancelling leaves _devlist unchanged.
        /// </summary>
        private void ShowDevList()
        {
            try
            {
                WindowWindowCategoriesSettings_DevList wnd = new WindowWindowCategoriesSettings_DevList();
                wnd.DevList.CopyFrom(_devlist);

                wnd.Owner = Window.GetWindow(this);

                if (wnd.ShowDialog().Value)
                {
                    _devlist.CopyFrom(wnd.DevList);
                }
            }
            catch(Exception ex)
            {
                WindowAppSettings.ShowExceptionMessageBox(ex.Message);
            }
        }

        #region Classes For Lists
        /// <summary>
        /// Combo item for the RS-485 speed. It holds a tBr index and displays the matching speed.
        /// </summary>
        internal class ComboBox_BaudRate
        {
            #region Types
            public enum tBr
            {
                COM_1200 = 0,
                COM_2400,
                COM_4800,
                COM_9600,
                COM_19200,
                COM_38400,
                COM_57600,
                COM_115200,
                /// <summary>
                /// One past the last real speed, giving a count of 8. It is never added to the
                /// combo, and like any other out-of-range index it displays as "UNK".
                /// </summary>
                SIZE_BAUDRATE_MAX,
            };
            #endregion

            private int _baudRate;

            public int BaudRate
            {
                get { return _baudRate; }
                set { _baudRate = value; }
            }

            public ComboBox_BaudRate(int baudRate)
            {
                _baudRate = baudRate;
            }

            public override string ToString()
            {
                try
                {
                    switch ((tBr)_baudRate)
                    {
                        case tBr.COM_1200: return "1200";
                        case tBr.COM_2400: return "2400";
                        case tBr.COM_4800: return "4800";
                        case tBr.COM_9600: return "9600";
                        case tBr.COM_19200: return "19200";
                        case tBr.COM_38400: return "38400";
                        case tBr.COM_57600: return "57600";
                        case tBr.COM_115200: return "115200";
                        default: return "UNK";
                    }
                }
                catch (Exception ex)
                {
                    return "UNK";
                }
            }
        }

        /// <summary>
        /// Combo item for a whole-hour UTC offset.
        /// </summary>
        internal class ComboBox_TimeZone
        {
            private short _timezone;

            public short Timezone
            {
                get { return _timezone; }
                set { _timezone = value; }
            }

            public ComboBox_TimeZone(short timezone)
            {
                _timezone = timezone;
            }

            public override string ToString()
            {
                // The sign is written explicitly. For example, -3 shows as "UTC -3", 5 shows as
                // "UTC +5", and 0 shows as plain "UTC".
                if (_timezone != 0)
                    return string.Format("UTC {0}{1}", _timezone < 0 ? "-" : "+", Math.Abs(_timezone));
                else
                    return "UTC";
            }
        }

        /// <summary>
        /// Combo item for a discrete input contact type, holding the bool that SetValues and
        /// GetValues map to one DpLevels bit.
        /// </summary>
        internal class ComboBox_DpCont
        {
            private bool _cont;

            public bool Cont
            {
                get { return _cont; }
                set { _cont = value; }
            }

            public ComboBox_DpCont(bool cont)
            {
                Cont = cont;
            }

            public override string ToString()
            {
                return Cont ? StringProvider.GetString("WindowCategoriesSettings_Common_DiscrInputNZ") : StringProvider.GetString("WindowCategoriesSettings_Common_DiscrInputNR");
            }
        }

        /// <summary>
        /// Combo item for the pressure sensor type code. Only codes 0 and 1 have names, and any
        /// other code displays as "UNKNOWN [n]", for example "UNKNOWN [4]".
        /// </summary>
        internal class ComboBox_PSensorType
        {
            private UInt16 _type;

            public UInt16 Type
            {
                get { return _type; }
                set { _type = value; }
            }

            public ComboBox_PSensorType(UInt16 type)
            {
                Type = type;
            }

            public override string ToString()
            {
                switch (Type)
                {
                    case 0: return StringProvider.GetString("WindowCategoriesSettings_Common_PSens_Type_SDV");
                    case 1: return StringProvider.GetString("WindowCategoriesSettings_Common_PSens_Type_PIEZUS_APZ3420");
                    default: return string.Format("UNKNOWN [{0}]", Type);
                }
            }
        }

        /// <summary>
        /// Combo item showing a bool as a localized yes or no, used for the sensor in-use choice.
        /// </summary>
        internal class ComboBox_BoolString
        {
            private Boolean _value;

            public Boolean Value
            {
                get { return _value; }
                set { _value = value; }
            }

            public ComboBox_BoolString(bool val)
            {
                _value = val;
            }

            public override string ToString()
            {
                return _value ? StringProvider.GetString("WindowCategoriesCommon2_Yes") :
                                StringProvider.GetString("WindowCategoriesCommon2_No");
            }
        }
        #endregion

        /// <summary>
        /// Each change of the in-use choice updates which discrete input 1 controls can be edited.
        /// </summary>
        private void comboBoxPSensInUse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateDP1Enable();
        }

        /// <summary>
        /// Discrete input 1 is editable unless the pressure sensor is both marked in use and shown,
        /// and the sensor type combo gets the opposite state. For example, with the group shown and
        /// "Yes" chosen, st is false: the input 1 controls are disabled and the type combo is
        /// enabled. With no selection, or with the group hidden, input 1 stays editable.
        /// </summary>
        private void updateDP1Enable()
        {
            bool st = true;

            try
            {
                try
                {
                    if (comboBoxPSensInUse.SelectedItem != null)
                        st = !((ComboBox_BoolString)comboBoxPSensInUse.SelectedItem).Value || !_enableShowPSens;
                }
                catch (Exception ex) { }

                comboBoxDiscrInput1Cont.IsEnabled = st;
                textBoxDiscrInput1Tout.IsEnabled = st;
                checkDP1OnConnectAbonent1.IsEnabled = st;
                checkDP1OffConnectAbonent1.IsEnabled = st;
                checkDP1OnConnectAbonent2.IsEnabled = st;
                checkDP1OffConnectAbonent2.IsEnabled = st;
                comboBoxPSensType.IsEnabled = !st;
            }
            catch (Exception ex) { }
        }

        private void comboBoxPSensType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
