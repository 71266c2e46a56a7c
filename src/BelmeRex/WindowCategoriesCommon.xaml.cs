/*
 * Shows a modem device's status, version and battery data in a WPF window and sends service
 * commands back to the device. The window's content grid is exposed through CategoriesContent so
 * another container can host it. The public On... methods take event-handler signatures;
 * OnUpdateASTParametersHandler reads ModemDevice.Data through the InterParameters property and
 * rewrites every value label and header icon, showing "---" unless the connection is paired.
 * Header items highlight on hover and open context menus on right-click or double-click. Menu
 * items and service buttons go through SendServiceCommand, SendDateTime or SendBatterySetup into
 * SendServiceCmd, which serializes a ModemDevice_ServiceCmd and hands it to the device's
 * Params4Write. Until InterParameters is set, the buttons stay disabled and handlers either check
 * for null or end in their catch blocks.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using CommonNamespace;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using static BelmeRex.Modem.ModemDevice;
using BelmeRex.Modem;
using BelmeRex.Source;

namespace BelmeRex
{
    /// <summary>
    /// WindowCategoriesCommon.xaml
    /// </summary>
    public partial class WindowCategoriesCommon : Window
    {
        /// <summary>
        /// Signal-strength pictures: one for GSM switched off and one for each reported level from
        /// 0 to 5. They are static and therefore shared by all instances, but every constructor
        /// call loads them again.
        /// </summary>
        private static BitmapImage _pngGsmSignalStrengthOff;
        private static BitmapImage _pngGsmSignalStrength0;
        private static BitmapImage _pngGsmSignalStrength1;
        private static BitmapImage _pngGsmSignalStrength2;
        private static BitmapImage _pngGsmSignalStrength3;
        private static BitmapImage _pngGsmSignalStrength4;
        private static BitmapImage _pngGsmSignalStrength5;
        
        /// <summary>
        /// Battery pictures chosen by the remaining-resource thresholds in
        /// OnUpdateASTParametersHandler: above 80 gives 100, above 60 gives 80, and so on down to
        /// the zero picture.
        /// </summary>
        private static BitmapImage _pngBattery0;
        private static BitmapImage _pngBattery100;
        private static BitmapImage _pngBattery80;
        private static BitmapImage _pngBattery60;
        private static BitmapImage _pngBattery40;
        private static BitmapImage _pngBattery20;
        
        /// <summary>
        /// SIM pictures: none enabled, only SIM 1 or only SIM 2 enabled, or both enabled with SIM 1
        /// or SIM 2 active.
        /// </summary>
        private static BitmapImage _pngNoSim;
        private static BitmapImage _pngSim1_Only;
        private static BitmapImage _pngSim2_Only;
        private static BitmapImage _pngSim1_Active;
        private static BitmapImage _pngSim2_Active;
        
        /// <summary>
        /// Source of the connection status, the write-in-progress flag and MainManager.ModemDevice,
        /// whose Data holds every value shown here. The constructor leaves it null.
        /// </summary>
        private InterParameters _interParameters;
        
        /// <summary>
        /// Must be assigned by the owner before the data, write and menu handlers can do anything.
        /// Handlers that dereference it without a check fall into their catch blocks while it is
        /// null.
        /// </summary>
        internal InterParameters InterParameters
        {
            get { return _interParameters; }
            set { _interParameters = value; }
        }
        /// <summary>
        /// Cached from GridContent.IsVisible each time the grid's visibility changes.
        /// </summary>
        private bool _mainCtrlIsVisible;
        
        /// <summary>
        /// Main window passed to the constructor.
        /// </summary>
        private MainWindow _mainWnd;
        /// <summary>
        /// Single write request reused for every service command. SendServiceCmd clears it before
        /// filling it again.
        /// </summary>
        ModemDevice_WriteDataParams _writeDataParams = new ModemDevice_WriteDataParams();
        /// <summary>
        /// Loads the window's XAML, detaches its content and subscribes to language changes, then
        /// loads the header pictures and sets the initial button state.
        /// </summary>
        public WindowCategoriesCommon(MainWindow mainWnd)
        {
            _mainWnd = mainWnd;
            InitializeComponent();
            // In WPF an element can have only one logical parent. Removing the content from the
            // window's logical tree lets the grid returned by CategoriesContent be placed into
            // another element.
            this.RemoveLogicalChild(this.Content);
            // Whenever the application language changes, the connection-status label is rebuilt
            // through OnLanguageChanged.
            App.LanguageChanged += OnLanguageChanged;
            
            // Relative URIs are resolved against the application, so these resources must exist at
            // these paths or the pictures fail to load.
            _pngGsmSignalStrengthOff = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/SignalStrength/signal_strength_off.png", System.UriKind.Relative));
            _pngGsmSignalStrength0 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/SignalStrength/signal_strength0.png", System.UriKind.Relative));
            _pngGsmSignalStrength1 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/SignalStrength/signal_strength1.png", System.UriKind.Relative));
            _pngGsmSignalStrength2 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/SignalStrength/signal_strength2.png", System.UriKind.Relative));
            _pngGsmSignalStrength3 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/SignalStrength/signal_strength3.png", System.UriKind.Relative));
            _pngGsmSignalStrength4 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/SignalStrength/signal_strength4.png", System.UriKind.Relative));
            _pngGsmSignalStrength5 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/SignalStrength/signal_strength5.png", System.UriKind.Relative));
            
            _pngBattery0 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Battery/battery_zero.png", System.UriKind.Relative));
            _pngBattery100 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Battery/battery_100.png", System.UriKind.Relative));
            _pngBattery80 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Battery/battery_80.png", System.UriKind.Relative));
            _pngBattery60 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Battery/battery_60.png", System.UriKind.Relative));
            _pngBattery40 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Battery/battery_40.png", System.UriKind.Relative));
            _pngBattery20 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Battery/battery_20.png", System.UriKind.Relative));
            
            _pngNoSim = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Sims/no_sim.png", System.UriKind.Relative));
            _pngSim1_Only = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Sims/sim1_only.png", System.UriKind.Relative));
            _pngSim2_Only = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Sims/sim2_only.png", System.UriKind.Relative));
            _pngSim1_Active = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Sims/sim1_active.png", System.UriKind.Relative));
            _pngSim2_Active = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/Pics/Sims/sim2_active.png", System.UriKind.Relative));
            
            // _interParameters is still null here, so UpdateUIControls disables all four service
            // buttons until a later status or writing event arrives.
            UpdateUIControls(_interParameters);
        }

        /// <summary>
        /// Grid that the hosting container displays in place of this window.
        /// </summary>
        public Grid CategoriesContent
        {
            get { return GridContent; }
        }
        /// <summary>
        /// Reacts to a connection-state change by re-evaluating which service buttons are enabled
        /// and redrawing the status label. Any exception is swallowed, so a failed refresh leaves
        /// the previous state on screen.
        /// </summary>
        public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
        {
            try
            {
                
                if(_interParameters != null)
                {
                    ILoggerDescription.ConnectionStatus connectionStatus = _interParameters.ConnectionStatus;
                }
                
                UpdateUIControls(_interParameters);
                // With no parameters yet, the label is drawn as disconnected.
                UpdateConnectionsStatus(((_interParameters != null) ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected));
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// True only when parameters exist and the connection status is exactly paired. Every other
        /// status counts as not connected, and the display then shows "---".
        /// </summary>
        private bool GetConnected()
        {
            bool result = false;
            
            if(_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
            {
                result = true;
            }
            
            return result;
        }
            
        /// <summary>
        /// Rebuilds every value label in the common tab and in the header strip from
        /// ModemDevice.Data. Each field is formatted inside its own try block, so one failing field
        /// shows "---" while the rest still update. Code outside those blocks, such as the signal,
        /// battery and SIM pictures, is covered only by the outer catch; an exception there
        /// silently stops the remaining updates.
        /// </summary>
        public void OnUpdateASTParametersHandler(object sender, EventArgs e)
        {
            try
            {
                // Runs before any connection check. When _interParameters is null this throws, the
                // outer catch takes over and no label changes.
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                bool connected = GetConnected();
                
                string strContent = "";
                // Placeholder written to a label when the device is not paired or when formatting
                // the value throws.
                string STR_NO_DATA = "---";
                string str;
                
                try
                {
                    // RtcArray holds day, month, year since 2000, hour, minute and second in that
                    // order. For example, {5, 3, 24, 9, 7, 0} becomes "05.03.2024 09:07:00". An
                    // array shorter than six entries throws and the label shows "---".
                    strContent = ((connected) ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", modemData.Status.RtcArray[0].ToString("D2"), modemData.Status.RtcArray[1].ToString("D2"), (modemData.Status.RtcArray[2] + 2000).ToString("D2"), modemData.Status.RtcArray[3].ToString("D2"), modemData.Status.RtcArray[4].ToString("D2"), modemData.Status.RtcArray[5].ToString("D2")) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_dateTimeValue.Content = strContent;
                
                
                try
                {
                    // Voltage is shown with three decimals. Both consumption values below use the
                    // same format.
                    strContent = ((connected) ? FloatFormatter.Set(modemData.Status.Voltage, "F3") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_VoltageValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? FloatFormatter.Set(modemData.Status.ConsumptionCur, "F3") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_ConsumptionMomValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? FloatFormatter.Set(modemData.Status.ConsumptionAvr, "F3") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_ConsumptionAveValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? FloatFormatter.Set(modemData.Status.Temperature, "F1") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_TemperatureValue.Content = strContent;
                
                
                try
                {
                    // The access-level code is turned into text by GetStrAccessLevel. If that call
                    // throws, the label shows "---".
                    strContent = ((connected) ? GetStrAccessLevel(modemData.Status.AccessLevel) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_AccessLevelValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? modemData.BatterySetup.BatCnt.ToString() : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BatCntValue.Content = strContent;
                
                
                try
                {
                    // The stored capacity is scaled by one million. For example, 19000000 becomes
                    // 19.0 with one decimal. SendBatterySetup multiplies by the same factor when
                    // writing it back.
                    strContent = ((connected) ? FloatFormatter.SetD(modemData.BatterySetup.BatteryCapacityInitial / 1000000.0, "F1") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BatCapIniValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", modemData.BatterySetup.Day.ToString("D2"), modemData.BatterySetup.Mon.ToString("D2"), (modemData.BatterySetup.Year + 2000).ToString("D2"), modemData.BatterySetup.Hour.ToString("D2"), modemData.BatterySetup.Min.ToString("D2"), modemData.BatterySetup.Sec.ToString("D2")) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BatIniDateValue.Content = strContent;
                
                
                try
                {
                    // Remaining capacity uses the same one-million scale but seven decimals, so
                    // very small remainders stay visible.
                    strContent = ((connected) ? FloatFormatter.SetD(modemData.Status.BatCapacityLeft / 1000000.0, "F7") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BatCapLeftValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? FloatFormatter.SetD(modemData.Status.ResourceLeft / 1000000.0, "F1") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BatResLeftValue.Content = strContent;
                
                
                // Splits the estimated hours into years of 8760 hours, months of 720 hours and
                // days of 24 hours. For example, 10000 h gives 1 year, (10000 % 8760) / 720 = 1240
                // / 720 = 1 month and (10000 % 720) / 24 = 640 / 24 = 26 days. The day count is
                // taken modulo 720, not from the remainder after the months.
                try
                {
                    float estimatedTimeLeft = modemData.Status.EstimatedTimeLeft;
                    int years = (int)(estimatedTimeLeft / 8760);
                    int months = (int)((estimatedTimeLeft % 8760) / 720);
                    int days = (int)((estimatedTimeLeft % 720) / 24);
                    strContent = ((connected) ? string.Format("{0} h ({1} years, {2} months, {3} days)", FloatFormatter.Set(modemData.Status.EstimatedTimeLeft, "F3"), years, months, days) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BatTimeLeftValue.Content = strContent;
                
                
                try
                {
                    // Builds a comma-separated list with one name for each set bit of the error
                    // mask. A zero mask shows the localized "no errors" text instead.
                    if(modemData.Status.HardwareErrors != 0)
                    {
                        str = "";
                        // The bit count is the mask's unmanaged size times eight. For a 32-bit
                        // mask, Marshal.SizeOf gives 4, so bits 0 to 31 are tested.
                        for(int i = 0; i < (Marshal.SizeOf(modemData.Status.HardwareErrors) * 8); i++)
                        {
                            if(Bits.GET_BIT(modemData.Status.HardwareErrors, i))
                            {
                                if(!str.Equals(""))
                                {
                                    str += ", ";
                                }
                                
                                // Bits beyond the name table are shown by their 1-based position.
                                // For example, bit 2 set with a one-entry table appends "#3".
                                if(i < ModemDevice_Status.StrHardwareErrors.Length)
                                {
                                    str += ModemDevice_Status.StrHardwareErrors[i];
                                }
                                else
                                {
                                    str += string.Format("#{0}", i + 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        str = CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_HardwareErrors_No");
                    }
                    
                    strContent = str;
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                // The list is built even when not paired, but it is only displayed when connected.
                static_devInfo_Common_HardwareErrorsValue.Content = (connected) ? strContent : STR_NO_DATA;
                
                
                try
                {
                    // Any non-zero GsmOn counts as "on".
                    strContent = ((connected) ? string.Format("{0}", (modemData.Status.GsmOn != 0) ? "on" : "off") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMOnValue.Content = strContent;
                
                
                try
                {
                    // A registration code outside the text table falls back to entry 0 rather than
                    // throwing. The GPRS and signal lookups below use the same fallback.
                    if(modemData.Status.GsmStatus < ModemDevice_Status.StrCRegStatus.Length)
                    {
                        str = ModemDevice_Status.StrCRegStatus[modemData.Status.GsmStatus];
                    }
                    else
                    {
                        str = ModemDevice_Status.StrCRegStatus[0];
                    }
                    
                    strContent = ((connected) ? string.Format("{0}", str) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMStatusValue.Content = strContent;
                
                
                try
                {
                    if(modemData.Status.GprsStatus < ModemDevice_Status.StrCGRegStatus.Length)
                    {
                        str = ModemDevice_Status.StrCGRegStatus[modemData.Status.GprsStatus];
                    }
                    else
                    {
                        str = ModemDevice_Status.StrCGRegStatus[0];
                    }
                    
                    strContent = ((connected) ? string.Format("{0}", str) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GPRSStatusValue.Content = strContent;
                
                
                try
                {
                    // The signal level shown belongs to the active SIM: ActiveSim 0 selects SIM 1
                    // and any other value selects SIM 2.
                    byte signal = (modemData.Status.ActiveSim == 0) ? modemData.Status.SignalStrengthSIM1 : modemData.Status.SignalStrengthSIM2;
                    if(signal < ModemDevice_Status.StrGSMSignal.Length)
                    {
                        str = ModemDevice_Status.StrGSMSignal[signal];
                    }
                    else
                    {
                        str = ModemDevice_Status.StrGSMSignal[0];
                    }
                    
                    strContent = ((connected) ? string.Format("{0}", str) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMLevelValue.Content = strContent;
                
                
                try
                {
                    string oper = (modemData.Status.ActiveSim == 0) ? modemData.Status.OperatorNameSIM1 : modemData.Status.OperatorNameSIM2;
                    
                    // A missing operator name is shown as "---" even while connected.
                    strContent = ((connected) ? string.Format("{0}", ((oper == null) ? STR_NO_DATA : oper)) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMModuleOperatorValue.Content = strContent;
                
                
                try
                {
                    // ActiveSim is 0-based on the device and shown 1-based, so 0 appears as "1".
                    strContent = ((connected) ? string.Format("{0}", (modemData.Status.ActiveSim + 1)) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_ActiveSIMValue.Content = strContent;
                
                
                try
                {
                    // 0xFF marks "no active abonent" and is shown as "-". Other values are shown
                    // 1-based, so 0 appears as "1". The active-server field below follows the same
                    // rule.
                    if(modemData.Status.ActiveAbonent != 0xFF)
                    {
                        str = (modemData.Status.ActiveAbonent + 1).ToString();
                    }
                    else
                    {
                        str = "-";
                    }
                    
                    strContent = ((connected) ? string.Format("{0}", str) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_ActiveAbonentValue.Content = strContent;
                
                
                try
                {
                    if(modemData.Status.ActiveServer != 0xFF)
                    {
                        str = (modemData.Status.ActiveServer + 1).ToString();
                    }
                    else
                    {
                        str = "-";
                    }
                    
                    strContent = ((connected) ? string.Format("{0}", str) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_ActiveServerValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Status.ActiveConnection != 0) ? "yes" : "no") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_ActiveConnectionValue.Content = strContent;
                
                
                try
                {
                    // Each GSM and BLE version string falls back to "---" when the device has not
                    // reported it.
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.GsmManufacturer != null) ? modemData.Version.GsmManufacturer : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMModuleManufacturerValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.GsmModel != null) ? modemData.Version.GsmModel : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMModuleModelValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.GsmSoftware != null) ? modemData.Version.GsmSoftware : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMModuleSoftwareValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.GsmImei != null) ? modemData.Version.GsmImei : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMModuleIMEIValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.GsmImsi != null) ? modemData.Version.GsmImsi : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_GSMModuleIMSIValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.BleManufacturer != null) ? modemData.Version.BleManufacturer : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BLEModuleManufacturerValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.BleModel != null) ? modemData.Version.BleModel : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BLEModuleModelValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.BleSoftware != null) ? modemData.Version.BleSoftware : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BLEModuleSoftwareValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", (modemData.Version.BleLocalAddress != null) ? modemData.Version.BleLocalAddress : "---") : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_BLEModuleLoalAddressValue.Content = strContent;
                
                
                try
                {
                    // The serial number is zero-padded to eight digits. For example, 1234 becomes
                    // "00001234".
                    strContent = ((connected) ? string.Format("{0}", modemData.Version.Serial.ToString("D8")) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevSerialValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", modemData.Version.Manuf.StrManuf) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevManufacturerValue.Content = strContent;
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", modemData.Version.Manuf.StrDevice) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevDeviceValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", modemData.Version.Manuf.StrModel) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevModelValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", modemData.Version.Manuf.StrDescr) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevDescrValue.Content = strContent;
                
                
                try
                {
                    // The production timestamp uses the same day.month.year-since-2000 layout as
                    // the clock, so a Chrono year of 23 shows as 2023.
                    strContent = ((connected) ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", modemData.Version.Manuf.Chrono.Day.ToString("D2"), modemData.Version.Manuf.Chrono.Mon.ToString("D2"), (modemData.Version.Manuf.Chrono.Year + 2000).ToString("D2"), modemData.Version.Manuf.Chrono.Hour.ToString("D2"), modemData.Version.Manuf.Chrono.Min.ToString("D2"), modemData.Version.Manuf.Chrono.Sec.ToString("D2")) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevProductionDateValue.Content = strContent;
                
                
                try
                {
                    // Two 32-bit halves, each printed as eight upper-case hex digits, with McuIDLh
                    // first, give a 16-character identifier.
                    strContent = ((connected) ? string.Format("{0}{1}", modemData.Version.McuIDLh.ToString("X8"), modemData.Version.McuIDLl.ToString("X8")) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevIDValue.Content = strContent;
                
                
                try
                {
                    // The high byte and low byte of the version are printed as two hex digits
                    // each. For example, 0x0102 becomes "01.02". The software version uses the
                    // same layout.
                    strContent = ((connected) ? string.Format("{0}.{1}", ((modemData.Version.HardwareVersion >> 8) & 0xFF).ToString("X2"), (modemData.Version.HardwareVersion & 0xFF).ToString("X2")) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevHardwareVersionValue.Content = strContent;
                
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}.{1}", ((modemData.Version.SoftwareVersion >> 8) & 0xFF).ToString("X2"), (modemData.Version.SoftwareVersion & 0xFF).ToString("X2")) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevSoftwareVersionValue.Content = strContent;
                
                try
                {
                    strContent = ((connected) ? string.Format("{0}", modemData.Version.StrTextVers) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_devInfo_Common_DevBuildDateValue.Content = strContent;
                // Cleared so the signal label cannot show text left over from the build-date
                // field.
                strContent = STR_NO_DATA;
                
                
                // The signal picture follows the stored data even when not paired. Only the text
                // label switches to "---" in that case.
                if(modemData.Status.GsmOn == 0)
                {
                    imageSignalStrength.Source = _pngGsmSignalStrengthOff;
                    staticSignalStrengthValue.Content = (connected) ? "OFF" : STR_NO_DATA;
                }
                else
                {
                    byte signal = (modemData.Status.ActiveSim == 0) ? modemData.Status.SignalStrengthSIM1 : modemData.Status.SignalStrengthSIM2;
                    // Levels 1 to 5 get their own picture. 0 and any out-of-range value share the
                    // level-0 picture.
                    switch(signal)
                    {
                        case 0:
                        default:
                            imageSignalStrength.Source = _pngGsmSignalStrength0;
                            break;
                        case 1:
                            imageSignalStrength.Source = _pngGsmSignalStrength1;
                            break;
                        case 2:
                            imageSignalStrength.Source = _pngGsmSignalStrength2;
                            break;
                        case 3:
                            imageSignalStrength.Source = _pngGsmSignalStrength3;
                            break;
                        case 4:
                            imageSignalStrength.Source = _pngGsmSignalStrength4;
                            break;
                        case 5:
                            imageSignalStrength.Source = _pngGsmSignalStrength5;
                            break;
                    }
                    
                    if(signal < ModemDevice_Status.StrGSMSignal.Length)
                    {
                        strContent = ModemDevice_Status.StrGSMSignal[signal];
                    }
                    else
                    {
                        strContent = ModemDevice_Status.StrGSMSignal[0];
                    }
                    
                    staticSignalStrengthValue.Content = (connected) ? strContent : STR_NO_DATA;
                }
                
                
                try
                {
                    // While disconnected, the header clock shows a zeroed timestamp instead of
                    // "---". "---" appears only if formatting throws.
                    strContent = ((connected) ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", modemData.Status.RtcArray[0].ToString("D2"), modemData.Status.RtcArray[1].ToString("D2"), (modemData.Status.RtcArray[2] + 2000).ToString("D2"), modemData.Status.RtcArray[3].ToString("D2"), modemData.Status.RtcArray[4].ToString("D2"), modemData.Status.RtcArray[5].ToString("D2")) : "00.00.0000 00:00:00");
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                static_Status_dateTimeValue.Content = strContent;
                
                
                // The resource value uses the same one-million scale. For example, 45500000 gives
                // 45.5, which is above 40 but not above 60, so the 60 picture is shown.
                double resPers = modemData.Status.ResourceLeft / 1000000.0;
                
                if(connected)
                {
                    // Thresholds are strict: exactly 80 shows the 80 picture, and anything at or
                    // below 5 shows the empty one.
                    if(resPers > 80)
                    {
                        imageBatteryLevel.Source = _pngBattery100;
                    }
                    else if(resPers > 60)
                    {
                        imageBatteryLevel.Source = _pngBattery80;
                    }
                    else if(resPers > 40)
                    {
                        imageBatteryLevel.Source = _pngBattery60;
                    }
                    else if(resPers > 20)
                    {
                        imageBatteryLevel.Source = _pngBattery40;
                    }
                    else if(resPers > 5)
                    {
                        imageBatteryLevel.Source = _pngBattery20;
                    }
                    else
                    {
                        imageBatteryLevel.Source = _pngBattery0;
                    }
                }
                else
                {
                    imageBatteryLevel.Source = _pngBattery0;
                }
                
                // The header percentage is formatted with one decimal and a percent sign, for
                // example "45.5%", and is "---" when not paired.
                strContent = (connected) ? string.Format("{0}%", FloatFormatter.SetD(resPers, "F1")) : STR_NO_DATA;
                
                staticBatteryResValue.Content = strContent;
                
                
                try
                {
                    // The header repeats the access-level, time-left and hardware-error texts from
                    // the details grid, computed again in the same way.
                    strContent = ((connected) ? GetStrAccessLevel(modemData.Status.AccessLevel) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                gridCommonHeader_AccessLevelValue.Content = strContent;
                
                
                try
                {
                    float estimatedTimeLeft = modemData.Status.EstimatedTimeLeft;
                    int years = (int)(estimatedTimeLeft / 8760);
                    int months = (int)((estimatedTimeLeft % 8760) / 720);
                    int days = (int)((estimatedTimeLeft % 720) / 24);
                    strContent = ((connected) ? string.Format("{0} h ({1} years, {2} months, {3} days)", FloatFormatter.Set(modemData.Status.EstimatedTimeLeft, "F3"), years, months, days) : STR_NO_DATA);
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                gridCommonHeader_BatResLeftValue.Content = strContent;
                
                
                // Same bit-by-bit error list as in the details grid, written to the header label.
                try
                {
                    if(modemData.Status.HardwareErrors != 0)
                    {
                        str = "";
                        for(int i = 0; i < (Marshal.SizeOf(modemData.Status.HardwareErrors) * 8); i++)
                        {
                            if(Bits.GET_BIT(modemData.Status.HardwareErrors, i))
                            {
                                if(!str.Equals(""))
                                {
                                    str += ", ";
                                }
                                
                                if(i < ModemDevice_Status.StrHardwareErrors.Length)
                                {
                                    str += ModemDevice_Status.StrHardwareErrors[i];
                                }
                                else
                                {
                                    str += string.Format("#{0}", i + 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        str = CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_HardwareErrors_No");
                    }
                    
                    strContent = str;
                }
                catch (Exception)
                {
                    strContent = STR_NO_DATA;
                }
                
                gridCommonHeader_HardwareErrValue.Content = (connected) ? strContent : STR_NO_DATA;
                
                
                // With both SIMs enabled in the settings, the active SIM chooses the picture. With
                // one enabled, the matching "only" picture is shown. With none enabled, or when
                // not paired, the no-SIM picture is shown.
                if(connected)
                {
                    if((modemData.Settings.Sim[0].Active != 0) && (modemData.Settings.Sim[1].Active != 0))
                    {
                        if(modemData.Status.ActiveSim == 0)
                        {
                            imageActiveSim.Source = _pngSim1_Active;
                        }
                        else
                        {
                            imageActiveSim.Source = _pngSim2_Active;
                        }
                    }
                    else if(modemData.Settings.Sim[0].Active != 0)
                    {
                        imageActiveSim.Source = _pngSim1_Only;
                    }
                    else if(modemData.Settings.Sim[1].Active != 0)
                    {
                        imageActiveSim.Source = _pngSim2_Only;
                    }
                    else
                    {
                        imageActiveSim.Source = _pngNoSim;
                    }
                }
                else
                {
                    imageActiveSim.Source = _pngNoSim;
                }
                
                // The GPRS header text appears only when paired and GSM is on; otherwise the label
                // is emptied rather than set to "---".
                if(connected && (modemData.Status.GsmOn != 0))
                {
                    try
                    {
                        if(modemData.Status.GprsStatus < ModemDevice_Status.StrCGRegStatus.Length)
                        {
                            str = ModemDevice_Status.StrCGRegStatus[modemData.Status.GprsStatus];
                        }
                        else
                        {
                            str = ModemDevice_Status.StrCGRegStatus[0];
                        }
                        
                        strContent = ((connected) ? string.Format("{0}", str) : STR_NO_DATA);
                    }
                    catch (Exception)
                    {
                        strContent = STR_NO_DATA;
                    }
                    
                    staticGRPSStatusValue.Content = strContent;
                }
                else
                {
                    staticGRPSStatusValue.Content = "";
                }
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// A write starting or finishing changes whether the service buttons may be used, so their
        /// enabled state is re-evaluated.
        /// </summary>
        public void OnWritingChangedHandler(object sender, EventArgs e)
        {
            try
            {
                UpdateUIControls(_interParameters);
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Receives write-completion notices meant for all listeners and passes on only those that
        /// belong to this window.
        /// </summary>
        public void OnWritingCompletedNotifier(object sender, EventArgs e)
        {
            try
            {
                // The exact runtime type is compared, so event args of a type derived from
                // InterParameters are ignored.
                if(e.GetType() == typeof(InterParameters))
                {
                    InterParameters interParameters = e as InterParameters;
                    
                    // Only writes whose caller is this window reach OnWriteCompleted.
                    if(interParameters.Params4WriteCaller == this)
                    {
                        OnWriteCompleted(interParameters);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
        private void OnWriteCompleted(InterParameters interParameters)
        {
            
        }
        public void OnAppSettingsChangedHandler(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Delegates to MainWindow's static routine, which draws the given status into this
        /// window's Label_MainInfo.
        /// </summary>
        private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
        {
            MainWindow.UpdateConnectionsStatus(status, _interParameters, Label_MainInfo);
        }
        /// <summary>
        /// Redraws the connection-status label after a language switch, treating missing parameters
        /// as disconnected.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateConnectionsStatus(((_interParameters != null) ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected));
        }
        private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }
        /// <summary>
        /// The cache is refreshed on every visibility change. Any exception is reported in a
        /// message box.
        /// </summary>
        private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                _mainCtrlIsVisible = GridContent.IsVisible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Asks the main object held by the parameters for a new user password. Nothing happens
        /// while _interParameters is null.
        /// </summary>
        private void OnButtonSetUserPassword()
        {
            if(_interParameters != null)
            {
                _interParameters.Main.NewUserPassword();
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            
        }
        public void OnMainTimer(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
                
            }
        }
        public void OnClearDataNotifier(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Opens the list's context menu only when exactly one item is selected.
        /// </summary>
        private void listViewParams_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if(sender is ListView)
                {
                    ListView v = (sender as ListView);
                    if(v.SelectedItems.Count == 1)
                    {
                        if(v.SelectedItem != null)
                        {
                            ContextMenu d = this.FindResource("listContextMenu") as ContextMenu;
                            d.PlacementTarget = (sender as Button);
                            d.IsOpen = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// The service buttons are enabled only while paired and no write is in progress. The
        /// decision is read from the _interParameters field; every caller shown passes that same
        /// field.
        /// </summary>
        private void UpdateUIControls(InterParameters interParameters)
        {
            bool _opt = false;
            
            if(_interParameters != null)
            {
                ILoggerDescription.ConnectionStatus connectionStatus = _interParameters.ConnectionStatus;
            }
            
            if(_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired && _interParameters.WritingActive == false)
            {
                _opt = true;
            }
            
            buttonDefaultSettings.IsEnabled = _opt;
            buttonDefaultUserPass.IsEnabled = _opt;
            buttonRS485SlaveMode.IsEnabled = _opt;
            buttonCheckFirmwareUpdateGprs.IsEnabled = _opt;
        }
        
        /// <summary>
        /// Serializes cmd into a fresh buffer of ModemDevice_ServiceCmd.Size bytes and queues it as
        /// a single write of the device's ServiceCmd parameter. The request is handed over by
        /// assigning the device's Params4Write property. Any exception, including a null
        /// _interParameters, is shown in a message box.
        /// </summary>
        private void SendServiceCmd(ModemDevice_ServiceCmd cmd)
        {
            try
            {
                byte[] buf;

                if((buf = new byte[ModemDevice_ServiceCmd.Size]) != null)
                {
                    ModemDevice_ParamsDescr.Param param = null;

                    // Looks up the parameter descriptor that tells the device where this buffer is
                    // written.
                    param = _interParameters.MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);

                    // MainManager is passed so that ToBuffer can use device-specific information
                    // while packing the command at offset 0.
                    cmd.ToBuffer(buf, 0, _interParameters.MainManager);

                    // The shared request is cleared first so entries from an earlier command are
                    // not sent again. Sender is set to this window.
                    _writeDataParams.Clear();
                    _writeDataParams.Sender = this;
                    _writeDataParams.Context = null;
                    _writeDataParams.Params4Write.Add(new ModemDevice_WriteData(param, buf));

                    _interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// Builds a service command that carries only a command code and sends it. Nothing is sent
        /// while _interParameters is null.
        /// </summary>
        private void SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode command)
        {
            try
            {
                if(_interParameters != null)
                {
                    ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();

                    // Clearing first resets every payload field, so commands that carry no data go
                    // out with zeros.
                    cmd.Clear();

                    cmd.Cmd = (ushort)command;

                    // The RS-485 transit enable command is the only one whose UShort payload is
                    // set explicitly, to 0.
                    if(command == ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd)
                    {
                        cmd.UShort = 0x0000;
                    }
                    try
                    {
                        // The ULong payload is set to 0 for every command. If that assignment
                        // throws, the error is shown and the command is not sent.
                        cmd.ULong = 0;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        
                        return;
                    }

                    SendServiceCmd(cmd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        // ContextMenu_Gsm
        private void MenuItem_Click_ContextMenu_Gsm_ConnectAbonent1(object sender, RoutedEventArgs e)
        {
            // Each GSM context-menu item maps to exactly one service command code.
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent1_service_cmd);
        }
        
        private void MenuItem_Click_ContextMenu_Gsm_ConnectAbonent2(object sender, RoutedEventArgs e)
        {
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent2_service_cmd);
        }
        private void MenuItem_Click_ContextMenu_Gsm_SendSmsText1(object sender, RoutedEventArgs e)
        {
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text1_service_cmd);
        }
        private void MenuItem_Click_ContextMenu_Gsm_SendSmsText2(object sender, RoutedEventArgs e)
        {
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text2_service_cmd);
        }
        private void MenuItem_Click_ContextMenu_Gsm_SyncClock(object sender, RoutedEventArgs e)
        {
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.sync_clock_service_cmd);
        }
        /// <summary>
        /// Right-click and double-click on the signal picture both open the GSM menu.
        /// </summary>
        private void imageSignalStrength_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenuSignalStrength(sender);
        }
        
        /// <summary>
        /// Opens the GSM context menu only while paired. Without parameters, the modemData line
        /// throws and an error box appears.
        /// </summary>
        private void ShowContextMenuSignalStrength(object sender)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {

                    ContextMenu d = this.FindResource("listContextMenu_Gsm") as ContextMenu;
                    d.PlacementTarget = (sender as Button);
                    d.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        private void imageSignalStrength_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                ShowContextMenuSignalStrength(sender);
            }
        }
        
        /// <summary>
        /// Highlights the signal picture in red only while paired. Without parameters, the
        /// exception is swallowed and the border stays as it was.
        /// </summary>
        private void imageSignalStrength_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {
                    borderImageGsm.BorderBrush = Brushes.Red;
                }
            }
            catch (Exception)
            {                
                
            }
        }
        /// <summary>
        /// Leaving the picture always clears the highlight, whatever the connection state.
        /// </summary>
        private void imageSignalStrength_MouseLeave(object sender, MouseEventArgs e)
        {
            borderImageGsm.BorderBrush = Brushes.Transparent;
        }
        // grid header
        private void static_Status_dateTimeValue_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Highlights the header clock only while paired. A null _interParameters throws on
                // the next line, and the exception is swallowed.
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {
                    borderDateTime.BorderBrush = Brushes.Red;
                }
            }
            catch (Exception)
            {                
                
            }
        }
        private void static_Status_dateTimeValue_MouseLeave(object sender, MouseEventArgs e)
        {
            borderDateTime.BorderBrush = Brushes.Transparent;
        }
        private void imageBatteryLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Highlights the battery picture only while paired. The SIM picture handler below
                // uses the same test.
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {
                    borderImageBattery.BorderBrush = Brushes.Red;
                }
            }
            catch (Exception)
            {                
                
            }
        }
        private void imageBatteryLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            borderImageBattery.BorderBrush = Brushes.Transparent;
        }
        private void imageActiveSim_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {
                    borderImageActiveSim.BorderBrush = Brushes.Red;
                }
            }
            catch (Exception)
            {                
                
            }
        }
        private void imageActiveSim_MouseLeave(object sender, MouseEventArgs e)
        {
            borderImageActiveSim.BorderBrush = Brushes.Transparent;
        }
        // grid header ---> HardwareErrors
        private void gridCommonHeader_HardwareErrValue_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                // The error field is highlighted only when paired and at least one error bit is
                // set, the same test that gates its context menu.
                if(connected && (modemData.Status.HardwareErrors != 0))
                {
                    borderHardwareErrors.BorderBrush = Brushes.Red;
                }
            }
            catch (Exception)
            {                
                
            }
        }
        private void gridCommonHeader_HardwareErrValue_MouseLeave(object sender, MouseEventArgs e)
        {
            borderHardwareErrors.BorderBrush = Brushes.Transparent;
        }
        private void gridCommonHeader_HardwareErrValue_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenuHardwareErrors(sender);
        }
        
        private void gridCommonHeader_HardwareErrValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                ShowContextMenuHardwareErrors(sender);
            }
        }
        
        /// <summary>
        /// Opens the hardware-error menu only when paired and the error mask is non-zero, so there
        /// is something to acknowledge.
        /// </summary>
        private void ShowContextMenuHardwareErrors(object sender)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected && (modemData.Status.HardwareErrors != 0))
                {

                    ContextMenu d = this.FindResource("listContextMenu_HardwareErrors") as ContextMenu;
                    d.PlacementTarget = (sender as Button);
                    d.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// Asks the device to acknowledge its hardware errors. The header updates when new status
        /// data arrives through OnUpdateASTParametersHandler.
        /// </summary>
        private void MenuItem_Click_HardwareErrors_Acknowledge(object sender, RoutedEventArgs e)
        {
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.acknowledge_hardware_errors_service_cmd);
        }
        // grid header ---> dateTime
        private void MenuItem_Click_DateTime_SyncGmt(object sender, RoutedEventArgs e)
        {
            // Sends the same clock-synchronisation code as the GSM menu's sync item.
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.sync_clock_service_cmd);
        }
        /// <summary>
        /// Prefills the date dialog with the device's date, or with local time if reading it
        /// throws, and sends the chosen value. Cancelling the dialog sends nothing.
        /// </summary>
        private void MenuItem_Click_DateTime_SetArbitrary(object sender, RoutedEventArgs e)
        {
            DateTime dateTime;
            ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
            try
            {
                dateTime = modemData.Status.Date;
            }
            catch (Exception)
            {
                dateTime = System.DateTime.Now;
            }
            string strHead = StringProvider.GetString("EnterValue");
            string strParam = StringProvider.GetString("WindowCategoriesCommon_ContextMenu_DateTime_DateTime");
            
            dateTime = RequestUserDate(strHead, strParam, dateTime);
            
            // DateTime.MinValue is the cancel marker from RequestUserDate, so choosing that exact
            // value in the dialog also sends nothing.
            if(dateTime != DateTime.MinValue)
            {
                SendDateTime(dateTime);
            }
        }
        
        /// <summary>
        /// Shows a modal date-time dialog and returns the entered value. On cancel or on any
        /// exception it returns DateTime.MinValue, and exceptions are also reported in a message
        /// box.
        /// </summary>
        internal DateTime RequestUserDate(string strTitle, string strParameter, DateTime value)
        {
            try
            {
                WindowUserInputDateTime wnd = new WindowUserInputDateTime(strTitle, strParameter, value);
                
                if(wnd != null)
                {
                    try
                    {
                        // The owner is the window containing this control. If that fails, the main
                        // window from the parameters is tried, and if that also fails the dialog
                        // opens without an owner.
                        wnd.Owner = Window.GetWindow(this);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            wnd.Owner = _interParameters.MainWnd;
                        }
                        catch (Exception)
                        {                            
                            
                        }
                    }
                    
                    // ShowDialog returns a nullable bool; Value treats true as OK and false as
                    // cancel.
                    if(wnd.ShowDialog().Value)
                    {
                        return wnd.Value;
                    }
                    else
                    {
                        return DateTime.MinValue;
                    }
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                
                return DateTime.MinValue;
            }
        }
        
        /// <summary>
        /// Packs the chosen local date and time into the set-date-time command's Chrono fields and
        /// sends it.
        /// </summary>
        private void SendDateTime(DateTime tm)
        {
            try
            {
                if(_interParameters != null)
                {
                    ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();

                    cmd.Clear();

                    cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_date_time_service_cmd;
                    
                    try
                    {
                        cmd.Chrono.Day = (byte)tm.Day;
                        cmd.Chrono.Mon = (byte)tm.Month;
                        // The year is stored as an offset from 2000. For example, 2024 gives 24. A
                        // year outside 2000–2255 does not fit in a byte and wraps in the default
                        // unchecked context.
                        cmd.Chrono.Year = (byte)(tm.Year - 2000);
                        cmd.Chrono.Hour = (byte)tm.Hour;
                        cmd.Chrono.Min = (byte)tm.Minute;
                        cmd.Chrono.Sec = (byte)tm.Second;
                        
                        SendServiceCmd(cmd);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        private void static_Status_dateTimeValue_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenuDateTime(sender);
        }
        
        private void static_Status_dateTimeValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                ShowContextMenuDateTime(sender);
            }
        }
        
        /// <summary>
        /// Opens the date-time menu only while paired.
        /// </summary>
        private void ShowContextMenuDateTime(object sender)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {

                    ContextMenu d = this.FindResource("listContextMenu_DateTime") as ContextMenu;
                    d.PlacementTarget = (sender as Button);
                    d.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        // grid header ---> battery
        private void imageBatteryLevel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                ShowContextMenuBattery(sender);
            }
        }
        private void imageBatteryLevel_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenuBattery(sender);
        }
        
        /// <summary>
        /// Opens the battery menu only while paired. The battery picture and the header time-left
        /// label both use it.
        /// </summary>
        private void ShowContextMenuBattery(object sender)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {
                    ContextMenu d = this.FindResource("listContextMenu_Battery") as ContextMenu;
                    d.PlacementTarget = (sender as Button);
                    d.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// Prefills the battery dialog with the device's stored battery count and capacity and
        /// sends the result only when the dialog is confirmed.
        /// </summary>
        private void MenuItem_Click_Battery_SetBattery(object sender, RoutedEventArgs e)
        {
            int batCnt = 0;
            float batCap = 0;
            
            ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
            
            try
            {
                // A count that cannot be read falls back to 1.
                batCnt = modemData.BatterySetup.BatCnt;
            }
            catch (Exception)
            {
                batCnt = 1;
            }
            
            try
            {
                // The stored capacity is unscaled with the same one-million factor used for
                // display.
                batCap = (float)(modemData.BatterySetup.BatteryCapacityInitial / 1000000.0);
            }
            catch (Exception)
            {
                batCnt = 1;
            }
            
            if(RequestUserBattery(ref batCnt, ref batCap))
            {
                SendBatterySetup(batCnt, batCap);
            }
        }
        
        /// <summary>
        /// Shows the battery dialog. The ref arguments are overwritten only when it is confirmed.
        /// Cancel or any exception returns false and leaves them unchanged.
        /// </summary>
        internal bool RequestUserBattery(ref int batCnt, ref float batCapacity)
        {
            try
            {
                WindowUserInputBattery wnd = new WindowUserInputBattery(batCapacity, batCnt);
                
                if(wnd != null)
                {
                    try
                    {
                        wnd.Owner = Window.GetWindow(this);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            wnd.Owner = _interParameters.MainWnd;
                        }
                        catch (Exception)
                        {                            
                            
                        }
                    }
                    
                    if(wnd.ShowDialog().Value)
                    {
                        batCnt = wnd.BatCnt;
                        batCapacity = wnd.BatCapacity;
                        
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                
                return false;
            }
        }
        
        /// <summary>
        /// Sends the set-battery command: count in UShort, capacity in ULong and the current local
        /// time as the setup timestamp.
        /// </summary>
        private void SendBatterySetup(int batCnt, float batCapacity)
        {
            try
            {
                DateTime tm = DateTime.Now;
                
                if(_interParameters != null)
                {
                    ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();

                    cmd.Clear();

                    cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd;
                    // The count is cast to ushort, so values above 65535 wrap in the default
                    // unchecked context.
                    cmd.UShort = (ushort)batCnt;
                    // The capacity is scaled back by one million. For example, 19.0 becomes
                    // 19000000, matching the division used when displaying it.
                    cmd.ULong = (uint)(batCapacity * 1000000);
                    cmd.Chrono.Day = (byte)tm.Day;
                    cmd.Chrono.Mon = (byte)tm.Month;
                    cmd.Chrono.Year = (byte)(tm.Year - 2000);
                    cmd.Chrono.Hour = (byte)tm.Hour;
                    cmd.Chrono.Min = (byte)tm.Minute;
                    cmd.Chrono.Sec = (byte)tm.Second;
                        
                    SendServiceCmd(cmd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// Opens the SIM menu only when paired, both SIMs are enabled and GSM is off.
        /// </summary>
        private void ShowContextMenuSimCards(object sender)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected && (modemData.Settings.Sim[0].Active != 0) && (modemData.Settings.Sim[1].Active != 0) && (modemData.Status.GsmOn == 0))
                {
                    ContextMenu d = this.FindResource("listContextMenu_SimCards") as ContextMenu;
                    d.PlacementTarget = (sender as Button);
                    d.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        private void imageActiveSim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                ShowContextMenuSimCards(sender);
            }
        }
        
        private void imageActiveSim_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenuSimCards(sender);
        }
        
        /// <summary>
        /// Asks the device to switch its active SIM. The pictures follow once new status data is
        /// displayed.
        /// </summary>
        private void MenuItem_Click_SimCards_SwitchCards(object sender, RoutedEventArgs e)
        {
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_sim_service_cmd);
        }
        // grid header ---> AccessLevel
        private void gridCommonHeader_AccessLevelValue_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                // The access-level field is highlighted only when paired and the level is
                // non-zero. The same test gates its reset menu.
                if(connected && (modemData.Status.AccessLevel != 0))
                {
                    borderAccessLevel.BorderBrush = Brushes.Red;
                }
            }
            catch (Exception)
            {                
                
            }
        }
        private void gridCommonHeader_AccessLevelValue_MouseLeave(object sender, MouseEventArgs e)
        {
            borderAccessLevel.BorderBrush = Brushes.Transparent;
        }
        private void gridCommonHeader_AccessLevelValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                ShowContextMenuAccessLevel(sender);
            }
        }
        
        private void gridCommonHeader_AccessLevelValue_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenuAccessLevel(sender);
        }
        
        private void ShowContextMenuAccessLevel(object sender)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected && (modemData.Status.AccessLevel != 0))
                {
                    ContextMenu d = this.FindResource("listContextMenu_AccessLevel") as ContextMenu;
                    d.PlacementTarget = (sender as Button);
                    d.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        private void MenuItem_Click_AccessLevel_Reset(object sender, RoutedEventArgs e)
        {
            // Asks the device to reset its access level.
            SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.reset_access_level_service_cmd);
        }
        // grid header ---> battery left
        private void gridCommonHeader_BatResLeftValue_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bool connected = GetConnected();
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                
                if(connected)
                {
                    borderBatteryResLeft.BorderBrush = Brushes.Red;
                }
            }
            catch (Exception)
            {                
                
            }
        }
        private void gridCommonHeader_BatResLeftValue_MouseLeave(object sender, MouseEventArgs e)
        {
            borderBatteryResLeft.BorderBrush = Brushes.Transparent;
        }
        /// <summary>
        /// The header time-left label opens the same battery menu as the battery picture.
        /// </summary>
        private void gridCommonHeader_BatResLeftValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                ShowContextMenuBattery(sender);
            }
        }
        private void gridCommonHeader_BatResLeftValue_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowContextMenuBattery(sender);
        }
            
        /// <summary>
        /// Each service button repeats the paired check and asks for Yes/No confirmation before
        /// sending its command. Exceptions are swallowed.
        /// </summary>
        private void Button_DefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(GetConnected())
                {
                    if(MessageBox.Show(this, StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.default_settings_service_cmd);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
            
        private void Button_DefaultUserPass_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(GetConnected())
                {
                    if(MessageBox.Show(this, StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.default_user_password_service_cmd);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
        
        private void Button_RS485SlaveMode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(GetConnected())
                {
                    if(MessageBox.Show(this, StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.set_rs485_modbus_slave_service_cmd);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
        
        /// <summary>
        /// Same confirm-then-send flow for erasing the async archive.
        /// </summary>
        private void Button_EraseAsyncArchive_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(GetConnected())
                {
                    if(MessageBox.Show(this, StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.erase_async_arch_service_cmd);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
        
        /// <summary>
        /// Same confirm-then-send flow for forcing a firmware update check over GPRS.
        /// </summary>
        private void Button_CheckFirmwareUpdateGprs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(GetConnected())
                {
                    if(MessageBox.Show(this, StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.force_firmware_update_service_cmd);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
