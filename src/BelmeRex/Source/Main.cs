/*
 * Sits between the main window and MainManager. It creates the manager, loads or creates the
 * authorization key settings, and turns user actions into parameter writes for the modem device.
 * Connection, start-up, shutdown and language calls go to the manager unchanged. The access-level
 * reset and the new-password dialog each clear one shared write list, add a single encoded
 * parameter to it and hand it to the device through Params4Write.
 */
using System;
using System.Text;
using System.Windows;
using System.Net.NetworkInformation;

using CommonNamespace;
using BelmeRex.Modem;


namespace BelmeRex.Source
{
    class Main
    {
        MainWindow _mainWnd;

        MainManager _mainManager;
        internal MainManager MainManager
        {
            get { return _mainManager; }
        }

        /// <summary>
        /// Key settings file under the application's startup folder; when loading it gives null, a
        /// default one is written here.
        /// </summary>
        private string _authSettingsPath = App.StartupPath + "\\Settings\\Exe\\AuthorizationServerKey.txt";
        CommonNamespace.AutorizationClass _auth; 
        CommonNamespace.AuthorizationKeySettings _authSettings;

        /// <summary>
        /// One write list reused by both write requests below; each clears it first, so a request
        /// hands over only its own single write.
        /// </summary>
        ModemDevice.ModemDevice_WriteDataParams _writeDataParams;
        public Main(MainWindow mainWnd, AppSettings appSettings, bool initialize)
        {
            _mainWnd = mainWnd;
            _writeDataParams = new ModemDevice.ModemDevice_WriteDataParams();
            _mainManager = new MainManager(_mainWnd, appSettings);

            // When Load gives null, a default instance is built and saved so that the next start
            // can load it.
            _authSettings = CommonNamespace.AuthorizationKeySettings.Load(_authSettingsPath);

            if (_authSettings == null)
            {
                _authSettings = new CommonNamespace.AuthorizationKeySettings();
                _authSettings.Save(_authSettingsPath);
            }

            _auth = new AutorizationClass(_authSettings);

            // With initialize false the worker thread is not started until Initialize is called.
            if (initialize)
            {
                Initialize();
            }
        }

        internal void Initialize()
        {
            _mainManager.Initialize();
        }

        internal void UnInitialize()
        {
            _mainManager.UnInitialize();
        }

        internal bool OpenConnection
        {
            get { return _mainManager.OpenConnection; }
            set { _mainManager.OpenConnection = value; }
        }

        internal void OnLanguageChanged(System.Globalization.CultureInfo language)
        {
            _mainManager.OnLanguageChanged(language);
        }

        /// <summary>
        /// Returns true when FindAnyKey finds a key (anything other than None_KeyType); the error
        /// text it fills in is discarded.
        /// </summary>
        internal bool FindElectronicKey()
        {
            string strError = "";
            AutorizationClass.KeyType res = _auth.FindAnyKey(ref strError);
            return res != AutorizationClass.KeyType.None_KeyType;
        }

        /// <summary>
        /// length travels as a byte, so only values up to 255 arrive intact; 260 would arrive as 4.
        /// The error text from the key call is copied into strerror whether or not the call
        /// succeeds.
        /// </summary>
        internal bool CryptOnElectronicKey(byte[] array, int length, UInt16 devtype, UInt32 serial, StringByReference strerror)
        {
            string strError = "";
            bool res = _auth.CryptAutorizationData(array, (byte)length, devtype, serial, ref strError);
            strerror.Value = strError;
            return res;
        }

        internal void ResetAccessLevel()
        {            
                if (MessageBox.Show(StringProvider.GetString("ConfigmationResetAccessLevel"),
                                            StringProvider.GetString("MessageBoxes_Confirmation"),
                                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {

                    // The stored user password is cleared and a service command with Cmd 0 is
                    // serialized into a buffer of the command's fixed size.
                    byte[] array = new byte[ModemDevice_ServiceCmd.Size];
                    ModemDevice_ServiceCmd obj = new ModemDevice_ServiceCmd();
                    ModemDevice_ParamsDescr.Param param = null;
                    MainManager.ModemDevice.StrUserPassword = "";
                    param = MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);
                    obj.Clear();
                    obj.Cmd = 0;
                    obj.ToBuffer(array, 0, _mainManager);

                    // Clearing first leaves only this command in the list before it is handed to
                    // the device.
                    _writeDataParams.Clear();
                    _writeDataParams.Params4Write.Add(new ModemDevice.ModemDevice_WriteData(param, array));
                    MainManager.ModemDevice.Params4Write = _writeDataParams;
                }
        }
        internal void NewUserPassword()
        {           
            object res = null;
            byte[] array2, array;
            string[] str = new string[2];
            if (_mainWnd != null)
            {
                // Asks twice, for the password and its confirmation; if either prompt gives null
                // or anything other than a string, the method ends with nothing written.
                for(int i = 0; i<2; i++)
                {
                    res = _mainWnd.RequestUserPassword(
                                                        i == 0?StringProvider.GetString("UserPassword"):StringProvider.GetString("ConfirmUserPassword"),
                                                        StringProvider.GetString("NewPassword"),
                                                        "");
                    if ((res != null) && (res.GetType() == typeof(string)))
                    {
                        str[i] = (string)res;
                    }
                    else
                        return;
                }

                if (str[0].Equals(str[1]))
                {

                    ModemDevice_ParamsDescr.Param param = null;
                    param = MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.UserPasswordSe);
                
                    array = new byte[param.Length];
                    // res still holds the confirmation entry, which equals the first entry at this
                    // point; code page 1251 gives one byte per character.
                    array2 = Encoding.GetEncoding(1251).GetBytes((string)res);

                    // The bytes are fitted to the parameter's length: longer input is cut and
                    // shorter input leaves trailing zeros. With a length of 8, "abc" gives three
                    // bytes and five zeros, and a ten-character password keeps only its first
                    // eight.
                    if (array2.Length > array.Length)
                    {
                        Array.Copy(array2, 0, array, 0, array.Length);
                    }
                    else
                    {
                        Array.Copy(array2, 0, array, 0, array2.Length);
                    }

                    _writeDataParams.Clear();
                    _writeDataParams.Params4Write.Add(new ModemDevice.ModemDevice_WriteData(param, array));
                    MainManager.ModemDevice.Params4Write = _writeDataParams;
                
                }
                else
                    MessageBox.Show(StringProvider.GetString("UserPasswordDoesntMatch"),
                                                StringProvider.GetString("MessageBoxes_Information"),
                                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        internal bool IsService()
        {
            return false;
        }


    }
}
