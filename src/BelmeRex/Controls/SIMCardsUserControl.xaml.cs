/*
 * Moves one SIM card's active state, APN, login and password between a WPF control and a
 * ModemDevice_Settings_SIMCard object. Each field is copied in its own try block, so a failure on
 * one field does not stop the others. On load such a failure is ignored; on save it is reported
 * with that field's name.
 */
using System;
using CommonNamespace;
using ModemDevice_Settings_SIMCard = BelmeRex.Modem.ModemDevice_Settings.ModemDevice_Settings_SIMCard;

namespace BelmeRex.Controls
{
	/// <summary>
	/// Логика взаимодействия для SIMCardsUserControl.xaml
	/// </summary>
	public partial class SIMCardsUserControl
	{
		public SIMCardsUserControl()
		{
			InitializeComponent();

			textBoxApn.MaxLength = ModemDevice_Settings_SIMCard.SETTINGS_SIM_APN_LENGTH - 1;
			textBoxLogin.MaxLength = ModemDevice_Settings_SIMCard.SETTINGS_SIM_LOGIN_LENGTH - 1;
			textBoxPassword.MaxLength = ModemDevice_Settings_SIMCard.SETTINGS_SIM_PASS_LENGTH - 1;
		}

		internal void SetValues(ModemDevice_Settings_SIMCard settings)
		{
			if (settings == null)
				return;

			try
			{
				// Any nonzero Active byte shows as checked, while GetValues writes back only 1 or
				// 0.
				checkActive.IsChecked = settings.Active != 0;
			}
			catch (Exception)
			{
			}

			try
			{
				textBoxApn.Text = settings.Apn;
			}
			catch (Exception)
			{
			}

			try
			{
				textBoxLogin.Text = settings.Login;
			}
			catch (Exception)
			{
			}

			try
			{
				textBoxPassword.Text = settings.Password;
			}
			catch (Exception)
			{
			}
		}

		internal bool GetValues(ModemDevice_Settings_SIMCard settings)
		{
			if (settings == null)
				return false;

			try
			{
				// A null IsChecked makes the cast throw; the catch reports it and the old Active
				// value stays.
				settings.Active = (byte)((bool)checkActive.IsChecked ? 1 : 0);
			}
			catch (Exception err)
			{
				WindowAppSettings.ShowExceptionMessageBox(string.Format("{0} {1}: {2}", "SIM", StringProvider.GetString("WindowCategoriesSettings_Common_SIM_Active"), err.Message));
			}

			try
			{
				settings.Apn = textBoxApn.Text;
			}
			catch (Exception err)
			{
				WindowAppSettings.ShowExceptionMessageBox(string.Format("{0} {1}: {2}", "SIM", StringProvider.GetString("WindowCategoriesSettings_Common_SIM_Apn"), err.Message));
			}

			try
			{
				settings.Login = textBoxLogin.Text;
			}
			catch (Exception err)
			{
				WindowAppSettings.ShowExceptionMessageBox(string.Format("{0} {1}: {2}", "SIM", StringProvider.GetString("WindowCategoriesSettings_Common_SIM_Login"), err.Message));
			}

			try
			{
				settings.Password = textBoxPassword.Text;
			}
			catch (Exception err)
			{
				WindowAppSettings.ShowExceptionMessageBox(string.Format("{0} {1}: {2}", "SIM", StringProvider.GetString("WindowCategoriesSettings_Common_SIM_Password"), err.Message));
			}

			// Returns true whenever settings is not null, even if some fields failed and were only
			// reported.
			return true;
		}
	}
}
