/*
 * Finds connected Windows HID devices through SetupAPI, keeps those whose vendor and product IDs
 * and manufacturer and product strings match, and exchanges data with one opened device through
 * overlapped file I/O. GetSerNums walks device interface indexes through GetHidDevicePath and
 * OpenDeviceByVidPid and records a match in SerialNumListAr; Open then takes such an entry and
 * fills the shared _hidDevice state. Init must create the read and write events before WriteData
 * or ReadData wait on them, and UnInit closes those events. WriteData splits a buffer into reports
 * that each carry a three-byte header, and ReadData joins incoming reports until a short one
 * arrives. Failure text builds up in _strLastError, and GetStrLastError hands it out once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using CommonNamespace;
using static USBHid.FileApi;
using static USBHid.USBApi;

namespace USBHid
{/// <summary>
 /// https://msdn.microsoft.com/en-us/library/windows/hardware/ff540136(v=vs.85).aspx
 /// </summary>
	class HIDDevice
	{
		#region Constants

		/// <summary>
		/// Vendor and product IDs in the form that GetHidDevicePath looks for in device paths and
		/// that OpenDeviceByVidPid checks against the HID attributes.
		/// </summary>
		public const ushort USB_VENDOR = 0x2047;
		public const ushort USB_PRODUCT = 0x301;

      /// <summary>
      /// Manufacturer and product string pairs; GetSerNums accepts a device only when both of its
      /// strings equal the pair it is given, compared exactly.
      /// </summary>
      public const string TV7_MANUFACTURER = "Texas Instruments";
		public const string TV7_PRODUCT = "MSP430-based HID Device";
		//RAP v1000
		public const string RAP_KEY_MANUFACTURER = "RAP";
		public const string RAP_ACCESS_KEY_PRODUCT = "Access key";
		public const string RAP_SERVER_KEY_PRODUCT = "Server key";
		//TV800
		public const string TERMOTRONIC_MANUFACTURER = "Termotronic";
		public const string TV7MTOP_PRODUCT = "TV7M Top tester";

		/// <summary>
		/// Written as the first byte of every output report and required as the first byte of every
		/// input report; one report carries at most CONST_REPORT_ID - 2 = 61 payload bytes.
		/// </summary>
		public const int CONST_REPORT_ID = 63; // block size;

      #endregion Constants

      #region Properties and variables

      /// <summary>
      /// Filled by GetSerNums and cleared at the start of each of its calls; Open takes one of its
      /// entries.
      /// </summary>
      public TrackSerialNumbersAr SerialNumListAr {
         get { return _serialNumListAr; }
      }
      /// <summary>
      /// Interface index at which GetSerNums last found a match; the next scan starts at this same
      /// index.
      /// </summary>
      int  _lastindex;
      /// <summary>
      /// An empty string means no failure has been recorded since the last GetStrLastError call.
      /// </summary>
      private string _strLastError = "";
      TrackSerialNumbersAr _serialNumListAr = new TrackSerialNumbersAr();
      /// <summary>
      /// State shared by Open, Close, WriteData and ReadData: device handle, open flag, overlapped
      /// structures, report lengths and timeouts.
      /// </summary>
      HIDDeviceData _hidDevice = new HIDDeviceData();
      /// <summary>
      /// Scratch output report that WriteData zeroes and refills for every chunk.
      /// </summary>
      byte[] reportw = new byte[256];
      byte[] reportr = new byte[256];

      #endregion Properties and variables

      #region Public methods

      /// <summary>
      /// Returns the recorded error, or the localized completion text when there is none, then
      /// clears the error so each message is reported once.
      /// </summary>
      internal string GetStrLastError() {
         var ret = _strLastError != "" ? _strLastError : StringProvider.GetString("OperationCompleted");
         _strLastError = "";
         return ret;
      }

      /// <summary>
      /// Accsess to HID throught WinAPI
      /// </summary>
      public HIDDevice() {
      }

      /// <summary>
      /// Scans at most 129 interface indexes, starting at _lastindex and wrapping from 127 back to
      /// 0. If _lastindex is 126, the order is 126, 127, 0, 1 and so on. The scan stops at the
      /// first device whose strings match. Returns the list count.
      /// </summary>
      internal int GetSerNums(ushort vid, ushort pid, string manufacturer, string product)
      {
         #region  Local Variables...
         int index = _lastindex;
         int err = 0;
         int len = 256;
         string serNum = "";
         string fieldString = "";
         string prodString = "";
         // One 256-byte unmanaged buffer is reused for all three string queries; each successful
         // query writes a string into it that PtrToStringAuto reads back. It is freed after the
         // loop.
         IntPtr handle = Marshal.AllocHGlobal(len);
         SerialNumListAr.Clear();
         #endregion
         // Loop until no more devises are found
         for (int k = 0; k <= 128; k++) {
            if (index > 127) index = 0;
            // The path is written straight into the next free slot, so a device that does not
            // match leaves its path there until the next index overwrites it.
            if ((GetHidDevicePath(vid, pid, index, ref _serialNumListAr.SerialNumList[_serialNumListAr.Cnt].devicePath)) == TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS) {
               var hnd = OpenDeviceByVidPid(_serialNumListAr.SerialNumList[_serialNumListAr.Cnt].devicePath, vid, pid, ref err);
               // 32 is the Win32 sharing-violation code, so a device another process holds
               // exclusively still goes on to the string queries.
               if (hnd != INVALID_HANDLE_VALUE || err == 32L) {
                  if (HidD_GetSerialNumberString(hnd, handle, (int)len)) {
                     serNum = Marshal.PtrToStringAuto(handle);
                  }
                  if (HidD_GetManufacturerString(hnd, handle, (int)len)) {
                     fieldString = Marshal.PtrToStringAuto(handle);
                  }
                  if (HidD_GetProductString(hnd, handle, (int)len)) {
                     prodString = Marshal.PtrToStringAuto(handle);
                  }
                  FileApi.CloseHandle(hnd);
                  // Both strings must match exactly before the entry is recorded.
                  if ((fieldString == manufacturer) && (prodString == product)) {
                     // The list holds at most six entries; once it is full, no more are added.
                     if (_serialNumListAr.Cnt >= 6)
                        break;
                     _serialNumListAr.SerialNumList[_serialNumListAr.Cnt].deviceStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
                     _serialNumListAr.SerialNumList[_serialNumListAr.Cnt].serialNum = serNum;
                     _serialNumListAr.SerialNumList[_serialNumListAr.Cnt].manufacturer = fieldString;
                     _serialNumListAr.SerialNumList[_serialNumListAr.Cnt].product = prodString;
                     _serialNumListAr.Cnt++;
                     // Remembering the index lets the next call begin its scan at this device.
                     _lastindex = index;
                     break;
                  }
               }
            }
            index++;
         }
         Marshal.FreeHGlobal(handle);
         // The error text is set only when nothing was found; a successful scan leaves any earlier
         // text in place.
         if (_serialNumListAr.Cnt == 0) {
            _strLastError = "No usb device found";
         }
         return _serialNumListAr.Cnt;
      }

      /// <summary>
         /// Returns device path
         /// </summary>
         /// <param name="VID"> Vendor ID </param>
         /// <param name="PID"> Product ID </param>
         /// <param name="index"> Device index </param>
         /// <param name="devicePath"> Device path </param>
         /// <returns> TrackSerialNumbers.HidStatus value </returns>
         internal unsafe TrackSerialNumbers.HidStatus GetHidDevicePath(ushort VID, ushort PID, int index, ref string devicePath)
      {
         TrackSerialNumbers.HidStatus retVal = TrackSerialNumbers.HidStatus.HID_DEVICE_UNKNOWN_ERROR;
         // Filled in by HidD_GetHidGuid with the HID interface class GUID.
         Guid hidGuid = Guid.Empty;
         IntPtr hDevInfo;
         SP_DEVICE_INTERFACE_DATA strtInterfaceData;
         ClassDevsFlags DigCFlags;

         IntPtr hDevInfoData = IntPtr.Zero;

         // Get the HID GUID value
         USBApi.HidD_GetHidGuid(ref hidGuid);

         // Get a list of connected HID class devices
         DigCFlags = USBApi.ClassDevsFlags.DIGCF_PRESENT | USBApi.ClassDevsFlags.DIGCF_DEVICEINTERFACE;
         //                      SetupDiGetClassDevs (ref System.Guid ClassGuid, int *Enumerator, int *HwndParent, ClassDevsFlags Flags)
         hDevInfo = SetupDiGetClassDevs(ref hidGuid, null, null, DigCFlags);
         hDevInfoData = hDevInfo;

         if (hDevInfoData != 0) {
            // The hDevInfo variable returned is a handle to an array of device information elements
            // The strtInterfaceData structure must be initialized with the correct size
            // Query for an interface on the device which matches the HIDClass GUID
            strtInterfaceData = new SP_DEVICE_INTERFACE_DATA();
            strtInterfaceData.cbSize = Marshal.SizeOf(strtInterfaceData);
            // Indexes from 0 to 127 are queried; any other index returns HID_DEVICE_UNKNOWN_ERROR.
            if (index < 128) {   
               // The member index picks a single interface from the device information set.
               if ((SetupDiEnumDeviceInterfaces(hDevInfoData, 0, ref hidGuid, index, ref strtInterfaceData)) != 0) {
                  string strBuffer;
            // Find the path name of the matching device
            int gg = 0;       // Count number devices
                  int length = 0;
                  PSP_DEVICE_INTERFACE_DETAIL_DATA functionClassDeviceData = new PSP_DEVICE_INTERFACE_DETAIL_DATA();
                  // This first call passes no detail buffer and only learns the required length.
                  SetupDiGetDeviceInterfaceDetail(hDevInfoData, ref strtInterfaceData, null, 0, ref length, null);
                  // The API checks cbSize against the fixed header of the detail structure, and
                  // that header size depends on the pointer size of the process.
                  if (IntPtr.Size == 8)
                     functionClassDeviceData.cbSize = 8;
                  else
                     functionClassDeviceData.cbSize = 5;
                  // This second call fills functionClassDeviceData, including DevicePath, and
                  // returns nonzero on success.
                  var setupDiGetDeviceInterfaceDetail = SetupDiGetDeviceInterfaceDetail(hDevInfoData, ref strtInterfaceData, ref functionClassDeviceData, length, ref length, null);
                  gg = setupDiGetDeviceInterfaceDetail;
                  if (setupDiGetDeviceInterfaceDetail != 0) {
                     // Builds the ID fragment with four uppercase hex digits each, for example
                     // vid_2047&pid_0301 for the class constants. Contains compares it
                     // case-sensitively.
                     strBuffer = string.Format($"vid_{VID:X4}&pid_{PID:X4}", VID, PID);
                     if (gg != 0) {
                        if (functionClassDeviceData.DevicePath.Contains(strBuffer)) {
                           // devicePath is changed only on a match; otherwise it keeps its old
                           // value and retVal stays HID_DEVICE_UNKNOWN_ERROR.
                           devicePath = functionClassDeviceData.DevicePath;
                           retVal = TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
                        };
                     }
                  } else {
                     uint err = (uint)Marshal.GetLastWin32Error();
                     // Records the Win32 code in hex together with its system message.
                     _strLastError = $"SetupDiGetDeviceInterfaceDetail 0x{ err:X8}" + " " + MessageFormatter.FormatStringMessage(err);
                  }
               } else {// Couldn't get device path.
                  uint err = (uint)Marshal.GetLastWin32Error();
               }
            }
         }
         return retVal;
      }
      internal IntPtr OpenDeviceByVidPid(string devicePath, ushort vid, ushort pid, ref int err) {
         IntPtr hidHandle = INVALID_HANDLE_VALUE;
         // The first attempt opens with share mode 0, which is exclusive. Only after a sharing
         // violation is there a second attempt, with read and write sharing (value 3).
         for (int attempt = 0; attempt < 2; attempt++) {
            uint share;
            if (attempt == 0) {
               share = 0;
            } else {
               share = 0x00000003;
            }
            // FILE_FLAG_OVERLAPPED makes reads and writes asynchronous, which the waits in
            // WriteData and ReadData depend on.
            hidHandle = CreateFile(devicePath, GENERIC_READ | GENERIC_WRITE, share, IntPtr.Zero, OPEN_EXISTING, FileApi.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
            // err holds the result of the last attempt, and GetSerNums inspects it.
            err = Marshal.GetLastWin32Error();
            if (err != ERROR_SHARING_VIOLATION)
               break;
         }
         // An opened handle is kept only if its HID attributes report the requested vendor and
         // product IDs; on a mismatch or a failed query it is closed and INVALID_HANDLE_VALUE is
         // returned.
         if (hidHandle != INVALID_HANDLE_VALUE) {
            PHIDD_ATTRIBUTES deviceAttributes = new PHIDD_ATTRIBUTES();
            bool success;
            success = USBApi.HidD_GetAttributes(hidHandle, ref deviceAttributes);
            if (success) {
               if (deviceAttributes.VendorID != vid || deviceAttributes.ProductID != pid) {
                  FileApi.CloseHandle(hidHandle);
                  hidHandle = INVALID_HANDLE_VALUE;
               }
            } else {
               err = Marshal.GetLastWin32Error();
               _strLastError = $"HidD_GetAttributes 0x{ err:X8}" + " " + MessageFormatter.FormatStringMessage((uint)err);
               FileApi.CloseHandle(hidHandle);
               hidHandle = INVALID_HANDLE_VALUE;
            }
         }
         return hidHandle;
      }

      internal void Init() {
         // Initialize OVERLAPPED structures.
         _hidDevice.hndHidDevice = System.IntPtr.Zero;
         _hidDevice.bDeviceOpen = false;
         // Timeouts are in milliseconds. ReadData waits in 100 ms slices, and WriteData waits up
         // to 1500 ms per report.
         _hidDevice.uGetReportTimeout = 100;
         _hidDevice.uSetReportTimeout = 1500;
         // Auto-reset events that start out non-signaled; each is carried in its overlapped
         // structure so that I/O completion signals it.
         _hidDevice.oRead.EventHandle = FileApi.CreateEvent(System.IntPtr.Zero, false, false, null);
         _hidDevice.oWrite.EventHandle = FileApi.CreateEvent(System.IntPtr.Zero, false, false, null);
         _hidDevice.wInReportBufferLength = 0;
         _hidDevice.wOutReportBufferLength = 0;
         _hidDevice.inBufferUsed = 0;
      }

      /// <summary>
      /// Closes the events that Init created; Init has to run again before further reads or writes.
      /// </summary>
      internal void UnInit() {
         FileApi.ResetEvent(_hidDevice.oRead.EventHandle);
         FileApi.CloseHandle(_hidDevice.oRead.EventHandle);
         FileApi.ResetEvent(_hidDevice.oWrite.EventHandle);
         FileApi.CloseHandle(_hidDevice.oWrite.EventHandle);
      }

      /// <summary>
      /// Open device
      /// </summary>
      internal TrackSerialNumbers.HidStatus Open(ushort vid, ushort pid, TrackSerialNumbers pTrackSerialNumbers) {
         IntPtr hHidDeviceHandle = IntPtr.Zero;
         string HID_Serial_Number = "";
         int err = 0;
         int len = 256;
         var handle = Marshal.AllocHGlobal(len);
         
         // Any earlier handle is released first; Close's status is ignored here, so a device that
         // was not open is fine.
         Close();
         // Only list entries that GetSerNums marked as successful can be opened.
         if (pTrackSerialNumbers.deviceStatus != TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS) {
            _strLastError = "pTrackSerialNumbers.deviceStatus != TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS!";
            return TrackSerialNumbers.HidStatus.HID_DEVICE_NOT_OPENED;
         }
         hHidDeviceHandle = OpenDeviceByVidPid(pTrackSerialNumbers.devicePath, vid, pid, ref err);
         // Both this open failure and the serial mismatch below return HID_DEVICE_ALREADY_OPENED;
         // only the text in _strLastError tells them apart.
         if (hHidDeviceHandle == INVALID_HANDLE_VALUE) {
            _strLastError = "hHidDeviceHandle == INVALID_HANDLE_VALUE";
            return TrackSerialNumbers.HidStatus.HID_DEVICE_ALREADY_OPENED;
         }

         if (USBApi.HidD_GetSerialNumberString(hHidDeviceHandle, handle, len)) {
            HID_Serial_Number = Marshal.PtrToStringAuto(handle);
         }
         // Checks the serial again so that the path still belongs to the device that was listed.
         if (pTrackSerialNumbers.serialNum != HID_Serial_Number) {
            _strLastError = "pTrackSerialNumbers.serialNum != HID_Serial_Number";
            return TrackSerialNumbers.HidStatus.HID_DEVICE_ALREADY_OPENED;
         }
         // The device is marked open before its capabilities are read, so even the failure branch
         // below leaves a handle that Close will release.
         _hidDevice.bDeviceOpen = true;
         _hidDevice.hndHidDevice = hHidDeviceHandle;
            IntPtr PreparsedData = IntPtr.Zero;
            if (USBApi.HidD_GetPreparsedData(hHidDeviceHandle, ref PreparsedData)) {
               HIDP_CAPS Capabilities = new HIDP_CAPS();
               if (USBApi.HidP_GetCaps(PreparsedData, ref Capabilities) != 0) {
                  // Report lengths come from the device capabilities. A zero length keeps the
                  // previous value, which Init sets to 0. These lengths are the byte counts given
                  // to WriteFile and ReadFile.
                  if (Capabilities.InputReportByteLength > 0) {
                     _hidDevice.wInReportBufferLength = (ushort)Capabilities.InputReportByteLength;
                  }
                  if (Capabilities.OutputReportByteLength > 0) {
                     _hidDevice.wOutReportBufferLength = (ushort)Capabilities.OutputReportByteLength;
                  }
               }
               POSVERSIONINFOW VersionInfo = new POSVERSIONINFOW();
               VersionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(VersionInfo);
               USBApi.GetVersionEx(ref VersionInfo);
               // Platform 2 is the NT family. From major version 5 up, a minor version of 1 or
               // more gets 512 input buffers and a minor version of 0 gets 200, so version 6.0
               // also gets 200.
               if (VersionInfo.dwPlatformId == 2 && VersionInfo.dwMajorVersion >= 5) {
                  if (VersionInfo.dwMinorVersion >= 1) {
                     USBApi.HidD_SetNumInputBuffers(_hidDevice.hndHidDevice, 512);
                  } else if (VersionInfo.dwMinorVersion == 0) {
                     USBApi.HidD_SetNumInputBuffers(_hidDevice.hndHidDevice, 200);
                  }
               }
               // The preparsed data is needed only to read the capabilities and is freed right
               // after.
               USBApi.HidD_FreePreparsedData(PreparsedData);
               return TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
            } else {
               _strLastError = "return HID_DEVICE_ALREADY_OPENED";
               return TrackSerialNumbers.HidStatus.HID_DEVICE_ALREADY_OPENED;
            }
      }

      /// <summary>
      /// Returns HID_DEVICE_NOT_OPENED when no device is open. When the flag is set but the handle
      /// is zero or invalid, it returns HID_DEVICE_HANDLE_ERROR and the flag stays set.
      /// </summary>
      internal TrackSerialNumbers.HidStatus Close() {
         TrackSerialNumbers.HidStatus retVal = TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
         if (_hidDevice.bDeviceOpen == true) {
            if (_hidDevice.hndHidDevice != System.IntPtr.Zero && _hidDevice.hndHidDevice != INVALID_HANDLE_VALUE) {
               FileApi.CloseHandle(_hidDevice.hndHidDevice);
               _hidDevice.hndHidDevice = INVALID_HANDLE_VALUE;
               _hidDevice.bDeviceOpen = false;
            } else {
               retVal = TrackSerialNumbers.HidStatus.HID_DEVICE_HANDLE_ERROR;
            }
         } else {
            retVal = TrackSerialNumbers.HidStatus.HID_DEVICE_NOT_OPENED;
         }
         return retVal;
      }

      /// <summary>
      /// Sends the buffer in chunks of at most 61 bytes. For 130 bytes: idx 130 sends 61, idx 69
      /// sends 61, and idx 8 sends 8 and sets flag. For 122 bytes, two chunks of 61 bring idx to 0,
      /// and a final empty report with length 0 marks the end.
      /// </summary>
      internal TrackSerialNumbers.HidStatus WriteData(byte[] buffer, int bufferSize, ref bool stop) {
         int i;
         TrackSerialNumbers.HidStatus tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
         Byte flag = 0;
         int idx = bufferSize;
         int size = 0;
         int reportSize = CONST_REPORT_ID;
         int err = 0;
         IntPtr l = (IntPtr)0;
         // The oWrite structure is copied into unmanaged memory so its address stays fixed during
         // the overlapped write; its event handle goes along with it.
         l = Marshal.AllocHGlobal(Marshal.SizeOf(_hidDevice.oWrite));
         Marshal.StructureToPtr(_hidDevice.oWrite, l, false);
         while (idx >= 0 && flag == 0 && tmpStatus == TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS) {
            // stop is checked before every chunk; setting it cancels pending I/O and ends the loop
            // with HID_DEVICE_USER_INTERRUPT.
            if (stop == true) {
               FileApi.CancelIo(_hidDevice.hndHidDevice);
               tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_USER_INTERRUPT;
               break;
            }
            if (idx >= (reportSize - 2)) {
               size = reportSize - 2;
            } else {
               size = idx;
               flag++;
            }
            for (i = 0; i < reportw.Length; i++) {
               reportw[i] = 0x00;
            }
            // Header layout: byte 0 is 63, byte 1 is the payload length plus one, byte 2 is the
            // payload length, and the payload starts at byte 3. A full chunk gives 63, 62, 61.
            reportw[0] = (byte)reportSize;
            reportw[1] = (byte)(size + 1);
            reportw[2] = (byte)(size);
            // bufferSize - idx is the number of bytes already sent, so it serves as the source
            // offset.
            System.Array.Copy(buffer, (bufferSize - idx), reportw, 3, size);

            idx = idx - size;
            if (_hidDevice.bDeviceOpen == true) {
               int cbRet = 0;
               // Writes wOutReportBufferLength bytes of reportw, which is the length taken from
               // the device capabilities in Open.
               if (false == FileApi.WriteFile(_hidDevice.hndHidDevice, reportw, _hidDevice.wOutReportBufferLength, ref cbRet, l)) {
                  err = Marshal.GetLastWin32Error();
                  // ERROR_IO_PENDING is the normal result on an overlapped handle; the code then
                  // waits on the write event for up to uSetReportTimeout.
                  if (err == ERROR_IO_PENDING) {
                     switch (FileApi.WaitForSingleObject(_hidDevice.oWrite.EventHandle, _hidDevice.uSetReportTimeout)) {
                        case WAIT_OBJECT_0:
                           FileApi.GetOverlappedResult(_hidDevice.hndHidDevice, l, ref cbRet, false);
                           break;
                        case WAIT_TIMEOUT:
                           FileApi.CancelIo(_hidDevice.hndHidDevice);
                           tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_TRANSFER_TIMEOUT;
                           break;
                        default:
                           FileApi.CancelIo(_hidDevice.hndHidDevice);
                           tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_TRANSFER_FAILED;
                           break;
                     }
                  } else {
                     _strLastError = $"WriteFile return false. GetLastError=={ err:X8}, message=={MessageFormatter.FormatStringMessage((uint)err)}";
                     FileApi.CancelIo(_hidDevice.hndHidDevice);
                     tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_TRANSFER_FAILED;
                     break;
                  }
               } else {
                  // The write finished at once, without the wait.
                  tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
               }
               // Pauses 10 ms between chunks, but not after the last one.
               if ((tmpStatus == TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS) && (flag == 0)) {
                  System.Threading.Thread.Sleep(10);
               }
            } else {
               tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_NOT_OPENED;
            }
         }
         Marshal.FreeHGlobal(l);
         return tmpStatus;
      }

      /// <summary>
      /// Reads reports until one carries fewer than 61 payload bytes. msTout is the overall
      /// deadline in milliseconds, and each wait lasts at most uGetReportTimeout.
      /// </summary>
      internal TrackSerialNumbers.HidStatus ReadData(byte[] buffer, int bufferSize, ref int nBytesRead, uint msTout, ref bool stop) {
         TrackSerialNumbers.HidStatus tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
         int cbRead = 0;
         int reportSize = CONST_REPORT_ID;
         DateTime StartTime = DateTime.Now;

         nBytesRead = 0;
         uint err;
         IntPtr l = (IntPtr)0;
         // Same unmanaged copy of the overlapped structure as in WriteData, here carrying the read
         // event.
         l = Marshal.AllocHGlobal(Marshal.SizeOf(_hidDevice.oRead));
         Marshal.StructureToPtr(_hidDevice.oRead, l, false);

         while (tmpStatus == TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS) {
            cbRead = 0;
            if (stop == true) {
               FileApi.CancelIo(_hidDevice.hndHidDevice);
               tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_USER_INTERRUPT;
               break;
            }
            if (_hidDevice.bDeviceOpen == false) {
               tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_NOT_OPENED;
               break;
            }
            // Reads wInReportBufferLength bytes into the shared inBuffer.
            if (false == FileApi.ReadFile(_hidDevice.hndHidDevice, _hidDevice.inBuffer, _hidDevice.wInReportBufferLength, ref cbRead, l)) {
               if (Marshal.GetLastWin32Error() == ERROR_IO_PENDING) {
                  err = FileApi.WaitForSingleObject(_hidDevice.oRead.EventHandle, _hidDevice.uGetReportTimeout);
                  // The overall deadline is checked right after every wait, even a successful one,
                  // so it takes precedence over a report that completed late.
                  if ((DateTime.Now - StartTime).TotalMilliseconds > msTout) {
                     FileApi.CancelIo(_hidDevice.hndHidDevice);
                     tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_TRANSFER_TIMEOUT;
                     break;
                  }
                  switch (err) {
                     case WAIT_OBJECT_0:
                        FileApi.GetOverlappedResult(_hidDevice.hndHidDevice, l, ref cbRead, false);
                        break;
                     // A timed-out slice is not an error: the read is cancelled and the loop
                     // issues a new one.
                     case WAIT_TIMEOUT:
                        FileApi.CancelIo(_hidDevice.hndHidDevice);
                        cbRead = 0;
                        break;
                     default:
                        FileApi.CancelIo(_hidDevice.hndHidDevice);
                        tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_TRANSFER_FAILED;
                        break;
                  }
               } else {
                  tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_TRANSFER_FAILED;
                  break;
               }
            }
            // Needs at least 2 bytes; byte 2 of the report gives the payload length.
            if ((tmpStatus == TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS) && (cbRead >= 2)) {
                  // The overflow check runs before the copy, so buffer is never written past
                  // bufferSize.
                  if ((nBytesRead + _hidDevice.inBuffer[2]) > bufferSize) {
                     tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_BUFFER_OVERFLOW;
                     break;
                  }
                  // Reports whose first byte is not 63 are skipped and the loop keeps reading.
                  if (_hidDevice.inBuffer[0] == CONST_REPORT_ID) {
                     System.Array.Copy(_hidDevice.inBuffer, 3, buffer, nBytesRead, _hidDevice.inBuffer[2]);
                     nBytesRead = (nBytesRead + _hidDevice.inBuffer[2]);
                     // A short report ends the transfer. For 61, 61 and 8 byte chunks, nBytesRead
                     // goes 61, 122, 130 and then stops; an empty report adds 0 and also ends it.
                     if (_hidDevice.inBuffer[2] < (reportSize - 2)) {
                        tmpStatus = TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
                        break;
                     }
                  }
               }
         }
         Marshal.FreeHGlobal(l);
         return tmpStatus;
      }

      internal bool IsOpened() {
         return _hidDevice.bDeviceOpen;
      }

      internal TrackSerialNumbers.HidStatus RegisterForDeviceNotification(IntPtr handlerWnd, ref IntPtr diNotifyHandle) {
         DeviceDetector.DEV_BROADCAST_DEVICEINTERFACE DeviceInterface;
         DeviceInterface = new DeviceDetector.DEV_BROADCAST_DEVICEINTERFACE();
         // dbcc_size must hold the structure size for the registration to be accepted.
         DeviceInterface.dbcc_size = (uint)Marshal.SizeOf(DeviceInterface);
         DeviceInterface.dbcc_devicetype = DeviceDetector.DBT_DEVTYP_DEVICEINTERFACE;
         // Filters on the HID interface class so the window is notified only of HID interface
         // arrivals and removals.
         USBApi.HidD_GetHidGuid(ref DeviceInterface.dbcc_classguid);

         IntPtr DeviceInterfacePtr = Marshal.AllocHGlobal((int)DeviceInterface.dbcc_size);
         Marshal.StructureToPtr(DeviceInterface, DeviceInterfacePtr, true);

         // Flag 0 means handlerWnd is treated as a window handle that receives the device change
         // messages.
         diNotifyHandle = DeviceDetector.RegisterDeviceNotification(handlerWnd, DeviceInterfacePtr, 0);

         Marshal.FreeHGlobal(DeviceInterfacePtr);
         // A zero handle means registration failed.
         if (IntPtr.Zero == diNotifyHandle)
            return TrackSerialNumbers.HidStatus.HID_DEVICE_HANDLE_ERROR;
         return TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
      }

      internal TrackSerialNumbers.HidStatus UnRegisterForDeviceNotification(IntPtr diNotifyHandle) {
         // Takes the handle returned by RegisterForDeviceNotification; a nonzero result means
         // success.
         if (DeviceDetector.UnregisterDeviceNotification(diNotifyHandle) != 0) {
            return TrackSerialNumbers.HidStatus.HID_DEVICE_SUCCESS;
         }
         return TrackSerialNumbers.HidStatus.HID_DEVICE_HANDLE_ERROR;
      }
      #endregion Public methods
   }
}
