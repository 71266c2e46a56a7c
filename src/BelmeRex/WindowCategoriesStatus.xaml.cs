/*
 * Builds a plain-text status report for a connected modem and keeps a connection label current.
 * The window's content grid is taken out of its logical tree and handed out through
 * CategoriesContent for another parent to host. The owner assigns InterParameters after
 * construction, and until then the handlers that read it skip their work.
 * OnUpdateASTParametersHandler reads the modem's status, version, battery setup and slave table
 * from that shared object and writes the result to TextStatus. Most handlers discard exceptions,
 * so a failed update leaves the earlier display in place.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using BelmeRex.Source;
using CommonNamespace;
using BelmeRex.Modem;

namespace BelmeRex
{
    /// <summary>
    /// Interaction logic for WindowCategoriesStatus.xaml
    /// </summary>
    public partial class WindowCategoriesStatus : Window
    {
        /// <summary>
        /// Last visibility reported for the content grid by GridContent_IsVisibleChanged; it starts
        /// false.
        /// </summary>
        bool                   _mainCtrlIsVisible;
        MainWindow             _mainWnd = null;
        InterParameters        _interParameters = null;

        /// <summary>
        /// Shared state supplied by the owner after construction; while it is null the handlers
        /// skip their work and the connection label treats the device as disconnected.
        /// </summary>
        internal      InterParameters  InterParameters
        {
            get
            {
                return _interParameters;
            }
            set
            {
                _interParameters = value;
            }
        }

        ModemDevice.ModemDevice_WriteDataParams     _writeDataParams = new ModemDevice.ModemDevice_WriteDataParams();

        public
        WindowCategoriesStatus(
            MainWindow  mainWnd)
        {
            _mainWnd = mainWnd;

            InitializeComponent();

            // Detaches the XAML content from this window's logical tree, which lets the grid
            // returned by CategoriesContent be attached under another parent, since a WPF element
            // can have only one logical parent.
            RemoveLogicalChild(Content);

            // Re-renders the connection label whenever the application language changes.
            App.LanguageChanged += OnLanguageChanged;

            // _interParameters is still null at this point, so this call changes nothing; controls
            // reflect real state only once a handler runs after InterParameters is set.
            UpdateUIControls(_interParameters);
        }

        /// <summary>
        /// Gives the owner the XAML grid so it can embed this view's content elsewhere.
        /// </summary>
        public Grid
        CategoriesContent
        {
            get
            {
                return GridContent;
            }
        }

        public void
        OnConnectionsStatusChangedHandler(
            object  sender,
            EventArgs       e)
        {
            try
            {
                if (_interParameters != null)
                {
                    var connectionStatus =
                            _interParameters.ConnectionStatus;
                }

                UpdateUIControls(_interParameters);

                // A null InterParameters is reported as disconnected so the label still gets a
                // defined state; any exception is discarded and the label keeps its old text.
                UpdateConnectionsStatus(_interParameters!=null ?
                        _interParameters.ConnectionStatus :
                        ILoggerDescription.ConnectionStatus.disconnected);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the whole report on each call from the modem data, with CRLF line endings and
        /// blank lines between sections. Any exception abandons the rebuild and keeps the previous
        /// text.
        /// </summary>
        public void
        OnUpdateASTParametersHandler(
            object  sender,
            EventArgs  e)
        {
            try
            {
                if (_interParameters != null)
                {
                    int             i, years, months, days;
                    string          text = "";
                    string          s;
                    // Every report value is read through this one ModemDevice_Data reference; a
                    // null anywhere along the chain throws, and the catch abandons the update.
                    ModemDevice_Data modem = _interParameters.MainManager.ModemDevice.Data;

                    // McuIDLh is printed before McuIDLl, each padded to at least eight hex digits,
                    // so halves 0x1 and 0xAB give 0x00000001000000AB.
                    text += string.Format("Hardware ID=0x{0}{1}\r\n",
                                modem.Version.McuIDLh.ToString("X8"),
                                modem.Version.McuIDLl.ToString("X8"));

                    // The clock array is printed in the same day.month.year hour:minute:second
                    // layout as the production date below; element 2 is stored as a year offset
                    // and 2000 is added before display.
                    text += string.Format("Date/time = {0}.{1}.{2} {3}:{4}:{5}\r\n",
                            modem.Status.RtcArray[0].ToString("D2"),
                            modem.Status.RtcArray[1].ToString("D2"),
                            (modem.Status.RtcArray[2]+2000).ToString("D2"),
                            modem.Status.RtcArray[3].ToString("D2"),
                            modem.Status.RtcArray[4].ToString("D2"),
                            modem.Status.RtcArray[5].ToString("D2"));

                    text += string.Format("GSM module = {0}\r\n",
                            (((modem.Status.GsmOn!=0) ? "on" : "off")));

                    // Status codes index name tables. A code at or beyond a table's length falls
                    // back to entry 0 instead of throwing, so a GsmStatus equal to the table
                    // length shows StrCRegStatus[0].
                    if (modem.Status.GsmStatus < ModemDevice_Status.StrCRegStatus.Length)
                        s = ModemDevice_Status.StrCRegStatus[modem.Status.GsmStatus];
                    else
                        s = ModemDevice_Status.StrCRegStatus[0];
                    text += string.Format("GSM status = {0}\r\n", s);

                    if (modem.Status.GprsStatus < ModemDevice_Status.StrCGRegStatus.Length)
                        s = ModemDevice_Status.StrCGRegStatus[modem.Status.GprsStatus];
                    else
                        s = ModemDevice_Status.StrCGRegStatus[0];
                    text += string.Format("GPRS status = {0}\r\n", s);

                    // Both SIMs use the same StrGSMSignal table and the same fallback to entry 0.
                    if (modem.Status.SignalStrengthSIM1 < ModemDevice_Status.StrGSMSignal.Length)
                        s = ModemDevice_Status.StrGSMSignal[modem.Status.SignalStrengthSIM1];
                    else
                        s = ModemDevice_Status.StrGSMSignal[0];
                    text += string.Format("GSM signal strength SIM1 = {0}\r\n", s);

                    if (modem.Status.SignalStrengthSIM2 < ModemDevice_Status.StrGSMSignal.Length)
                        s = ModemDevice_Status.StrGSMSignal[modem.Status.SignalStrengthSIM2];
                    else
                        s = ModemDevice_Status.StrGSMSignal[0];
                    text += string.Format("GSM signal strength SIM2 = {0}\r\n", s);

                    // A null operator name prints as ---, as do the other optional strings further
                    // down.
                    text += string.Format("GSM operator name SIM1 = {0}\r\n",
                            modem.Status.OperatorNameSIM1 != null ?
                                    modem.Status.OperatorNameSIM1 :
                                    "---");

                    text += string.Format("GSM operator name SIM2 = {0}\r\n",
                            modem.Status.OperatorNameSIM2 != null ?
                                    modem.Status.OperatorNameSIM2 :
                                    "---");

                    // ActiveSim is shown one-based, so a stored 0 prints as 1.
                    text += string.Format("Active SIM card = {0}\r\n",
                            modem.Status.ActiveSim+1);

                    // Byte.MaxValue (255) marks that no abonent is active and prints as -; any
                    // other value is shown one-based, so 0 prints as 1.
                    if (modem.Status.ActiveAbonent != Byte.MaxValue)
                        s = (modem.Status.ActiveAbonent+1).ToString();
                    else
                        s = "-";

                    text += string.Format("Active abonent = {0}\r\n", s);

                    // Same convention as for the abonent: 255 prints -, and any other value prints
                    // as the value plus one.
                    if (modem.Status.ActiveServer != Byte.MaxValue)
                        s = (modem.Status.ActiveServer+1).ToString();
                    else
                        s = "-";

                    text += string.Format("Active server {0}\r\n", s);

                    text += string.Format("Active connection = {0}\r\n",
                            (modem.Status.ActiveConnection!=0) ? "yes" : "no");

                    // Measurements are passed to FloatFormatter.Set with the format string F3,
                    // which in .NET numeric formatting requests three decimal places.
                    text += string.Format("Voltage = {0} V\r\n",
                            FloatFormatter.
                                Set(
                                modem.Status.Voltage,
                                "F3"));

                    text += string.Format("Consumption (momentary) = {0} mA\r\n",
                            FloatFormatter.
                                Set(
                                modem.Status.ConsumptionCur,
                                "F3"));

                    text += string.Format("Consumption (average) = {0} mA\r\n",
                            FloatFormatter.
                                Set(
                                modem.Status.ConsumptionAvr,
                                "F3"));

                    text += string.Format("Temperatute = {0} ⁰C\r\n",
                                FloatFormatter.
                                    Set(
                                    modem.Status.Temperature,
                                    "F3"));

                    text += string.Format("AccessLevel = {0}\r\n",
                                ModemDevice.GetStrAccessLevel(modem.Status.AccessLevel));

                    // The raw counter is divided by one million before formatting, so a stored
                    // 2500000 is shown as 2.5, with seven decimals requested through F7.
                    text += string.Format("Battery capacity left = {0} Ah\r\n",
                                FloatFormatter.
                                    SetD(
                                        ((double)modem.Status.BatCapacityLeft) / 1000000.0,
                                        "F7"));

                    // ResourceLeft is scaled by the same one-million factor and formatted with F7.
                    text += string.Format("Battery resource {0} (%)\r\n",
                                FloatFormatter.
                                    SetD(
                                        ((double)modem.Status.ResourceLeft) / 1000000.0,
                                        "F7"));

                    // Splits the hour count using 8760 hours per year, 720 per 30-day month and 24
                    // per day. Months come from the remainder after whole years, while days come
                    // from the remainder after whole 720-hour blocks of the total. For 10000
                    // hours: years 1; months 1240/720 truncated to 1; days 10000 % 720 = 640, and
                    // 640/24 truncated to 26. The int casts truncate toward zero.
                    float hours = modem.Status.EstimatedTimeLeft;

                    years = (int)(hours / 8760f);

                    months = (int)(hours % 8760f / 720f);

                    days = (int)(hours % 720f / 24f);
                    
                    text += string.Format("Estimated time left = {0} h ({1} years, {2} months, {3} days)\r\n",
                                FloatFormatter.
                                    Set(
                                    modem.Status.EstimatedTimeLeft,
                                    "F3"),
                                years, months, days);

                    text += "\r\n";

                    // Manufacturer strings are printed without a null check; string.Format renders
                    // a null argument as empty text.
                    text += string.Format("Manufacturer = {0}\r\n",
                            modem.Version.Manuf.StrManuf);
                    text += string.Format("Device = {0}\r\n",
                            modem.Version.Manuf.StrDevice);
                    text += string.Format("Model = {0}\r\n",
                            modem.Version.Manuf.StrModel);
                    text += string.Format("Description = {0}\r\n",
                            modem.Version.Manuf.StrDescr);
                    // The production date uses the same year-plus-2000 convention and two-digit
                    // padding as the device clock.
                    text += string.Format("Produced on = {0}.{1}.{2} {3}:{4}:{5}\r\n",
                            modem.Version.Manuf.Chrono.Day.ToString("D2"),
                            modem.Version.Manuf.Chrono.Mon.ToString("D2"),
                            (modem.Version.Manuf.Chrono.Year+2000).ToString("D2"),
                            modem.Version.Manuf.Chrono.Hour.ToString("D2"),
                            modem.Version.Manuf.Chrono.Min.ToString("D2"),
                            modem.Version.Manuf.Chrono.Sec.ToString("D2"));

                    text += "\r\n";

                    // Each version is a 16-bit pair with the high byte before the dot and the low
                    // byte after, both as two hex digits, so 0x0103 prints as 01.03 and 0x0A10 as
                    // 0A.10.
                    text += string.Format("Software version = {0}.{1}\r\n",
                            ((modem.Version.SoftwareVersion >> 8) & 0xFF).ToString("X2"),
                            (modem.Version.SoftwareVersion & 0xFF).ToString("X2"));
                    text += string.Format("Hardware version = {0}.{1}\r\n",
                            ((modem.Version.HardwareVersion >> 8) & 0xFF).ToString("X2"),
                            (modem.Version.HardwareVersion & 0xFF).ToString("X2"));
                    // D8 zero-pads the serial to at least eight digits, so 1234 becomes 00001234.
                    text += string.Format("Serial number = {0}\r\n",
                            modem.Version.Serial.ToString("D8"));

                    text += string.Format("Software build date = {0}\r\n",
                            modem.Version.StrTextVers);

                    text += "\r\n";

                    // The battery setup date and counters come from BatterySetup, not from Status.
                    text += string.Format("Battery was set up on = {0}.{1}.{2} {3}:{4}:{5}\r\n",
                                modem.BatterySetup.Day.ToString("D2"),
                                modem.BatterySetup.Mon.ToString("D2"),
                                (modem.BatterySetup.Year+2000).ToString("D2"),
                                modem.BatterySetup.Hour.ToString("D2"),
                                modem.BatterySetup.Min.ToString("D2"),
                                modem.BatterySetup.Sec.ToString("D2"));

                    // Initial capacity uses the same one-million scale as the remaining capacity
                    // but requests F1, so 14000000 shows as 14.0.
                    text += string.Format("Battery capacity {0} (Ah)\r\n",
                                FloatFormatter.
                                        SetD(
                                            ((double)modem.BatterySetup.
                                            BatteryCapacityInitial) / 1000000.0,
                                            "F1"));

                    text += string.Format("Battery cnt {0}\r\n",
                                        modem.BatterySetup.BatCnt);

                    text += "\r\n";

                    text += string.Format("Ble module manufacturer = {0}\r\n",
                                        modem.Version.BleManufacturer != null ?
                                                modem.Version.BleManufacturer :
                                                "---");

                    text += string.Format("Ble module model = {0}\r\n",
                                        modem.Version.BleModel != null ?
                                                modem.Version.BleModel :
                                                "---");

                    text += string.Format("Ble module local address = {0}\r\n",
                                        modem.Version.BleLocalAddress != null ?
                                                modem.Version.BleLocalAddress :
                                                "---");

                    text += string.Format("Ble module software = {0}\r\n",
                                        modem.Version.BleSoftware != null ?
                                                modem.Version.BleSoftware :
                                                "---");

                    text += "\r\n";

                    text += string.Format("Gsm module manufacturer = {0}\r\n",
                                        modem.Version.GsmManufacturer != null ?
                                                modem.Version.GsmManufacturer :
                                                "---");

                    text += string.Format("Gsm module model = {0}\r\n",
                                        modem.Version.GsmModel != null ?
                                                modem.Version.GsmModel :
                                                "---");

                    text += string.Format("Gsm module Software = {0}\r\n",
                                        modem.Version.GsmSoftware != null ?
                                                modem.Version.GsmSoftware :
                                                "---");

                    text += string.Format("Gsm module IMEI = {0}\r\n",
                                        modem.Version.GsmImei != null ?
                                                modem.Version.GsmImei :
                                                "---");

                    text += string.Format("Gsm module IMSI = {0}\r\n",
                                        modem.Version.GsmImsi != null ?
                                                modem.Version.GsmImsi :
                                                "---");

                    text += "\r\n";

                    // Each bit index for which Bits.GET_BIT returns true adds the name at that
                    // index in StrHardwareErrors, or #n (one-based) when the table is shorter. The
                    // bit count is the marshalled byte size of the value times eight, so a 4-byte
                    // field is scanned over 32 bits. With bits 0 and 2 set, the line reads
                    // StrHardwareErrors[0], StrHardwareErrors[2].
                    if (modem.Status.HardwareErrors != 0)
                    {
                        s = "";

                        for (i = 0; i < ((UInt32)Marshal.SizeOf(modem.Status.HardwareErrors))*8;
                             ++i)
                        {
                            if (Bits.GET_BIT(modem.Status.HardwareErrors, i))
                            {
                                // The separator goes before every name except the first, which is
                                // detected by s still being empty.
                                if (!s.Equals(""))
                                    s += ", ";
                                if (i < ModemDevice_Status.StrHardwareErrors.Length)
                                    s += ModemDevice_Status.StrHardwareErrors[i];
                                else
                                    s += string.Format("#{0}", i+1);
                            }
                        }
                    }
                    else
                        s = "no";

                    text += string.Format("Hardware errors = {0}\r\n", s);

                    text += "\r\nSlave devices:\r\n";
                    // Lists every slot in the slave table, including empty ones; a Type of 0 marks
                    // an empty slot, which prints as none.
                    for (i = 0; i < modem.Version.Slaves.Slaves.Length; ++i)
                    {
                        if (modem.Version.Slaves.Slaves[i].Type != 0)
                        {
                            ModemDevice_Slaves.ModemDevice_Slave.tType
                                v = (ModemDevice_Slaves.ModemDevice_Slave.tType)
                                        modem.Version.Slaves.Slaves[i].Type;
                            // Known slave types print a fixed label with the one-based slot number
                            // and the network address.
                            switch (v)
                            {
                            case (ModemDevice_Slaves.ModemDevice_Slave.tType.other_slave):
                                text += string.Format(" - device {0} = {1}, "+
                                        "net address={2}\r\n",
                                        (i+1), "other",
                                        modem.Version.Slaves.Slaves[i].NetAddr);
                                break;
                            case (ModemDevice_Slaves.ModemDevice_Slave.tType.piterflow_slave):
                                text += string.Format(" - device {0} = {1}, "+
                                        "net address={2}\r\n",
                                        (i+1), "piterflow",
                                        modem.Version.Slaves.Slaves[i].NetAddr);
                                break;
                            case (ModemDevice_Slaves.ModemDevice_Slave.tType.tv7_slave):
                                text += string.Format(" - device {0} = {1}, "+
                                        "net address={2}\r\n",
                                        (i+1), "tv7",
                                        modem.Version.Slaves.Slaves[i].NetAddr);
                                break;
                            case (ModemDevice_Slaves.ModemDevice_Slave.tType.adi_slave):
                                text += string.Format(" - device {0} = {1}, "+
                                        "net address={2}\r\n",
                                        (i+1), "adi",
                                        modem.Version.Slaves.Slaves[i].NetAddr);
                                break;
                            // An unknown code is cast to tType and printed with Enum.ToString,
                            // which gives the number itself when no named value matches.
                            default:
                                text += string.Format(" - device {0} = "+
                                        "unexpected type [{1}], "+
                                        "net address={2}\r\n",
                                        (i+1),
                                        ((ModemDevice_Slaves.
                                            ModemDevice_Slave.tType)
                                                modem.Version.Slaves.
                                                    Slaves[i].Type).ToString(),
                                        modem.Version.Slaves.Slaves[i].NetAddr);
                                break;
                            }
                        }
                        else
                            text += string.Format(" - device {0} = none\r\n", i+1);
                    }

                    // The text is assigned only when it differs, so TextStatus is left untouched
                    // when the device state has not changed between updates.
                    if (!TextStatus.Text.Equals(text))
                        TextStatus.Text = text;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes control state after write activity changes; exceptions are discarded.
        /// </summary>
        public void
        OnWritingChangedHandler(
            object  sender,
            EventArgs  e)
        {
            try
            {
                if (_interParameters != null)
                {
                }

                UpdateUIControls(_interParameters);
            }
            catch (Exception)
            {
            }
        }

        /*
         * Notify recipient that writing coroutine completed and notify how.
         */
        public void
        OnWritingCompletedNotifier(
            object  sender,
            EventArgs  e)
        {
            try
            {
                // The exact type test excludes subclasses of InterParameters. The
                // Params4WriteCaller check means this window reacts only to writes it started
                // itself.
                if (e.GetType() == typeof(InterParameters))
                {
                    InterParameters interParameters = (e as InterParameters);
                    if (interParameters.Params4WriteCaller == this)
                        OnWriteCompleted(interParameters);
                }
            }
            catch (Exception)
            {
            }
        }

        private void
        OnWriteCompleted(
            InterParameters  interParameters)
        {
        }

        public void
        OnAppSettingsChangedHandler(
            object  sender,
            EventArgs  e)
        {
            try
            {
                if (_interParameters != null)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Delegates to the shared MainWindow routine, which renders the status into this view's
        /// Label_MainInfo.
        /// </summary>
        private void
        UpdateConnectionsStatus(
            ILoggerDescription.ConnectionStatus status)
        {
            MainWindow.UpdateConnectionsStatus(status, _interParameters,
                                                Label_MainInfo);
        }

        private void
        OnLanguageChanged(
            object  sender,
            EventArgs  e)
        {
            // Rebuilds the connection label after a language switch and treats a null
            // InterParameters as disconnected.
            UpdateConnectionsStatus(_interParameters!=null ?
                    _interParameters.ConnectionStatus :
                    ILoggerDescription.ConnectionStatus.disconnected);
        }

        private void
        listViewParams_SizeChanged(
            object sender,
            SizeChangedEventArgs e)
        {
        }

        private void
        GridContent_IsVisibleChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The cast throws if the sender is not a UIElement; that exception is shown in a
                // warning box rather than discarded.
                _mainCtrlIsVisible = ((UIElement)sender).IsVisible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.
                                    GetString("MessageBoxes_Exception"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
            }
        }

        private void
        OnButtonSetUserPassword()
        {
            // Asks Main for a new user password only when shared parameters exist; otherwise
            // nothing happens.
            if (_interParameters != null)
                _interParameters.Main.NewUserPassword();
        }

        private void
        Window_Closed(
            object  sender,
            EventArgs  e)
        {
        }

        public void
        OnMainTimer(
            object  sender,
            EventArgs  e)
        {
            try
            {
                if (_interParameters != null)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        public void
        OnClearDataNotifier(
            object  sender,
            EventArgs  e)
        {
            try
            {
                if (_interParameters != null)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        private void
        listViewParams_MouseRightButtonUp(
            object  sender,
            MouseButtonEventArgs  e)
        {
            try
            {
                if (sender is ListView)
                {
                    ListView list = (sender as ListView);
                    // The context menu opens only when exactly one item is selected; with zero or
                    // several selected, the right-click does nothing.
                    if (list.SelectedItems.Count == 1 &&
                        list.SelectedItem != null)
                    {
                        // FindResource throws when the key is missing, and the catch turns that
                        // into a warning box; a resource of another type makes the as-cast null,
                        // and the next line then throws in the same way.
                        ContextMenu contextMenu = this.
                                    FindResource("listContextMenu") as ContextMenu;
                        contextMenu.PlacementTarget = (sender as System.Windows.Controls.Button);
                        contextMenu.IsOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.
                                    GetString("MessageBoxes_Exception"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
            }
        }

        private void
        MenuItem_Click(
            object  sender,
            RoutedEventArgs  e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.
                                    GetString("MessageBoxes_Exception"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
            }
        }

        private void
        UpdateUIControls(
            InterParameters  interParameters)
        {
            if (_interParameters != null)
            {
                var _connectionsStatus =
                        _interParameters.ConnectionStatus;
            }

            // Writing activity is read only while the connection status is paired.
            if (_interParameters != null &&
                _interParameters.ConnectionStatus ==
                    ILoggerDescription.ConnectionStatus.paired)
            {
                var writingActive =
                        _interParameters.WritingActive;
            }
        }
    }
}
