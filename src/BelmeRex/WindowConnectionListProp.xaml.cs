/*
 * A dialog that edits a private copy of one CommunicationSettings profile. The constructor copies
 * the caller's object, InitControls fills the combo boxes and enables fields by connection type,
 * and SetValues loads the copy into the controls. SetValues must run after InitControls because it
 * selects among the items InitControls added. buttonOk_Click calls GetValues, which validates the
 * input and then writes it back into the copy. The combo item classes and the message helpers come
 * from WindowAppSettings.
 */
using System;
using System.IO.Ports;
using System.Windows;
using CommonNamespace;
using Communications;

namespace BelmeRex
{
    /// <summary>
    /// Edits one profile of the connection list. The caller's settings are copied; the edited copy
    /// is read back through Settings after ShowDialog returned true. The connection type is fixed
    /// by the list's tab, and only the fields of that type are enabled.
    /// </summary>
    public partial class WindowConnectionListProp : Window
    {
        /// <summary>
        /// Same port list as WindowAppSettings: COM1 to COM64, ports found here marked "*".
        /// </summary>
        private const int MAX_COMM_PORTS_CNT = 64;

        /// <summary>
        /// Only these rates are offered. A stored BaudRate outside this list leaves the combo
        /// unselected, and for a serial type GetValues then refuses OK until a rate is chosen.
        /// </summary>
        private static readonly int[] BaudRates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        /// <summary>
        /// The array order is the combo order. A stored protocol missing here leaves no selection,
        /// so GetValues stops at its protocol check.
        /// </summary>
        private static readonly CommunicationParams.tProtocol[] Protocols =
        {
            CommunicationParams.tProtocol.modbusrtu,
            CommunicationParams.tProtocol.modbusascii,
            CommunicationParams.tProtocol.modbustcp,
            CommunicationParams.tProtocol.modbusrtuddd,
            CommunicationParams.tProtocol.hart_peer_to_peer
        };

        private MainWindow _mainWnd;
        private CommunicationSettings _settings;

        public CommunicationSettings Settings { get { return _settings; } }

        /// <summary>
        /// Copying first means that Cancel, or a failed OK, never touches the caller's object.
        /// InitializeComponent must run before InitControls because it creates the controls.
        /// </summary>
        public WindowConnectionListProp(MainWindow mainWnd, CommunicationSettings settings)
        {
            _mainWnd = mainWnd;
            _settings = new CommunicationSettings();
            _settings.CopyFrom(settings);
            InitializeComponent();
            InitControls();
            SetValues();
        }

        /// <summary>
        /// Without a main window the message is dropped; GetValues still returns false, so the
        /// dialog simply stays open.
        /// </summary>
        private void ShowExceptionMessageBox(string msg)
        {
            if (_mainWnd != null)
            {
                _mainWnd.ShowExceptionMessageBox(msg);
            }
        }

        private void InitControls()
        {
            string[] sPortNames = null;

            // If enumeration fails, sPortNames stays null, and all 64 ports are still listed but
            // none is marked.
            try
            {
                sPortNames = SerialPort.GetPortNames();
            }
            catch (Exception)
            {
                // Do nothing
            }

            for (int i = 0; i < MAX_COMM_PORTS_CNT; i++)
            {
                string strCommPort = string.Format("COM{0}", i + 1);
                // The match is exact, so only a found port named "COM1" to "COM64" gets the mark;
                // a port found outside that range gets no entry.
                bool bFound = sPortNames != null && Array.IndexOf(sPortNames, strCommPort) >= 0;
                comboBoxCommPort.Items.Add(new WindowAppSettings.ComboBoxCommSettings_CommPort(strCommPort, (bFound ? "*" : null)));
            }
            foreach (int baudRate in BaudRates)
            {
                comboBoxBaudRate.Items.Add(new WindowAppSettings.ComboBoxCommSettings_BaudRate(baudRate));
            }
            foreach (CommunicationParams.tProtocol proto in Protocols)
            {
                comboBoxProtocol.Items.Add(new WindowAppSettings.ComboBoxCommSettings_Protocol(proto));
            }

            // Port and baud apply to directcom and modemcom, the phone only to modemcom, and IP
            // address and port only to ipnet; any other type leaves all of them disabled.
            bool serial = _settings.CommunicationType == CommunicationParams.tType.directcom ||
                _settings.CommunicationType == CommunicationParams.tType.modemcom;
            bool ipnet = _settings.CommunicationType == CommunicationParams.tType.ipnet;
            comboBoxCommPort.IsEnabled = serial;
            comboBoxBaudRate.IsEnabled = serial;
            textBoxPhone.IsEnabled = _settings.CommunicationType == CommunicationParams.tType.modemcom;
            textBoxIPAddr.IsEnabled = ipnet;
            textBoxIPPort.IsEnabled = ipnet;
        }

        private void SetValues()
        {
            textBoxName.Text = _settings.Name;
            textBoxAddress.Text = _settings.Address;
            textBoxNetAddr.Text = _settings.NetAddr.ToString();
            textBoxComment.Text = _settings.Comment;

            // The loops do not break, so if several items match the last one wins; if none
            // matches, nothing is selected.
            foreach (WindowAppSettings.ComboBoxCommSettings_Protocol item in comboBoxProtocol.Items)
            {
                if (item.Proto == _settings.Protocol)
                    comboBoxProtocol.SelectedItem = item;
            }
            foreach (WindowAppSettings.ComboBoxCommSettings_CommPort item in comboBoxCommPort.Items)
            {
                if (item.Name == _settings.CommPort)
                    comboBoxCommPort.SelectedItem = item;
            }
            foreach (WindowAppSettings.ComboBoxCommSettings_BaudRate item in comboBoxBaudRate.Items)
            {
                if (item.BaudRate == _settings.BaudRate)
                    comboBoxBaudRate.SelectedItem = item;
            }
            textBoxPhone.Text = _settings.PhoneNumber;
            textBoxIPAddr.Text = _settings.IpAddress;
            textBoxIPPort.Text = _settings.IpPort.ToString();

            textBoxRepeatTout.Text = _settings.RepeatTout.ToString();
            textBoxRepeatCnt.Text = _settings.RepeatCnt.ToString();
        }

        /// <summary>
        /// Returns false to keep the dialog open. Disabled fields keep their values. A value that
        /// does not parse shows the exception text; a missing choice names the field.
        /// </summary>
        private bool GetValues()
        {
            try
            {
                // The protocol is checked whatever its IsEnabled state, unlike the port and the
                // baud rate.
                if (comboBoxProtocol.SelectedItem == null)
                {
                    WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(StringProvider.GetString(StringProvider.ConnectionListCtrlProp_Protocol)));
                    return false;
                }
                if (comboBoxCommPort.IsEnabled && comboBoxCommPort.SelectedItem == null)
                {
                    WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(StringProvider.GetString(StringProvider.ConnectionListCtrlProp_CommPort)));
                    return false;
                }
                if (comboBoxBaudRate.IsEnabled && comboBoxBaudRate.SelectedItem == null)
                {
                    WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(StringProvider.GetString(StringProvider.ConnectionListCtrlProp_BaudRate)));
                    return false;
                }

                // Everything is parsed before anything is stored, so a failed OK leaves Settings
                // as it was.
                int netAddr = int.Parse(textBoxNetAddr.Text);
                // These parse even for empty or non-numeric text; int.Parse then throws, and the
                // catch shows the message.
                int repeatTout = int.Parse(textBoxRepeatTout.Text);
                int repeatCnt = int.Parse(textBoxRepeatCnt.Text);
                // A disabled IP port keeps the stored value without parsing its text, so stray
                // text there cannot block OK.
                int ipPort = textBoxIPPort.IsEnabled ? int.Parse(textBoxIPPort.Text) : _settings.IpPort;

                _settings.Name = textBoxName.Text;
                _settings.Address = textBoxAddress.Text;
                _settings.NetAddr = netAddr;
                _settings.Comment = textBoxComment.Text;
                _settings.Protocol = ((WindowAppSettings.ComboBoxCommSettings_Protocol)comboBoxProtocol.SelectedItem).Proto;
                if (comboBoxCommPort.IsEnabled)
                    _settings.CommPort = ((WindowAppSettings.ComboBoxCommSettings_CommPort)comboBoxCommPort.SelectedItem).Name;
                if (comboBoxBaudRate.IsEnabled)
                    _settings.BaudRate = ((WindowAppSettings.ComboBoxCommSettings_BaudRate)comboBoxBaudRate.SelectedItem).BaudRate;
                if (textBoxPhone.IsEnabled)
                    _settings.PhoneNumber = textBoxPhone.Text;
                if (textBoxIPAddr.IsEnabled)
                    _settings.IpAddress = textBoxIPAddr.Text;
                // This is written every time; when the field is disabled it simply rewrites the
                // old value.
                _settings.IpPort = ipPort;
                _settings.RepeatTout = repeatTout;
                _settings.RepeatCnt = repeatCnt;
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, without naming the field that failed.
                ShowExceptionMessageBox(ex.Message);
                return false;
            }
            return true;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set only on success, and setting it ends the modal dialog; on
            // failure the window stays open with its input intact.
            if (GetValues())
            {
                this.DialogResult = true;
            }
        }
    }
}
