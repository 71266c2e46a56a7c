/*
 * Edits one server entry of a modem's abonent settings in a WPF control. SetValues copies a
 * settings object into the protocol combo box, the URL and port boxes and the active check box,
 * and GetValues writes the edited values back, returning false when it cannot. The active check
 * box gates the other three inputs. Each toggle goes through checkActive_OnCheck, which also
 * reports the new state and this control's Number to whoever set callonServerChecked. InitControls
 * must run before SetValues, because selection works by matching against the items it adds.
 */
using System;
using CommonNamespace;
using ModemDevice_Settings_Abonent = BelmeRex.Modem.ModemDevice_Settings.ModemDevice_Settings_Abonent;
using ModemDevice_Settings_Server = BelmeRex.Modem.ModemDevice_Settings.ModemDevice_Settings_Abonent.ModemDevice_Settings_Server;

namespace BelmeRex.Controls
{
	/// <summary>
	/// Логика взаимодействия для OneServerControl.xaml
	/// </summary>
	public partial class OneServerControl
	{
		public delegate void onServerCheckedDelegate(bool ischecked, int number);

		/// <summary>
		/// Called from checkActive_OnCheck with the new check state and Number; nothing is called
		/// while it is null, so the owner may leave it unset.
		/// </summary>
		public onServerCheckedDelegate callonServerChecked;
		private int _number;

		/// <summary>
		/// Set by the owner and passed unchanged to callonServerChecked, so one handler can tell
		/// several server controls apart.
		/// </summary>
		public int Number { get { return _number; } set { _number = value; } }

		public OneServerControl()
		{
			InitializeComponent();
			InitControls();
		}

		private void InitControls()
		{
			// Only five conversions are offered. The pf variants that ComboBox_Protocol.ToString
			// can name are not added, so a stored pf value finds no item in SetValues and the
			// previous selection stays.
			comboBoxProtocol.Items.Clear();
			comboBoxProtocol.Items.Add(new ComboBox_Protocol(ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.tProtConversion.transparent_conversion));
			comboBoxProtocol.Items.Add(new ComboBox_Protocol(ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.tProtConversion.tcp_rtu_conversion));
			comboBoxProtocol.Items.Add(new ComboBox_Protocol(ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.tProtConversion.tcp_ascii_conversion));
			comboBoxProtocol.Items.Add(new ComboBox_Protocol(ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.tProtConversion.ascii_rtu_conversion));
			comboBoxProtocol.Items.Add(new ComboBox_Protocol(ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.tProtConversion.rtu_ascii_conversion));

			textBoxUrl.MaxLength = ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SETTINGS_URL_LENGTH - 1;
			// Five characters cover every port up to 65535, but a value such as 70000 also fits;
			// it then makes UInt16.Parse in GetValues throw, and GetValues returns false.
			textBoxPort.MaxLength = 5;
		}

		internal void SetValues(ModemDevice_Settings_Abonent.ModemDevice_Settings_Server settings)
		{
			if (settings == null)
				return;

			try
			{
				try
				{
					// Items are matched by conversion value rather than by reference, since the
					// settings hold a plain enum while the list holds wrapper objects.
					for (int i = 0; i < comboBoxProtocol.Items.Count; i++)
					{
						if (comboBoxProtocol.Items[i] != null && comboBoxProtocol.Items[i].GetType() == typeof(ComboBox_Protocol) &&
						    ((ComboBox_Protocol)comboBoxProtocol.Items[i]).Conversion == settings.ProtConversion)
						{
							comboBoxProtocol.SelectedItem = comboBoxProtocol.Items[i];
							break;
						}
					}
				}
				catch (Exception)
				{
				}

				textBoxUrl.Text = settings.Url;
				textBoxPort.Text = settings.Port.ToString();
				checkActive.IsChecked = (settings.Flags & ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SERVER_ACTIVE_FLAG) != 0;

				// IsChecked was just set from a bool, so the cast cannot meet null here; the
				// inputs are enabled only for an active server.
				comboBoxProtocol.IsEnabled = (bool)checkActive.IsChecked;
				textBoxUrl.IsEnabled = (bool)checkActive.IsChecked;
				textBoxPort.IsEnabled = (bool)checkActive.IsChecked;
			}
			catch (Exception)
			{
			}
		}

		internal bool GetValues(ModemDevice_Settings_Abonent.ModemDevice_Settings_Server settings)
		{
			try
			{
				if (settings == null)
					return false;

				try
				{
					try
					{
						// With no selection the method returns before anything is written, so
						// settings stays untouched in that case.
						if (comboBoxProtocol.SelectedItem != null)
						{
							settings.ProtConversion = ((ComboBox_Protocol)comboBoxProtocol.SelectedItem).Conversion;
						}
						else
						{
							WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(string.Format("{0} {1}", StringProvider.GetString("WindowCategoriesSettings_Connectivity_Abonent"), StringProvider.GetString("WindowCategoriesSettings_Connectivi_Server_URL"))));
							return false;
						}
					}
					catch (Exception err)
					{
						WindowAppSettings.ShowExceptionMessageBox(err.Message);
						return false;
					}
				}
				catch (Exception err)
				{
					WindowAppSettings.ShowExceptionMessageBox(err.Message);
				}

				// From here on fields are written one by one. If the port then fails to parse,
				// ProtConversion and Url are already updated when false is returned.
				settings.Url = textBoxUrl.Text;

				settings.Port = UInt16.Parse(textBoxPort.Text);

				// Only the SERVER_ACTIVE_FLAG bit is set or cleared; the other bits of Flags keep
				// their values.
				if ((bool)checkActive.IsChecked)
					settings.Flags |= (byte)ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SERVER_ACTIVE_FLAG;
				else
					settings.Flags &= (byte)~(byte)ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SERVER_ACTIVE_FLAG;
			}
			catch (Exception err)
			{
				WindowAppSettings.ShowExceptionMessageBox(err.Message);
				return false;
			}

			return true;
		}

		private void checkActive_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			checkActive_OnCheck();
		}

		private void checkActive_Unchecked(object sender, System.Windows.RoutedEventArgs e)
		{
			checkActive_OnCheck();
		}

		private void checkActive_OnCheck()
		{
			comboBoxProtocol.IsEnabled = (bool)checkActive.IsChecked;
			textBoxUrl.IsEnabled = (bool)checkActive.IsChecked;
			textBoxPort.IsEnabled = (bool)checkActive.IsChecked;

			if (callonServerChecked != null)
				callonServerChecked((bool)checkActive.IsChecked, Number);
		}

		/// <summary>
		/// Wraps one conversion value so the combo box shows the text from ToString while the value
		/// stays reachable through Conversion.
		/// </summary>
		internal class ComboBox_Protocol
		{
			private ModemDevice_Settings_Server.tProtConversion _conversion;
			public ModemDevice_Settings_Server.tProtConversion Conversion
			{
				get { return _conversion; }
				set { _conversion = value; }
			}

			public ComboBox_Protocol(ModemDevice_Settings_Server.tProtConversion conversion)
			{
				_conversion = conversion;
			}

			public override string ToString()
			{
				// Returns a localized name for the transparent and pf conversions and fixed text
				// for the rest; an unlisted value, or a lookup that throws, shows as UNK.
				try
				{
					switch (_conversion)
					{
						case ModemDevice_Settings_Server.tProtConversion.transparent_conversion: return StringProvider.GetString("Protocol_Transparent");
						case ModemDevice_Settings_Server.tProtConversion.tcp_rtu_conversion: return "TCP->RTU";
						case ModemDevice_Settings_Server.tProtConversion.tcp_ascii_conversion: return "TCP->ASCII";
						case ModemDevice_Settings_Server.tProtConversion.tcp_pf_conversion: return StringProvider.GetString("Protocol_TCP_Piterflow");
						case ModemDevice_Settings_Server.tProtConversion.ascii_rtu_conversion: return "ASCII->RTU";
						case ModemDevice_Settings_Server.tProtConversion.ascii_pf_conversion: return StringProvider.GetString("Protocol_ASCII_Piterflow");
						case ModemDevice_Settings_Server.tProtConversion.rtu_ascii_conversion: return "RTU->ASCII";
						case ModemDevice_Settings_Server.tProtConversion.rtu_pf_conversion: return StringProvider.GetString("Protocol_RTU_Piterflow");
						default: return "UNK";
					}
				}
				catch (Exception)
				{
					return "UNK";
				}
			}
		}
	}
}
