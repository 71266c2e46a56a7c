using System;
using USBHid;

namespace CommonNamespace
{
	/// <summary>
	/// Runs data through the USB electronic key (RAP "Access key" or "Server key"): the block is
	/// sent to the key and the key's answer replaces it. Without the key nothing is changed.
	/// </summary>
	class Autorization
	{
		public enum tType
		{
			Access_AutorizationUsb,
			Server_AutorizationUsb
		}

		/// <summary>
		/// Overall wait for the key's answer, in ms.
		/// </summary>
		private const uint KeyAnswerTimeoutMs = 2000;

		/// <summary>
		/// Sends the first keylength bytes of buf to the key of the given type and, when the key
		/// answers with exactly keylength bytes, puts the answer into buf and returns true. On any
		/// failure (no key, no HID API, open, write or read error) buf is left unchanged, strError
		/// gets the reason and false is returned.
		/// </summary>
		public bool CryptAutorizationData(byte[] buf, byte keylength, tType type, ref string strError)
		{
			string product = (type == tType.Server_AutorizationUsb) ? HIDDevice.RAP_SERVER_KEY_PRODUCT : HIDDevice.RAP_ACCESS_KEY_PRODUCT;
			byte[] request = new byte[keylength];
			byte[] answer = new byte[keylength];
			int bytesRead = 0;
			bool stop = false;
			var hid = new HIDDevice();

			try
			{
				Array.Copy(buf, request, keylength);

				if (hid.GetSerNums(HIDDevice.USB_VENDOR, HIDDevice.USB_PRODUCT, HIDDevice.RAP_KEY_MANUFACTURER, product) == 0)
				{
					strError = String.Format("USB key \"{0}\" not found", product);
					return false;
				}

				hid.Init();
				try
				{
					if (hid.Open(HIDDevice.USB_VENDOR, HIDDevice.USB_PRODUCT, hid.SerialNumListAr.SerialNumList[0]) != TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS)
					{
						// Every failure path of Open stores its reason, so the text is never the
						// "operation completed" fallback of GetStrLastError.
						strError = String.Format("Failed to open USB key \"{0}\": {1}", product, hid.GetStrLastError());
						return false;
					}

					if (hid.WriteData(request, keylength, ref stop) != TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS)
					{
						strError = String.Format("Failed to write to USB key \"{0}\"", product);
						return false;
					}

					var status = hid.ReadData(answer, keylength, ref bytesRead, KeyAnswerTimeoutMs, ref stop);
					if (status == TrackSerialNumbers.HidStatus.HID_DEVICE_TRANSFER_TIMEOUT)
					{
						strError = String.Format("No answer from USB key \"{0}\"", product);
						return false;
					}
					if (status != TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS || bytesRead != keylength)
					{
						strError = String.Format("Read error from USB key \"{0}\"", product);
						return false;
					}
				}
				finally
				{
					hid.Close();
					hid.UnInit();
				}
			}
			catch (Exception err)
			{
				// Also where the HID API is missing (not Windows): DllNotFoundException or
				// EntryPointNotFoundException.
				strError = String.Format("USB key \"{0}\" unavailable: {1}", product, err.Message);
				return false;
			}

			Array.Copy(answer, buf, keylength);
			return true;
		}
	}
}
