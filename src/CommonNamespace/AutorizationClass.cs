/*
 * Obtains encrypted key data for a device through the Autorization type. CryptAutorizationData
 * tries three routes in order: the local access key, an internet route whose body returns false,
 * and a server key combined with a TCP exchange. In that exchange, CryptDataServerKeyComplex asks
 * the server for unique data and has the local server key process it. It then sends the result
 * back with the device type and serial, and finally sends the caller's buffer and replaces it with
 * the server's reply. AuthorizationKeySettings supplies the server address and port, and its
 * UseServerKey must be positive for any server-key path to run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;


namespace CommonNamespace
{
	class AutorizationClass
	{
		#region AutorizationKeyParameters

		private enum KeyFunction
		{
			GET_UNIQUE_DATA_FUNCTION = 0,
			SEND_UNIQUE_DATA_FUNCTION,
			CRYPT_DEVICE_DATA_FUNCTION,
			SIZE_FUNCTION
		}

		private enum KeyData
		{
			GET_UNIQUE_DATA = 0,
			SEND_UNIQUE_DATA,
			CRYPT_DEVICE_DATA,
			FINISH,
			SIZE
		}

		private enum KeyResult
		{
			noerror,
			keyperiodexpired,
			serversideerror,
			size
		}

		private const int AutorizationDataSize_Access = 16;
		private const int AutorizationDataSize_Server = 16;

		#endregion

		private AuthorizationKeySettings _settings;
		private Autorization _auth;

		public AutorizationClass(AuthorizationKeySettings settings)
		{
			_settings = settings;
			_auth = new Autorization();
		}

		public enum KeyType
		{
			None_KeyType,
			Access_KeyType,
			Server_KeyType,
			Size_KeyType
		}

		public KeyType FindAnyKey(ref string strError)
		{
			// The access key wins when both keys are present; after a failed access probe, the
			// server probe may overwrite strError.
			if (FindAccessKey(ref strError))
				return KeyType.Access_KeyType;

			if ((_settings.UseServerKey > 0) && FindServerKey(ref strError))
				return KeyType.Server_KeyType;

			return KeyType.None_KeyType;
		}

		public bool FindAccessKey(ref string strError)
		{
			// Probes for the key by processing a zero-filled scratch buffer; only success or
			// failure is used, and the buffer is discarded.
			var rawData = new byte[AutorizationDataSize_Access];
			return CryptDataAccessKey(rawData, (byte)rawData.Length, ref strError);
		}

		public bool FindServerKey(ref string strError)
		{
			var rawData = new byte[AutorizationDataSize_Server];
			return CryptDataServerKey(rawData, (byte)rawData.Length, ref strError);
		}

		public bool CryptDataAccessKey(byte[] buf, byte keylength, ref string strError)
		{
			return _auth.CryptAutorizationData(buf, keylength, Autorization.tType.Access_AutorizationUsb, ref strError);
		}

		public bool CryptDataServerKey(byte[] buf, byte keylength, ref string strError)
		{
			// The && short-circuits, so with UseServerKey at zero or below the key is never called
			// and strError is left unchanged.
			return _settings.UseServerKey > 0 && _auth.CryptAutorizationData(buf, keylength, Autorization.tType.Server_AutorizationUsb, ref strError);
		}

		public bool CryptAutorizationData(byte[] buf, byte keylength, ushort devtype, uint serial, ref string strError)
		{
			// Each route writes into buf in place, and the first one that succeeds ends the
			// search.
			if (CryptDataAccessKey(buf, keylength, ref strError))
				return true;
			if (CryptAutorizationDataInternet(buf, keylength))
				return true;
			if (CryptDataServerKeyComplex(buf, keylength, devtype, serial, ref strError))
				return true;
			return false;
		}

		public bool CryptAutorizationDataInternet(byte[] buf, byte keylength)
		{
			return false;
		}

		public bool CryptDataServerKeyComplex(byte[] buf, byte keylength, ushort deviceType, uint deviceSerial, ref string strerror)
		{
			if (_settings.UseServerKey <= 0)
			{
				strerror = StringProvider.GetString("ElectronicKey_ServerKeyWorkDisabled");
				return false;
			}

			if (!FindServerKey(ref strerror))
			{
				strerror = String.Format("{0} ({1})", StringProvider.GetString("ElectronicKey_ServerKeyWasntFound"), strerror);
				return false;
			}

			// The exchange handles only 16-byte buffers, which is the size of the crypt reply
			// payload checked below.
			if (keylength != AutorizationDataSize_Server)
			{
				strerror = StringProvider.GetString("ElectronicKey_InconsistentKeyDataSize");
				return false;
			}

			// error doubles as the loop exit: every failure sets it, and so does FINISH, which
			// also sets result. result is therefore true only after all three steps succeed.
			bool retry = true;
			bool result = false;
			bool error = false;
			var step = KeyData.GET_UNIQUE_DATA;

			int bytesToSend = 0;
			int bytesReceived = 0;
			int command = (int)KeyFunction.GET_UNIQUE_DATA_FUNCTION;
			// Milliseconds, used both as the socket receive timeout and as the polling limit in
			// CryptDataServerKeyComplexTransaction.
			int timeout = 15000;

			byte[] cryptMessageOut = new byte[1024];
			byte[] cryptMessageIn = new byte[1024];
			byte[] cryptData = new byte[AutorizationDataSize_Server];

			try
			{
				using (var sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
				{
					sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout);
					// A malformed IpAddress makes IPAddress.Parse throw; the outer catch turns
					// that into strerror and false.
					sock.Connect(IPAddress.Parse(_settings.IpAddress), _settings.IpPort);
					if (sock.Connected)
					{
						do
						{
							// Reset on every pass because the same variable is passed as the
							// receive limit and as the count read. Without the reset, the limit
							// would shrink to the size of the previous reply.
							bytesReceived = cryptMessageIn.Length;

							// Zeroing keeps bytes from an earlier, longer request out of the
							// current one.
							Array.Clear(cryptMessageOut, 0, cryptMessageOut.Length);
							bytesToSend = 0;

							switch (step)
							{
								case KeyData.GET_UNIQUE_DATA:
									command = (int)KeyFunction.GET_UNIQUE_DATA_FUNCTION;

									// Every request starts with the command as a 4-byte int in
									// BitConverter's machine byte order; GET_UNIQUE_DATA sends
									// just those 4 bytes.
									Array.Copy(BitConverter.GetBytes(command), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<int>(command));
									bytesToSend += Marshal.SizeOf<int>(command);

									break;

								case KeyData.SEND_UNIQUE_DATA:
									// Request layout: command (4), deviceType (2), deviceSerial
									// (4), deviceGroup (2) and the 16 bytes of cryptData, 28 bytes
									// in total.
									ushort deviceGroup;
									deviceGroup = 1;
									command = (int)KeyFunction.SEND_UNIQUE_DATA_FUNCTION;

									Array.Copy(BitConverter.GetBytes(command), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<int>(command));
									bytesToSend += Marshal.SizeOf<int>(command);
									Array.Copy(BitConverter.GetBytes(deviceType), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<ushort>(deviceType));
									bytesToSend += Marshal.SizeOf<ushort>(deviceType);
									Array.Copy(BitConverter.GetBytes(deviceSerial), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<uint>(deviceSerial));
									bytesToSend += Marshal.SizeOf<uint>(deviceSerial);
									Array.Copy(BitConverter.GetBytes(deviceGroup), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<ushort>(deviceGroup));
									bytesToSend += Marshal.SizeOf<ushort>(deviceGroup);
									Array.Copy(cryptData, 0, cryptMessageOut, bytesToSend, cryptData.Length);
									bytesToSend += cryptData.Length;

									break;

								case KeyData.CRYPT_DEVICE_DATA:
									// Same 12-byte header as SEND_UNIQUE_DATA, with fg in place of
									// deviceGroup, followed by keylength bytes of the caller's
									// buf; with keylength 16 that is 28 bytes.
									ushort fg;
									fg = 1;
									command = (int)KeyFunction.CRYPT_DEVICE_DATA_FUNCTION;

									Array.Copy(BitConverter.GetBytes(command), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<int>(command));
									bytesToSend += Marshal.SizeOf<int>(command);
									Array.Copy(BitConverter.GetBytes(deviceType), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<ushort>(deviceType));
									bytesToSend += Marshal.SizeOf<ushort>(deviceType);
									Array.Copy(BitConverter.GetBytes(deviceSerial), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<uint>(deviceSerial));
									bytesToSend += Marshal.SizeOf<uint>(deviceSerial);
									Array.Copy(BitConverter.GetBytes(fg), 0, cryptMessageOut, bytesToSend, Marshal.SizeOf<ushort>(fg));
									bytesToSend += Marshal.SizeOf<ushort>(fg);
									Array.Copy(buf, 0, cryptMessageOut, bytesToSend, keylength);
									bytesToSend += keylength;

									break;

								case KeyData.FINISH:
									error = true;
									result = true;
									break;

								default:
									error = true;
									break;
							}

							if (error) break;

							if (!CryptDataServerKeyComplexTransaction(sock, cryptMessageOut, 0, bytesToSend, cryptMessageIn, 0, bytesReceived, ref bytesReceived, timeout))
							{
								error = true;
							}

							if (error) break;

							switch (step)
							{
								case KeyData.GET_UNIQUE_DATA:
									// A valid reply is exactly 20 bytes: the echoed 4-byte command
									// followed by 16 bytes of unique data.
									if (bytesReceived == Marshal.SizeOf<int>(command) + 16 &&
										Common.CompareArrays(cryptMessageIn, 0, BitConverter.GetBytes(command), 0, Marshal.SizeOf<int>(command)))
									{
										Array.Copy(cryptMessageIn, Marshal.SizeOf<int>(command), cryptData, 0, 16);

										// The unique data is processed in place by the local
										// server key before SEND_UNIQUE_DATA sends it back.
										if (!CryptDataServerKey(cryptData, 16, ref strerror))
										{
											error = true;
											break;
										}

										step = KeyData.SEND_UNIQUE_DATA;
									}
									else
									{
										error = true;
									}

									break;

								case KeyData.SEND_UNIQUE_DATA:
									// Expects 10 bytes: the echoed command, a 2-byte result code
									// at offset 4 and a 4-byte value at offset 6.
									if (bytesReceived == Marshal.SizeOf<int>(command) + 2 + Marshal.SizeOf<uint>() &&
										Common.CompareArrays(cryptMessageIn, 0, BitConverter.GetBytes(command), 0, Marshal.SizeOf<int>(command)))
									{
										ushort result1 = (ushort)BitConverter.ToUInt16(cryptMessageIn, 4);
										uint data1 = (uint)BitConverter.ToUInt32(cryptMessageIn, 6);

										// Code 0 advances to CRYPT_DEVICE_DATA; codes 1 and 2 set
										// a localized message and stop; any other code stops
										// without touching strerror.
										switch ((KeyResult)result1)
										{
											case KeyResult.noerror:
												step = KeyData.CRYPT_DEVICE_DATA;
												break;

											case KeyResult.keyperiodexpired:
												if (retry)
													strerror = StringProvider.GetString("ElectronicKey_PeriodExpired");
												error = true;
												break;

											case KeyResult.serversideerror:
												if (retry)
													strerror = StringProvider.GetString("ElectronicKey_ServerSideError");
												error = true;
												break;

											default:
												error = true;
												break;
										}
									}
									else
									{
										error = true;
									}
									break;

								case KeyData.CRYPT_DEVICE_DATA:
									// With keylength 16 the reply must be 20 bytes. The 16 bytes
									// after the echoed command overwrite buf, which is how the
									// result reaches the caller.
									if (bytesReceived == Marshal.SizeOf<int>(command) + keylength &&
										Common.CompareArrays(cryptMessageIn, 0, BitConverter.GetBytes(command), 0, Marshal.SizeOf<int>(command)))
									{
										Array.Copy(cryptMessageIn, Marshal.SizeOf<int>(command), buf, 0, keylength);
										step = KeyData.FINISH;
									}
									else
									{
										error = true;
									}

									break;

								default:
									error = true;
									break;
							}
						}
						while (!error);
						sock.Shutdown(SocketShutdown.Both);
					}
					else
					{
						strerror = StringProvider.GetString("ElectronicKey_ServerNoConnection");
						return false;
					}
				}
			}
			catch (Exception err)
			{
				strerror = err.Message;
				return false;
			}

			return result;
		}

		/// <summary>
		/// Sends the whole request, then spins on socket.Available until data arrives or tout
		/// milliseconds pass, and makes one Receive of up to rxLength bytes. A timeout, zero bytes
		/// or any exception gives false.
		/// </summary>
		private bool CryptDataServerKeyComplexTransaction(Socket socket, byte[] txData, int txOffset, int txLength, byte[] rxData, int rxOffset, int rxLength, ref int nBytesRead, int tout)
		{
			try
			{
				var dt = DateTime.Now;
				socket.Send(txData, txOffset, txLength, SocketFlags.None);
				while (true)
				{
					if ((DateTime.Now - dt).TotalMilliseconds >= tout)
					{
						return false;
					}
					if (socket.Available > 0)
					{
						break;
					}
				}

				// Only one Receive is made, so the caller's size checks see just what arrived in
				// this call.
				nBytesRead = socket.Receive(rxData, rxOffset, rxLength, SocketFlags.None);
				if (nBytesRead > 0)
				{
					return true;
				}
			}
			catch (Exception)
			{
			}

			return false;
		}
	}

	public class AuthorizationKeySettings
	{
		/// <summary>
		/// IpPort and IpAddress give the endpoint CryptDataServerKeyComplex connects to;
		/// UseServerKey above zero enables every server-key path.
		/// </summary>
		public int IpPort;

		public int UseServerKey;
		public string IpAddress = "0.0.0.0";

		public AuthorizationKeySettings()
		{
		}

		public static AuthorizationKeySettings Load(string filename)
		{
			return (AuthorizationKeySettings)Serializer.Load(typeof(AuthorizationKeySettings), filename);
		}

		public bool Save(string filename)
		{
			return Serializer.Save(this, filename);
		}
	}
}
