/*
 * Wraps a WinRT DeviceInformation and its BluetoothLEDevice as a bindable row for a WPF list.
 * Construction and each Update copy the id, name and a colon-separated hex address into fields.
 * UpdateProperties then raises PropertyChanged for every displayed property so bound views re-read
 * them. Paired, connected and connectable state are read live from DeviceInformation on each get,
 * and connectable is held at true for a few seconds after the last true reading. A row is drawn
 * bold navy instead of normal dark gray only when the device is connectable and its name contains
 * the code name string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

using System.ComponentModel;
using System.Windows;

namespace BelmeRex
{
    ////////////////////////////////////////////////////////////////////////////////
    // Class BluetoothLEDeviceDisplay
    // Helper class to display a DeviceInformation element within a ListView
    ////////////////////////////////////////////////////////////////////////////////
    public class BluetoothLEDeviceDisplay : INotifyPropertyChanged
    {
        ////////////////////////////////////////////////////////////////////////////////
        // Constructors
        ////////////////////////////////////////////////////////////////////////////////
        public BluetoothLEDeviceDisplay()
        {}

        /// <summary>
        /// Any exception in the steps below is swallowed. Fields assigned before the failure keep
        /// their new values, the rest keep the placeholder defaults, and UpdateProperties does not
        /// run.
        /// </summary>
        public BluetoothLEDeviceDisplay(DeviceInformation deviceInfoIn,
            BluetoothLEDevice bluetoothLeDevice)
        {
            try
            {
                DeviceInformation = deviceInfoIn;
                _bluetoothLeDevice = bluetoothLeDevice;
                _id = DeviceInformation.Id;
                _name = DeviceInformation.Name;
                // Reads BluetoothAddress, which depends on _bluetoothLeDevice, so this must follow
                // that assignment; a null device yields address 0 and so 00:00:00:00:00:00.
                _mac = FormatBluetoothAddress(BluetoothAddress);
                // Counting starts at 1 here; an instance made with the parameterless constructor
                // keeps the field default of -1.
                _updateCnt = 1;
                UpdateProperties();
            }
            catch (Exception excError)
            {}
        }

        ////////////////////////////////////////////////////////////////////////////////
        // Properties
        ////////////////////////////////////////////////////////////////////////////////
        public DeviceInformation DeviceInformation { get; private set; }
        /// <summary>
        /// These setters raise no PropertyChanged, so bound views see new values only when
        /// UpdateProperties runs.
        /// </summary>
        public string Id           { get { return _id;         } set { _id         = value; } }
        public string Name         { get { return _name;       } set { _name       = value; } }
        public string Rssi         { get { return _rssi;       } set { _rssi       = value; } }
        public string Mac          { get { return _mac;        } set { _mac        = value; } }
        public int UpdateCnt       { get { return _updateCnt;  } set { _updateCnt  = value; } }
        public UInt64 BluetoothAddress
        {
            get
            {
                if (_bluetoothLeDevice == null)
                    return 0;
                else
                    return _bluetoothLeDevice.BluetoothAddress;
            }
        }
        public bool IsPaired
        {
            get
            {
                if (DeviceInformation == null)
                    return false;
                else
                    return DeviceInformation.Pairing.IsPaired;
            }
        }
        public bool IsConnected
        {
            get
            {
                if (DeviceInformation == null)
                    return false;
                else
                {
                    const bool isConnectedVal = true;

                    // The property value is cast to bool?, so a null value gives false below; the
                    // result is true only when a value is present and equals true.
                    bool? isConnectedGet =
                        (bool?)DeviceInformation.Properties
                              ["System.Devices.Aep.IsConnected"];

                    return    isConnectedGet.GetValueOrDefault() == isConnectedVal
                           && isConnectedGet.HasValue;
                }
            }
        }

        /// <summary>
        /// Marks that no true reading has been seen yet; _lastConnectableChangeTime starts equal to
        /// it.
        /// </summary>
        DateTime _lastConnectableChangeZero = new DateTime(0);
        bool _lastConnectableValue = false;
        DateTime _lastConnectableChangeTime = new DateTime(0);
        /// <summary>
        /// Three seconds: how long a false reading is held back after the most recent true reading.
        /// </summary>
        TimeSpan _lastConnectableDelay = new TimeSpan(0, 0, 0, 3, 0);
        public bool IsConnectable { get { return GetIsConnectableFiltered(DeviceInformation); } }

        /// <summary>
        /// Returns the last accepted value rather than the raw one. A true reading is accepted at
        /// once and stamps the time. A false reading is accepted at once if no true reading was
        /// ever seen, otherwise only after three seconds have passed since the latest true reading.
        /// Example: true at 0 s, then false at 1 s still returns true, and false at 3.5 s returns
        /// false. Every true reading restamps the time, so the delay runs from the last true
        /// reading, not from the change.
        /// </summary>
        bool GetIsConnectableFiltered( DeviceInformation info )
        {
            bool rc = GetIsConnectable(DeviceInformation);

            if( rc == false )
            { // we want processing of windows events to wait a bit on the True to False
              // transition.  It was pounding my system
                if( _lastConnectableChangeTime == _lastConnectableChangeZero )
                {
                    _lastConnectableValue = rc;
                }
                else
                {
                    if( (DateTime.Now - _lastConnectableChangeTime) >= _lastConnectableDelay )
                    {
                        _lastConnectableValue = rc;
                    }
                }
            }
            else 
            {
                _lastConnectableChangeTime = DateTime.Now;
                _lastConnectableValue = rc;
            }
            return _lastConnectableValue;
        }


        public string StrIsPaired      { get { return string.Format("Paired={0}",    IsPaired      ? "yes" : "no"); } }
        public string StrIsConnected   { get { return string.Format("Connected={0}", IsConnected   ? "yes" : "no"); } }
        public string StrIsConnectable { get { return string.Format("Connectable={0}", IsConnectable ? "yes" : "no"); } }
        /// <summary>
        /// Both styling getters go through IsEnabledToSelect and so through IsConnectable; each
        /// read can therefore update the held connectable state.
        /// </summary>
        public System.Windows.Media.Brush NameColor        { get { return IsEnabledToSelect() ?
                                                                          System.Windows.Media.Brushes.Navy :
                                                                          System.Windows.Media.Brushes.DarkGray; } }
        public System.Windows.FontWeight NameFontWeight    { get { return IsEnabledToSelect() ?
                                                                          System.Windows.FontWeights.Bold :
                                                                          System.Windows.FontWeights.Normal; } }
        bool IsEnabledToSelect()
        {
            try  // should not get exceptions here, but WTF know.  check null again
            {
                // Both conditions are required. A null _name throws here, lands in the catch and
                // gives false.
                return    IsConnectable
                      && ( _name.IndexOf(Communications.BluetoothLEClass.strCodeName) != -1 );
            }
            catch (System.Exception excError)
            {
                return false;
            }

        }

        ////////////////////////////////////////////////////////////////////////////////
        // Methods
        ////////////////////////////////////////////////////////////////////////////////
        public static bool GetIsConnectable( DeviceInformation info )
        {
            // Static and unfiltered: returns the raw property value. It gives false for a null
            // info, a null value, or any exception while reading it.
            bool rc = false;

            try
            {
                if( info == null )
                    rc = false;
                else
                {
                    const bool isConnectableVal = true;

                    bool? isConnectableGet = (bool?)info.Properties
                        ["System.Devices.Aep.Bluetooth.Le.IsConnectable"];

                    rc = isConnectableGet.GetValueOrDefault() == isConnectableVal
                          && isConnectableGet.HasValue;
                }
            }
            catch (Exception excError)
            {}

            return rc;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public BluetoothLEDevice BluetoothLeDevice { get { return _bluetoothLeDevice; } set { _bluetoothLeDevice = value; } }

        ////////////////////////////////////////////////////////////////////////////////
        // Update
        // Updates device information
        ////////////////////////////////////////////////////////////////////////////////
        public void Update(DeviceInformationUpdate deviceInfoUpdate)
        {
            try
            {
                // DeviceInformation.Update merges the changed properties into the held object, so
                // the live getters see them. The id, name and address are then re-copied and the
                // count is bumped before notifying.
                DeviceInformation.Update(deviceInfoUpdate);
                _id = DeviceInformation.Id;
                _name = DeviceInformation.Name;
                _mac = FormatBluetoothAddress(BluetoothAddress);
                _updateCnt++;
                UpdateProperties();
            }
            catch (Exception excError)
            {}
        }

        ////////////////////////////////////////////////////////////////////////////////
        // INotifyPropertyChanged support 
        ////////////////////////////////////////////////////////////////////////////////
        protected void UpdateProperties()
        {
            // Names must match the property names exactly, because WPF bindings look them up by
            // string. DeviceInformation is raised last so bindings into its members refresh too.
            OnPropertyChanged("Id");
            OnPropertyChanged("Name");
            OnPropertyChanged("Rssi");
            OnPropertyChanged("Mac");
            OnPropertyChanged("UpdateCnt");
            OnPropertyChanged("BluetoothAddress");
            OnPropertyChanged("IsPaired");
            OnPropertyChanged("IsConnected");
            OnPropertyChanged("IsConnectable");
            OnPropertyChanged("StrIsPaired");
            OnPropertyChanged("StrIsConnected");
            OnPropertyChanged("StrIsConnectable");
            OnPropertyChanged("Rssi");          // same property as above
            OnPropertyChanged("Rssi");          // same property as above
            OnPropertyChanged("Rssi");          // same property as above
            OnPropertyChanged("NameColor");
            OnPropertyChanged("NameFontWeight");

            OnPropertyChanged("DeviceInformation");
        }

        protected void OnPropertyChanged(string name)
        {
            try
            {
                // Copying the delegate to a local means a handler removed on another thread
                // between the null check and the call cannot cause a null invoke. Handler
                // exceptions are swallowed, so the later names in UpdateProperties are still
                // raised.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (null != handler)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception excError)
            {
            }
        }

        // Bluetooth mac is a long.  1 byte per pair.  Display it like fedex tracking #
        string FormatBluetoothAddress(UInt64 mac)
        {
            // Takes the low six bytes, most significant first, as two uppercase hex digits each;
            // bits above 48 are dropped. Example: 0xA1B2C3D4E5F6 gives A1:B2:C3:D4:E5:F6. The ---
            // fallback appears only if formatting throws.
            string rc = "---";

            try
            {
                //"A3:3D:6A:37:E2:9B",
                rc = string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                       (mac >> 40 & 0xFF).ToString("X2"),
                       (mac >> 32 & 0xFF).ToString("X2"),
                       (mac >> 24 & 0xFF).ToString("X2"),
                       (mac >> 16 & 0xFF).ToString("X2"),
                       (mac >>  8 & 0xFF).ToString("X2"),
                       (mac >>  0 & 0xFF).ToString("X2")
                       );
            }
            catch (Exception excError)
            { }

            return rc;
        }
        ////////////////////////////////////////////////////////////////////////////////
        // Member variables
        ////////////////////////////////////////////////////////////////////////////////
        private string _id        = "XX";
        /// <summary>
        /// Placeholders shown by bindings until a constructor or Update replaces them; _rssi
        /// changes only through the Rssi setter.
        /// </summary>
        private string _name      = "XXX";
        private string _rssi      = "-XX";
        private string _mac       = "XX:XX";
        private int    _updateCnt = -1;
        private BluetoothLEDevice _bluetoothLeDevice = null;
    }
}
