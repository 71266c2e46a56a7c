/*
 * Runs a dialog that scans for Bluetooth LE advertisements and lets the user pick one device by
 * address. The watcher started in the constructor calls OnAdvertisementReceived off the UI thread.
 * That handler builds a display name, finds or creates the BLEDevice for the address in devArray
 * under _sync, then refreshes the list on the UI thread through the Dispatcher. devArray is also
 * the ListView's ItemsSource, so every addition needs an explicit refresh. The OK handler copies
 * the selected device's address into BluetoothAddress and closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Windows.Storage.Streams;

using CommonNamespace;


namespace BelmeRex
{
    /// <summary>
    /// Interaction logic for WindowBluetoothSearch.xaml
    /// </summary>
    public partial class WindowBluetoothSearch : Window
    {

        BluetoothLEAdvertisementWatcher watcher;
        /// <summary>
        /// Shared by the ListView and the watcher callback. A plain List raises no collection
        /// events, so new entries appear only after Items.Refresh, and access goes through _sync.
        /// </summary>
        List<BLEDevice> devArray = new List<BLEDevice>();

        /// <summary>
        /// Stays 0 until OK runs with a BLEDevice selected; callers read it after the dialog
        /// returns.
        /// </summary>
        ulong _bluetoothAddress = 0;
        public ulong BluetoothAddress { get { return _bluetoothAddress; } }

        public WindowBluetoothSearch()
        {
            InitializeComponent();
            bleDevicesList.ItemsSource = devArray;    // how I tell it what to display

            watcher = new BluetoothLEAdvertisementWatcher();
            // Active scanning also asks devices for scan responses, which can carry the local name
            // read in the handler.
            watcher.ScanningMode = BluetoothLEScanningMode.Active;
            watcher.Received += OnAdvertisementReceived;
            watcher.Start();
        }

        static internal void ShowExceptionMessageBox(string msg)
        {
            MessageBox.Show(msg, StringProvider.GetString("MessageBoxes_Exception"),
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        static internal void ShowInformationMessageBox(string msg)
        {
            MessageBox.Show(msg, StringProvider.GetString("MessageBoxes_Information"),
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Builds the localized not-chosen text followed by the parameter in quotes; for example,
        /// parameter Port gives the text then ("Port").
        /// </summary>
        static internal string FormatNotChosenMessage(string parameter)
        {
            string strFormat = "{0} (\"{1}\")";

#pragma warning disable CA1863 // Use 'CompositeFormat'
            return string.Format(strFormat,
                            StringProvider.GetString(@"AppSettings_ParameterNotChosen"),
                            parameter);
#pragma warning restore CA1863 // Use 'CompositeFormat'
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection, a hint is shown and the method returns without setting
                // DialogResult, so the window stays open.
                if (bleDevicesList.SelectedItem == null)
                {
                    ShowInformationMessageBox(StringProvider.GetString(@"WindowBluetoothSearch_ChooseADev"));
                    return;
                }
                // Exact type match; any other item type returns silently and leaves the window
                // open.
                if (bleDevicesList.SelectedItem.GetType() == typeof(BLEDevice))
                {
                    _bluetoothAddress = ((BLEDevice)bleDevicesList.SelectedItem).BluetoothAddress;
                }
                else
                {
                    return;
                }
            }
            catch (Exception excError)
            {
#pragma warning disable CA1062 // Validate arguments of public methods
                // After the message, execution continues below, so the dialog still closes with a
                // true result and _bluetoothAddress unchanged.
                ShowExceptionMessageBox(excError.Message);
#pragma warning restore CA1062 // Validate arguments of public methods
            }

            // In a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// An async void handler has no caller that can observe its exceptions, so everything is
        /// caught here. A null or empty advertised local name becomes Unknown.
        /// </summary>
        private async void OnAdvertisementReceived(BluetoothLEAdvertisementWatcher watcher, BluetoothLEAdvertisementReceivedEventArgs eventArgs)
        {

            try
            {
                // Tag the found devices with the data we have, convert into a string and queue it for presentation
                string devName = (eventArgs.Advertisement.LocalName == null || (eventArgs.Advertisement.LocalName != null && eventArgs.Advertisement.LocalName.Equals(""))) ? "Unknown" : eventArgs.Advertisement.LocalName;
                string devMac = FormatBluetoothAddress(eventArgs.BluetoothAddress);
                string devRssi = eventArgs.RawSignalStrengthInDBm.ToString();

                // We can get a more up to date device name from BLE than in the advertisment packet so fetch it here
                BluetoothLEDevice bluetoothLeDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(eventArgs.BluetoothAddress);
                if (bluetoothLeDevice != null)
                {
#pragma warning disable CA1307 // Specify StringComparison for clarity
                    // The name from the device object is kept only when it is not null and not the
                    // placeholder form BLUETOOTH plus the formatted address, compared in upper
                    // case. Example: Bluetooth a1:b2:c3:d4:e5:f6 upper-cases to the placeholder
                    // form and is ignored.
                    if (bluetoothLeDevice.Name != null && !bluetoothLeDevice.Name.ToUpper().Equals(string.Format("{0} {1}", "BLUETOOTH", devMac)))
#pragma warning restore CA1307 // Specify StringComparison for clarity
                    {
                        devName = bluetoothLeDevice.Name;
                    }
                }

                // One lock around find and add makes lookup and insert atomic, so two
                // advertisements from one address cannot both add a row. FindBleDev and
                // AddBLEDevice lock the same object again, which a C# lock allows on the same
                // thread.
                lock (_sync)
                {
                    BLEDevice op = FindBleDev(eventArgs.BluetoothAddress);
                    bool isNewEntry = false;
                    uint updateCnt = 1;
                    if (op == null)
                    {
                        op = new BLEDevice();
                        isNewEntry = true;
                    }
                    else
                    {
                        // Counts advertisements per address: the first gives 1 and each later one
                        // adds 1.
                        updateCnt = op.UpdateCnt + 1;
                    }
                    op.Name = devName;
                    op.Mac = devMac;
                    op.Rssi = devRssi;
                    op.UpdateCnt = updateCnt;
                    op.BluetoothAddress = eventArgs.BluetoothAddress;

                    if (isNewEntry)
                        AddBLEDevice(op);
                }
                // The device object was needed only for its name, so it is released before the
                // refresh.
                if (bluetoothLeDevice != null)
                    bluetoothLeDevice.Dispose();

                // We may be on another thread, so we must use Dispatcher to display content
                await Task.Factory.StartNew(() =>
                {
                    // Runs on a pool thread; UpdateBleDeviceList marshals itself to the UI thread,
                    // and awaiting keeps any fault inside this try.
                    UpdateBleDeviceList();
                });
            }
            catch (Exception excError)
            {
            }
        }

        /// <summary>
        /// add to global dev array - synchronized
        /// </summary>
        void AddBLEDevice(BLEDevice d)
        {
            lock (_sync)
            {
                devArray.Add(d);
            }
        }

        /// <summary>
        /// find from global dev array - synchronized
        /// </summary>
        BLEDevice FindBleDev(UInt64 bluetoothAddress)
        {
            lock (_sync)
            {
                foreach (BLEDevice op in devArray)
                {
                    // Linear scan by address; returns the first match, or null when none matches.
                    if (op.BluetoothAddress == bluetoothAddress) { return op; }
                }
            }

            return null;
        }

        delegate void UpdateBleDeviceListDelegate();
        void UpdateBleDeviceList()
        {
            try
            {
                // On the UI thread it refreshes under _sync so the watcher cannot add to devArray
                // while the view enumerates it. From any other thread it re-invokes itself
                // synchronously through the Dispatcher.
                if (this.Dispatcher.CheckAccess())
                {
                    lock (_sync)
                    {
                        bleDevicesList.Items.Refresh();     // I've seen it crash in reset
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(new UpdateBleDeviceListDelegate(UpdateBleDeviceList), new object[] { });
                }
            }
            catch (Exception excError)
            {
            }
        }

        string FormatBluetoothAddress(UInt64 mac)
        {
            //"A3:3D:6A:37:E2:9B",
            return string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                   (mac >> 40 & 0xFF).ToString("X2"),
                   (mac >> 32 & 0xFF).ToString("X2"),
                   (mac >> 24 & 0xFF).ToString("X2"),
                   (mac >> 16 & 0xFF).ToString("X2"),
                   (mac >>  8 & 0xFF).ToString("X2"),
                   (mac >>  0 & 0xFF).ToString("X2")
                   );
        }

        object _sync = new object();
    }

    /// <summary>
    /// Bindable row for the search list. Each setter raises PropertyChanged only when the value
    /// differs, so repeated advertisements with unchanged data cause no rebind of that property.
    /// </summary>
    public class BLEDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// Auto-property with no notification; it is the key used to match advertisements to rows.
        /// </summary>
        public UInt64 BluetoothAddress     { get; set; }
        public string Name
        {
            get { return _name; }
            set
            {
                if (!_name.Equals(value))
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public string Rssi
        {
            get { return _rssi; }
            set
            {
                if (!_rssi.Equals(value))
                {
                    _rssi = value;
                    NotifyPropertyChanged("Rssi");
                }
            }
        }
        public string Mac
        {
            get { return _mac; }
            set
            {
                if (!_mac.Equals(value))
                {
                    _mac = value;
                    NotifyPropertyChanged("Mac");
                }
            }
        }

        public uint UpdateCnt
        {
            get { return _updateCnt; }
            set
            {
                if (!_updateCnt.Equals(value))
                {
                    _updateCnt = value;
                    NotifyPropertyChanged("UpdateCnt");
                }
            }
        }

        string _name = "";
        string _rssi = "";
        string _mac  = "";
        uint   _updateCnt = 0;

        public BLEDevice() 
        {
            this.BluetoothAddress = 0;
        }

        public BLEDevice(UInt64 bluetoothAddress)
        {
            this.BluetoothAddress = bluetoothAddress;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the property name explicitly; CallerMemberName supplies it only when the
        /// argument is omitted.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
