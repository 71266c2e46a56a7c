/*
 * Hosts a modem settings page. The constructor finds the ModemSettingsControl inside
 * dockPanelContent. Handlers called from the logger side then keep that control in step with the
 * connection state held in _interParameters. While the modem is paired, its read Settings are
 * shown in the control, and the write button is enabled unless a write is running. Writing and
 * saving both start from the read Settings, overlay the control's values through CollectSettings
 * and validate the result; loading hands CollectSettings to WindowModemSettingsDlg. A write is
 * handed over by assigning a request to the ModemDevice, and completion events are matched back to
 * this window by caller.
 */
namespace BelmeRex {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using BelmeRex.Modem;
    using BelmeRex.Source;
    using static BelmeRex.WindowModemSettingsDlg;
    using CommonNamespace;
    using static BelmeRex.Modem.ModemDevice_ParamsDescr.Param;
    using static BelmeRex.Modem.ModemDevice_ParamsDescr;
    using System.Text;
    using System.Windows.Input;
    using Microsoft.Win32;
    using static BelmeRex.Modem.ModemDevice;
    using BelmeRex.Controls;

    /// <summary>
    /// Interaction logic for WindowCategoriesSettings.xaml
    /// </summary>
    public partial class WindowCategoriesSettings : Window {

        /// <summary>
        /// Reused for every write request; Button_Click clears it and refills it with one settings
        /// block before handing it to the ModemDevice.
        /// </summary>
        private ModemDevice_WriteDataParams _writeDataParams;      
        private bool _mainCtrlIsVisible;
        private MainWindow _mainWnd;
        private ModemSettingsControl _ctrlModemSettings;
        /// <summary>
        /// Stays null until the InterParameters setter is called; most handlers then treat the page
        /// as disconnected or skip their work.
        /// </summary>
        private InterParameters _interParameters;

        #region Параметры, предоставляемые другим классам по запросу
        internal InterParameters InterParameters {
            get {
                return _interParameters;
            }

            set {
                _interParameters = value;
            }
        }
        #endregion

        #region Конструктор
        public WindowCategoriesSettings(MainWindow mainWnd) {
            this._mainWnd=mainWnd;

            InitializeComponent();

            // A WPF element has only one logical parent, so the content is detached from the
            // window, letting GridContent (exposed by CategoriesContent) be added to another
            // container.
            this.RemoveLogicalChild(this.Content);

            // Relabels the status text and the control's names whenever the application language
            // changes.
            App.LanguageChanged += OnLanguageChanged;

            _writeDataParams = new ModemDevice.ModemDevice_WriteDataParams();

            // Takes the first direct child of dockPanelContent whose exact type is
            // ModemSettingsControl; a subclass of it would not match.
            try {
                if (dockPanelContent.Children != null) {
                    for (int i = 0; i<dockPanelContent.Children.Count; i++) {
                        if (dockPanelContent.Children[i].GetType()==typeof(ModemSettingsControl)) {
                            this._ctrlModemSettings=(ModemSettingsControl)dockPanelContent.Children[i];
                            break;
                        }
                    }
                }
            } catch (Exception) {
            }
            // Before any modem is known, the BLE constant and device list sections are shown and
            // the pressure sensor section is hidden; UpdateValues later sets these from the
            // modem's manufacturer.
            _ctrlModemSettings.EnableShoeBLEConst = true;
            _ctrlModemSettings.EnableShowDevList = true;
            _ctrlModemSettings.EnableShowPSens = false;
            // _interParameters is still null at this point, so the page starts with the write
            // button disabled.
            UpdateUIControls(_interParameters);
        }
        #endregion

        #region Events handlers and specific functions

        public Grid CategoriesContent {
            get {
                return GridContent;
            }
        }
        #region Логгер присылает события в этот обработчик
        /// <summary>
        /// Reloads the control from the modem's read Settings only while paired. On every status
        /// change it then refreshes the write button and status label, reporting missing
        /// InterParameters as disconnected.
        /// </summary>
        public void OnConnectionsStatusChangedHandler(object sender, EventArgs e) {
            try {
                if ((_interParameters!=null)&&(_interParameters.ConnectionStatus==ILoggerDescription.ConnectionStatus.paired)) {
                    UpdateValues();
                }
                UpdateUIControls(_interParameters);
                UpdateConnectionsStatus(_interParameters==null?ILoggerDescription.ConnectionStatus.disconnected:_interParameters.ConnectionStatus);
            } catch (Exception) {
            }
        }
        public void OnUpdateASTParametersHandler(object sender, EventArgs e) {

            
        }
        public void OnWritingChangedHandler(object sender, EventArgs e) {
            try {
                UpdateUIControls(_interParameters);
            } catch (Exception) {
            }
        }
        /// <summary>
        /// Completion is broadcast to all listeners. The exact type check and the
        /// Params4WriteCaller comparison keep this window from reacting to other event types or to
        /// writes started by other pages.
        /// </summary>
        public void OnWritingCompletedNotifier(object sender, EventArgs e) {
            try {
                if (e.GetType()==typeof(InterParameters)) {
                    InterParameters interParameters = e as InterParameters;

                    if (interParameters.Params4WriteCaller == this) {
                        OnWriteCompleted(interParameters);
                    }
                }
            } catch (Exception) {
            }
        }
        private void OnWriteCompleted(InterParameters interParameters) {
        }
            #region Изменения в окне настроек
        public void OnAppSettingsChangedHandler(object sender, EventArgs e) {
            try {
            } catch (Exception) {
            }
        }
        #endregion Изменения в окне настроек
        #endregion Логгер присылает события в этот обработчик

        #region Изменения состояний и вычислений логгера

        #region Обновление информации о состоянии текущего подключения / отключения
        /// <summary>
        /// Delegates to the static MainWindow helper, passing the current parameters and
        /// Label_MainInfo as the target label.
        /// </summary>
        void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status) {
            MainWindow.UpdateConnectionsStatus(status, _interParameters, Label_MainInfo);
        }        
        #endregion Обновление информации о состоянии текущего подключения / отключения
        #endregion Изменения состояний и вычислений

        /// <summary>
        /// Событие изменения данных о языке настроек
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLanguageChanged(object sender, EventArgs e) {
            // Null parameters are shown as disconnected; the control's names are refreshed only if
            // the control was found in the constructor.
            UpdateConnectionsStatus(_interParameters == null ? ILoggerDescription.ConnectionStatus.disconnected : _interParameters.ConnectionStatus);
            if(_ctrlModemSettings != null)
              _ctrlModemSettings.UpdateNames();
        }

        private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e) {
            
        }
      
        private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            try {
                _mainCtrlIsVisible = ((UIElement)sender).IsVisible;
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Выводим окно ввода получаем пароль
        /// </summary>
        private void OnButtonSetUserPassword() {
            if (_interParameters != null)
                _interParameters.Main.NewUserPassword();
        }

        private void Window_Closed(object sender, EventArgs e) {
        }
        public void OnMainTimer(object sender, EventArgs e) {
            try {
            } catch (Exception) {
            }
        }

        public void OnClearDataNotifier(object sender, EventArgs e) {
            try {
            } catch (Exception) {
            }
        }

       

        /// <summary>
        /// Вызов контекстного меню в списке параметров
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewParams_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            // The context menu opens only when exactly one item is selected; with none or several
            // selected, a right click does nothing.
            try {
                if (sender is ListView) {
                    ListView element = sender as ListView;
                    if (element.SelectedItems.Count == 1 && element.SelectedItem != null) {

                        ContextMenu contextMenu = this.FindResource("listContextMenu") as ContextMenu;

                        contextMenu.PlacementTarget = sender as Button;
                        contextMenu.IsOpen = true;
                    }
                }
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            try {
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        
        /// <summary>
        /// True only for the paired status. Any other status, or missing parameters, counts as not
        /// connected, and OnOpenSettings uses this to decide whether loaded data may replace the
        /// modem's read data.
        /// </summary>
        private bool GetConnected() {
            bool result = false;
            if ((_interParameters != null) && (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)) {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Rejects settings only when the manufacturer supports the pressure sensor, bit 0 of
        /// Dp1Conf is set and ToutPMeas is zero. For example, Dp1Conf 0x03 with ToutPMeas 0 shows
        /// the message and returns false, while Dp1Conf 0x02 passes.
        /// </summary>
        private static bool SimpleCheckSettings(ModemDevice_Settings settings, ModemDevice_Version version) {            
            if (MainWindow.IsEnabled_PSensor(version.Manuf)) {
                if (((settings.Inputs.Dp1Conf&0x01)!=0)&&(settings.Inputs.ToutPMeas==0)) {
                    System.Windows.MessageBox.Show(StringProvider.GetString("psensor_timeoutMustNotBeZero"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }               
            }
            
            return true;
        }

        /// <summary>
        /// Static and matching the delegate WindowModemSettingsDlg takes, so OnOpenSettings can
        /// pass it in. Returns false if the control is null, if its GetValues fails, or if
        /// validation fails.
        /// </summary>
        private static bool CollectSettings(ModemSettingsControl ctrl, ModemDevice_Settings settings, ModemDevice_Version version) {
            if (ctrl!=null && ctrl.GetValues(settings)) {
                // проверка правильности заполнения параметров
                if (!SimpleCheckSettings(settings, version)) {
                    return false;
                }
                return true;
            }

            return false;
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            if (_interParameters != null) {
                // Starts from the settings read from the modem, so the fields the page does not show keep their values.
                _interParameters.MainManager.ModemDevice.Data.Settings4Write.CopyFrom(_interParameters.MainManager.ModemDevice.Data.Settings);
                // A validation failure leaves the modem untouched, and SimpleCheckSettings has
                // already told the user why.
                if (_ctrlModemSettings != null && CollectSettings(_ctrlModemSettings, _interParameters.MainManager.ModemDevice.Data.Settings4Write, _interParameters.MainManager.ModemDevice.Data.Version)) {
                    int i;
                    byte[] newBufInMem;
                    if ((newBufInMem = new byte[ModemDevice_Settings.Size])!=null) {
                        byte[] oldBufInMem;
                        if ((oldBufInMem = new byte[ModemDevice_Settings.Size])!=null) {
                            Param param = null;
                            param = _interParameters.MainManager.ModemDevice.Data.GetParam(tPublicType.Settings);
                            // Both copies are serialized to ModemDevice_Settings.Size bytes so the
                            // edited and the read settings can be compared byte by byte.
                            _interParameters.MainManager.ModemDevice.Data.Settings4Write.ToBuffer(newBufInMem, 0, _interParameters.MainManager);
                            _interParameters.MainManager.ModemDevice.Data.Settings.ToBuffer(oldBufInMem, 0, _interParameters.MainManager);

                            // i stops at the first differing byte. If the blocks differ only at
                            // byte 5, i ends at 5, below Length, and the write goes ahead.
                            for (i = 0; i<newBufInMem.Length; i++) {
                                if (newBufInMem[i]!=oldBufInMem[i]) break;
                            }

                            // Identical blocks mean nothing was changed, so no write request is
                            // issued.
                            if (i==newBufInMem.Length) {
                                return;
                            }

                            // Clear drops any earlier request before this window is named as
                            // sender and the single settings block is added.
                            _writeDataParams.Clear();
                            _writeDataParams.Sender = this;
                            _writeDataParams.Context = null;
                            _writeDataParams.Params4Write.Add(new ModemDevice_WriteData(param, newBufInMem));

                            // Hands the one-block request to the ModemDevice as its Params4Write.
                            _interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads the _interParameters field, not its argument. The button is enabled only while
        /// paired with no write in progress, so no second write can be started from here while one
        /// runs.
        /// </summary>
        private void UpdateUIControls(InterParameters interParameters) {
            bool buttonWriteSettingsEnable = false;

            if ((_interParameters != null)&&(_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                &&(!_interParameters.WritingActive)) {
                buttonWriteSettingsEnable = true;
            }

            buttonWriteSettings.IsEnabled = buttonWriteSettingsEnable;
        }

        /// <summary>
        /// Requires _interParameters to be set; its only caller reaches it after confirming the
        /// paired status. Section visibility is chosen from the modem's manufacturer before the
        /// values are loaded.
        /// </summary>
        private void UpdateValues() {
            if (_ctrlModemSettings!=null) {
                _ctrlModemSettings.EnableShoeBLEConst           = MainWindow.IsEnabled_BLEConst(_interParameters.MainManager.ModemDevice.Data.Version.Manuf);
                _ctrlModemSettings.EnableShowDevList            = MainWindow.IsEnabled_DeviceList(_interParameters.MainManager.ModemDevice.Data.Version.Manuf);
                _ctrlModemSettings.EnableShowPSens              = MainWindow.IsEnabled_PSensor(_interParameters.MainManager.ModemDevice.Data.Version.Manuf);
                _ctrlModemSettings.SetValues(_interParameters.MainManager.ModemDevice.Data.Settings);
            }
        }
        #endregion
       

        private void buttonSaveSettings_Click(object sender, RoutedEventArgs e) {
            OnSaveSettings();
        }
        private void buttonOpenSettings_Click(object sender, RoutedEventArgs e) {
            OnOpenSettings();
        }

        /// <summary>
        /// Like Write, it starts from the current Settings and CollectSettings fills
        /// modemData.Settings4Write, so the file holds the UI values and Settings stays as read.
        /// A cancelled dialog returns false and saves nothing.
        /// </summary>
        private void OnSaveSettings() {
            try {
                Microsoft.Win32.SaveFileDialog dlgSaveFile = new Microsoft.Win32.SaveFileDialog();

                // With a description string D, the filter becomes "D(*.astbin)|*.astbin", which
                // lists only .astbin files.
                dlgSaveFile.Filter = String.Format("{0}(*.{1})|*.{1}", StringProvider.GetString("SettingsSaver_FileDescription"), "astbin");
                // A new dialog's InitialDirectory is empty, so the application's startup folder is
                // used.
                if (dlgSaveFile.InitialDirectory == "") {
                    dlgSaveFile.InitialDirectory = App.StartupPath;
                }

                if (dlgSaveFile.ShowDialog().Value) {
                    // Needs _interParameters to be set; otherwise the exception is caught below
                    // and shown as a warning.
                    ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;                 

                    modemData.Settings4Write.CopyFrom(modemData.Settings);
                    // If collection or validation fails, no file is written.
                    if (CollectSettings(_ctrlModemSettings, modemData.Settings4Write, modemData.Version)) {
                        ModemDevice_SettingsSaver.SaveToBinFile(dlgSaveFile.FileName, modemData.Version, modemData.Settings4Write, _interParameters.MainManager);
                    }
                }
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void OnOpenSettings() {
            try {
                Microsoft.Win32.OpenFileDialog dlgOpenFile = new Microsoft.Win32.OpenFileDialog();

                // The file is read into fresh objects, so the modem's data stays untouched until
                // the dialog is accepted.
                ModemDevice_Version version = new ModemDevice_Version();
                ModemDevice_Settings settings = new ModemDevice_Settings();

                dlgOpenFile.Filter = String.Format("{0}(*.{1})|*.{1}", StringProvider.GetString("SettingsSaver_FileDescription"), "astbin");
                if (dlgOpenFile.InitialDirectory == "") {
                    dlgOpenFile.InitialDirectory = App.StartupPath;
                }

                if (dlgOpenFile.ShowDialog().Value) {
                    if (ModemDevice_SettingsSaver.OpenFromBinFile(dlgOpenFile.FileName, version, settings, _interParameters.MainManager)) {

                        WindowModemSettingsDlg wndModemSettingsDlg = new WindowModemSettingsDlg(version, settings, CollectSettings);

                        // Setting Owner throws if the owner window has never been shown. In that
                        // case the main window is tried next, and if that also fails the dialog
                        // opens without an owner.
                        try {
                            wndModemSettingsDlg.Owner = this;
                        } catch (Exception) {
                            try {
                                wndModemSettingsDlg.Owner = _interParameters.MainWnd;
                            } catch (Exception) {
                            }
                        }

                        if (wndModemSettingsDlg.ShowDialog().Value) {
                            // Loaded values reach the page only with ApplyToWorkSettings;
                            // accepting the dialog without it changes nothing here.
                            if (wndModemSettingsDlg.ApplyToWorkSettings) {
                                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                                // While paired, the modem's read Settings and Version are kept, so
                                // a later write still compares against what was read from the
                                // modem; the loaded values go only into the control.
                                if (!GetConnected()) {
                                    modemData.Settings.CopyFrom(settings);
                                }

                                if (_ctrlModemSettings != null) {                                    
                                    if (!GetConnected()) {
                                        modemData.Version.CopyFrom(version);
                                    }
                                    // While connected, these flags follow the modem's own
                                    // manufacturer; otherwise they follow the file's version
                                    // copied in just above.
                                    _ctrlModemSettings.EnableShoeBLEConst = MainWindow.IsEnabled_BLEConst(_interParameters.MainManager.ModemDevice.Data.Version.Manuf);
                                    _ctrlModemSettings.EnableShowDevList = MainWindow.IsEnabled_DeviceList(_interParameters.MainManager.ModemDevice.Data.Version.Manuf);
                                    _ctrlModemSettings.EnableShowPSens = MainWindow.IsEnabled_PSensor(_interParameters.MainManager.ModemDevice.Data.Version.Manuf);
                                    _ctrlModemSettings.SetValues(settings);
                                }
                            }
                        }                        
                    }
                }
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
