/*
 * Shows the manufacture data read from the connected device and lets the user edit it, save it to
 * a local file and send it back to the device. The constructor loads the saved copy from
 * manufdata.txt under Settings\Exe in the startup folder, creating and saving defaults when none
 * loads, and fills the editable boxes from it. Outside code calls the public handlers on
 * connection, parameter and writing events. These refresh the read-only labels from the device
 * memory map and enable the write button only while the device is paired and idle. A write copies
 * the boxes into ManufData4Write, serialises it and hands a request to the modem device, and the
 * completion notifier reports any parameters left unwritten.
 */
using CommonNamespace;
using BelmeRex.Source;
using BelmeRex.Modem;
using static BelmeRex.Modem.ModemDevice;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace BelmeRex
{
	/// <summary>
	/// Логика взаимодействия для WindowCategoriesManufacture.xaml
	/// </summary>
	public partial class WindowCategoriesManufacture : Window
	{
		/// <summary>
		/// Shared connection and device state; every handler checks it for null, so until it is set
		/// the labels stay unfilled and the write button stays disabled.
		/// </summary>
		internal InterParameters InterParameters
		{
			get
			{
				return this._interParameters;
			}
			set
			{
				this._interParameters = value;
			}
		}

		/// <summary>
		/// The order matters: InitUIControls must fill the combo box before UpdateWritableValues
		/// tries to select a modification in it. RemoveLogicalChild detaches the window content
		/// from the window's logical tree, which WPF requires before that element, exposed through
		/// CategoriesContent, can take another logical parent.
		/// </summary>
		public WindowCategoriesManufacture(MainWindow mainWnd)
		{
			this._workFolder = App.StartupPath;
			this._mainWnd = mainWnd;
			this.InitializeComponent();
			this.RemoveLogicalChild(this.Content);
			App.LanguageChanged += this.OnLanguageChanged;
			this.InitUIControls();
			// _interParameters cannot have been assigned yet, so this leaves the write button
			// disabled.
			this.UpdateUIControls(this._interParameters);
			ModemDevice_ManufData manufData = this.ReStoreManufData();
			// A null result from Load means no usable local copy exists; defaults are written out
			// at once so later loads find a file.
			if (manufData == null)
			{
				manufData = new ModemDevice_ManufData();
				manufData.SetDefaults();
				this.StoreStoreManufData(manufData);
			}
			this.UpdateWritableValues(manufData);
		}

		/// <summary>
		/// Adds one item for each modification code, 0 and 1; the text of each item comes from
		/// GetStrValue.
		/// </summary>
		private void InitUIControls()
		{
			this.comboBoxModification.Items.Clear();
			for (byte b = 0; b < 2; b++)
			{
				this.comboBoxModification.Items.Add(new WindowCategoriesManufacture.WindowCategoriesManufacture_ComboModif(b));
			}
		}

		/// <summary>
		/// With a startup folder X, the chain of these properties gives X\Settings, X\Settings\Exe
		/// and X\Settings\Exe\manufdata.txt.
		/// </summary>
		public string FOLDER_Settings
		{
			get
			{
				return this._workFolder + "\\Settings";
			}
		}

		public string FOLDER_Settings_Exe
		{
			get
			{
				return this.FOLDER_Settings + "\\Exe";
			}
		}

		public string PATH_ManufData
		{
			get
			{
				return this.FOLDER_Settings_Exe + "\\manufdata.txt";
			}
		}

		public Grid CategoriesContent
		{
			get
			{
				return this.GridContent;
			}
		}

		/// <summary>
		/// Labels are reloaded from the device only while paired; the button and the status text
		/// are always re-evaluated, and a null state is shown as disconnected. Exceptions are
		/// swallowed so a failed refresh does not reach the event raiser.
		/// </summary>
		public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
		{
			try
			{
				if (this._interParameters != null && this._interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
				{
					this.UpdateValues();
				}
				this.UpdateUIControls(this._interParameters);
				this.UpdateConnectionsStatus((this._interParameters != null) ? this._interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
			}
			catch (Exception)
			{
			}
		}

		public void OnUpdateASTParametersHandler(object sender, EventArgs e)
		{
			try
			{
				this.UpdateValues();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writing start and stop change WritingActive, which is one of the conditions for enabling
		/// the write button.
		/// </summary>
		public void OnWritingChangedHandler(object sender, EventArgs e)
		{
			try
			{
				this.UpdateUIControls(this._interParameters);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Only args whose exact runtime type is InterParameters are handled, not subclasses, and
		/// only when the write was requested by this window through the Sender set in
		/// buttonWriteSettings_Click, so completions of other callers are ignored.
		/// </summary>
		public void OnWritingCompletedNotifier(object sender, EventArgs e)
		{
			try
			{
				if (e.GetType() == typeof(InterParameters))
				{
					InterParameters interParameters = e as InterParameters;
					if (interParameters.Params4WriteCaller == this)
					{
						this.OnWriteCompleted(interParameters);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// With one parameter left unwritten the message reads as the failure text, then ". 1 ",
		/// then the left-to-write text.
		/// </summary>
		private void OnWriteCompleted(InterParameters interParameters)
		{
			if (interParameters != null && interParameters.WriteParamsLeft.Count != 0)
			{
				MessageBox.Show(string.Format("{0}. {1} {2}", StringProvider.GetString("Status_Failure"), interParameters.WriteParamsLeft.Count, StringProvider.GetString("Status_WriteExecuteLeft")), StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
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
		/// Delegates to the static MainWindow helper, which writes the status text into
		/// Label_MainInfo.
		/// </summary>
		private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
		{
			MainWindow.UpdateConnectionsStatus(status, this._interParameters, this.Label_MainInfo);
		}

		/// <summary>
		/// Only the status text is re-rendered in the new language; labels already filled by
		/// UpdateValues keep their text until the next refresh.
		/// </summary>
		private void OnLanguageChanged(object sender, EventArgs e)
		{
			this.UpdateConnectionsStatus((this._interParameters != null) ? this._interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
		}

		private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				this._mainCtrlIsVisible = ((Grid)sender).IsVisible;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		private void OnButtonSetUserPassword()
		{
			if (this._interParameters != null)
			{
				this._interParameters.Main.NewUserPassword();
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
		/// The context menu resource opens only when exactly one item is selected.
		/// </summary>
		private void listViewParams_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (sender is ListView)
				{
					ListView listView = sender as ListView;
					if (listView.SelectedItems.Count == 1 && listView.SelectedItem != null)
					{
						ContextMenu contextMenu = base.FindResource("listContextMenu") as ContextMenu;
						contextMenu.PlacementTarget = (sender as Button);
						contextMenu.IsOpen = true;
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
		/// The button is enabled only while paired and no write is in progress; the checks read the
		/// field rather than the argument.
		/// </summary>
		private void UpdateUIControls(InterParameters interParameters)
		{
			bool isEnabled = false;
			if (this._interParameters != null && this._interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired && !this._interParameters.WritingActive)
			{
				isEnabled = true;
			}
			this.buttonWriteSettings.IsEnabled = isEnabled;
		}

		/// <summary>
		/// Decodes the shared ManufData object in place from the device memory map, starting at
		/// twice ModemDevice_ManufData.Addr (Addr 16 gives index 32), then shows each field in
		/// square brackets.
		/// </summary>
		private void UpdateValues()
		{
			try
			{
				if (this._interParameters != null)
				{
					string text = "";
					byte[] memoryMap = this._interParameters.MainManager.ModemDevice.Data.MemoryMap.MemoryMap;
					ModemDevice_ManufData manufData = this._interParameters.MainManager.ModemDevice.Data.ManufData;
					int addr = ModemDevice_ManufData.Addr;
					manufData.FromBuffer(memoryMap, addr * 2, this._interParameters.MainManager);
					// D8 pads the serial to eight digits, so 42 becomes "[00000042]".
					text = string.Format("[{0}]", manufData.Serial.ToString("D8"));
					this.labelSerial.Content = text;
					// The type appears in decimal and in four-digit hex, so 258 becomes "[258
					// (0x0102)]".
					text = string.Format("[{0} (0x{1})]", manufData.DeviceType.ToString(), manufData.DeviceType.ToString("X4"));
					this.labelDevType.Content = text;
					// The date reads day.month.year; the year is stored as an offset from 2000, so
					// 24 shows as 2024.
					text = string.Format("[{0}.{1}.{2} {3}:{4}:{5}]", new object[]
					{
						manufData.Manuf.Chrono.Day.ToString("D2"),
						manufData.Manuf.Chrono.Mon.ToString("D2"),
						(manufData.Manuf.Chrono.Year + 2000).ToString("D2"),
						manufData.Manuf.Chrono.Hour.ToString("D2"),
						manufData.Manuf.Chrono.Min.ToString("D2"),
						manufData.Manuf.Chrono.Sec.ToString("D2")
					});
					this.labelProductionDate.Content = text;
					text = string.Format("[{0}]", manufData.Manuf.StrManuf);
					this.labelManufacture.Content = text;
					text = string.Format("[{0}]", manufData.Manuf.StrDevice);
					this.labelDevice.Content = text;
					text = string.Format("[{0}]", manufData.Manuf.StrModel);
					this.labelModel.Content = text;
					text = string.Format("[{0}]", manufData.Manuf.StrDescr);
					this.labelDescription.Content = text;
					// Codes other than the two known modifications show as "UNK".
					this.labelModification.Content = WindowCategoriesManufacture.WindowCategoriesManufacture_ComboModif.GetStrValue(manufData.Manuf.Modification);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// Fills the editable boxes from data. The date box shows the stored time with a
		/// written-last-time suffix, but StoreWritableValues never reads it back.
		/// </summary>
		private void UpdateWritableValues(ModemDevice_ManufData data)
		{
			try
			{
				string text = "";
				text = string.Format("{0}", data.Serial.ToString("D8"));
				this.textBoxSerial.Text = text;
				text = string.Format("{0}", data.DeviceType.ToString());
				this.textBoxDevType.Text = text;
				text = string.Format("[{0}.{1}.{2} {3}:{4}:{5}] - {6}", new object[]
				{
					data.Manuf.Chrono.Day.ToString("D2"),
					data.Manuf.Chrono.Mon.ToString("D2"),
					(data.Manuf.Chrono.Year + 2000).ToString("D2"),
					data.Manuf.Chrono.Hour.ToString("D2"),
					data.Manuf.Chrono.Min.ToString("D2"),
					data.Manuf.Chrono.Sec.ToString("D2"),
					StringProvider.GetString("WindowCategoriesManufacture_WrittenLastTime")
				});
				this.textBoxProductionDate.Text = text;
				text = string.Format("{0}", data.Manuf.StrManuf);
				this.textBoxManufacture.Text = text;
				text = string.Format("{0}", data.Manuf.StrDevice);
				this.textBoxDevice.Text = text;
				text = string.Format("{0}", data.Manuf.StrModel);
				this.textBoxModel.Text = text;
				text = string.Format("{0}", data.Manuf.StrDescr);
				this.textBoxDesciption.Text = text;
				// The selection is cleared first so that a stale choice cannot survive. If no item
				// matches, for example code 5, the first item, code 0, is chosen instead.
				this.comboBoxModification.SelectedItem = null;
				for (int i = 0; i < this.comboBoxModification.Items.Count; i++)
				{
					WindowCategoriesManufacture.WindowCategoriesManufacture_ComboModif item = (WindowCategoriesManufacture.WindowCategoriesManufacture_ComboModif)this.comboBoxModification.Items[i];
					if (item.Modif == data.Manuf.Modification)
					{
						this.comboBoxModification.SelectedItem = item;
					}
				}
				if (this.comboBoxModification.SelectedItem == null && this.comboBoxModification.Items.Count > 0)
				{
					this.comboBoxModification.SelectedItem = this.comboBoxModification.Items[0];
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// Copies the boxes into data and saves it, but only when the shared state is set. The
		/// production time always comes from the current clock, with the year stored as year minus
		/// 2000 in a byte, so 2024 becomes 24. A parse failure stops the copy and shows a message
		/// before the save happens.
		/// </summary>
		private void StoreWritableValues(ModemDevice_ManufData data)
		{
			DateTime now = DateTime.Now;
			try
			{
				if (this._interParameters != null)
				{
					data.Serial = uint.Parse(this.textBoxSerial.Text);
					data.DeviceType = ushort.Parse(this.textBoxDevType.Text);
					data.Manuf.Chrono.Day = (byte)now.Day;
					data.Manuf.Chrono.Mon = (byte)now.Month;
					data.Manuf.Chrono.Year = (byte)(now.Year - 2000);
					data.Manuf.Chrono.Hour = (byte)now.Hour;
					data.Manuf.Chrono.Min = (byte)now.Minute;
					data.Manuf.Chrono.Sec = (byte)now.Second;
					data.Manuf.StrManuf = this.textBoxManufacture.Text;
					data.Manuf.StrDevice = this.textBoxDevice.Text;
					data.Manuf.StrModel = this.textBoxModel.Text;
					data.Manuf.StrDescr = this.textBoxDesciption.Text;
					// No selection stores modification 0.
					if (this.comboBoxModification.SelectedItem != null)
					{
						WindowCategoriesManufacture.WindowCategoriesManufacture_ComboModif item = (WindowCategoriesManufacture.WindowCategoriesManufacture_ComboModif)this.comboBoxModification.SelectedItem;
						data.Manuf.Modification = item.Modif;
					}
					else
					{
						data.Manuf.Modification = 0;
					}
					this.StoreStoreManufData(data);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// Returns whatever Load gives for the local file; the constructor handles the null case.
		/// </summary>
		internal ModemDevice_ManufData ReStoreManufData()
		{
			return ModemDevice_ManufData.Load(this.PATH_ManufData);
		}

		/// <summary>
		/// Overwrites the local file with data.
		/// </summary>
		internal void StoreStoreManufData(ModemDevice_ManufData data)
		{
			data.Save(this.PATH_ManufData);
		}

		private void buttonWriteSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this._interParameters != null)
				{
					// The edited values are stored into ManufData4Write and saved locally, then
					// read back into the boxes, so the boxes show the normalised text, e.g. serial
					// 42 as "00000042", and the new production time.
					// Both numbers are parsed first so that bad input stops the write before any
					// field is changed or sent.
					uint.Parse(this.textBoxSerial.Text);
					ushort.Parse(this.textBoxDevType.Text);
					this.StoreWritableValues(this._interParameters.MainManager.ModemDevice.Data.ManufData4Write);
					this.UpdateWritableValues(this._interParameters.MainManager.ModemDevice.Data.ManufData4Write);
					// A serial of 0 needs confirmation. Declining returns after ManufData4Write
					// and the local file have already been updated, but nothing is sent to the
					// device.
					if (this._interParameters.MainManager.ModemDevice.Data.ManufData4Write.Serial == 0U && MessageBox.Show(StringProvider.GetString("writeSerial00000Confirmation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
					{
						return;
					}
					byte[] buffer;
					// The buffer holds exactly one serialised ModemDevice_ManufData; new never
					// yields null, so this branch always runs.
					if ((buffer = new byte[ModemDevice_ManufData.Size]) != null)
					{
						ModemDevice_ParamsDescr.Param param = null;
						// The parameter descriptor for the Manufacture type names the target of
						// the write.
						param = this._interParameters.MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.Manufacture);
						this._interParameters.MainManager.ModemDevice.Data.ManufData4Write.ToBuffer(buffer, 0, this._interParameters.MainManager);
						// The same request object is reused: it is cleared of earlier entries, and
						// Sender is set to this window so OnWritingCompletedNotifier can recognise
						// the completion.
						this._writeDataParams.Clear();
						this._writeDataParams.Sender = this;
						this._writeDataParams.Context = null;
						this._writeDataParams.Params4Write.Add(new ModemDevice_WriteData(param, buffer));
						// Assigning Params4Write hands the request to the modem device; the result
						// comes back through OnWritingCompletedNotifier.
						this._interParameters.MainManager.ModemDevice.Params4Write = this._writeDataParams;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// Opens the label window modally, owned by the main window held in the shared state.
		/// </summary>
		private void buttonPrintLabel_Click(object sender, RoutedEventArgs e)
		{
			new WindowLabelData
			{
				Owner = this._interParameters.MainWnd
			}.ShowDialog();
		}

		private bool _mainCtrlIsVisible;

		private MainWindow _mainWnd;

		private InterParameters _interParameters;

		/// <summary>
		/// A single write request object that is reset and reused for every write.
		/// </summary>
		private ModemDevice_WriteDataParams _writeDataParams = new ModemDevice_WriteDataParams();

		/// <summary>
		/// Root for all settings paths, taken from App.StartupPath in the constructor.
		/// </summary>
		private string _workFolder = "";

		/// <summary>
		/// Combo box item that wraps a modification code; the box displays its ToString text.
		/// </summary>
		public class WindowCategoriesManufacture_ComboModif
		{
			public byte Modif
			{
				get
				{
					return this._modif;
				}
			}

			public WindowCategoriesManufacture_ComboModif(byte modif)
			{
				this._modif = modif;
			}

			public override string ToString()
			{
				return WindowCategoriesManufacture.WindowCategoriesManufacture_ComboModif.GetStrValue(this._modif);
			}

			/// <summary>
			/// Maps a code to localized text. Casting a byte to the enum never throws, so any other
			/// code, or an exception from the string lookup, leaves "UNK".
			/// </summary>
			public static string GetStrValue(byte val)
			{
				string result = "UNK";
				try
				{
					switch ((ModemDevice_ManufDataInt.Modifications)val)
					{
					case ModemDevice_ManufDataInt.Modifications._001_modification:
						result = StringProvider.GetString("DevModification_01SV");
						break;
					case ModemDevice_ManufDataInt.Modifications._011_modification:
						result = StringProvider.GetString("DevModification_11SV");
						break;
					}
				}
				catch (Exception)
				{
				}
				return result;
			}

			private byte _modif;
		}
	}
}
