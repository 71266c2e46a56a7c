/*
 * Drives a WPF manufacturing-test window for a connected modem device. It shows live device
 * status, runs three checks (clock sync, flowmeter read and pressure sensor) and sends service
 * commands, settings files, battery data and serial numbers to the device. The shared
 * InterParameters object supplies connection state and device data. Event handlers from the main
 * window call UpdateUIControls and the OnUpdateASTParameters handlers to redraw. Every write goes
 * through one reused _writeDataParams list, which is serialized and assigned to the modem device's
 * Params4Write. The serial number and battery capacity typed by the operator are stored in a
 * testing file under the work folder and reloaded when the window is built.
 */
using Communications;
using BelmeRex.Modem;
using BelmeRex.Source;
using CommonNamespace;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelmeRex
{
	public partial class WindowCategoriesManufactureTest : Window
	{
		/// <summary>
		/// Signature of the callback the connect and disconnect buttons invoke; the first argument
		/// is true for a connect request and false for a disconnect.
		/// </summary>
		public delegate void ConnectDisconnectDelegate(bool modifyConnectType, Communications.CommunicationParams.tType connectType);

		public string NAME_DefaultsName
		{
			get { return "Defaults"; }
		}

		public string NAME_InitialSettingsName
		{
			get { return "initialization.astbin"; }
		}

		public string FOLDER_Defaults
		{
			// Produces "<work folder>\Defaults" by joining with a backslash; an empty _workFolder
			// gives "\Defaults".
			get { return string.Format("{0}\\{1}", _workFolder, NAME_DefaultsName); }
		}
		public string PATH_InitialSettings
		{
			// Built on FOLDER_Defaults, so it gives "<work
			// folder>\Defaults\initialization.astbin"; FindInitialSettingsFile and
			// buttonCmdSetConfigFile_Click both check this path.
			get { return string.Format("{0}\\{1}", FOLDER_Defaults, NAME_InitialSettingsName); }
		}

		public string FOLDER_Settings
		{
			get { return _workFolder + "\\Settings"; }
		}
		public string FOLDER_Settings_Exe
		{
			get { return FOLDER_Settings + "\\Exe"; }
		}
		public string PATH_TestingData
		{
			// File that ReStoreData and StoreData use to keep the operator's serial number and
			// battery capacity: "<work folder>\Settings\Exe\testing.txt".
			get { return FOLDER_Settings_Exe + "\\testing.txt"; }
		}
		public string FOLDER_Settings_Manuf
		{
			get { return FOLDER_Settings + "\\Manuf"; }
		}
		public string PATH_VersionControl
		{
			get { return FOLDER_Settings_Manuf + "\\versions.txt"; }
		}

		public Grid CategoriesContent
		{
			// Exposes the inner grid. The constructor detaches the window's content, so this grid
			// can be placed inside another parent.
			get { return GridContent; }
		}

		/// <summary>
		/// Set by GridContent_IsVisibleChanged to the grid's current visibility.
		/// </summary>
		private bool _mainCtrlIsVisible = false;
		private MainWindow _mainWnd = null;
		/// <summary>
		/// Base for every path property above; the constructor sets it from App.StartupPath.
		/// </summary>
		private string _workFolder = "";

		// PNG Images of various Icons used.
		private static BitmapImage _pngGsmSignalStrengthOff = null;
		/// <summary>
		/// These bitmaps are static so that the static SetSignalStrengthIcon can use them. The
		/// constructor loads them, so at least one window must be constructed before that method
		/// runs.
		/// </summary>
		private static BitmapImage _pngGsmSignalStrength0 = null;
		private static BitmapImage _pngGsmSignalStrength1 = null;
		private static BitmapImage _pngGsmSignalStrength2 = null;
		private static BitmapImage _pngGsmSignalStrength3 = null;
		private static BitmapImage _pngGsmSignalStrength4 = null;
		private static BitmapImage _pngGsmSignalStrength5 = null;

		private static BitmapImage _pngBattery0 = null;
		private static BitmapImage _pngBattery100 = null;
		private static BitmapImage _pngBattery80 = null;
		private static BitmapImage _pngBattery60 = null;
		private static BitmapImage _pngBattery40 = null;
		private static BitmapImage _pngBattery20 = null;

		private static BitmapImage _pngNoSim = null;

		private static BitmapImage _pngSim1_Only = null;
		private static BitmapImage _pngSim2_Only = null;

		private static BitmapImage _pngSim1_Active = null;
		private static BitmapImage _pngSim2_Active = null;

		/// <summary>
		/// Taken from the first child of SIM1Holder and SIM2Holder. They stay null if that child is
		/// not a SIMCardControl.
		/// </summary>
		private Controls.SIMCardControl _sim1Ctrl;
		private Controls.SIMCardControl _sim2Ctrl;

		/// <summary>
		/// Public hook that the connect and disconnect button handlers invoke only when it is
		/// non-null. The owner assigns it.
		/// </summary>
		public ConnectDisconnectDelegate _callConnectDisconnect;
		/// <summary>
		/// Original foreground of the initial-settings label, captured in the constructor so
		/// FindInitialSettingsFile can restore it after showing red.
		/// </summary>
		private Brush _labelInitialSettingsColor;
		private BelmeRex.Source.InterParameters _interParameters;
		/// <summary>
		/// Operator-entered values persisted to PATH_TestingData; never null after the constructor.
		/// </summary>
		private WindowCategoriesManufactureTest_Data _data;

		internal BelmeRex.Source.InterParameters InterParameters
		{
			get { return _interParameters; }
			set { _interParameters = value; }
		}

		/// <summary>
		/// Single reusable write request. Each sender clears it, fills it and assigns it to
		/// Params4Write, so only the latest request's contents remain in it.
		/// </summary>
		private ModemDevice.ModemDevice_WriteDataParams _writeDataParams = new ModemDevice.ModemDevice_WriteDataParams();
		/// <summary>
		/// Local status for the flowmeter row, which has no entry in the device's CmdServStatus
		/// array. readFlowmeter and OnReadFlowmeter update its Result.
		/// </summary>
		private ModemDevice_Status.ServCmdStatus _readModemStatus = new ModemDevice_Status.ServCmdStatus();

		private bool mFirstLoad = true;
		private GridLength valueAuto = GridLength.Auto;
		private GridLength valueStar = new GridLength(1, GridUnitType.Star);

		// Voltage threshold constants
		private const float LOW_VOLTAGE_THRESHOLD = 3.4f;
		/// <summary>
		/// Voltages outside the 3.4 to 3.8 range show in red and block the clock-sync test. For
		/// example, 3.3 is out of range and 3.6 is in range.
		/// </summary>
		private const float HIGH_VOLTAGE_THRESHOLD = 3.8f;

		// Indexes in the service command status array
		private const int CMD_SERV_STATUS_CLOCK_SYNC = 7;
		/// <summary>
		/// Index 7 holds the clock-sync result and index 8 the pressure-sensor result in
		/// status.CmdServStatus.
		/// </summary>
		private const int CMD_SERV_STATUS_PSENSOR = 8;

		public WindowCategoriesManufactureTest(MainWindow mainWnd)
		{
			this._mainWnd = mainWnd;

			this._workFolder = App.StartupPath;

			InitializeComponent();

			// An element can have only one logical parent. Removing the window's content from the
			// window lets GridContent be hosted elsewhere through CategoriesContent.
			RemoveLogicalChild(Content);

			// add language change handler
			App.LanguageChanged += OnLanguageChanged;

			// The flowmeter row starts as idle/wait, so UpdateUIControls_OneControl shows it in
			// black with the check button following the connection state.
			this._readModemStatus.Status = (byte)ModemDevice_Status.tGSMCmdStatus.idle_tGSMCmdStatus;
			this._readModemStatus.Result = (byte)ModemDevice_Status.tGSMCmdResult.wait_tGSMCmdResult;

			// Just create the images once, and reuse Icons later.
			_pngGsmSignalStrengthOff = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength_off.png", UriKind.Relative));
			_pngGsmSignalStrength0 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength0.png", UriKind.Relative));
			_pngGsmSignalStrength1 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength1.png", UriKind.Relative));
			_pngGsmSignalStrength2 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength2.png", UriKind.Relative));
			_pngGsmSignalStrength3 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength3.png", UriKind.Relative));
			_pngGsmSignalStrength4 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength4.png", UriKind.Relative));
			_pngGsmSignalStrength5 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength5.png", UriKind.Relative));

			_pngBattery0 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_zero.png", UriKind.Relative));
			_pngBattery100 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_100.png", UriKind.Relative));
			_pngBattery80 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_80.png", UriKind.Relative));
			_pngBattery60 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_60.png", UriKind.Relative));
			_pngBattery40 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_40.png", UriKind.Relative));
			_pngBattery20 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_20.png", UriKind.Relative));

			_pngNoSim = new BitmapImage(new Uri("Resources/Pics/Sims/no_sim.png", UriKind.Relative));

			_pngSim1_Only = new BitmapImage(new Uri("Resources/Pics/Sims/sim1_only.png", UriKind.Relative));
			_pngSim2_Only = new BitmapImage(new Uri("Resources/Pics/Sims/sim2_only.png", UriKind.Relative));

			_pngSim1_Active = new BitmapImage(new Uri("Resources/Pics/Sims/sim1_active.png", UriKind.Relative));
			_pngSim2_Active = new BitmapImage(new Uri("Resources/Pics/Sims/sim2_active.png", UriKind.Relative));

			// Type equality is exact, so a subclass of SIMCardControl would not match and the
			// field would stay null. The Sim index is 0 for the first slot and 1 for the second.
			if ((SIM1Holder.Children.Count > 0) && (SIM1Holder.Children[0].GetType() == typeof(Controls.SIMCardControl)))
			{
				this._sim1Ctrl = (Controls.SIMCardControl)SIM1Holder.Children[0];
				this._sim1Ctrl.Sim = 0;
			}

			if ((SIM2Holder.Children.Count > 0) && (SIM2Holder.Children[0].GetType() == typeof(Controls.SIMCardControl)))
			{
				this._sim2Ctrl = (Controls.SIMCardControl)SIM2Holder.Children[0];
				this._sim2Ctrl.Sim = 1;
			}

			// Load returning null (for example, when there is no testing file yet) falls back to a
			// default data object, so _data is always usable afterwards.
			if ((this._data = ReStoreData()) == null)
				this._data = new WindowCategoriesManufactureTest_Data();

			// The format string becomes "D8", which pads to eight digits; a serial of 42 shows as
			// "00000042".
			textSerial.Text = this._data.Serial.ToString("D" + 8);
			textBatCapacity.Text = this._data.BatCapacity.ToString();

			// Shows the path relative to the work folder, ".\Defaults\initialization.astbin",
			// rather than the full path.
			labelInitialSettingsPath.Content = string.Format(@".\{0}\{1}", NAME_DefaultsName, NAME_InitialSettingsName);
			this._labelInitialSettingsColor = labelInitialSettingsPath.Foreground;

			// Event wiring must come before the first UpdateUIControls. At construction
			// _interParameters is still null, so that first call draws the disconnected state.
			InitControls();
			UpdateUIControls(this._interParameters);
		}

		private WindowCategoriesManufactureTest_Data ReStoreData()
		{
			return WindowCategoriesManufactureTest_Data.Load(this.PATH_TestingData);
		}
		private void StoreData()
		{
			this._data.Save(this.PATH_TestingData);
		}

		/// <summary>
		/// Redraws controls and the main info label whenever the connection state changes. A null
		/// _interParameters is treated as disconnected, and exceptions are ignored so the event
		/// source is not disturbed.
		/// </summary>
		public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
		{
			try
			{
				UpdateUIControls(_interParameters);
				UpdateConnectionsStatus(_interParameters != null ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
			}
			catch (Exception) { }
		}
		/// <summary>
		/// "Connected" here means only the paired state. Other states, or a null _interParameters,
		/// give false.
		/// </summary>
		private bool GetConnected()
		{
			bool connected = false;
			if ((this._interParameters != null) && (this._interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
				connected = true;
			return connected;
		}

		public void OnWritingChangedHandler(object sender, EventArgs e)
		{
			try
			{
				UpdateUIControls(_interParameters);
			}
			catch (Exception) { }
		}
		/// <summary>
		/// Reacts only when the event arguments are an InterParameters whose Params4WriteCaller is
		/// this window, so completions of writes started by other windows are ignored.
		/// </summary>
		public void OnWritingCompletedNotifier(object sender, EventArgs e)
		{
			try
			{
				if (e.GetType() == typeof(InterParameters))
				{
					InterParameters interParameters = e as InterParameters;
					if (interParameters.Params4WriteCaller == this)
						OnWriteCompleted(interParameters);
				}
			}
			catch (Exception) { }
		}
		private void OnWriteCompleted(InterParameters interParameters)
		{
		}

		public void OnAppSettingsChangedHandler(object sender, EventArgs e)
		{
		}

		private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
		{
			MainWindow.UpdateConnectionsStatus(status, this._interParameters, Label_MainInfo);
		}

		/// <summary>
		/// Re-renders the connection label and all localized texts after a language switch.
		/// </summary>
		private void OnLanguageChanged(object sender, EventArgs e)
		{
			UpdateConnectionsStatus(_interParameters != null ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
			UpdateUIControls(_interParameters);
		}

		private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				// The assignment inside the condition records the new visibility. A refresh
				// happens only when the grid becomes visible, not when it is hidden.
				if (_mainCtrlIsVisible = ((UIElement)sender).IsVisible)
					UpdateUIControls(_interParameters);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		private void Window_Closed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Reads state from the _interParameters field. It computes two flags: isConnected needs
		/// only pairing, while isEnabled also needs no write in progress and the modem not assigned
		/// to a task. isEnabled gates the command buttons and isConnected gates the SIM switch and
		/// the test rows.
		/// </summary>
		private void UpdateUIControls(InterParameters interParameters)
		{
			bool isConnected = false;
			bool isEnabled = false;

			ModemDevice_Status status = null;
			ModemDevice_Settings settings = null;

			string emptyValue = "---";

			if ((this._interParameters != null) &&
				(this._interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired) &&
				(!this._interParameters.WritingActive) &&
				(!this._interParameters.MainManager.ModemDevice.Assigned4Task))
				isEnabled = true;

			isConnected = GetConnected();

			string str_exc = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");

			// Settings and status are fetched together, so when settings is non-null the status
			// used below is also taken from the device.
			if (this._interParameters != null)
			{
				settings = this._interParameters.MainManager.ModemDevice.Data.Settings;
				status = this._interParameters.MainManager.ModemDevice.Data.Status;
			}

			ctrTestClockSync.labelCol1.Content = string.Format("{0}:", StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Server"));
			if (settings != null)
			{
				// A null or empty SNTP URL shows "---" in gray. Otherwise the row shows
				// "url:port", in green when connected.
				if ((settings.SntpServer.Url != null) && (!settings.SntpServer.Url.Equals("")))
				{
					ctrTestClockSync.labelCol2.Content = string.Format("{0}:{1}", settings.SntpServer.Url, settings.SntpServer.Port.ToString());
					ctrTestClockSync.labelCol2.Foreground = isConnected ? Brushes.DarkGreen : Brushes.DarkGray;
				}
				else
				{
					ctrTestClockSync.labelCol2.Content = string.Format("{0}", emptyValue);
					ctrTestClockSync.labelCol2.Foreground = Brushes.DarkGray;
				}

				// The clock-sync row's result comes from the device's service-command status at
				// index 7, unlike the flowmeter row, which uses _readModemStatus.
				ModemDevice_Status.ServCmdStatus cmdStatus = status.CmdServStatus[CMD_SERV_STATUS_CLOCK_SYNC];
				UpdateUIControls_OneControl(this.ctrTestClockSync, cmdStatus, isConnected, str_exc);
			}

			ctrTestFlowmeter.labelCol1.Content = string.Format("{0}:", StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Params"));
			if (settings != null)
			{
				// Converts the stored RS-485 baud-rate code through the tBaudRate enum to its
				// displayed value.
				ctrTestFlowmeter.labelCol2.Content = string.Format("{0} {1}", "RS-485", ModemDevice_Settings.GetBaudRateValue((ModemDevice_Settings.tBaudRate)settings.Rs485.BaudRate));
				ctrTestFlowmeter.labelCol2.Foreground = isConnected ? Brushes.DarkGreen : Brushes.DarkGray;

				ModemDevice_Status.ServCmdStatus cmdStatus = this._readModemStatus;
				UpdateUIControls_OneControl(this.ctrTestFlowmeter, cmdStatus, isConnected, str_exc);
			}

			ctrTestPSensor.labelCol1.Content = string.Format("{0}:", StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Params"));
			if (settings != null)
			{
				ctrTestPSensor.labelCol2.Content = string.Format("{0}", "1Wire");
				ctrTestPSensor.labelCol2.Foreground = isConnected ? Brushes.DarkGreen : Brushes.DarkGray;

				ModemDevice_Status.ServCmdStatus cmdStatus = status.CmdServStatus[CMD_SERV_STATUS_PSENSOR];
				UpdateUIControls_OneControl(this.ctrTestPSensor, cmdStatus, isConnected, str_exc);
			}

			// The pressure-sensor panel is collapsed until an InterParameters object has been
			// assigned.
			if (this._interParameters != null)
				panelPSensor.Visibility = Visibility.Visible;
			else
				panelPSensor.Visibility = Visibility.Collapsed;

			buttonSwitchActiveSIM.IsEnabled = isConnected;

			buttonCmdSetConfigFile.IsEnabled = isEnabled;
			buttonCmdClearErrors.IsEnabled = isEnabled;
			buttonCmdSetBatCapacity.IsEnabled = isEnabled;
			buttonCmdSetSerial.IsEnabled = isEnabled;
			buttonCmdSetDefaultSettings.IsEnabled = isEnabled;
			buttonCmdClearRegister.IsEnabled = isEnabled;

			// Runs on every refresh, so the red "file not found" marking on the initial-settings
			// label follows the file appearing or disappearing on disk.
			FindInitialSettingsFile();
		}

		/// <summary>
		/// Serializes a service command into a buffer of ModemDevice_ServiceCmd.Size bytes at
		/// offset 0. It pairs the buffer with the ServiceCmd parameter descriptor and stores a
		/// one-entry write list on the modem device. Any failure is shown in a warning box.
		/// </summary>
		private void SendServiceCmd(ModemDevice_ServiceCmd cmd)
		{
			try
			{
				byte[] serviceCmdBuffer = new byte[ModemDevice_ServiceCmd.Size];
				if (serviceCmdBuffer != null)
				{
					ModemDevice_ParamsDescr.Param paramDescr_serviceCmd = null;
					paramDescr_serviceCmd = _interParameters.MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);

					cmd.ToBuffer(serviceCmdBuffer, 0, _interParameters.MainManager);

					// Create a temporary list
					_writeDataParams.Clear();
					// Sender identifies this window as the origin of the request.
					_writeDataParams.Sender = this;
					_writeDataParams.Context = null;
					_writeDataParams.Params4Write.Add(new ModemDevice.ModemDevice_WriteData(paramDescr_serviceCmd, serviceCmdBuffer));
					// Storing the list on the device is the last step, after the list is fully
					// filled.
					_interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		/// <summary>
		/// Builds a command with only the code set, clears ULong to 0, and sends it through
		/// SendServiceCmd. Nothing is sent when _interParameters is null.
		/// </summary>
		private void SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode command)
		{
			try
			{
				if (_interParameters != null)
				{
					ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();
					serviceCmd.Clear();

					serviceCmd.Cmd = (ushort)command;

					// For the BLE/RS-485 transit-enable code, the UShort argument is set to
					// tBleRs485Task.None; other codes keep the value left by Clear.
					if (command == ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd)
						serviceCmd.UShort = (ushort)tBleRs485Task.None;

					try
					{
						serviceCmd.ULong = 0;
					}
					catch (Exception exc)
					{
						MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
						return;
					}

					SendServiceCmd(serviceCmd);
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}

		/// <summary>
		/// Encodes the capacity in millionths; 19.5 becomes 19500000. The current local time goes
		/// into Chrono, with the year stored as years since 2000.
		/// </summary>
		private void SendBatterySetup(int batCnt, float batCapacity)
		{
			try
			{
				DateTime dateTimeNow = DateTime.Now;

				if (_interParameters != null)
				{
					ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();
					serviceCmd.Clear();

					serviceCmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd;

					serviceCmd.UShort = (ushort)batCnt;
					serviceCmd.ULong = (uint)(batCapacity * 1000000);

					serviceCmd.Chrono.Day = (byte)dateTimeNow.Day;
					serviceCmd.Chrono.Mon = (byte)dateTimeNow.Month;
					serviceCmd.Chrono.Year = (byte)(dateTimeNow.Year - 2000);
					serviceCmd.Chrono.Hour = (byte)dateTimeNow.Hour;
					serviceCmd.Chrono.Min = (byte)dateTimeNow.Minute;
					serviceCmd.Chrono.Sec = (byte)dateTimeNow.Second;

					SendServiceCmd(serviceCmd);
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}

		/// <summary>
		/// Passes only the start and stop states to OnReadFlowmeter, and only when a slave memory
		/// map is present. Every InterParameters event still triggers a redraw.
		/// </summary>
		public void OnReadFlowmeterNotifier(object sender, EventArgs e)
		{
			try
			{
				if (e.GetType() == typeof(InterParameters))
				{
					InterParameters interParameters = e as InterParameters;

					if (interParameters.SlaveMeoryMap != null)
					{
						if ((interParameters.OperationState == MainWindow.tState.start_state)
							|| (interParameters.OperationState == MainWindow.tState.stop_state))
						{
							OnReadFlowmeter(interParameters.OperationState, interParameters.OperationResult, interParameters.SlaveMeoryMap);
						}
					}

					UpdateUIControls(interParameters);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}
		/// <summary>
		/// Maps the read operation state to the flowmeter row's result. Idle gives wait, start and
		/// running give pending, and stop gives success or failure from the result flag. For
		/// example, stop with result true turns the row green and re-enables its check button.
		/// </summary>
		private void OnReadFlowmeter(MainWindow.tState operstate, bool result, ModemDevice_MemoryMap slaveMemoryMap)
		{

			try
			{
				switch (operstate)
				{
					case MainWindow.tState.idle_state:
						this._readModemStatus.Result = (byte)ModemDevice_Status.tGSMCmdResult.wait_tGSMCmdResult;
						break;

					case MainWindow.tState.start_state:
					case MainWindow.tState.running_state:
						this._readModemStatus.Result = (byte)ModemDevice_Status.tGSMCmdResult.pending_tGSMCmdResult;
						break;

					case MainWindow.tState.stop_state:
						this._readModemStatus.Result = result ? (byte)ModemDevice_Status.tGSMCmdResult.success_tGSMCmdResult : (byte)ModemDevice_Status.tGSMCmdResult.failure_tGSMCmdResult;
						break;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		/// <summary>
		/// Order matters: the common labels are filled first, then the SIM panels, and finally
		/// UpdateUIControls redraws the test rows and buttons from the same device data.
		/// </summary>
		public void OnUpdateASTParametersHandler(object sender, EventArgs e)
		{
			OnUpdateASTParametersHandler_Common();
			OnUpdateASTParametersHandler_Tests();

			UpdateUIControls(_interParameters);
		}
		/// <summary>
		/// Counts active SIMs across the whole Sim array but reads only slots 0 and 1 for
		/// visibility. With no active SIM, both holders and the exchange holder are shown. With
		/// only SIM2 active, SIM1 and the exchange holder collapse. With both active, all three are
		/// shown.
		/// </summary>
		private void OnUpdateASTParametersHandler_Tests()
		{
			try
			{
				int i;

				int activeSIM_Cnt = 0;

				ModemDevice_Data data = this._interParameters.MainManager.ModemDevice.Data;

				for (i = 0; i < data.Settings.Sim.Length; i++)
					if (data.Settings.Sim[i].Active > 0)
						activeSIM_Cnt++;

				SIM1Holder.Visibility = ((data.Settings.Sim[0].Active > 0) || (activeSIM_Cnt == 0)) ? Visibility.Visible : Visibility.Collapsed;
				SIMExchangeHolder.Visibility = ((activeSIM_Cnt == 0) || (activeSIM_Cnt == 2)) ? Visibility.Visible : Visibility.Collapsed;
				SIM2Holder.Visibility = ((data.Settings.Sim[1].Active > 0) || (activeSIM_Cnt == 0)) ? Visibility.Visible : Visibility.Collapsed;


				// Each SIM control is updated in its own try block, so a missing first control
				// does not stop the second from updating.
				try
				{
					this._sim1Ctrl.Settings = data.Settings;
					this._sim1Ctrl.Status = data.Status;
					this._sim1Ctrl.UpdateData();
				}
				catch (Exception) { }

				try
				{
					this._sim2Ctrl.Settings = data.Settings;
					this._sim2Ctrl.Status = data.Status;
					this._sim2Ctrl.UpdateData();
				}
				catch (Exception) { }
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}

		/// <summary>
		/// Fills the status labels from device data. Each value has its own try block, so a failure
		/// shows the placeholder on that label alone. If _interParameters is null, reading the data
		/// throws and the outer catch skips the whole update.
		/// </summary>
		public void OnUpdateASTParametersHandler_Common()
		{
			try
			{
				int k;

				string str = "";
				string emptyValue = "";

				ModemDevice_Data data = this._interParameters.MainManager.ModemDevice.Data;

				bool isConnected = GetConnected();

				emptyValue = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");

				// Dev Model
				try { str = isConnected ? this._interParameters.MainManager.ModemDevice.GetStrDeviceType() : emptyValue; }
				catch (Exception) { str = emptyValue; }
				label_Common_DevModelValue.Content = str;

				// Temperature
				try { str = isConnected ? string.Format("{0}{1}", FloatFormatter.Set(data.Status.Temperature, "F1"), " ⁰C") : emptyValue; }
				catch (Exception) { str = emptyValue; }
				label_Common_TemperatureValue.Content = str;

				// Battery Resource Left
				try { str = isConnected ? string.Format("{0}{1}", FloatFormatter.SetD(data.Status.ResourceLeft / 1000000.0, "F1"), " %") : emptyValue; }
				catch (Exception) { str = emptyValue; }
				label_Common_BatResLeftValue.Content = str;

				// Date Time
				try { str = isConnected ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", data.Status.RtcArray[0].ToString("D2"), data.Status.RtcArray[1].ToString("D2"), (data.Status.RtcArray[2] + 2000).ToString("D2"), data.Status.RtcArray[3].ToString("D2"), data.Status.RtcArray[4].ToString("D2"), data.Status.RtcArray[5].ToString("D2")) : emptyValue; }
				catch (Exception) { str = emptyValue; }
				label_Common_DateTimeValue.Content = str;

				// Consumption Cur
				try { str = isConnected ? FloatFormatter.Set(data.Status.ConsumptionCur, "F3") : emptyValue; }
				catch (Exception) { str = emptyValue; }
				static_devInfo_Common_ConsumptionMomValue.Content = str;

				// Battery Voltage
				try
				{
					// When connected, the voltage turns red outside the 3.4 to 3.8 range. When
					// disconnected or after an error, the label is black.
					str = isConnected ? string.Format("{0} ({1})", FloatFormatter.Set(data.Status.Voltage, "F3"), StringProvider.GetString("volt")) : emptyValue;

					if (isConnected)
					{
						if ((data.Status.Voltage < LOW_VOLTAGE_THRESHOLD) || (data.Status.Voltage > HIGH_VOLTAGE_THRESHOLD))
							label_Battery_VoltageValue.Foreground = Brushes.Red;
						else
							label_Battery_VoltageValue.Foreground = Brushes.Black;
					}
					else
					{
						label_Battery_VoltageValue.Foreground = Brushes.Black;
					}
				}
				catch (Exception) { str = emptyValue; label_Battery_VoltageValue.Foreground = Brushes.Black; }
				label_Battery_VoltageValue.Content = str;

				///////////////////////////////////////////////////////////////////
				//
				// STATUSES
				//
				///////////////////////////////////////////////////////////////////

				if (isConnected)
				{
					try
					{
						if (data.Status.HardwareErrors != 0)
						{
							str = "";

							// Walks every bit of HardwareErrors, with the count taken from its
							// marshalled size; a 4-byte value gives bits 0 to 31. Known bits use
							// their name, and bits beyond the StrHardwareErrors table show as "#"
							// plus the one-based bit number, so bit 20 gives "#21". Names are
							// joined with commas.
							for (int nn = 0; nn < Marshal.SizeOf(data.Status.HardwareErrors) * 8; nn++)
							{
								if (Bits.GET_BIT(data.Status.HardwareErrors, nn))
								{
									if (!str.Equals("")) 
										str += ", ";

									if (nn < ModemDevice_Status.StrHardwareErrors.Length)
										str += ModemDevice_Status.StrHardwareErrors[nn];
									else
										str += string.Format("#{0}", nn + 1);
								}
							}
							label_Common_StatusValue.Content = str;
							label_Common_StatusValue.Foreground = Brushes.Red;
						}
						else
						{
							label_Common_StatusValue.Content = StringProvider.GetString("WindowCategoriesManufactureTest_Status_NoError");
							label_Common_StatusValue.Foreground = Brushes.DarkGreen;
						}
					}
					catch (Exception) { label_Common_StatusValue.Content = emptyValue; label_Common_StatusValue.Foreground = Brushes.Red; }
				}
				else
				{
					label_Common_StatusValue.Content = emptyValue;
					label_Common_StatusValue.Foreground = Brushes.Black;
				}



				///////////////////////////////////////////////////////////////////
				//
				// Discrete Inputs and Outputs
				//
				///////////////////////////////////////////////////////////////////

				for (k = 0; k < 2; k++)
				{
					Label labelCur = ((k == 0) ? this.label_DInputs_Input1Value : this.label_DInputs_Input2Value);
					byte state = ((k == 0) ? data.Status.DI1Status : data.Status.DI2Status);

					try
					{
						if (isConnected)
						{
							switch ((ModemDevice_Status.tDIState)state)
							{
								case ModemDevice_Status.tDIState.unused_DIState:
									labelCur.Content = StringProvider.GetString("WindowCategoriesCommon2_Unused");
									labelCur.Foreground = Brushes.Black;
									break;

								case ModemDevice_Status.tDIState.active_DIState:
									labelCur.Content = StringProvider.GetString("WindowCategoriesCommon2_Active");
									labelCur.Foreground = Brushes.Red;
									break;

								case ModemDevice_Status.tDIState.passive_DIState:
									labelCur.Content = StringProvider.GetString("WindowCategoriesCommon2_NotActive");
									labelCur.Foreground = Brushes.Black;
									break;

								default:
									labelCur.Content = ((ModemDevice_Status.tDIState)state).ToString();
									labelCur.Foreground = Brushes.Red;
									break;
							}
						}
						else
						{
							labelCur.Content = emptyValue;
							labelCur.Foreground = Brushes.Black;
						}
					}
					catch (Exception) { labelCur.Content = emptyValue; labelCur.Foreground = Brushes.Red; }
				}

				// Tamper
				try
				{
					// The tamper line reuses the discrete-input states, but shows them as yes
					// (red) and no (black) instead of active and not active.
					if (isConnected)
					{
						switch ((ModemDevice_Status.tDIState)data.Status.TamperStatus)
						{
							case ModemDevice_Status.tDIState.active_DIState:
								this.label_DInputs_TamperValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Yes");
								this.label_DInputs_TamperValue.Foreground = Brushes.Red;
								break;

							case ModemDevice_Status.tDIState.passive_DIState:
								this.label_DInputs_TamperValue.Content = StringProvider.GetString("WindowCategoriesCommon2_No");
								this.label_DInputs_TamperValue.Foreground = Brushes.Black;
								break;

							default:
								this.label_DInputs_TamperValue.Content = ((ModemDevice_Status.tDIState)data.Status.TamperStatus).ToString();
								this.label_DInputs_TamperValue.Foreground = Brushes.Red;
								break;
						}
					}
					else
					{
						this.label_DInputs_TamperValue.Content = emptyValue;
						this.label_DInputs_TamperValue.Foreground = Brushes.Black;
					}
				}
				catch (Exception) { this.label_DInputs_TamperValue.Content = emptyValue; this.label_DInputs_TamperValue.Foreground = Brushes.Red; }

				// Magnetic Sensor
				try
				{
					if (isConnected)
					{
						switch ((ModemDevice_Status.tDIState)data.Status.MGKeyStatus)
						{
							case ModemDevice_Status.tDIState.active_DIState:
								this.label_DInputs_MGKeyValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Active");
								this.label_DInputs_MGKeyValue.Foreground = Brushes.Red;
								break;

							case ModemDevice_Status.tDIState.passive_DIState:
								this.label_DInputs_MGKeyValue.Content = StringProvider.GetString("WindowCategoriesCommon2_NotActive");
								this.label_DInputs_MGKeyValue.Foreground = Brushes.Black;
								break;

							default:
								this.label_DInputs_MGKeyValue.Content = ((ModemDevice_Status.tDIState)data.Status.MGKeyStatus).ToString();
								this.label_DInputs_MGKeyValue.Foreground = Brushes.Red;
								break;
						}
					}
					else
					{
						this.label_DInputs_MGKeyValue.Content = emptyValue;
						this.label_DInputs_MGKeyValue.Foreground = Brushes.Black;
					}
				}
				catch (Exception) { this.label_DInputs_MGKeyValue.Content = emptyValue; this.label_DInputs_MGKeyValue.Foreground = Brushes.Red; }
			}
			catch (Exception) { }
		}

		private void GridContent_Loaded(object sender, RoutedEventArgs e)
		{
			// Only clears the first-load flag; nothing else runs on load.
			if (this.mFirstLoad)
			{
				this.mFirstLoad = false;
			}
		}

		// Update graphical representation of the Signal Strength Level Icon.
		internal static void SetSignalStrengthIcon(Image image, Label label, ModemDevice_Data data, bool connected)
		{
			string str_exc = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");

			try
			{
				if (data.Status.GsmOn == (byte)ModemDevice_Status.tActive.not_completed_tActive)
				{ 
					image.Source = _pngGsmSignalStrengthOff;
					label.Content = connected ? StringProvider.GetString("WindowCategoriesCommon2_SignalStrength_Off") : str_exc;
					label.Foreground = Brushes.DarkBlue;
				}
				else
				{
					byte signalStrength = (data.Status.ActiveSim == 0) ? data.Status.SignalStrengthSIM1 : data.Status.SignalStrengthSIM2;

					switch (signalStrength)
					{
						// The default case shares the lowest band and resets signalStrength to
						// that value, so an unknown byte shows the weakest icon and the lowest
						// StrGSMSignal entry.
						case (byte)ModemDevice_Status.tGsmStrength.less_105dBm_gsmSignalStrength:
						default:
							signalStrength = (byte)ModemDevice_Status.tGsmStrength.less_105dBm_gsmSignalStrength;
							image.Source = _pngGsmSignalStrength0;
							label.Content = connected ? ModemDevice_Status.StrGSMSignal[signalStrength] : str_exc;
							label.Foreground = connected ? Brushes.Red : Brushes.DarkBlue;
							break;

						case (byte)ModemDevice_Status.tGsmStrength.less_93dBm_gsmSignalStrength:
							image.Source = _pngGsmSignalStrength1;
							label.Content = connected ? ModemDevice_Status.StrGSMSignal[signalStrength] : str_exc;
							label.Foreground = connected ? Brushes.Pink : Brushes.DarkBlue;
							break;

						case (byte)ModemDevice_Status.tGsmStrength.less_81dBm_gsmSignalStrength:
							image.Source = _pngGsmSignalStrength2;
							label.Content = connected ? ModemDevice_Status.StrGSMSignal[signalStrength] : str_exc;
							label.Foreground = connected ? Brushes.Goldenrod : Brushes.DarkBlue;
							break;

						case (byte)ModemDevice_Status.tGsmStrength.less_69dBm_gsmSignalStrength:
							image.Source = _pngGsmSignalStrength3;
							label.Content = connected ? ModemDevice_Status.StrGSMSignal[signalStrength] : str_exc;
							label.Foreground = connected ? Brushes.Goldenrod : Brushes.DarkBlue;
							break;

						case (byte)ModemDevice_Status.tGsmStrength.less_57dBm_gsmSignalStrength:
							image.Source = _pngGsmSignalStrength4;
							label.Content = connected ? ModemDevice_Status.StrGSMSignal[signalStrength] : str_exc;
							label.Foreground = connected ? Brushes.DarkGreen : Brushes.DarkBlue;
							break;

						case (byte)ModemDevice_Status.tGsmStrength.more_57dBm_gsmSignalStrength:
							image.Source = _pngGsmSignalStrength5;
							label.Content = connected ? ModemDevice_Status.StrGSMSignal[signalStrength] : str_exc;
							label.Foreground = connected ? Brushes.DarkGreen : Brushes.DarkBlue;
							break;
					}
				}
			}
			catch (Exception) { image.Source = _pngGsmSignalStrengthOff; label.Content = str_exc; label.Foreground = Brushes.Red; }
		}

		private void buttonSwitchActiveSIM_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if ((_interParameters != null) && GetConnected())
				{
					if (_interParameters != null)
					{
						ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();
						serviceCmd.Clear();

						serviceCmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_sim_service_cmd;

						SendServiceCmd(serviceCmd);
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}

		/// <summary>
		/// Fills one test row. labelCol5 shows the command status and labelCol4 the result,
		/// coloured by result: black for wait, blue for pending, green for success, red for failure
		/// or unknown. Pending disables the check button. The extra button needs the same three
		/// conditions as isEnabled in UpdateUIControls.
		/// </summary>
		private void UpdateUIControls_OneControl(Controls.OneItemTestControl ctrl, ModemDevice_Status.ServCmdStatus cmdStatus, bool connected, string exception_str)
		{
			bool enabled = false;

			string cmdStatus_str = "";
			string cmdResult_str = "";

			cmdStatus_str = connected ?	ModemDevice_Status.GetStrGSMCmdStatus((ModemDevice_Status.tGSMCmdStatus)cmdStatus.Status) : exception_str;
			cmdResult_str = connected ? ModemDevice_Status.GetStrGSMCmdResult((ModemDevice_Status.tGSMCmdResult)cmdStatus.Result) : exception_str;

			ctrl.labelCol5.Content = cmdStatus_str;
			ctrl.labelCol5.Foreground = Brushes.DarkGray;

			ctrl.labelCol4.Content = cmdResult_str;

			switch ((ModemDevice_Status.tGSMCmdResult)cmdStatus.Result)
			{
				case ModemDevice_Status.tGSMCmdResult.wait_tGSMCmdResult:
					ctrl.labelCol4.Foreground = Brushes.Black;
					ctrl.buttonCheck.IsEnabled = connected;
					break;
				
				case ModemDevice_Status.tGSMCmdResult.pending_tGSMCmdResult:
					ctrl.labelCol4.Foreground = Brushes.DarkBlue;
					ctrl.buttonCheck.IsEnabled = false;
					break;
				
				case ModemDevice_Status.tGSMCmdResult.success_tGSMCmdResult:
					ctrl.labelCol4.Foreground = Brushes.DarkGreen;
					ctrl.buttonCheck.IsEnabled = connected;
					break;

				case ModemDevice_Status.tGSMCmdResult.failure_tGSMCmdResult:
					ctrl.labelCol4.Foreground = Brushes.Red;
					ctrl.buttonCheck.IsEnabled = connected;
					break;

				default:
					ctrl.labelCol4.Foreground = Brushes.Red;
					ctrl.buttonCheck.IsEnabled = connected;
					break;
			}

			if (connected)
			{
				// Reaching here with connected true means GetConnected has already confirmed
				// _interParameters is non-null.
				if (!this._interParameters.WritingActive)
				{ 
					if (!this._interParameters.MainManager.ModemDevice.Assigned4Task)
					{
						enabled = true;
					}
				}
			}
			ctrl.buttonExtra.IsEnabled = enabled;
		}

		/// <summary>
		/// Sends the sync-clock command with the default timeout in ULong, only when paired and the
		/// battery voltage is within the 3.4 to 3.8 range. Out-of-range voltage shows an
		/// information message and sends nothing.
		/// </summary>
		private void clockSync()
		{
			try
			{
				if ((this._interParameters != null) && (this._interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
				{
					ModemDevice_Data data = this._interParameters.MainManager.ModemDevice.Data;

					// If voltage is out of range - exit with a message
					if ((data.Status.Voltage < LOW_VOLTAGE_THRESHOLD) || (data.Status.Voltage > HIGH_VOLTAGE_THRESHOLD))
					{
						MessageBox.Show(StringProvider.GetString("WindowCategoriesManufactureTest_VoltageOutOfRange"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
						return;
					}

					if (_interParameters != null)
					{
						ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();
						serviceCmd.Clear();

						serviceCmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.sync_clock_service_cmd;
						serviceCmd.ULong = (uint)ModemDevice_ServiceCmd.tSyncTimeout.def_timeout_period;

						SendServiceCmd(serviceCmd);
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}

		/// <summary>
		/// Refuses to run while GSM is on (GsmOn greater than 0). Otherwise it sets the device's
		/// ReadFlowmeter flag and marks the row pending, which disables its check button until
		/// OnReadFlowmeter reports a stop state.
		/// </summary>
		private void readFlowmeter()
		{
			try
			{
				if ((this._interParameters != null) && (this._interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
				{
					if (this._interParameters.MainManager.ModemDevice.Data.Status.GsmOn > 0)
					{
						MessageBox.Show(StringProvider.GetString("ModbusASTException_gsm_task_active_error_modbus"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
						return;
					}

					this._interParameters.MainManager.ModemDevice.ReadFlowmeter = true;
					this._readModemStatus.Result = (byte)ModemDevice_Status.tGSMCmdResult.pending_tGSMCmdResult;

					UpdateUIControls(this._interParameters);
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}

		private void testPSensor()
		{
			try
			{
				if ((this._interParameters != null) && (this._interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
				{
					if (this._interParameters != null)
					{
						// Bit 0 of Dp1Conf marks the one-wire input as enabled. With that bit set,
						// a zero ToutPMeas blocks the test; for example, Dp1Conf 0x03 with
						// ToutPMeas 0 shows a message, while 0x02 sends the command.
						const byte flag_oneWireEnabled = (1 << 0);
						if (((this._interParameters.MainManager.ModemDevice.Data.Settings.Inputs.Dp1Conf & flag_oneWireEnabled) != 0) &&
							(this._interParameters.MainManager.ModemDevice.Data.Settings.Inputs.ToutPMeas == 0))
						{
							MessageBox.Show(StringProvider.GetString("psensor_timeoutMustNotBeZero"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
							return;
						}

						ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();
						serviceCmd.Clear();

						serviceCmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.update_pressure_service_cmd;

						SendServiceCmd(serviceCmd);
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
		}

		private void buttonCheck_ClockSyncClick(object sender, RoutedEventArgs e)
		{
			this.clockSync();
		}
		private void buttonCheck_FlowmeterClick(object sender, RoutedEventArgs e)
		{
			this.readFlowmeter();
		}
		private void buttonCheck_PSensorClick(object sender, RoutedEventArgs e)
		{
			this.testPSensor();
		}

		private void InitControls()
		{
			// Each row's shared check button gets its own handler, so the same control type drives
			// three different tests.
			ctrTestClockSync.buttonCheck.Click += buttonCheck_ClockSyncClick;
			ctrTestFlowmeter.buttonCheck.Click += buttonCheck_FlowmeterClick;
			ctrTestPSensor.buttonCheck.Click += buttonCheck_PSensorClick;
		}

		/// <summary>
		/// Loads the binary settings file into Settings4Write, then serializes both the new and the
		/// current settings into equal-sized buffers. It finds the first differing byte and queues
		/// the new buffer as a Settings write. It returns true only when the write was queued; a
		/// failed file open or a null _interParameters returns false.
		/// </summary>
		private bool StartWriteSettingsFromFile(string path)
		{
			int i;
			byte[] buffer;
			byte[] compareBuffer;

			ModemDevice_Version version = null;
			ModemDevice_Settings settings_cur = null;
			ModemDevice_Settings settings = null;

			try
			{
				if (_interParameters != null)
				{
					version = this._interParameters.MainManager.ModemDevice.Data.Version;
					settings_cur = this._interParameters.MainManager.ModemDevice.Data.Settings;
					settings = this._interParameters.MainManager.ModemDevice.Data.Settings4Write;

					if (ModemDevice_SettingsSaver.OpenFromBinFile(path, version, settings, this._interParameters.MainManager))
					{
						if ((buffer = new byte[ModemDevice_Settings.Size]) != null)
						if ((compareBuffer = new byte[ModemDevice_Settings.Size]) != null)
						{
							ModemDevice_ParamsDescr.Param paramDescr_settings = null;
							paramDescr_settings = _interParameters.MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.Settings);

							settings.ToBuffer(buffer, 0, this._interParameters.MainManager);
							settings_cur.ToBuffer(compareBuffer, 0, this._interParameters.MainManager);

							// Stops at the first byte that differs. When the buffers are
							// identical, i ends equal to the buffer length.
							for (i = 0; i < buffer.Length; i++)
								if (buffer[i] != compareBuffer[i]) break;

							int modified_pos = i;

							// Create a temporary list
							_writeDataParams.Clear();
							_writeDataParams.Sender = this;
							_writeDataParams.Context = null;
							_writeDataParams.Params4Write.Add(new ModemDevice.ModemDevice_WriteData(paramDescr_settings, buffer));

							_interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
							return true;
						}
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}

			return false;
		}

		private void buttonCmdSetConfigFile_Click(object sender, RoutedEventArgs e)
		{
			string path = PATH_InitialSettings;

			// The file is checked again at click time, because it may have been removed since the
			// last refresh.
			if (FindInitialSettingsFile())
			{
				StartWriteSettingsFromFile(path);
			}
			else
				MessageBox.Show(string.Format("{0}: {1}", StringProvider.GetString("FileNotFound"), path), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Warning);
		}

		private void buttonCmdClearErrors_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (GetConnected() && (_interParameters != null))
				{
					SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.acknowledge_hardware_errors_service_cmd);
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Requires pairing and an access level of at least 4. It writes a battery command with
		/// UShort 2 and the capacity in millionths, so "19" becomes 19000000. The parsed capacity
		/// is saved to the testing file before the command is sent. A parse error shows a message
		/// and sends nothing.
		/// </summary>
		private bool StartWriteBatteries()
		{
			try
			{
				if (GetConnected() && (_interParameters != null))
				{
					if (_interParameters.MainManager.ModemDevice.Data.Status.AccessLevel < 4)
					{
						MessageBox.Show(StringProvider.GetString("AccessLevelNeeded_Button"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
						return false;
					}


					ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();
					serviceCmd.Clear();
					
					serviceCmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd;
					serviceCmd.UShort = 2;

					try
					{
						this._data.BatCapacity = uint.Parse(textBatCapacity.Text);
						serviceCmd.ULong = this._data.BatCapacity * 1000000;
					}
					catch (Exception exc)
					{
						MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}

					this.StoreData();

					try
					{
						DateTime dateTimeNow = DateTime.Now;
						serviceCmd.Chrono.Day = (byte)dateTimeNow.Day;
						serviceCmd.Chrono.Mon = (byte)dateTimeNow.Month;
						serviceCmd.Chrono.Year = (byte)(dateTimeNow.Year - 2000);
						serviceCmd.Chrono.Hour = (byte)dateTimeNow.Hour;
						serviceCmd.Chrono.Min = (byte)dateTimeNow.Minute;
						serviceCmd.Chrono.Sec = (byte)dateTimeNow.Second;
					}
					catch (Exception exc)
					{
						MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}

					SendServiceCmd(serviceCmd);
					return true;
				}
			}
			catch (Exception) { }

			return false;
		}

		private void buttonCmdSetBatCapacity_Click(object sender, RoutedEventArgs e)
		{
			StartWriteBatteries();
		}

		/// <summary>
		/// Fills the manufacturing record from the serial text box, a fixed device-type code, the
		/// current time and the localized default names, with modification 1. It also saves the
		/// serial to the testing file. It returns false and shows a message if the text does not
		/// parse as an unsigned integer.
		/// </summary>
		private bool CollectSerialData(ModemDevice_ManufData data)
		{
			DateTime dateTimeNow = DateTime.Now;
			
			string manufacturer = StringProvider.GetString("DefaultManuf");
			string device = StringProvider.GetString("DefaultDevName");
			string model = StringProvider.GetString("DevModification_11SV");
			string description = "";
			byte modification = 1;

			try
			{
				if (this._interParameters != null)
				{
					data.Serial = uint.Parse(textSerial.Text);
					data.DeviceType = 0x170C;

					data.Manuf.Chrono.Day = (byte)dateTimeNow.Day;
					data.Manuf.Chrono.Mon = (byte)dateTimeNow.Month;
					// The year is stored as years since 2000 so that it fits in one byte.
					data.Manuf.Chrono.Year = (byte)(dateTimeNow.Year - 2000);
					data.Manuf.Chrono.Hour = (byte)dateTimeNow.Hour;
					data.Manuf.Chrono.Min = (byte)dateTimeNow.Minute;
					data.Manuf.Chrono.Sec = (byte)dateTimeNow.Second;

					data.Manuf.StrManuf = manufacturer;
					data.Manuf.StrDevice = device;
					data.Manuf.StrModel = model;
					data.Manuf.StrDescr = description;
					data.Manuf.Modification = modification;

					this._data.Serial = data.Serial;
					StoreData();

					return true;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}

			return false;
		}
		/// <summary>
		/// Prepares ManufData4Write through CollectSerialData and asks for confirmation when the
		/// serial is 0. It then serializes the record and queues it as a Manufacture write. It
		/// returns true only when queued; a "No" answer returns false without writing.
		/// </summary>
		private bool StartWriteSerial()
		{
			try
			{
				byte[] buffer;
				ModemDevice_ManufData manufData = this._interParameters.MainManager.ModemDevice.Data.ManufData4Write;

				if (this._interParameters != null)
					if (CollectSerialData(manufData))
					{
						if (manufData.Serial == 0)
						{
							if (MessageBox.Show(StringProvider.GetString("writeSerial00000Confirmation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
								return false;
						}

						if ((buffer = new byte[ModemDevice_ManufData.Size]) != null)
						{
							ModemDevice_ParamsDescr.Param paramDescr_manufData = null;
							paramDescr_manufData = _interParameters.MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.Manufacture);

							manufData.ToBuffer(buffer, 0, this._interParameters.MainManager);

							// Create a temporary list
							_writeDataParams.Clear();
							_writeDataParams.Sender = this;
							_writeDataParams.Context = null;
							_writeDataParams.Params4Write.Add(new ModemDevice.ModemDevice_WriteData(paramDescr_manufData, buffer));

							_interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
							return true;
						}
					}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}

			return false;
		}

		private void buttonCmdSetSerial_Click(object sender, RoutedEventArgs e)
		{
			this.StartWriteSerial();
		}

		private void buttonCmdSetDefaultSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (GetConnected() && (_interParameters != null))
				{
					SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.default_settings_service_cmd);
				}
			}
			catch (Exception) { }
		}

		private void buttonCmdClearRegister_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (GetConnected() && (_interParameters != null))
				{
					SendServiceCommand(ModemDevice_ServiceCmd.tServiceCmdCode.erase_async_arch_service_cmd);
				}
			}
			catch (Exception) { }
		}

		private void buttonSerialUp_Click(object sender, RoutedEventArgs e)
		{
			ChangeNumber(true);
		}
		private void buttonSerialDown_Click(object sender, RoutedEventArgs e)
		{
			ChangeNumber(false);
		}
		/// <summary>
		/// Steps the serial up or down by one and stops at 0 and uint.MaxValue rather than
		/// wrapping. The result is re-padded to eight digits. Text that does not parse leaves the
		/// box unchanged.
		/// </summary>
		private void ChangeNumber(bool dir)
		{
			try
			{
				uint val = uint.Parse(textSerial.Text);

				if (dir)
				{
					if (val < uint.MaxValue) 
						val++;
				}
				else
				{ 
					if (val > uint.MinValue)
						val--;
				}

				textSerial.Text = val.ToString("D" + 8);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// The Up and Down arrow keys in the serial box act like the up and down buttons.
		/// </summary>
		private void textSerial_KeyUp(object sender, KeyEventArgs e)
		{
			if (sender == textSerial)
			{
				if (e.Key == Key.Up)
				{
					ChangeNumber(true);
				}
				else
				{ 
					if (e.Key == Key.Down)
					{
						ChangeNumber(false);
					}
				}
			}
		}

		private void buttonPrintLabel_Click(object sender, RoutedEventArgs e)
		{
			WindowLabelData wnd = new WindowLabelData();
			// The label dialog is owned by the main window held in _interParameters and opens
			// modally.
			wnd.Owner = this._interParameters.MainWnd;
			wnd.ShowDialog();
		}

		private void buttonConnect485_Click(object sender, RoutedEventArgs e)
		{
			if (this._callConnectDisconnect != null)
				this._callConnectDisconnect(true, CommunicationParams.tType.directcom);
		}

		private void buttonDisconnect_Click(object sender, RoutedEventArgs e)
		{
			// A disconnect passes false together with tType.size as the connection type.
			if (this._callConnectDisconnect != null)
				this._callConnectDisconnect(false, Communications.CommunicationParams.tType.size);
		}

		private void buttonConnectBLE_Click(object sender, RoutedEventArgs e)
		{
			if (this._callConnectDisconnect != null)
				this._callConnectDisconnect(true, CommunicationParams.tType.ble);
		}

		/// <summary>
		/// Mirrors the connection command state: while ConnectionCmd is true, both connect buttons
		/// are disabled and disconnect is enabled, and the reverse when it is false.
		/// </summary>
		public void OnConnectDisconnectCmdNotifier(object sender, EventArgs e)
		{
			try
			{
				if (e.GetType() == typeof(InterParameters))
				{
					InterParameters interParameters = e as InterParameters;
					bool connectionCmd = interParameters.ConnectionCmd;

					this.buttonConnect485.IsEnabled = !connectionCmd;
					this.buttonConnectBLE.IsEnabled = !connectionCmd;
					this.buttonDisconnect.IsEnabled = connectionCmd;
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Returns whether the initial-settings file exists. When it does not, the label turns red
		/// and gets a "file not found" tooltip. When it does, the original colour is restored and
		/// the tooltip cleared.
		/// </summary>
		private bool FindInitialSettingsFile()
		{
			bool result = false;

			Brush brush_curr = labelInitialSettingsPath.Foreground;
			Brush brush_new;
			object obj_curr = labelInitialSettingsPath.ToolTip;
			object obj_new = null;

			if (File.Exists(this.PATH_InitialSettings))
			{
				brush_new = _labelInitialSettingsColor;
				obj_new = null;
				result = true;
			}
			else
			{
				brush_new = Brushes.Red;
				obj_new = StringProvider.GetString("FileNotFound");
				result = false;
			}

			try
			{
				// These are reference comparisons, so a property is written only when the new
				// object differs from the one already set.
				if (brush_curr != brush_new)
					labelInitialSettingsPath.Foreground = brush_new;

				if (obj_curr != obj_new)
					labelInitialSettingsPath.ToolTip = obj_new;
			}
			catch (Exception) { }

			return result;
		}
	}
}
