/*
 * Lets the user pick a Bluetooth LE device from a list filled by a DeviceWatcher, and exposes the
 * chosen device's address through BluetoothAddress once the dialog closes with a true result. A
 * search starts as soon as the window opens. Watcher events arrive off the UI thread, pass through
 * Task.Run and a lock, and then run on the captured UI dispatcher. There they add named devices to
 * the bound KnownDevices list and park unnamed ones in UnknownDevices until an update supplies a
 * name. The field _deviceWatcher is the shared state: null means no search is running, and each
 * device handler compares its sender with it so that events from a stopped watcher are dropped. OK
 * or a double-click stores the selected address, tears the search down and closes the window.
 */
namespace BelmeRex
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Threading.Tasks;
    using System.IO;

    using Windows.Devices.Bluetooth;

    using Windows.Devices.Enumeration;
    
    using CommonNamespace;

    /// <summary>
    /// Логика взаимодействия для WindowBluetoothSearch2.xaml
    /// </summary>
    public partial class WindowBluetoothSearch2 : Window
    {
        /// <summary>
        /// Filled only by CheckOk from the selected list item; it keeps its default of zero if the
        /// dialog closes any other way.
        /// </summary>
        private ulong _bluetoothAddress;
        public ulong BluetoothAddress { get => _bluetoothAddress; }

        private object _sync = new object();

        /// <summary>
        /// Bound to the list control, so it must only be changed on the UI thread; the watcher
        /// handlers do this through _dispatcher.Invoke.
        /// </summary>
        private ObservableCollection<BluetoothLEDeviceDisplay> KnownDevices = new ObservableCollection<BluetoothLEDeviceDisplay>();
        /// <summary>
        /// Devices reported with an empty name are held here, out of the visible list, until an
        /// update gives them a name and moves them into KnownDevices.
        /// </summary>
        private List<DeviceInformation> UnknownDevices = new List<DeviceInformation>();

        /// <summary>
        /// Null means no search is active. StartStopSearch uses this to decide whether to start or
        /// stop, and the handlers ignore any sender that is not this instance.
        /// </summary>
        private DeviceWatcher _deviceWatcher;

        /// <summary>
        /// Captured in the constructor, which runs on the UI thread, so the handlers can marshal
        /// list changes back to that thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;

        private bool _enableDebugLog = false;
        /// <summary>
        /// Static, so the log file is created at most once per process and shared by every instance
        /// of the window.
        /// </summary>
        private static StreamWriter _logFile = null;
        private static object _logFileSync = null;

        public WindowBluetoothSearch2()
        {
            InitializeComponent();
            // This must be read here rather than inside a handler, because CurrentDispatcher on a
            // worker thread would return that thread's dispatcher instead of the UI one.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            bleDevicesList.ItemsSource = KnownDevices;

            // Begins searching immediately, so the list starts filling without the user pressing
            // the search button.
            StartStopSearch();
        }

        #region Сообщения об ошибках
        /// <summary>
        /// Выводит сообщение об исключении
        /// </summary>
        internal static void ShowExceptionMessageBox(string msg)
        {
            MessageBox.Show(msg, StringProvider.GetString("MessageBoxes_Exception"),
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Выводит сообщение об информации
        /// </summary>
        internal static void ShowInformationMessageBox(string msg)
        {
            MessageBox.Show(msg, StringProvider.GetString("MessageBoxes_Information"),
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Формирует строку об отсутствии заданного параметра
        /// </summary>
        internal static string FormatNotChosenMessage(string parameter)
        {
            return string.Format("{0} (\"{1}\")",
                StringProvider.GetString("AppSettings_ParameterNotChosen"), parameter);
        }
        #endregion Сообщения об ошибках

        #region Команды окна

        /// <summary>
        /// Соединиться на основании выбранных данных
        /// </summary>
        private void CheckOk()
        {
            try
            {
                // With no selection the window stays open after the hint, and DialogResult is not
                // set.
                if (bleDevicesList.SelectedItem == null)
                {
                    ShowInformationMessageBox(StringProvider.GetString("WindowBluetoothSearch_ChooseADev"));
                    return;
                }
                if (bleDevicesList.SelectedItem.GetType() == typeof(BluetoothLEDeviceDisplay))
                {
                    BluetoothLEDeviceDisplay bledev = (BluetoothLEDeviceDisplay)bleDevicesList.SelectedItem;
                    _bluetoothAddress = bledev.BluetoothAddress;
                }
                else
                {
                    // A selection of any other type leaves the dialog open without a message.
                    return;
                }
                // The watcher is stopped and cleared before the lists are dropped. Once
                // _deviceWatcher is null, any handler still queued fails its sender check and
                // never touches the nulled collections.
                StopBleDeviceWatcher();
                KnownDevices.Clear();
                UnknownDevices.Clear();
                KnownDevices = null;
                UnknownDevices = null;
                _deviceWatcher = null;
                GC.Collect();
            }
            catch (Exception ex)
            {
                AddDebugLog("CheckOk: " + ex.Message);
                ShowExceptionMessageBox("CheckOk: " + ex.Message);
            }
            // This line is reached after the try block whether or not the cleanup threw, so a
            // chosen device always closes the dialog with a true result.
            DialogResult = true;
        }
        #endregion Команды окна

        /// <summary>
        /// Обрабатывает нажатие кнопки "Ok"
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            CheckOk();            
        }

        /// <summary>
        /// Начинает/останавливает поиск bluetooth устройств
        /// </summary>
        private void StartStopSearch()
        {
            try
            {
                // The button works as a toggle: a null watcher means idle, so a press starts a
                // search; otherwise the press stops the search that is running.
                if (_deviceWatcher == null)
                {
                    StartBleDeviceWatcher();
                    buttonSearch.Content = StringProvider.GetString("WindowBluetoothSearch_Stop");
                }
                else
                {
                    StopBleDeviceWatcher();
                    buttonSearch.Content = StringProvider.GetString("WindowBluetoothSearch_Start");
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("StartStopSearch: " + ex.Message);
                ShowExceptionMessageBox("StartStopSearch: " + ex.Message);
            }
        }

        private void ButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            StartStopSearch();
        }

        /// <summary>
        /// Добавляет отладочную информацию в файл
        /// </summary>
        private void AddDebugLog(string str)
        {
            // With the flag at its false default, this method returns at once and no file is
            // created.
            if (_enableDebugLog)
            {
                if (_logFileSync == null) _logFileSync = new object();
                if (_logFile == null)
                {
                    // FileMode.Create truncates any log from an earlier run. FileShare.Read lets
                    // the file be opened for reading while the window still holds it.
                    _logFile = new StreamWriter(new FileStream(App.StartupPath + "\\blesearchlog.txt",
                        FileMode.Create, FileAccess.Write, FileShare.Read),
                        Encoding.UTF8);
                }
                if (_logFile != null)
                {
                    lock (_logFileSync)
                    {
                        _logFile.WriteLine(str);
                        // Flushing after each line keeps the file current even if the process ends
                        // without closing the writer.
                        _logFile.Flush();
                    }
                }
            }
        }

        private void StartBleDeviceWatcher()
        {
            try
            {
                AddDebugLog("\r\nStartBleDeviceWatcher");
                // Additional properties we would like about the device.
                // Property strings are documented here https://msdn.microsoft.com/en-us/library/windows/desktop/ff521659(v=vs.85).aspx
                string[] requestedProperties = { "System.Devices.Aep.DeviceAddress", "System.Devices.Aep.IsConnected", "System.Devices.Aep.Bluetooth.Le.IsConnectable" };

                // BT_Code: Example showing paired and non-paired in a single query.
                string aqsAllBluetoothLEDevices = "(System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\")";

                // Creates a watcher for association endpoints that match the protocol filter, and
                // asks it to report the three listed Aep properties with each device.
                _deviceWatcher =
                    DeviceInformation.CreateWatcher(
                            aqsAllBluetoothLEDevices,
                            requestedProperties,
                            DeviceInformationKind.AssociationEndpoint);

                // Register event handlers before starting the watcher.
                // Hook up handlers for the watcher events before starting the watcher
                _deviceWatcher.Added += DeviceWatcher_Added;
                // Every handler is attached before Start, so no early Added event is lost.
                _deviceWatcher.Updated += DeviceWatcher_Updated;
                _deviceWatcher.Removed += DeviceWatcher_Removed;
                _deviceWatcher.EnumerationCompleted += DeviceWatcher_EnumerationCompleted;
                _deviceWatcher.Stopped += DeviceWatcher_Stopped;
                // Results from any previous search are cleared just before starting, so the list
                // shows only devices found by this watcher.
                KnownDevices.Clear();
                UnknownDevices.Clear();

                _deviceWatcher.Start();
            }
            catch (Exception ex)
            {
                AddDebugLog("StartBleDeviceWatcher: " + ex.Message);
                ShowExceptionMessageBox("StartBleDeviceWatcher: " + ex.Message);
            }
        }

        /// <summary>
        /// Unhooks the handlers, stops the watcher and clears _deviceWatcher, so the next
        /// StartStopSearch starts a new one and late events from this watcher are ignored.
        /// </summary>
        private void StopBleDeviceWatcher()
        {
            if (_deviceWatcher != null)
            {
                AddDebugLog("StopBleDeviceWatcher");
                _deviceWatcher.Added -= DeviceWatcher_Added;
                _deviceWatcher.Updated -= DeviceWatcher_Updated;
                _deviceWatcher.Removed -= DeviceWatcher_Removed;
                _deviceWatcher.EnumerationCompleted -= DeviceWatcher_EnumerationCompleted;
                _deviceWatcher.Stopped -= DeviceWatcher_Stopped;

                // DeviceWatcher permits Stop only in these two states; a watcher in any other
                // state is simply detached and dropped.
                if (_deviceWatcher.Status == DeviceWatcherStatus.Started || _deviceWatcher.Status == DeviceWatcherStatus.EnumerationCompleted)
                {
                    _deviceWatcher.Stop();
                }
                _deviceWatcher = null;
            }
        }

        /// <summary>
        /// Linear search of the visible list by device Id. It returns the first match, or null when
        /// there is no match or the loop throws.
        /// </summary>
        private BluetoothLEDeviceDisplay FindBluetoothLEDeviceDisplay(string id)
        {
            try
            {
                foreach (BluetoothLEDeviceDisplay bleDeviceDisplay in KnownDevices)
                {
                    if (bleDeviceDisplay.Id == id)
                    {
                        return bleDeviceDisplay;
                    }
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("FindBluetoothLEDeviceDisplay: " + ex.Message);
                ShowExceptionMessageBox("FindBluetoothLEDeviceDisplay: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Linear search of the unnamed-device list by Id, returning the first match or null, in
        /// the same way as FindBluetoothLEDeviceDisplay.
        /// </summary>
        private DeviceInformation FindUnknownDevices(string id)
        {
            try
            {
                foreach (DeviceInformation bleDeviceInfo in UnknownDevices)
                {
                    if (bleDeviceInfo.Id == id)
                    {
                        return bleDeviceInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("FindUnknownDevices: " + ex.Message);
                ShowExceptionMessageBox("FindUnknownDevices: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Обработка появления нового устройства
        /// </summary>
        private async void DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation deviceInfo)
        {
            try
            {
                // The watcher raises events on its own threads. Task.Run plus lock(this) runs them
                // one at a time, and Invoke then performs the list work synchronously on the UI
                // thread.
                await Task.Run(() =>
                {
                    lock (this)
                    {
                        _dispatcher.Invoke(() =>
                        {
                            // This drops events from a watcher that has since been stopped or
                            // replaced; after CheckOk the field is null, so every event is
                            // ignored.
                            if (sender == _deviceWatcher)
                            {
                                // This blocks the UI thread until the device object resolves. The
                                // result can be null, which is why the log line below uses dev?.
                                BluetoothLEDevice dev = BluetoothLEDevice.FromIdAsync(deviceInfo.Id).GetAwaiter().GetResult();
                                AddDebugLog(String.Format("DeviceWatcher_Added: ID={0}, Name={1}, IsConnectable={2}", deviceInfo.Id, dev?.BluetoothAddress.ToString("X16"), BluetoothLEDeviceDisplay.GetIsConnectable(deviceInfo)));
                                // A device is added only if its Id is in neither list, so repeated
                                // Added events for the same Id do not create duplicates.
                                if (FindBluetoothLEDeviceDisplay(deviceInfo.Id) == null && FindUnknownDevices(deviceInfo.Id) == null)
                                {
                                    AddDebugLog(String.Format("DeviceWatcher_Added: not found neither in display nor in unknown arrays ({0}, {1}, {2})", deviceInfo.Id, (deviceInfo.Name == String.Empty ? "EMPTY" : deviceInfo.Name), dev));
                                    // Devices with a name go straight to the visible list together
                                    // with their device object; devices without a name wait in
                                    // UnknownDevices.
                                    if (deviceInfo.Name != String.Empty)
                                    {
                                        // Добавим найденное устройство
                                        KnownDevices.Add(new BluetoothLEDeviceDisplay(deviceInfo, dev));
                                        AddDebugLog(String.Format("DeviceWatcher_Added: add to known list ({0}-{1})", deviceInfo.Id, deviceInfo.Name));
                                    }
                                    else
                                    {
                                        UnknownDevices.Add(deviceInfo);
                                    }
                                }
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures in the handlers are only logged, so a bad event never raises a message
                // box during the search.
                AddDebugLog("DeviceWatcher_Added: " + ex.Message);
            }
        }

        private async void DeviceWatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate deviceInfoUpdate)
        {
            try
            {
                await Task.Run(() =>
                {
                    lock (this)
                    {
                        _dispatcher.Invoke(() =>
                        {
                            if (sender == _deviceWatcher)
                            {
                                AddDebugLog(String.Format("DeviceWatcher_Updated: deviceInfoUpdate == ({0})", deviceInfoUpdate.Id));
                                // Known devices are checked before unnamed ones, because an Id
                                // sits in at most one list: Added checks both lists, and promotion
                                // removes the entry from UnknownDevices.
                                BluetoothLEDeviceDisplay bleDeviceDisplay = FindBluetoothLEDeviceDisplay(deviceInfoUpdate.Id);
                                DeviceInformation unknowDevice;
                                if (bleDeviceDisplay != null)
                                {
                                    // Update the existing device.
                                    bleDeviceDisplay.DeviceInformation.Update(deviceInfoUpdate);
                                    AddDebugLog(String.Format("DeviceWatcher_Updated: found in display list == ({0}), IsConnectable={1}", bleDeviceDisplay.Id, BluetoothLEDeviceDisplay.GetIsConnectable(bleDeviceDisplay.DeviceInformation)));
                                    // This retries fetching the device object when the earlier
                                    // FromIdAsync call in Added returned null.
                                    if (bleDeviceDisplay.BluetoothLeDevice == null)
                                    {
                                        bleDeviceDisplay.BluetoothLeDevice = BluetoothLEDevice.FromIdAsync(deviceInfoUpdate.Id).GetAwaiter().GetResult();
                                        AddDebugLog(String.Format("DeviceWatcher_Updated: getting BluetoothLeDevice result = {0}", bleDeviceDisplay.BluetoothLeDevice != null));
                                    }
                                    // The DeviceInformation is updated first, and then the display
                                    // object applies the same update.
                                    bleDeviceDisplay.Update(deviceInfoUpdate);
                                }
                                else if ((unknowDevice = FindUnknownDevices(deviceInfoUpdate.Id)) != null)
                                {
                                    // Update the existing device.
                                    unknowDevice.Update(deviceInfoUpdate);
                                    AddDebugLog(String.Format("DeviceWatcher_Updated: found in unknown list == ({0})", deviceInfoUpdate.Id, BluetoothLEDeviceDisplay.GetIsConnectable(unknowDevice)));
                                    BluetoothLEDevice dev = BluetoothLEDevice.FromIdAsync(unknowDevice.Id).GetAwaiter().GetResult();
                                    // An update that supplies a name promotes the entry: it is
                                    // added to KnownDevices and removed from UnknownDevices. An
                                    // entry that is still nameless stays where it is.
                                    if (unknowDevice.Name != String.Empty)
                                    {
                                        AddDebugLog(String.Format("DeviceWatcher_Updated: add to known list == ({0}-{1})", deviceInfoUpdate.Id, unknowDevice.Name));
                                        // Добавим найденное устройство
                                        KnownDevices.Add(new BluetoothLEDeviceDisplay(unknowDevice, dev));
                                        UnknownDevices.Remove(unknowDevice);
                                    }
                                }
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                AddDebugLog("DeviceWatcher_Updated: " + ex.Message);
            }
        }

        private async void DeviceWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate deviceInfoUpdate)
        {
            try
            {
                await Task.Run(() =>
                {
                    lock (this)
                    {
                        _dispatcher.Invoke(() =>
                        {
                            if (sender == _deviceWatcher)
                            {
                                AddDebugLog(String.Format("DeviceWatcher_Removed: deviceInfoUpdate == ({0})", deviceInfoUpdate.Id));
                                // Both lists are searched, so the Id is removed from whichever
                                // list holds it.
                                BluetoothLEDeviceDisplay bleDeviceDisplay = FindBluetoothLEDeviceDisplay(deviceInfoUpdate.Id);
                                if (bleDeviceDisplay != null)
                                {
                                    KnownDevices.Remove(bleDeviceDisplay);
                                }
                                DeviceInformation unknowDevice = FindUnknownDevices(deviceInfoUpdate.Id);
                                if (unknowDevice != null)
                                {
                                    UnknownDevices.Remove(unknowDevice);
                                }
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                AddDebugLog("DeviceWatcher_Removed: " + ex.Message);
            }
        }

        private async void DeviceWatcher_EnumerationCompleted(DeviceWatcher sender, object e)
        {
            try
            {
                await Task.Run(() =>
                {
                    // Unlike the other handlers, this one checks sender before taking any lock,
                    // and only the stop and the button reset run on the UI thread.
                    if (sender == _deviceWatcher)
                    {
                        _dispatcher.Invoke(() =>
                        {
                            // The search ends after the first complete pass, so devices that
                            // appear later are not reported until the user starts a new search.
                            StopBleDeviceWatcher();
                            buttonSearch.Content = StringProvider.GetString("WindowBluetoothSearch_Start");
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                AddDebugLog("DeviceWatcher_EnumerationCompleted: " + ex.Message);
            }
        }

        private async void DeviceWatcher_Stopped(DeviceWatcher sender, object e)
        {
            try
            {
                // This handler does nothing. StopBleDeviceWatcher detaches it before stopping, so
                // it is not called for watchers stopped through that method.
                await Task.Run(() =>
                {
                });
            }
            catch (Exception ex)
            {
                AddDebugLog("DeviceWatcher_Stopped: " + ex.Message);
            }
        }

        private void BleDevicesList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click follows the same path as the OK button, so a double-clicked device is
            // chosen and the dialog closes.
            CheckOk();
        }
    }
}
