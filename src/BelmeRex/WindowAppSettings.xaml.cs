/*
 * Lets the user edit the communication part of the application settings in a modal dialog that
 * works on a private copy. The constructor copies the caller's settings into a new AppSettings,
 * fills the port and connection-type combo boxes, and then selects the entries that match the
 * copy. On OK the readout period, port name and connection type are read back into the copy, and
 * OK closes the dialog only when every value was accepted. The caller then reads the edited copy
 * through AppSettings, and the selected connection type decides whether the port box is enabled.
 */
using System.IO.Ports;

using System.Timers;
using CommonNamespace;
using Communications;
using System.Windows;
using System.Windows.Controls;


namespace BelmeRex {
    /// <summary>
    /// Interaction logic for WindowAppSettings.xaml
    /// </summary>
    public partial class WindowAppSettings : Window {

        #region Class context

        #region Class constants

        /// <summary>
        /// Number of COMn names offered, COM1 through COM64; a port the system reports outside this
        /// range is not listed.
        /// </summary>
        private const int MAX_COMM_PORTS_CNT = 64;

        #endregion
        #region Class variables

        /// <summary>
        /// The caller's settings, used only as the source of the copy; nothing in this class writes
        /// back to it.
        /// </summary>
        private AppSettings _appSettingsSaved = null;
        /// <summary>
        /// Working copy that the controls are loaded from and written back to; the caller reads it
        /// through AppSettings after OK.
        /// </summary>
        private AppSettings _appSettings = null;

        #endregion
        #region Class properties

        public AppSettings AppSettings { get { return _appSettings; } }

        #endregion
        #region Class ComboBox public internal types

        /// <summary>
        /// Combo box item wrapping a connection type: the combo box shows its ToString text, and
        /// the enum is read back from ConnType on OK.
        /// </summary>
        internal class ComboBoxCommSettings_Type {
            private CommunicationParams.tType _connType;

            public CommunicationParams.tType ConnType {
                get {
                    return _connType;
                }
                set {
                    _connType = value;
                }
            }

            public ComboBoxCommSettings_Type( CommunicationParams.tType comType ) {
                _connType = comType;
            }

            /// <summary>
            /// Display to user
            /// </summary>
            /// <returns></returns>
            override
            public string ToString() {
                // Enum values without a case below keep this text.
                string retval = "unknown";

                switch ( _connType )
                {
                    case CommunicationParams.tType.directcom:
                    retval = StringProvider.GetString( "AppSettings_Connection_Type_Direct" );
                    break;
                    case CommunicationParams.tType.ipnet:
                    retval = StringProvider.GetString( "AppSettings_Connection_Type_IpNet" );
                    break;
                    case CommunicationParams.tType.modemcom:
                    retval = StringProvider.GetString( "AppSettings_Connection_Type_Modem" );
                    break;
                    case CommunicationParams.tType.ble:
                    retval = StringProvider.GetString( "AppSettings_Connection_Type_Bluetooth" );
                    break;
                    default:
                    break;
                }

                return retval;
            }
        }

        /// <summary>
        /// Combo box item for a serial port: Name is the bare port name stored in the settings, and
        /// Extra is an optional marker shown after it.
        /// </summary>
        internal class ComboBoxCommSettings_CommPort {
            private string _name = null;
            private string _extra = null;

            public string Name {
                get {
                    return _name;
                }
                set {
                    _name = value;
                }
            }

            public string Extra {
                get {
                    return _extra;
                }
                set {
                    _extra = value;
                }
            }

            public ComboBoxCommSettings_CommPort( string name, string extra ) {
                _name = name;
                _extra = extra;
            }

            /// <summary>
            /// Displays to user
            /// </summary>
            /// <returns></returns>
            override
            public string ToString() {
                // Example: Name "COM3" with Extra "*" displays as "COM3 (*)"; with Extra null it
                // displays as "COM3".
                string retval = _name;

                if ( _extra != null )
                {
                    retval = retval + " (" + _extra + ")";
                }

                return retval;
            }
        }

        internal class ComboBoxCommSettings_BaudRate {
            private int _baudRate = 0;

            public int BaudRate {
                get {
                    return _baudRate;
                }
                set {
                    _baudRate = value;
                }
            }

            public ComboBoxCommSettings_BaudRate( int baudRate ) {
                _baudRate = baudRate;
            }

            /// <summary>
            /// Displays to user
            /// </summary>
            /// <returns></returns>
            override
            public string ToString() {
                return string.Format( "{0}", _baudRate );
            }
        }

        /// <summary>
        /// Combo box item that maps a protocol enum to its display name; values without a case show
        /// "unknown".
        /// </summary>
        internal class ComboBoxCommSettings_Protocol {
            private CommunicationParams.tProtocol _proto;

            public CommunicationParams.tProtocol Proto {
                get {
                    return _proto;
                }
                set {
                    _proto = value;
                }
            }

            public ComboBoxCommSettings_Protocol( CommunicationParams.tProtocol proto ) {
                _proto = proto;
            }

            /// <summary>
            /// Displays to user
            /// </summary>
            /// <returns></returns>
            override
            public string ToString() {
                string retval = "unknown";

                switch ( _proto )
                {
                    case CommunicationParams.tProtocol.modbusrtu:
                    retval = "Modbus RTU";
                    break;
                    case CommunicationParams.tProtocol.modbusascii:
                    retval = "Modbus ASCII";
                    break;
                    case CommunicationParams.tProtocol.modbustcp:
                    retval = "Modbus TCP";
                    break;
                    case CommunicationParams.tProtocol.modbusrtuddd:
                    retval = "Piterflow RS";
                    break;
                    case CommunicationParams.tProtocol.hart_peer_to_peer:
                    retval = "HART (p2p)";
                    break;
                    default:
                    break;
                }

                return retval;
            }
        }

        #endregion

        #endregion


        #region Class lifecycle

        /// <summary>
        /// Order matters: the copy must exist before SetValues reads it, InitializeComponent
        /// creates the controls that InitControls fills, and the items must be filled before
        /// SetValues can select among them.
        /// </summary>
        public WindowAppSettings( AppSettings appSettings ) {
            _appSettingsSaved = appSettings;
            _appSettings = new AppSettings();
            _appSettings.CopyFrom( _appSettingsSaved );
            InitializeComponent();
            InitControls();
            SetValues();
        }

        #endregion

        #region Class business logic

        #region MessageBox secondary

        internal static void ShowExceptionMessageBox( string msg ) {
            MessageBox.Show( msg,
                StringProvider.GetString( "MessageBoxes_Exception" ),
                MessageBoxButton.OK,
                MessageBoxImage.Exclamation );
        }

        internal static void ShowInformationMessageBox( string msg ) {
            MessageBox.Show( msg,
                StringProvider.GetString( "MessageBoxes_Information" ),
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk );
        }

        #endregion
        #region Support secondary

        /// <summary>
        /// Example: parameter "Port" gives the localized not-chosen text followed by ("Port").
        /// </summary>
        internal static string FormatNotChosenMessage( string parameter ) {
            return string.Format( "{0} (\"{1}\")",
                StringProvider.GetString( "AppSettings_ParameterNotChosen" ), parameter );
        }

        #endregion


        #region Control events management

        /// <summary>
        /// Each filling step has its own try block, so a failure in one still lets the next run.
        /// </summary>
        private void InitControls() {
            int I, ix;
            bool bFound;
            string strCommPort;
            string[] sPortNames = null;

            // Get a list of serial port names
            try
            {
                // If the port list cannot be read, sPortNames stays null and every entry is listed
                // without the marker.
                sPortNames = SerialPort.GetPortNames();
            }
            catch ( System.Exception )
            {
                // Do nothing
            }

            // Fill the Comm ports combobox
            try
            {
                comboBoxCommPort.Items.Clear();
                // Every name from COM1 to COM64 is listed whether or not it exists, and ports the
                // system reports get the "*" marker. With COM3 present, the third item shows "COM3
                // (*)" while its Name stays "COM3".
                for ( I = 0; I < MAX_COMM_PORTS_CNT; I++ )
                {
                    strCommPort = string.Format( "COM{0}", I + 1 );

                    bFound = false;
                    if ( sPortNames != null )
                    {
                        for ( ix = 0; ix < sPortNames.Length; ix++ )
                        {
                            // Ordinal, case-sensitive comparison: a reported name gets the marker
                            // only if it matches the COMn text exactly.
                            if ( sPortNames[ix].Equals( strCommPort ) )
                            {
                                bFound = true;
                                break;
                            }
                        }
                    }
                    comboBoxCommPort.Items.Add( new ComboBoxCommSettings_CommPort( strCommPort, ( bFound ? "*" : null ) ) );
                }
            }
            catch ( System.Exception ex )
            {
                ShowExceptionMessageBox( ex.Message );
            }

            // Fill the Connection type combobox
            try
            {
                // Only direct and Bluetooth connections are offered; a stored type other than
                // these finds no item in SetValues_Communication and leaves this box unselected.
                comboBoxConnectionType.Items.Clear();
                comboBoxConnectionType.Items.Add( new ComboBoxCommSettings_Type( CommunicationParams.tType.directcom ) );
                comboBoxConnectionType.Items.Add( new ComboBoxCommSettings_Type( CommunicationParams.tType.ble ) );
            }
            catch ( System.Exception ex )
            {
                ShowExceptionMessageBox( ex.Message );
            }
        }

        private void SetValues() {
            if ( _appSettings == null )
                return;

            SetValues_Communication();
        }

        private void SetValues_Communication() {
            // Common-general
            try
            {
                // The readout period is shown as plain integer text and parsed back with int.Parse
                // on OK.
                textBoxReadoutPeriod.Text = _appSettings.Common.ReadoutTout.ToString();

                // Common-connection
                try
                {
                    // First, CommPort
                    for ( int i = 0; i < comboBoxCommPort.Items.Count; i++ )
                    {
                        // Matching uses Name, not the display text, so the "*" marker has no
                        // effect. A stored port outside COM1..COM64 selects nothing, and OK will
                        // then report the port as not chosen.
                        if ( comboBoxCommPort.Items[i] != null && comboBoxCommPort.Items[i].GetType() == typeof( ComboBoxCommSettings_CommPort ) )
                        {
                            if ( ( (ComboBoxCommSettings_CommPort)comboBoxCommPort.Items[i] ).Name == _appSettings.Common.CommPort )
                            {
                                comboBoxCommPort.SelectedItem = comboBoxCommPort.Items[i];
                                break;
                            }
                        }
                    }
                }
                catch ( System.Exception ex )
                {
                    ShowExceptionMessageBox( ex.Message );
                }

                try
                {
                    // Then, connection type
                    for ( int i = 0; i < comboBoxConnectionType.Items.Count; i++ )
                    {
                        if ( comboBoxConnectionType.Items[i] != null && comboBoxConnectionType.Items[i].GetType() == typeof( ComboBoxCommSettings_Type ) )
                        {
                            // A stored type with no matching item leaves the box unselected, and
                            // OK then reports the connection type as not chosen.
                            if ( ( (ComboBoxCommSettings_Type)comboBoxConnectionType.Items[i] ).ConnType == _appSettings.Common.ConnType )
                            {
                                comboBoxConnectionType.SelectedItem = comboBoxConnectionType.Items[i];
                                break;
                            }
                        }
                    }
                }
                catch ( System.Exception ex )
                {
                    ShowExceptionMessageBox( ex.Message );
                }

                // Common-connection | CommPort
                CheckComboCommEnabled();
            }
            catch ( System.Exception ex )
            {
                ShowExceptionMessageBox( ex.Message );
            }
        }

        /// <summary>
        /// Returns false to keep the dialog open; buttonOk_Click closes it only on true.
        /// </summary>
        private bool GetValues() {
            if ( _appSettings == null )
                return false;

            if ( GetValues_Communication() == false )
                return false;

            return true;
        }

        private bool GetValues_Communication() {
            // Common-general
            try
            {
                // int.Parse throws on empty or non-numeric text or on a number beyond the int
                // range; the catch below reports it and returns false. Values go into the working
                // copy one at a time, so when a later check fails, this period has already been
                // updated.
                _appSettings.Common.ReadoutTout = int.Parse( textBoxReadoutPeriod.Text );

                // Common-connection 
                if ( comboBoxCommPort.SelectedItem != null )
                {
                    // A port must be chosen even when the selected type disables the port box, as
                    // Bluetooth does.
                    _appSettings.Common.CommPort = ( (ComboBoxCommSettings_CommPort)comboBoxCommPort.SelectedItem ).Name;
                }
                else
                {
                    ShowInformationMessageBox( FormatNotChosenMessage( StringProvider.GetString( "AppSettings_Connection_CommPort" ) ) );
                    return false;
                }
                if ( comboBoxConnectionType.SelectedItem != null )
                {
                    _appSettings.Common.ConnType = ( (ComboBoxCommSettings_Type)comboBoxConnectionType.SelectedItem ).ConnType;
                }
                else
                {
                    ShowInformationMessageBox( FormatNotChosenMessage( StringProvider.GetString( "AppSettings_Connection_Type" ) ) );
                    return false;
                }
            }
            catch ( System.Exception ex )
            {
                ShowExceptionMessageBox( ex.Message );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog with a true result; when GetValues fails,
        /// the dialog stays open for correction.
        /// </summary>
        private void buttonOk_Click( object sender, RoutedEventArgs e ) {
            if ( GetValues() )
            {
                this.DialogResult = true;
            }
        }

        private void comboBoxConnectionType_SelectionChanged( object sender, SelectionChangedEventArgs e ) {
            CheckComboCommEnabled();
        }

        /// <summary>
        /// Enables the port box only for direct and modem connections. With no selection, or an
        /// item of another type, the box keeps its current enabled state.
        /// </summary>
        private void CheckComboCommEnabled() {
            if ( comboBoxConnectionType.SelectedItem != null )
            {
                if ( comboBoxConnectionType.SelectedItem.GetType() == typeof( ComboBoxCommSettings_Type ) )
                {
                    ComboBoxCommSettings_Type comboBoxCommSettings_Type = (ComboBoxCommSettings_Type)comboBoxConnectionType.SelectedItem;
                    comboBoxCommPort.IsEnabled = ( comboBoxCommSettings_Type.ConnType == CommunicationParams.tType.directcom ||
                        comboBoxCommSettings_Type.ConnType == CommunicationParams.tType.modemcom );
                }
            }
        }

        #endregion

        #endregion
    }
}
