/*
 * Holds the key strings for the program's text and turns a key into text. Almost every member is a
 * const string whose value is its own identifier, so StringProvider.MenuItemHelp_About is the
 * literal "MenuItemHelp_About"; a few constants carry other text, and eight mutable static fields
 * at the end hold dialog-button words. GetString is the only method. It returns "" for an empty
 * key and otherwise hands the key unchanged to BelmeRex.App.GetString, keeping no state of its
 * own. Callers pick a constant and pass it to GetString, and no call order is needed.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CommonNamespace
{
    /// <summary>
    /// Without an access modifier this class is internal, so only its own assembly can name these
    /// keys, unless access is granted through InternalsVisibleTo. Every member is const or static,
    /// so all use goes through the type name, as in
    /// StringProvider.GetString(StringProvider.GraphDrawing). The compiler copies each const value
    /// into every place that reads it, so an edited literal reaches callers only when they are
    /// recompiled.
    /// </summary>
    class StringProvider
    {
        // Для всех общих аббревиатур.
        public const string Common_Completed = "Common_Completed";
        // Основные параметры программы.
        public const string MainMenuLanguage = "MainMenuLanguage";
        // Ключи таблицы SysProperties в БД.
        public const string AppName = "AppNameUser";
        /// <summary>
        /// AppName, just above, is the one key in this group whose text is not its identifier:
        /// GetString(AppName) passes "AppNameUser". A text entry registered under "AppName" would
        /// not be reached through it. AppDescr and the three keys after it keep the usual rule that
        /// the value equals the name.
        /// </summary>
        public const string AppDescr = "AppDescr";
        public const string AppVersion = "AppVersion";
        public const string AppCompany = "AppCompany";
        public const string AppCopyright = "AppCopyright";
        // Названия формочек и меню.
        public const string About = "About";
        /// <summary>
        /// Form and menu titles share one key space with every other group here. About and
        /// Toolbar_About are different strings, so the same visible word can carry two separate
        /// texts depending on which constant a caller passes to GetString.
        /// </summary>
        public const string GraphDrawing = "GraphDrawing";
        public const string GraphProperties = "GraphProperties";
        // Тексты    
        public const string OperationCompleted = "OperationCompleted";
        /// <summary>
        /// OperationCompleted and OperationFailed are two keys rather than one key with a flag, so
        /// each needs its own text entry. GetString(OperationFailed) sends exactly
        /// "OperationFailed" and appends nothing.
        /// </summary>
        public const string OperationFailed = "OperationFailed";
        public const string UnknownConnectionType = "UnknownConnectionType";
        public const string UnknownProtocolType = "UnknownProtocolType";
        public const string ExitApplication = "ExitApplication";
        // Параметры устройства по умолчанию
        public const string DefaultManuf = "DefaultManuf";
        /// <summary>
        /// The device defaults come back through the same GetString path as any message. A default
        /// device name is whatever text App.GetString holds for "DefaultDevName", not a value
        /// stored in this class. The two DevModification keys differ only in the digits of their
        /// suffix, "11SV" against "01SV", and those digits are part of the lookup text.
        /// </summary>
        public const string DefaultDevName = "DefaultDevName";
        public const string DevModification_11SV = "DevModification_11SV";
        public const string DevModification_01SV = "DevModification_01SV";
        // Тексты с кодами ошибок
        public const string ModbusException_UnknownException = "ModbusException_UnknownException";
        /// <summary>
        /// After UnknownException, the twelve keys from NoError to
        /// GatewayTargetDeviceFailureToResponde follow the numbering of Modbus exception codes 0 to
        /// 11, with Empty1 at position 7 and Empty2 at position 9. Declaration order has no effect
        /// at run time, and this class holds no table from a numeric code to a key, so the caller
        /// must map code 2, for example, to ModbusException_IllegalDataAddress.
        /// </summary>
        public const string ModbusException_NoError = "ModbusException_NoError";
        public const string ModbusException_IllegalFunction = "ModbusException_IllegalFunction";
        public const string ModbusException_IllegalDataAddress = "ModbusException_IllegalDataAddress";
        public const string ModbusException_IllegalDataValue = "ModbusException_IllegalDataValue";
        public const string ModbusException_SlaveDeviceFailure = "ModbusException_SlaveDeviceFailure";
        public const string ModbusException_Acknowledge = "ModbusException_Acknowledge";
        public const string ModbusException_SlaveDeviceBusy = "ModbusException_SlaveDeviceBusy";
        public const string ModbusException_Empty1 = "ModbusException_Empty1";
        public const string ModbusException_MemoryParityError = "ModbusException_MemoryParityError";
        public const string ModbusException_Empty2 = "ModbusException_Empty2";
        public const string ModbusException_GatewayPathAnavalible = "ModbusException_GatewayPathAnavalible";
        public const string ModbusException_GatewayTargetDeviceFailureToResponde = "ModbusException_GatewayTargetDeviceFailureToResponde";
        // Тексты ошибок регистров
        public const string ModbusASTException_nonstandart_error_modbus = "ModbusASTException_nonstandart_error_modbus";
        /// <summary>
        /// These sixteen ModbusASTException keys run from nonstandart to
        /// firmware_update_in_progress. Each keeps the lower-case, underscore-joined tail of its
        /// name inside the key text, for example
        /// "ModbusASTException_pass_access_needed_error_modbus". GetString passes the literal
        /// exactly as written, case included, so a text entry has to use that same text.
        /// </summary>
        public const string ModbusASTException_ble_interface_only_error_modbus = "ModbusASTException_ble_interface_only_error_modbus";
        public const string ModbusASTException_unavailable_when_gsm_active_error_modbus = "ModbusASTException_unavailable_when_gsm_active_error_modbus";
        public const string ModbusASTException_pass_access_needed_error_modbus = "ModbusASTException_pass_access_needed_error_modbus";
        public const string ModbusASTException_key_button_access_needed_error_modbus = "ModbusASTException_key_button_access_needed_error_modbus";
        public const string ModbusASTException_button_access_needed_error_modbus = "ModbusASTException_button_access_needed_error_modbus";
        public const string ModbusASTException_abonent_inactive_error_modbus = "ModbusASTException_abonent_inactive_error_modbus";
        public const string ModbusASTException_server_inactive_error_modbus = "ModbusASTException_server_inactive_error_modbus";
        public const string ModbusASTException_command_is_executing_error_modbus = "ModbusASTException_command_is_executing_error_modbus";
        public const string ModbusASTException_invalid_sms_number_error_modbus = "ModbusASTException_invalid_sms_number_error_modbus";
        public const string ModbusASTException_firmware_update_forbidden_error_modbus = "ModbusASTException_firmware_update_forbidden_error_modbus";
        public const string ModbusASTException_only_one_sim_available_error_modbus = "ModbusASTException_only_one_sim_available_error_modbus";
        public const string ModbusASTException_gsm_task_active_error_modbus = "ModbusASTException_gsm_task_active_error_modbus";
        public const string ModbusASTException_invalid_firmware_error_modbus = "ModbusASTException_invalid_firmware_error_modbus";
        public const string ModbusASTException_invalid_firmware_crc_error_modbus = "ModbusASTException_invalid_firmware_crc_error_modbus";
        public const string ModbusASTException_firmware_update_in_progress_error_modbus = "ModbusASTException_firmware_update_in_progress_error_modbus";
        // Тексты логических ошибок
        public const string ModbusLogicError_UnknownFunction = "ModbusLogicError_UnknownFunction";
        /// <summary>
        /// Four logic-error keys share the ModbusLogicError_ prefix, unlike the ModbusException_
        /// keys above. A key string can therefore be sorted by prefix alone:
        /// "ModbusLogicError_WrongNumberOfBytesReceived".StartsWith("ModbusLogicError_") is true,
        /// and it is false for every ModbusException_ key.
        /// </summary>
        public const string ModbusLogicError_UnknownFunctionInReply = "ModbusLogicError_UnknownFunctionInReply";
        public const string ModbusLogicError_WrongReplyFormat = "ModbusLogicError_WrongReplyFormat";
        public const string ModbusLogicError_WrongNumberOfBytesReceived = "ModbusLogicError_WrongNumberOfBytesReceived";
        /// <summary>
        /// The MessageBoxes keys come right after the logic errors, but the headings in this class
        /// are only source comments and group nothing at run time. There are four of them:
        /// Exception, Information, Confirmation and Error, each looked up on its own.
        /// </summary>
        public const string MessageBoxes_Exception = "MessageBoxes_Exception";
        public const string MessageBoxes_Information = "MessageBoxes_Information";
        public const string MessageBoxes_Confirmation = "MessageBoxes_Confirmation";
        public const string MessageBoxes_Error = "MessageBoxes_Error";
        /// <summary>
        /// The Commands_ keys stay separate from the MenuItemActions_ and Toolbar_ keys even where
        /// the last word matches. Commands_Connect, MenuItemActions_Connect and Toolbar_Connect are
        /// three different strings, so they are three lookups and three text entries.
        /// </summary>
        public const string Commands_Connect = "Commands_Connect";
        public const string Commands_Disconnect = "Commands_Disconnect";
        public const string Commands_DiagnosticsSetup = "Commands_DiagnosticsSetup";
        public const string Commands_UserPasswordSetup = "Commands_UserPasswordSetup";
        public const string Commands_ResetAccesLevel = "Commands_ResetAccesLevel";
        /// <summary>
        /// SerialPortDoesntExist has no group prefix. Nothing in this class depends on prefixes, so
        /// an unprefixed key is looked up the same way as any other.
        /// </summary>
        public const string SerialPortDoesntExist = "SerialPortDoesntExist";
        // MenuItems
        // MenuItems->Data
        public const string MenuItemData = "MenuItemData";
        /// <summary>
        /// The menu keys follow a parent and child pattern: a bare key for the menu, such as
        /// MenuItemData, then that name plus an underscore and the item for each entry. Since the
        /// value equals the identifier, nameof(MenuItemData_Clear) and MenuItemData_Clear give the
        /// same text. Renaming the field leaves the literal unchanged, while editing the literal
        /// changes what App.GetString receives.
        /// </summary>
        public const string MenuItemData_Clear = "MenuItemData_Clear";
        public const string MenuItemData_SaveAs = "MenuItemData_SaveAs";
        // MenuItems->File
        public const string MenuItemFile = "MenuItemFile";
        public const string MenuItemFile_Exit = "MenuItemFile_Exit";
        // MenuItems->View
        public const string MenuItemView = "MenuItemView";
        /// <summary>
        /// MenuItemView_Monitor and MenuItemView_MonitorTitle are two keys for one menu entry. The
        /// item text and the title text can therefore differ, and editing one entry leaves the
        /// other as it was.
        /// </summary>
        public const string MenuItemView_Monitor = "MenuItemView_Monitor";
        public const string MenuItemView_MonitorTitle = "MenuItemView_MonitorTitle";
        // MenuItems->Actions
        public const string MenuItemActions = "MenuItemActions";
        /// <summary>
        /// Five action entries sit under the MenuItemActions heading key, from Connect to
        /// ResetGraph. Each is a full key of its own; no entry inherits text from the heading.
        /// </summary>
        public const string MenuItemActions_Connect = "MenuItemActions_Connect";
        public const string MenuItemActions_DiagnosticsSetup = "MenuItemActions_DiagnosticsSetup";
        public const string MenuItemActions_ResetAccessLevel = "MenuItemActions_ResetAccessLevel";
        public const string MenuItemActions_NewUserPassword = "MenuItemActions_NewUserPassword";
        public const string MenuItemActions_ResetGraph = "MenuItemActions_ResetGraph";
        // MenuItems->Settings
        public const string MenuItemSettings = "MenuItemSettings";
        public const string MenuItemSettings_Parameters = "MenuItemSettings_Parameters";
        public const string MenuItemSettings_ConnectionList = "MenuItemSettings_ConnectionList";
        // MenuItems->PiterflowData
        public const string MenuItemPiterflowData = "MenuItemPiterflowData";
        /// <summary>
        /// MenuItemPiterflowData heads two entries, Save and OpenAndWrite. These keys supply text
        /// only: GetString returns a string and triggers no save or write.
        /// </summary>
        public const string MenuItemPiterflowData_Save = "MenuItemPiterflowData_Save";
        public const string MenuItemPiterflowData_OpenAndWrite = "MenuItemPiterflowData_OpenAndWrite";
        // MenuItems->Help
        public const string MenuItemHelp = "MenuItemHelp";
        /// <summary>
        /// The help menu has the heading key and two entries, About and QuickStart.
        /// MenuItemHelp_About and the plain About key above are distinct strings, so they are
        /// looked up separately.
        /// </summary>
        public const string MenuItemHelp_About = "MenuItemHelp_About";
        public const string MenuItemHelp_QuickStart = "MenuItemHelp_QuickStart";
        // Панель CommunicationChannel Control
        public const string CommunicationChannel_Stop = "CommunicationChannel_Stop";
        /// <summary>
        /// Six CommunicationChannel_ keys name channel steps: Stop, OpenAttempt, SetDTR, SetRTS,
        /// Opened and Disconnect. DTR and RTS are the usual serial-port control lines, but these
        /// keys only pick text about them and change no port state.
        /// </summary>
        public const string CommunicationChannel_OpenAttempt = "CommunicationChannel_OpenAttempt";
        public const string CommunicationChannel_SetDTR = "CommunicationChannel_SetDTR";
        public const string CommunicationChannel_SetRTS = "CommunicationChannel_SetRTS";
        public const string CommunicationChannel_Opened = "CommunicationChannel_Opened";
        public const string CommunicationChannel_Disconnect = "CommunicationChannel_Disconnect";
        
        // Status для GetQueryStatus
        public const string fSuccess = "fSuccess";
        /// <summary>
        /// The six keys from fSuccess to fUnexpectedLength are result words. Because they are
        /// const, a switch over a key string can use them as case labels, which the static OK and
        /// Cancel fields at the end cannot do. This class has no mapping from a status value to one
        /// of these keys, so the caller chooses which key to pass.
        /// </summary>
        public const string fFail = "fFail";
        public const string fTimeout = "fTimeout";
        public const string fInterrupt = "fInterrupt";
        public const string fUnexpectedState = "fUnexpectedState";
        public const string fUnexpectedLength = "fUnexpectedLength";

        // Названия групп
        public const string Queries_GetVersion = "Queries_GetVersion";
        /// <summary>
        /// Eleven Queries_ keys, from GetVersion to GetRegisterData, give each query group a name
        /// text. They identify nothing in a request themselves; GetString(Queries_GetStatus) only
        /// returns the text for "Queries_GetStatus".
        /// </summary>
        public const string Queries_GetAllParams = "Queries_GetAllParams";
        public const string Queries_GetMutableParams = "Queries_GetMutableParams";
        public const string Queries_GetDebugParams = "Queries_GetDebugParams";
        public const string Queries_GetSettings = "Queries_GetSettings";
        public const string Queries_GetStatus = "Queries_GetStatus";
        public const string Queries_GetBatterySetup = "Queries_GetBatterySetup";
        public const string Queries_GetAuthorization = "Queries_GetAuthorization";
        public const string Queries_GetManufactureData = "Queries_GetManufactureData";
        public const string Queries_GetRegisterInfo = "Queries_GetRegisterInfo";
        public const string Queries_GetRegisterData = "Queries_GetRegisterData";
        // Состояния связи
        public const string ConnectionStatus_DisconnectedFrom = "ConnectionStatus_DisconnectedFrom";
        /// <summary>
        /// The connection states come in three pairs: Disconnected and DisconnectedFrom, Connecting
        /// and ConnectingTo, Paired and PairedWith. A state shown both with and without a peer name
        /// therefore needs both entries. GetString returns plain text, so any peer name has to be
        /// joined on by the caller.
        /// </summary>
        public const string ConnectionStatus_Disconnected = "ConnectionStatus_Disconnected";
        public const string ConnectionStatus_Connecting = "ConnectionStatus_Connecting";
        public const string ConnectionStatus_ConnectingTo = "ConnectionStatus_ConnectingTo";
        public const string ConnectionStatus_Paired = "ConnectionStatus_Paired";
        public const string ConnectionStatus_PairedWith = "ConnectionStatus_PairedWith";
        // Статусы выполнения запросов к прибору
        public const string Status_Conection = "Status_Conection";
        /// <summary>
        /// Five request-status keys. Status_WriteExecute and Status_WriteExecuteLeft are separate
        /// texts, and GetString returns each one unchanged, so any number shown with the second has
        /// to be added by the caller.
        /// </summary>
        public const string Status_Success = "Status_Success";
        public const string Status_Failure = "Status_Failure";
        public const string Status_WriteExecute = "Status_WriteExecute";
        public const string Status_WriteExecuteLeft = "Status_WriteExecuteLeft";
        // Сообщения
        public const string ModbusInformation_ReadRegistersFromAddr = "ModbusInformation_ReadRegistersFromAddr";
        /// <summary>
        /// The three ModbusInformation keys contain no address or count. A message such as a read
        /// starting at address 40 for 8 registers is built by joining the text for
        /// ReadRegistersFromAddr and RegistersAmount with those numbers outside this class.
        /// </summary>
        public const string ModbusInformation_WriteRegistersFromAddr = "ModbusInformation_WriteRegistersFromAddr";
        public const string ModbusInformation_RegistersAmount = "ModbusInformation_RegistersAmount";
        // Сообщения панели общих (сводных) параметров прибора
        public const string Messages_ReadParam = "Messages_ReadParam";
        /// <summary>
        /// These Messages_ keys cover read, write, start and end of write, access problems and key
        /// errors. The three *_needed keys at the end have names close to the ModbusASTException
        /// access keys, but they are different strings, so each set needs its own text.
        /// </summary>
        public const string Messages_WriteParam = "Messages_WriteParam";
        public const string Messages_StartWriteParam = "Messages_StartWriteParam";
        public const string Messages_EndWriteParam = "Messages_EndWriteParam";
        public const string Messages_InsufficientAccess = "Messages_InsufficientAccess";
        public const string Messages_ValueEquals = "Messages_ValueEquals";
        public const string Messages_HardwareProtectMustBeRemoved = "Messages_HardwareProtectMustBeRemoved";
        public const string Messages_ForTheParameterWithAddress = "Messages_ForTheParameterWithAddress";
        public const string Messages_ElectronicKeyNotFound = "Messages_ElectronicKeyNotFound";
        public const string Messages_ElectronicKeyUsageFail = "Messages_ElectronicKeyUsageFail";
        public const string Messages_passAccess_needed = "Messages_passAccess_needed";
        public const string Messages_buttonAccess_needed = "Messages_buttonAccess_needed";
        public const string Messages_keyAccess_needed = "Messages_keyAccess_needed";
        // Аппаратный ключ доступа
        public const string UsbAccessKey_NotFound = "UsbAccessKey_NotFound";
        /// <summary>
        /// Seven UsbAccessKey_ keys, from NotFound to ReadError. A read timeout, an interrupted
        /// read and a failed read get three separate keys, the same three-way split as fTimeout,
        /// fInterrupt and fFail, but under different text.
        /// </summary>
        public const string UsbAccessKey_FailToOpenUSBConnection = "UsbAccessKey_FailToOpenUSBConnection";
        public const string UsbAccessKey_FailToWrite = "UsbAccessKey_FailToWrite";
        public const string UsbAccessKey_FoundSuccessfully = "UsbAccessKey_FoundSuccessfully";
        public const string UsbAccessKey_ReadInterrupted = "UsbAccessKey_ReadInterrupted";
        public const string UsbAccessKey_ReadTimeout = "UsbAccessKey_ReadTimeout";
        public const string UsbAccessKey_ReadError = "UsbAccessKey_ReadError";
        // Сообщения панели монитора
        public const string EnterValue = "EnterValue";
        /// <summary>
        /// The monitor prompts include UserPassword and ConfirmUserPassword. The
        /// PiterflowParameters_ group has keys with the same two endings behind its prefix, so
        /// "UserPassword" and "PiterflowParameters_UserPassword" are different keys. These are
        /// label keys only, and no password value is held in this class.
        /// </summary>
        public const string EnterPassword = "EnterPassword";
        public const string UserPassword = "UserPassword";
        public const string ConfirmUserPassword = "ConfirmUserPassword";
        public const string CurrentPassword = "CurrentPassword";
        public const string NewPassword = "NewPassword";
        public const string DiagnosticsSetup = "DiagnosticsSetup";
        public const string LocalComputerTime = "LocalComputerTime";
        // Параметры на закладках настроек проги
        public const string AppSettings_Parameters = "AppSettings_Parameters";
        /// <summary>
        /// The AppSettings keys form a tree through underscores. AppSettings_Connection heads the
        /// group, AppSettings_Connection_Type is a field in it, and
        /// AppSettings_Connection_Type_Bluetooth is one value of that field. GetString passes the
        /// full text, for example "AppSettings_Connection_IPPort", as one key and does not fall
        /// back to a shorter parent key.
        /// </summary>
        public const string AppSettings_Common = "AppSettings_Common";
        public const string AppSettings_Connection = "AppSettings_Connection";
        public const string AppSettings_Connection_Type = "AppSettings_Connection_Type";
        public const string AppSettings_Connection_CommPort = "AppSettings_Connection_CommPort";
        public const string AppSettings_Connection_BaudRate = "AppSettings_Connection_BaudRate";
        public const string AppSettings_Connection_IPAddr = "AppSettings_Connection_IPAddr";
        public const string AppSettings_Connection_IPPort = "AppSettings_Connection_IPPort";
        public const string AppSettings_Connection_Phone = "AppSettings_Connection_Phone";
        public const string AppSettings_Connection_Protocol = "AppSettings_Connection_Protocol";            
        public const string AppSettings_Connection_ReadoutPeriod = "AppSettings_Connection_ReadoutPeriod";
        // Значение в выпадающем списке Тип в закладке выбора параметров
        public const string AppSettings_Connection_Type_Bluetooth = "AppSettings_Connection_Type_Bluetooth";
        /// <summary>
        /// Four connection-type value keys: Bluetooth, Direct, IpNet and Modem. The
        /// ConnectionListTab_ keys further down cover three of these types again (Direct, Modem,
        /// IPNetwork) under different text, so one type can have two separate labels.
        /// </summary>
        public const string AppSettings_Connection_Type_Direct = "AppSettings_Connection_Type_Direct";
        public const string AppSettings_Connection_Type_IpNet = "AppSettings_Connection_Type_IpNet";
        public const string AppSettings_Connection_Type_Modem = "AppSettings_Connection_Type_Modem";
        //
        public const string AppSettings_ParameterNotChosen = "AppSettings_ParameterNotChosen";
        /// <summary>
        /// AppSettings_ParameterNotChosen shares only the prefix with the graph keys that follow
        /// it. Under the AppSettings_Graph heading key there are five field keys: MinHistoryDepth,
        /// PointsOnGraph, Drawing, LeftSubband and RightSubband.
        /// </summary>
        public const string AppSettings_Graph = "AppSettings_Graph";
        public const string AppSettings_Graph_MinHistoryDepth = "AppSettings_Graph_MinHistoryDepth";
        public const string AppSettings_Graph_PointsOnGraph = "AppSettings_Graph_PointsOnGraph";
        public const string AppSettings_Graph_Drawing = "AppSettings_Graph_Drawing";
        public const string AppSettings_Graph_LeftSubband = "AppSettings_Graph_LeftSubband";
        public const string AppSettings_Graph_RightSubband = "AppSettings_Graph_RightSubband";
        /// <summary>
        /// The EtalonFlow settings have numbered keys Etalon1 to Etalon4. The graph data-source
        /// list further down has its own GraphPropertiesDlg_DataSource_Etalon1 to Etalon4, so the
        /// four sources have two independent sets of text, and a new fifth one would need a key in
        /// each set.
        /// </summary>
        public const string AppSettings_EtalonFlow = "AppSettings_EtalonFlow";
        public const string AppSettings_EtalonFlow_Readout = "AppSettings_EtalonFlow_Readout";
        public const string AppSettings_EtalonFlow_Etalon1 = "AppSettings_EtalonFlow_Etalon1";
        public const string AppSettings_EtalonFlow_Etalon2 = "AppSettings_EtalonFlow_Etalon2";
        public const string AppSettings_EtalonFlow_Etalon3 = "AppSettings_EtalonFlow_Etalon3";
        public const string AppSettings_EtalonFlow_Etalon4 = "AppSettings_EtalonFlow_Etalon4";
        public const string AppSettings_EtalonFlow_FreuencymeterIp = "AppSettings_EtalonFlow_FreuencymeterIp";
        public const string AppSettings_EtalonFlow_FreuencymeterKWeight = "AppSettings_EtalonFlow_FreuencymeterKWeight";
        public const string AppSettings_EtalonFlow_FreuencymeterChannelNo = "AppSettings_EtalonFlow_FreuencymeterChannelNo";
        public const string AppSettings_EtalonFlow_EtalonCalculation = "AppSettings_EtalonFlow_EtalonCalculation";
        public const string AppSettings_EtalonFlow_CalculationMaxError = "AppSettings_EtalonFlow_CalculationMaxError";
        public const string AppSettings_EtalonFlow_CalculationMaxPoints = "AppSettings_EtalonFlow_CalculationMaxPoints";
        public const string AppSettings_EtalonFlow_ConstantUsage = "AppSettings_EtalonFlow_ConstantUsage";
        public const string AppSettings_EtalonFlow_UseConstantLowPoint = "AppSettings_EtalonFlow_UseConstantLowPoint";
        public const string AppSettings_EtalonFlow_UseConstantHighPoint = "AppSettings_EtalonFlow_UseConstantHighPoint";
        /// <summary>
        /// ThresholdZero, ThresholdBottom and ThresholdTop here are full prefixed keys. The
        /// toolbar's Zero, Bottom and Top keys further down are the bare words "Zero", "Bottom" and
        /// "Top", so calibration and toolbar show these words through separate lookups.
        /// </summary>
        public const string AppSettings_Calibration = "AppSettings_Calibration";
        public const string AppSettings_Calibration_AverageSamplesCount = "AppSettings_Calibration_AverageSamplesCount";
        public const string AppSettings_Calibration_UseConstant = "AppSettings_Calibration_UseConstant";
        public const string AppSettings_Calibration_UseFrequencymeter = "AppSettings_Calibration_UseFrequencymeter";
        public const string AppSettings_Calibration_EtalonFlow = "AppSettings_Calibration_EtalonFlow";
        public const string AppSettings_Calibration_ConstantsEtalonDischarge = "AppSettings_Calibration_ConstantsEtalonDischarge";
        public const string AppSettings_Calibration_Average = "AppSettings_Calibration_Average";
        public const string AppSettings_Calibration_ConstantsAdcCodes = "AppSettings_Calibration_ConstantsAdcCodes";
        public const string AppSettings_Calibration_ThresholdZero = "AppSettings_Calibration_ThresholdZero";
        public const string AppSettings_Calibration_ThresholdBottom = "AppSettings_Calibration_ThresholdBottom";
        public const string AppSettings_Calibration_ThresholdTop = "AppSettings_Calibration_ThresholdTop"; 
        // Параметры устройства
        public const string PiterflowParameters_DeviceType = "PiterflowParameters_DeviceType";
        /// <summary>
        /// This PiterflowParameters_ block is the largest group in the class, with one key per
        /// parameter name from DeviceType to ArchiveType. The order of the fields has no effect,
        /// and no key here carries an address or data type. A parameter is linked to its text only
        /// by the caller passing the matching constant.
        /// </summary>
        public const string PiterflowParameters_SoftwareVersion = "PiterflowParameters_SoftwareVersion";
        public const string PiterflowParameters_HardwareVersion= "PiterflowParameters_HardwareVersion";
        public const string PiterflowParameters_SoftwareCRC = "PiterflowParameters_SoftwareCRC";
        public const string PiterflowParameters_SoftwareVersionInt = "PiterflowParameters_SoftwareVersionInt";
        public const string PiterflowParameters_StatusRegister = "PiterflowParameters_StatusRegister";
        public const string PiterflowParameters_ACoef = "PiterflowParameters_ACoef";
        public const string PiterflowParameters_BCoef = "PiterflowParameters_BCoef";
        public const string PiterflowParameters_SoftwareVersionNonMetrologic = "PiterflowParameters_SoftwareVersionNonMetrologic";
        public const string PiterflowParameters_VersionTextInfo = "PiterflowParameters_VersionTextInfo";
        /// <summary>
        /// CharsAfterDotA, CharsAfterDotB and CharsAfterDotI differ only in their last letter, and
        /// that letter is part of the lookup text. A key built as
        /// "PiterflowParameters_CharsAfterDot" + "B" matches the second one.
        /// </summary>
        public const string PiterflowParameters_CharsAfterDotA = "PiterflowParameters_CharsAfterDotA";
        public const string PiterflowParameters_CharsAfterDotB = "PiterflowParameters_CharsAfterDotB";
        public const string PiterflowParameters_CharsAfterDotI = "PiterflowParameters_CharsAfterDotI";
        public const string PiterflowParameters_HardwareStatus = "PiterflowParameters_HardwareStatus";
        public const string PiterflowParameters_NamurMaskedValue = "PiterflowParameters_NamurMaskedValue";
        public const string PiterflowParameters_Discharge = "PiterflowParameters_Discharge";
        public const string PiterflowParameters_ErrorCodeOld = "PiterflowParameters_ErrorCodeOld";
        /// <summary>
        /// The integral keys IntergalPlus and IntergalMinus are looked up exactly as spelled in
        /// their literals, so a text entry has to carry that same spelling to be found.
        /// </summary>
        public const string PiterflowParameters_IntergalPlus = "PiterflowParameters_IntergalPlus";
        public const string PiterflowParameters_IntergalMinus = "PiterflowParameters_IntergalMinus";
        public const string PiterflowParameters_NarabotkaTime = "PiterflowParameters_NarabotkaTime";
        public const string PiterflowParameters_AdcCode = "PiterflowParameters_AdcCode";
        public const string PiterflowParameters_NarabotkaTimeError = "PiterflowParameters_NarabotkaTimeError";
        public const string PiterflowParameters_WaterResist = "PiterflowParameters_WaterResist";
        public const string PiterflowParameters_AdcCodeNotFiltered = "PiterflowParameters_AdcCodeNotFiltered";
        public const string PiterflowParameters_CoilInductivity = "PiterflowParameters_CoilInductivity";
        public const string PiterflowParameters_CoilCurrent = "PiterflowParameters_CoilCurrent";
        public const string PiterflowParameters_CoilResistance = "PiterflowParameters_CoilResistance";
        public const string PiterflowParameters_PowerVoltage = "PiterflowParameters_PowerVoltage";
        public const string PiterflowParameters_CoilTemperature = "PiterflowParameters_CoilTemperature";
        public const string PiterflowParameters_CoilCurrentDuringCalibr = "PiterflowParameters_CoilCurrentDuringCalibr";
        public const string PiterflowParameters_AccessLevel = "PiterflowParameters_AccessLevel";
        public const string PiterflowParameters_AuthorizationArray = "PiterflowParameters_AuthorizationArray";
        public const string PiterflowParameters_UserPassword = "PiterflowParameters_UserPassword";
        public const string PiterflowParameters_ConfirmUserPassword = "PiterflowParameters_ConfirmUserPassword";
        /// <summary>
        /// Q1 with U1 and Q2 with U2 are declared as pairs, and Zero follows as a fifth key. Each
        /// is its own lookup, so showing a pair takes two calls, GetString(PiterflowParameters_Q1)
        /// and GetString(PiterflowParameters_U1).
        /// </summary>
        public const string PiterflowParameters_Q1 = "PiterflowParameters_Q1";
        public const string PiterflowParameters_U1 = "PiterflowParameters_U1";
        public const string PiterflowParameters_Q2 = "PiterflowParameters_Q2";
        public const string PiterflowParameters_U2 = "PiterflowParameters_U2";
        public const string PiterflowParameters_Zero = "PiterflowParameters_Zero";
        public const string PiterflowParameters_RTCCorrectionLimit = "PiterflowParameters_RTCCorrectionLimit";
        public const string PiterflowParameters_RTCCorrectionValue = "PiterflowParameters_RTCCorrectionValue";
        public const string PiterflowParameters_ComparatorF1 = "PiterflowParameters_ComparatorF1";
        public const string PiterflowParameters_ComparatorF2 = "PiterflowParameters_ComparatorF2";
        public const string PiterflowParameters_NetAddress = "PiterflowParameters_NetAddress";
        public const string PiterflowParameters_MeasuringPeriodBattery = "PiterflowParameters_MeasuringPeriodBattery";
        public const string PiterflowParameters_MeasuringPeriodExtPower = "PiterflowParameters_MeasuringPeriodExtPower";
        public const string PiterflowParameters_MagnitSensitivityThreshold = "PiterflowParameters_MagnitSensitivityThreshold";
        public const string PiterflowParameters_F1Type = "PiterflowParameters_F1Type";
        public const string PiterflowParameters_F2Type = "PiterflowParameters_F2Type";
        public const string PiterflowParameters_ImpulseWeight = "PiterflowParameters_ImpulseWeight";
        public const string PiterflowParameters_ImpulseWeightTemporary = "PiterflowParameters_ImpulseWeightTemporary";
        public const string PiterflowParameters_Test500HzStart = "PiterflowParameters_Test500HzStart";
        public const string PiterflowParameters_DU = "PiterflowParameters_DU";
        public const string PiterflowParameters_Nakachka = "PiterflowParameters_Nakachka";
        public const string PiterflowParameters_Class = "PiterflowParameters_Class";
        public const string PiterflowParameters_MaxFlowFloat = "PiterflowParameters_MaxFlowFloat";
        public const string PiterflowParameters_MaxFlowInt = "PiterflowParameters_MaxFlowInt";
        public const string PiterflowParameters_SerialNumber = "PiterflowParameters_SerialNumber";
        public const string PiterflowParameters_CutoffThreshold = "PiterflowParameters_CutoffThreshold";
        /// <summary>
        /// RTCBcd and RTCBin differ only in the Bcd and Bin suffix, which match the two well-known
        /// encodings of a number, binary-coded decimal and plain binary. The keys only select text
        /// and do no conversion between the two.
        /// </summary>
        public const string PiterflowParameters_RTCBcd = "PiterflowParameters_RTCBcd";
        public const string PiterflowParameters_RTCBin = "PiterflowParameters_RTCBin";
        public const string PiterflowParameters_MagnitZero = "PiterflowParameters_MagnitZero";
        public const string PiterflowParameters_FilterConst = "PiterflowParameters_FilterConst";
        public const string PiterflowParameters_FilterRateLimit = "PiterflowParameters_FilterRateLimit";
        /// <summary>
        /// Three Imitation keys, for ADC, Discharge and Namur. Each is a plain text key: calling
        /// GetString with it returns a string and sets nothing on a device.
        /// </summary>
        public const string PiterflowParameters_ADCImitation = "PiterflowParameters_ADCImitation";
        public const string PiterflowParameters_DischargeImitation = "PiterflowParameters_DischargeImitation";
        public const string PiterflowParameters_NamurImitation = "PiterflowParameters_NamurImitation";
        public const string PiterflowParameters_MotherboardId = "PiterflowParameters_MotherboardId";
        public const string PiterflowParameters_DiagnosticFlags = "PiterflowParameters_DiagnosticFlags";
        public const string PiterflowParameters_ExtScreens = "PiterflowParameters_ExtScreens";
        public const string PiterflowParameters_DeviceModification = "PiterflowParameters_DeviceModification";
        /// <summary>
        /// Battery keys run from BatteryCapacityInitial to BatteryWarningLevelProc, with threshold
        /// keys between them. BatteryCapacityCurrentProc is declared apart, after
        /// ConfigmationResetAccessLevel, but it resolves the same way, since position in the file
        /// does not matter.
        /// </summary>
        public const string PiterflowParameters_BatteryCapacityInitial = "PiterflowParameters_BatteryCapacityInitial";
        public const string PiterflowParameters_BatteryCapacityCurrent = "PiterflowParameters_BatteryCapacityCurrent";
        public const string PiterflowParameters_BatteryCapacitySetCmd = "PiterflowParameters_BatteryCapacitySetCmd";
        public const string PiterflowParameters_NoDischargeThreshold = "PiterflowParameters_NoDischargeThreshold";
        public const string PiterflowParameters_BreakoutThreshold = "PiterflowParameters_BreakoutThreshold";
        public const string PiterflowParameters_LeakageThresholdMaxFlow = "PiterflowParameters_LeakageThresholdMaxFlow";
        public const string PiterflowParameters_LeakageThresholdTime = "PiterflowParameters_LeakageThresholdTime";
        public const string PiterflowParameters_BatteryWarningLevel = "PiterflowParameters_BatteryWarningLevel";
        public const string PiterflowParameters_BatteryAlarmLevel = "PiterflowParameters_BatteryAlarmLevel";
        public const string PiterflowParameters_BatteryWarningLevelProc = "PiterflowParameters_BatteryWarningLevelProc";
        public const string PiterflowParameters_ShortcircuitThreshold = "PiterflowParameters_ShortcircuitThreshold";
        public const string PiterflowParameters_DirtThreshold = "PiterflowParameters_DirtThreshold";
        public const string PiterflowParameters_NoWaterThreshold = "PiterflowParameters_NoWaterThreshold";
        public const string PiterflowParameters_ZeroValuesMagnit = "PiterflowParameters_ZeroValuesMagnit";
        /// <summary>
        /// The Namur diagnostics keys are NonMasked and Masked, then seven mask keys: Off, M, S, C,
        /// F, OutputF1 and OutputF2. The single letters are used as they stand in the key text, so
        /// "PiterflowParameters_DiagnosticsMaskC" is what GetString passes for the C mask.
        /// </summary>
        public const string PiterflowParameters_DiagnosticsNamurNonMasked = "PiterflowParameters_DiagnosticsNamurNonMasked";
        public const string PiterflowParameters_DiagnosticsNamurMasked = "PiterflowParameters_DiagnosticsNamurMasked";
        public const string PiterflowParameters_DiagnosticsMaskOff = "PiterflowParameters_DiagnosticsMaskOff";
        public const string PiterflowParameters_DiagnosticsMaskM = "PiterflowParameters_DiagnosticsMaskM";
        public const string PiterflowParameters_DiagnosticsMaskS = "PiterflowParameters_DiagnosticsMaskS";
        public const string PiterflowParameters_DiagnosticsMaskC = "PiterflowParameters_DiagnosticsMaskC";
        public const string PiterflowParameters_DiagnosticsMaskF = "PiterflowParameters_DiagnosticsMaskF";
        public const string PiterflowParameters_DiagnosticsMaskOutputF1 = "PiterflowParameters_DiagnosticsMaskOutputF1";
        public const string PiterflowParameters_DiagnosticsMaskOutputF2 = "PiterflowParameters_DiagnosticsMaskOutputF2";
        public const string PiterflowParameters_InductorCurrent = "PiterflowParameters_InductorCurrent";
        public const string PiterflowParameters_InductorAndMeasurementTurnOff = "PiterflowParameters_InductorAndMeasurementTurnOff";
        public const string PiterflowParameters_ShortcircuitAdc = "PiterflowParameters_ShortcircuitAdc";
        public const string PiterflowParameters_IntegrateFiltered = "PiterflowParameters_IntegrateFiltered";
        public const string PiterflowParameters_ManufactureText = "PiterflowParameters_ManufactureText";
        public const string PiterflowParameters_ModelText = "PiterflowParameters_ModelText";
        public const string PiterflowParameters_ArchiveType = "PiterflowParameters_ArchiveType";
        // Категории окна параметров в соответствии с unit(ами)
        public const string Windows_Common_Piterflow = "Windows_Common_Piterflow";
        /// <summary>
        /// Two Windows_Common_ keys (Piterflow and NoConnection) come first, then the
        /// Windows_Categories_ keys from Common to Common_Values. Windows_Categories_Common and
        /// Windows_Categories_Common_Parameters share a beginning, but the whole text is the key,
        /// so neither one falls back to the other.
        /// </summary>
        public const string Windows_Common_NoConnection = "Windows_Common_NoConnection";
        public const string Windows_Categories_Common = "Windows_Categories_Common";
        public const string Windows_Categories_Settings = "Windows_Categories_Settings";
        public const string Windows_Categories_Status = "Windows_Categories_Status";
        public const string Windows_Categories_Manufacture = "Windows_Categories_Manufacture";
        public const string Windows_Categories_Developer = "Windows_Categories_Developer";
        public const string Windows_Categories_Register = "Windows_Categories_Register";
        public const string Windows_Categories_Service = "Windows_Categories_Service";
        public const string Windows_Categories_Launching = "Windows_Categories_Launching";
        public const string Windows_Categories_Testing = "Windows_Categories_Testing";
        public const string Windows_Categories_CommonMeasurement = "Windows_Categories_CommonMeasurement";
        public const string Windows_Categories_CommonStatus = "Windows_Categories_CommonStatus";
        public const string Windows_Categories_UserCfg = "Windows_Categories_UserCfg";
        public const string Windows_Categories_UserCfgAdvanced = "Windows_Categories_UserCfgAdvanced";
        public const string Windows_Categories_ServiceCfg = "Windows_Categories_ServiceCfg";
        public const string Windows_Categories_ServiceCfgAdvanced = "Windows_Categories_ServiceCfgAdvanced";
        public const string Windows_Categories_ServiceCfgCalibration = "Windows_Categories_ServiceCfgCalibration";
        public const string Windows_Categories_ServiceCfgTests = "Windows_Categories_ServiceCfgTests";
        public const string Windows_Categories_ParametersLeft = "Windows_Categories_ParametersLeft";
        public const string Windows_Categories_GroupWrite = "Windows_Categories_GroupWrite";
        public const string Windows_Categories_DebugParameters = "Windows_Categories_DebugParameters";
        public const string Windows_Categories_Common_Parameters = "Windows_Categories_Common_Parameters";
        public const string Windows_Categories_Common_Values = "Windows_Categories_Common_Values";
        // Параметры устройства
        // DeviceType
        public const string PiterflowDeviceType_Family = "PiterflowDeviceType_Family";
        /// <summary>
        /// The device-type keys are Family plus four type letters, RS, K, SV and M, kept as they
        /// stand in the key text. A type code read from a device has to be turned into one of these
        /// constants by the caller, since no mapping is held here.
        /// </summary>
        public const string PiterflowDeviceType_RS = "PiterflowDeviceType_RS";
        public const string PiterflowDeviceType_K = "PiterflowDeviceType_K";
        public const string PiterflowDeviceType_SV = "PiterflowDeviceType_SV";
        public const string PiterflowDeviceType_M = "PiterflowDeviceType_M";
        // Права доступа
        public const string PiterflowDevice_AccessLevel_None = "PiterflowDevice_AccessLevel_None";
        /// <summary>
        /// Five access-level keys: None, Pass, Key, Lock and Unkn. Unkn is an ordinary key like the
        /// other four, and GetString does not choose it on its own when a level is unknown; the
        /// caller decides which of the five to pass.
        /// </summary>
        public const string PiterflowDevice_AccessLevel_Pass = "PiterflowDevice_AccessLevel_Pass";
        public const string PiterflowDevice_AccessLevel_Key = "PiterflowDevice_AccessLevel_Key";
        public const string PiterflowDevice_AccessLevel_Lock = "PiterflowDevice_AccessLevel_Lock";
        public const string PiterflowDevice_AccessLevel_Unkn = "PiterflowDevice_AccessLevel_Unkn";
        //
        public const string ConfigmationResetAccessLevel = "ConfigmationResetAccessLevel";
        /// <summary>
        /// These five PiterflowParameters_ keys sit outside the main block with no effect on their
        /// lookup. The TimeCorrection keys come as a value, its units, and two further keys,
        /// Available and Needed, each a separate text.
        /// </summary>
        public const string PiterflowParameters_BatteryCapacityCurrentProc = "PiterflowParameters_BatteryCapacityCurrentProc";
        public const string PiterflowParameters_TimeCorrection = "PiterflowParameters_TimeCorrection";
        public const string PiterflowParameters_TimeCorrectionUnits = "PiterflowParameters_TimeCorrectionUnits";
        public const string PiterflowParameters_TimeCorrectionAvailable = "PiterflowParameters_TimeCorrectionAvailable";
        public const string PiterflowParameters_TimeCorrectionNeeded = "PiterflowParameters_TimeCorrectionNeeded";
        // Списки значений параметров устройства
        public const string PiterflowDevice_Lists_YesNo_Yes = "PiterflowDevice_Lists_YesNo_Yes";
        /// <summary>
        /// Four list-value keys: Yes and No for the YesNo list, On and Off for the OnOff list.
        /// WindowCategoriesCommon2_Yes and _No and the static Yes and No fields at the end are
        /// further, separate texts, so the same word can come from any of three sources, depending
        /// on which member a caller uses.
        /// </summary>
        public const string PiterflowDevice_Lists_YesNo_No = "PiterflowDevice_Lists_YesNo_No";
        public const string PiterflowDevice_Lists_OnOff_On = "PiterflowDevice_Lists_OnOff_On";
        public const string PiterflowDevice_Lists_OnOff_Off = "PiterflowDevice_Lists_OnOff_Off";
        public const string PiterflowDevice_Values_None = "PiterflowDevice_Values_None";
        /// <summary>
        /// Messages_ValueNotEntered and Messages_ValueNotChosen are two keys for a missing value,
        /// and PiterflowDevice_Values_None just above is a third. Each resolves on its own, so
        /// changing one text leaves the other two unchanged.
        /// </summary>
        public const string Messages_ValueNotEntered = "Messages_ValueNotEntered";
        public const string Messages_ValueNotChosen = "Messages_ValueNotChosen";
        // Диагностика
        // OutputType - Диагностика - Тип вых.сигн.
        public const string PiterflowDevice_OutputType_BidirectionalFlowDirectSignal = "PiterflowDevice_OutputType_BidirectionalFlowDirectSignal";
        /// <summary>
        /// Eleven output-type keys. Bidirectional, Direct and Reverse flow, Comparator and Error
        /// each come as a Direct signal and an Inverse signal key, ten keys in all, and Telemetry
        /// stands alone without that split.
        /// </summary>
        public const string PiterflowDevice_OutputType_BidirectionalFlowInverseSignal = "PiterflowDevice_OutputType_BidirectionalFlowInverseSignal";
        public const string PiterflowDevice_OutputType_DirectFlowDirectSignal = "PiterflowDevice_OutputType_DirectFlowDirectSignal";
        public const string PiterflowDevice_OutputType_DirectFlowInverseSignal = "PiterflowDevice_OutputType_DirectFlowInverseSignal";
        public const string PiterflowDevice_OutputType_ReverseFlowDirectSignal = "PiterflowDevice_OutputType_ReverseFlowDirectSignal";
        public const string PiterflowDevice_OutputType_ReverseFlowInverseSignal = "PiterflowDevice_OutputType_ReverseFlowInverseSignal";
        public const string PiterflowDevice_OutputType_ComparatorDirectSignal = "PiterflowDevice_OutputType_ComparatorDirectSignal";
        public const string PiterflowDevice_OutputType_ComparatorInverseSignal = "PiterflowDevice_OutputType_ComparatorInverseSignal";
        public const string PiterflowDevice_OutputType_ErrorDirectSignal = "PiterflowDevice_OutputType_ErrorDirectSignal";
        public const string PiterflowDevice_OutputType_ErrorInverseSignal = "PiterflowDevice_OutputType_ErrorInverseSignal";
        public const string PiterflowDevice_OutputType_Telemetry = "PiterflowDevice_OutputType_Telemetry";
        /// <summary>
        /// Thirty keys, b0 to b29, with the bit number written into each key text. A key built as
        /// "PiterflowDevice_DiagnosticsNamur_b" + 5 gives "PiterflowDevice_DiagnosticsNamur_b5",
        /// which equals one of these constants. For bit 30 or 31 the built text matches none of the
        /// constants in this class.
        /// </summary>
        public const string PiterflowDevice_DiagnosticsNamur_b0 = "PiterflowDevice_DiagnosticsNamur_b0";
        public const string PiterflowDevice_DiagnosticsNamur_b1 = "PiterflowDevice_DiagnosticsNamur_b1";
        public const string PiterflowDevice_DiagnosticsNamur_b2 = "PiterflowDevice_DiagnosticsNamur_b2";
        public const string PiterflowDevice_DiagnosticsNamur_b3 = "PiterflowDevice_DiagnosticsNamur_b3";
        public const string PiterflowDevice_DiagnosticsNamur_b4 = "PiterflowDevice_DiagnosticsNamur_b4";
        public const string PiterflowDevice_DiagnosticsNamur_b5 = "PiterflowDevice_DiagnosticsNamur_b5";
        public const string PiterflowDevice_DiagnosticsNamur_b6 = "PiterflowDevice_DiagnosticsNamur_b6";
        public const string PiterflowDevice_DiagnosticsNamur_b7 = "PiterflowDevice_DiagnosticsNamur_b7";
        public const string PiterflowDevice_DiagnosticsNamur_b8 = "PiterflowDevice_DiagnosticsNamur_b8";
        public const string PiterflowDevice_DiagnosticsNamur_b9 = "PiterflowDevice_DiagnosticsNamur_b9";
        public const string PiterflowDevice_DiagnosticsNamur_b10 = "PiterflowDevice_DiagnosticsNamur_b10";
        public const string PiterflowDevice_DiagnosticsNamur_b11 = "PiterflowDevice_DiagnosticsNamur_b11";
        public const string PiterflowDevice_DiagnosticsNamur_b12 = "PiterflowDevice_DiagnosticsNamur_b12";
        public const string PiterflowDevice_DiagnosticsNamur_b13 = "PiterflowDevice_DiagnosticsNamur_b13";
        public const string PiterflowDevice_DiagnosticsNamur_b14 = "PiterflowDevice_DiagnosticsNamur_b14";
        public const string PiterflowDevice_DiagnosticsNamur_b15 = "PiterflowDevice_DiagnosticsNamur_b15";
        public const string PiterflowDevice_DiagnosticsNamur_b16 = "PiterflowDevice_DiagnosticsNamur_b16";
        public const string PiterflowDevice_DiagnosticsNamur_b17 = "PiterflowDevice_DiagnosticsNamur_b17";
        public const string PiterflowDevice_DiagnosticsNamur_b18 = "PiterflowDevice_DiagnosticsNamur_b18";
        public const string PiterflowDevice_DiagnosticsNamur_b19 = "PiterflowDevice_DiagnosticsNamur_b19";
        public const string PiterflowDevice_DiagnosticsNamur_b20 = "PiterflowDevice_DiagnosticsNamur_b20";
        public const string PiterflowDevice_DiagnosticsNamur_b21 = "PiterflowDevice_DiagnosticsNamur_b21";
        public const string PiterflowDevice_DiagnosticsNamur_b22 = "PiterflowDevice_DiagnosticsNamur_b22";
        public const string PiterflowDevice_DiagnosticsNamur_b23 = "PiterflowDevice_DiagnosticsNamur_b23";
        public const string PiterflowDevice_DiagnosticsNamur_b24 = "PiterflowDevice_DiagnosticsNamur_b24";
        public const string PiterflowDevice_DiagnosticsNamur_b25 = "PiterflowDevice_DiagnosticsNamur_b25";
        public const string PiterflowDevice_DiagnosticsNamur_b26 = "PiterflowDevice_DiagnosticsNamur_b26";
        public const string PiterflowDevice_DiagnosticsNamur_b27 = "PiterflowDevice_DiagnosticsNamur_b27";
        public const string PiterflowDevice_DiagnosticsNamur_b28 = "PiterflowDevice_DiagnosticsNamur_b28";
        public const string PiterflowDevice_DiagnosticsNamur_b29 = "PiterflowDevice_DiagnosticsNamur_b29";
        /// <summary>
        /// Eight tooltip keys: On, Off, F1, F2, Fatal, M, S and C. The letters are kept as they
        /// stand, so Tooltip_M and DiagnosticsMaskM above share a letter but are separate texts.
        /// </summary>
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_On = "PiterflowDevice_DiagnosticsNamur_Tooltip_On";
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_Off = "PiterflowDevice_DiagnosticsNamur_Tooltip_Off";
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_F1 = "PiterflowDevice_DiagnosticsNamur_Tooltip_F1";
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_F2 = "PiterflowDevice_DiagnosticsNamur_Tooltip_F2";
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_Fatal = "PiterflowDevice_DiagnosticsNamur_Tooltip_Fatal";
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_M = "PiterflowDevice_DiagnosticsNamur_Tooltip_M";
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_S = "PiterflowDevice_DiagnosticsNamur_Tooltip_S";
        public const string PiterflowDevice_DiagnosticsNamur_Tooltip_C = "PiterflowDevice_DiagnosticsNamur_Tooltip_C";
        /// <summary>
        /// The Names_On and Names_Off keys, together with Tooltip_On and Tooltip_Off above, give
        /// each on and off state two independent texts. Names_StopIntegral is the one name key
        /// without a tooltip partner.
        /// </summary>
        public const string PiterflowDevice_DiagnosticsNamur_Names_On = "PiterflowDevice_DiagnosticsNamur_Names_On";
        public const string PiterflowDevice_DiagnosticsNamur_Names_Off = "PiterflowDevice_DiagnosticsNamur_Names_Off";
        public const string PiterflowDevice_DiagnosticsNamur_Names_StopIntegral = "PiterflowDevice_DiagnosticsNamur_Names_StopIntegral";
        //
        public const string Toolbar_Connect = "Toolbar_Connect";
        /// <summary>
        /// Toolbar_Connect, Toolbar_Disconnect, Toolbar_AppSettings and Toolbar_About keep the
        /// Toolbar_ prefix in their text. The five toolbar keys after them do not.
        /// </summary>
        public const string Toolbar_Disconnect = "Toolbar_Disconnect";
        public const string Toolbar_AppSettings = "Toolbar_AppSettings";
        public const string Toolbar_About = "Toolbar_About";
        /// <summary>
        /// Toolbar_Zero through Toolbar_Reset hold the bare words "Zero", "Top", "Bottom",
        /// "Execute" and "Reset". GetString(Toolbar_Execute) therefore passes "Execute", the same
        /// text any other caller gets by passing the literal "Execute". Their text entries have to
        /// be registered under the bare word, not under the identifier.
        /// </summary>
        public const string Toolbar_Zero = "Zero";
        public const string Toolbar_Top = "Top";
        public const string Toolbar_Bottom = "Bottom";
        public const string Toolbar_Execute = "Execute";
        public const string Toolbar_Reset = "Reset";
        //
        public const string GroupWrite_ResetClass = "GroupWrite_ResetClass";
        /// <summary>
        /// The GroupWrite_ block mixes action keys (ResetClass, SetDateTime, Write), field labels
        /// (DeviceType, DU, MaxFlow) and messages under one prefix. GroupWrite_SetSerialNumber and
        /// GroupWrite_SerialNumber are two distinct keys, so the action and the field label carry
        /// separate text.
        /// </summary>
        public const string GroupWrite_SetDateTime = "GroupWrite_SetDateTime";
        public const string GroupWrite_SetSerialNumber = "GroupWrite_SetSerialNumber";
        public const string GroupWrite_DeviceType = "GroupWrite_DeviceType";
        public const string GroupWrite_Classes = "GroupWrite_Classes";
        public const string GroupWrite_DU = "GroupWrite_DU";
        public const string GroupWrite_MaxFlow = "GroupWrite_MaxFlow";
        public const string GroupWrite_SerialNumber = "GroupWrite_SerialNumber";
        public const string GroupWrite_RouteList = "GroupWrite_RouteList";
        public const string GroupWrite_Write = "GroupWrite_Write";
        public const string GroupWrite_NoSelectedDefaultParameters = "GroupWrite_NoSelectedDefaultParameters";
        /// <summary>
        /// WrittenToDBOnly has two longer forms, _DoesntInfluenceArticul and _InfluencesArticul,
        /// and each is a complete key of its own. A lookup of the longer text never falls back to
        /// the shorter one. WrittenToDeviceOnly has no such pair.
        /// </summary>
        public const string GroupWrite_WrittenToDBOnly = "GroupWrite_WrittenToDBOnly";
        public const string GroupWrite_WrittenToDeviceOnly = "GroupWrite_WrittenToDeviceOnly";
        public const string GroupWrite_WrittenToDBOnly_DoesntInfluenceArticul = "GroupWrite_WrittenToDBOnly_DoesntInfluenceArticul";
        public const string GroupWrite_WrittenToDBOnly_InfluencesArticul = "GroupWrite_WrittenToDBOnly_InfluencesArticul";
        public const string GroupWrite_Joining = "GroupWrite_Joining";
        public const string GroupWrite_Material = "GroupWrite_Material";
        public const string GroupWrite_Channel = "GroupWrite_Channel";
        public const string GroupWrite_Purpose = "GroupWrite_Purpose";
        public const string GroupWrite_TempClass = "GroupWrite_TempClass";
        public const string GroupWrite_PMax = "GroupWrite_PMax";
        public const string GroupWrite_Protection = "GroupWrite_Protection";
        public const string GroupWrite_Electrodes = "GroupWrite_Electrodes";
        public const string GroupWrite_Modification = "GroupWrite_Modification";
        public const string GroupWrite_MagnetSystem = "GroupWrite_MagnetSystem";
        public const string GroupWrite_HardName = "GroupWrite_HardName";
        public const string GroupWrite_Repaired = "GroupWrite_Repaired";
        public const string GroupWrite_DiagnMagnet = "GroupWrite_DiagnMagnet";
        public const string GroupWrite_DiagnEmptyPipe = "GroupWrite_DiagnEmptyPipe";
        /// <summary>
        /// ChangeStatusDb and ChangingStatusDb differ only in the verb form and are separate keys.
        /// The three delete keys that follow cover one record, the selected records and all
        /// records, again as three texts.
        /// </summary>
        public const string GroupWrite_ChangeStatusDb = "GroupWrite_ChangeStatusDb";
        public const string GroupWrite_ChangingStatusDb = "GroupWrite_ChangingStatusDb";
        public const string GroupWrite_DeleteRecord = "GroupWrite_DeleteRecord";
        public const string GroupWrite_DeleteSelectedRecords = "GroupWrite_DeleteSelectedRecords";
        public const string GroupWrite_DeleteAllRecords = "GroupWrite_DeleteAllRecords";
        public const string GroupWrite_Calibrated = "GroupWrite_Calibrated";
        public const string GroupWrite_Verified = "GroupWrite_Verified";
        public const string GroupWrite_Packed = "GroupWrite_Packed";
        /// <summary>
        /// The verified-value keys are No, Yes and Loc, next to the Calibrated, Verified and Packed
        /// labels. The Yes and No here are one more separate pair of keys for those words.
        /// </summary>
        public const string GroupWrite_VerifiedValueNo = "GroupWrite_VerifiedValueNo";
        public const string GroupWrite_VerifiedValueYes = "GroupWrite_VerifiedValueYes";
        public const string GroupWrite_VerifiedValueLoc = "GroupWrite_VerifiedValueLoc";
        public const string GroupWrite_SelectAll = "GroupWrite_SelectAll";
        public const string GroupWrite_DeselectAll = "GroupWrite_DeselectAll";
        public const string GroupWrite_ListIsEmpty = "GroupWrite_ListIsEmpty";        
        //
        public const string PiterflowDevice_Lists_Modification_WithIndicator = "PiterflowDevice_Lists_Modification_WithIndicator";
        public const string PiterflowDevice_Lists_Modification_WithotIndicator = "PiterflowDevice_Lists_Modification_WithotIndicator";
        /// <summary>
        /// Joining has three value keys (Sandwich, Flanec, Mufta) under the GroupWrite_Joining
        /// label key. The value names are used as they stand in the text.
        /// </summary>
        public const string GroupWrite_Joining_Sandwich = "GroupWrite_Joining_Sandwich";
        public const string GroupWrite_Joining_Flanec = "GroupWrite_Joining_Flanec";
        public const string GroupWrite_Joining_Mufta = "GroupWrite_Joining_Mufta";
        /// <summary>
        /// The material value keys carry steel grade codes in the key text, for example
        /// "GroupWrite_Material_StainlessSteel_20X13", so the grade is part of the lookup string.
        /// The two channel-material keys use a ChannelMaterial_ prefix, while their label key is
        /// GroupWrite_Channel.
        /// </summary>
        public const string GroupWrite_Material_StainlessSteel_20X13 = "GroupWrite_Material_StainlessSteel_20X13";
        public const string GroupWrite_Material_Steel = "GroupWrite_Material_Steel";
        public const string GroupWrite_Material_StainlessSteelChemicalStab_20X18H10T = "GroupWrite_Material_StainlessSteelChemicalStab_20X18H10T";
        public const string GroupWrite_ChannelMaterial_Plastic = "GroupWrite_ChannelMaterial_Plastic";
        public const string GroupWrite_ChannelMaterial_Ftoroplast = "GroupWrite_ChannelMaterial_Ftoroplast";
        /// <summary>
        /// Seven TClass keys, with suffixes 30, 50, 70, 90, 130, 150 and 180. They are declared
        /// starting from 150, but order has no effect because each is looked up by its own text.
        /// </summary>
        public const string GroupWrite_TClass_150 = "GroupWrite_TClass_150";
        public const string GroupWrite_TClass_30 = "GroupWrite_TClass_30";
        public const string GroupWrite_TClass_50 = "GroupWrite_TClass_50";
        public const string GroupWrite_TClass_70 = "GroupWrite_TClass_70";
        public const string GroupWrite_TClass_90 = "GroupWrite_TClass_90";
        public const string GroupWrite_TClass_130 = "GroupWrite_TClass_130";
        public const string GroupWrite_TClass_180 = "GroupWrite_TClass_180";
        public const string GroupWrite_PMax_Units = "GroupWrite_PMax_Units";
        /// <summary>
        /// Three PMax value keys, 16, 25 and 40. PMax_Units, just above, is a separate key, so the
        /// unit text is looked up apart from the number.
        /// </summary>
        public const string GroupWrite_PMax_16 = "GroupWrite_PMax_16";
        public const string GroupWrite_PMax_25 = "GroupWrite_PMax_25";
        public const string GroupWrite_PMax_40 = "GroupWrite_PMax_40";
        /// <summary>
        /// Four protection keys, IP65 to IP68, with the ingress-protection code written into each
        /// key text.
        /// </summary>
        public const string GroupWrite_Protection_IP65 = "GroupWrite_Protection_IP65";
        public const string GroupWrite_Protection_IP66 = "GroupWrite_Protection_IP66";
        public const string GroupWrite_Protection_IP67 = "GroupWrite_Protection_IP67";
        public const string GroupWrite_Protection_IP68 = "GroupWrite_Protection_IP68";
        /// <summary>
        /// Three electrode keys: Stainless316L, Ti and C276, each suffix kept as written.
        /// </summary>
        public const string GroupWrite_Electrodes_Stainless316L = "GroupWrite_Electrodes_Stainless316L";
        public const string GroupWrite_Electrodes_Ti = "GroupWrite_Electrodes_Ti";
        public const string GroupWrite_Electrodes_C276 = "GroupWrite_Electrodes_C276";
        /// <summary>
        /// Three write options, DoNotChangeDiagnostics, DisableDiagnostics and EnableDiagnostics,
        /// each with independent text. None of them acts on a device; they only name the choices.
        /// </summary>
        public const string GroupWrite_WriteToDevice_DoNotChangeDiagnostics = "GroupWrite_WriteToDevice_DoNotChangeDiagnostics";
        public const string GroupWrite_WriteToDevice_DisableDiagnostics = "GroupWrite_WriteToDevice_DisableDiagnostics";
        public const string GroupWrite_WriteToDevice_EnableDiagnostics = "GroupWrite_WriteToDevice_EnableDiagnostics";
        /// <summary>
        /// Write_Confirmation and Write_ConfirmationToValue are two keys, and ParameterNotSet and
        /// ConfirmWithoutWrite are two more. GetString adds no value or parameter name to any of
        /// them.
        /// </summary>
        public const string GroupWrite_Write_Confirmation = "GroupWrite_Write_Confirmation";
        public const string GroupWrite_Write_ConfirmationToValue = "GroupWrite_Write_ConfirmationToValue";
        public const string GroupWrite_Write_ParameterNotSet = "GroupWrite_Write_ParameterNotSet";
        public const string GroupWrite_Write_ConfirmWithoutWrite = "GroupWrite_Write_ConfirmWithoutWrite";
        // Имя драйвера
        public const string PiterflowDeviceDriver_Name = "PiterflowDeviceDriver_Name";
        // Database Exceptions
        public const string DataBase_OpenDataBaseError = "DataBase_OpenDataBaseError";
        /// <summary>
        /// Six database message keys: open, close, work, check connection, record not found, and
        /// record already exists. A duplicate record and a missing record each have their own key,
        /// so the caller picks the message by case.
        /// </summary>
        public const string DataBase_CloseDataBaseError = "DataBase_CloseDataBaseError";
        public const string DataBase_WorkDataBaseError = "DataBase_WorkDataBaseError";
        public const string DataBase_CheckConnectionError = "DataBase_CheckConnectionError";
        public const string DataBase_DeviceRecordNotFound = "DataBase_DeviceRecordNotFound";
        public const string DataBase_DeviceRecordAlreadyExists = "DataBase_DeviceRecordAlreadyExists";
        // Общие названия кнопок в окнах записи измерений опер. протокола в БД и записи ф1 ф2 в БД
        public const string Common_ContinueOperation = "Common_ContinueOperation";
        /// <summary>
        /// Per the heading above, ContinueOperation and CancelOperation serve two windows, which
        /// share these two keys instead of each having its own pair.
        /// </summary>
        public const string Common_CancelOperation = "Common_CancelOperation";

        // Текст галок и кнопок в окне свойств графика.
        public const string GraphProperties_CurveName = "GraphProperties_CurveName";
        /// <summary>
        /// The GraphProperties keys come in pairs: a label key and the same name with Descr
        /// appended, such as "GraphProperties_CurveColor" and "GraphProperties_CurveColorDescr".
        /// Each half is a separate lookup, so a new property needs both keys and both text entries.
        /// </summary>
        public const string GraphProperties_CurveNameDescr = "GraphProperties_CurveNameDescr";
        public const string GraphProperties_CurveColor = "GraphProperties_CurveColor";
        public const string GraphProperties_CurveColorDescr = "GraphProperties_CurveColorDescr";
        public const string GraphProperties_CurveCurrentValue = "GraphProperties_CurveCurrentValue";
        public const string GraphProperties_CurveCurrentValueDescr = "GraphProperties_CurveCurrentValueDescr";
        public const string GraphProperties_CurveLegend = "GraphProperties_CurveLegend";
        public const string GraphProperties_CurveLegendDescr = "GraphProperties_CurveLegendDescr";
        public const string GraphProperties_CurveThickness = "GraphProperties_CurveThickness";
        public const string GraphProperties_CurveThicknessDescr = "GraphProperties_CurveThicknessDescr";
        public const string GraphProperties_CurveOpacity = "GraphProperties_CurveOpacity";
        public const string GraphProperties_CurveOpacityDescr = "GraphProperties_CurveOpacityDescr";
        public const string GraphProperties_CurveTelegrammNumber = "GraphProperties_CurveTelegrammNumber";
        public const string GraphProperties_CurveTelegrammNumberDescr = "GraphProperties_CurveTelegrammNumberDescr";
        public const string GraphProperties_CurveParameterNumber = "GraphProperties_CurveParameterNumber";
        public const string GraphProperties_CurveParameterNumberDescr = "GraphProperties_CurveParameterNumberDescr";
        /// <summary>
        /// Four *Category keys, for Colors, Fonts, Curves and Other, head the paired label and
        /// Descr keys that follow each of them. A category key has no Descr partner.
        /// </summary>
        public const string GraphProperties_CurveParameterColorsCategory = "GraphProperties_CurveParameterColorsCategory";
        public const string GraphProperties_CurveParameterHeaderTextColor = "GraphProperties_CurveParameterHeaderTextColor";
        public const string GraphProperties_CurveParameterHeaderTextColorDescr = "GraphProperties_CurveParameterHeaderTextColorDescr";
        public const string GraphProperties_CurveParameterMinMaxColor = "GraphProperties_CurveParameterMinMaxColor";
        public const string GraphProperties_CurveParameterMinMaxColorDescr = "GraphProperties_CurveParameterMinMaxColorDescr";
        public const string GraphProperties_CurveParameterBgColor = "GraphProperties_CurveParameterBgColor";
        public const string GraphProperties_CurveParameterBgColorDescr = "GraphProperties_CurveParameterBgColorDescr";
        public const string GraphProperties_CurveParameterGridColor = "GraphProperties_CurveParameterGridColor";
        public const string GraphProperties_CurveParameterGridColorDescr = "GraphProperties_CurveParameterGridColorDescr";
        public const string GraphProperties_CurveParameterFontsCategory = "GraphProperties_CurveParameterFontsCategory";
        public const string GraphProperties_CurveParameterMinMaxFont = "GraphProperties_CurveParameterMinMaxFont";
        public const string GraphProperties_CurveParameterMinMaxFontDescr = "GraphProperties_CurveParameterMinMaxFontDescr";
        public const string GraphProperties_CurveParameterCurvesCategory = "GraphProperties_CurveParameterCurvesCategory";
        public const string GraphProperties_CurveParameterCurvesLeft = "GraphProperties_CurveParameterCurvesLeft";
        public const string GraphProperties_CurveParameterCurvesLeftDescr = "GraphProperties_CurveParameterCurvesLeftDescr";
        public const string GraphProperties_CurveParameterCurvesRight = "GraphProperties_CurveParameterCurvesRight";
        public const string GraphProperties_CurveParameterCurvesRightDescr = "GraphProperties_CurveParameterCurvesRightDescr";
        public const string GraphProperties_CurveParameterOtherCategory = "GraphProperties_CurveParameterOtherCategory";
        public const string GraphProperties_CurveParameterOtherCurrentWidth = "GraphProperties_CurveParameterOtherCurrentWidth";
        public const string GraphProperties_CurveParameterOtherCurrentWidthDescr = "GraphProperties_CurveParameterOtherCurrentWidthDescr";
        public const string GraphProperties_CurveParameterOtherCurrentOpaque = "GraphProperties_CurveParameterOtherCurrentOpaque";
        public const string GraphProperties_CurveParameterOtherCurrentOpaqueDescr = "GraphProperties_CurveParameterOtherCurrentOpaqueDescr";
        /// <summary>
        /// CurveDefaultDischarge and CurveCurve are single keys with no Descr partner. So are the
        /// three scale-mode keys that follow, CurveScaleMinMax, CurveScaleFixed and
        /// CurveScaleAverage.
        /// </summary>
        public const string GraphProperties_CurveDefaultDischarge = "GraphProperties_CurveDefaultDischarge";
        public const string GraphProperties_CurveCurve = "GraphProperties_CurveCurve";
        public const string GraphProperties_CurveScaleMinMax = "GraphProperties_CurveScaleMinMax";
        public const string GraphProperties_CurveScaleFixed = "GraphProperties_CurveScaleFixed";
        public const string GraphProperties_CurveScaleAverage = "GraphProperties_CurveScaleAverage";
        //
        public const string GraphPropertiesDlg_DataSource = "GraphPropertiesDlg_DataSource";
        /// <summary>
        /// The dialog's scale keys are ScaleType, ScaleMin, ScaleMax and ScaleDeviation. They
        /// overlap in name with the GraphProperties_CurveScale keys above but are separate strings
        /// with separate text.
        /// </summary>
        public const string GraphPropertiesDlg_ScaleType = "GraphPropertiesDlg_ScaleType";
        public const string GraphPropertiesDlg_ScaleMin = "GraphPropertiesDlg_ScaleMin";
        public const string GraphPropertiesDlg_ScaleMax = "GraphPropertiesDlg_ScaleMax";
        public const string GraphPropertiesDlg_ScaleDeviation = "GraphPropertiesDlg_ScaleDeviation";
        /// <summary>
        /// Eight data-source keys: None, Discharge, InductorCurrent, ADC, and Etalon1 to Etalon4.
        /// The source a caller reads data from is not chosen by these keys; they only label the
        /// choice.
        /// </summary>
        public const string GraphPropertiesDlg_DataSource_None = "GraphPropertiesDlg_DataSource_None";
        public const string GraphPropertiesDlg_DataSource_Discharge = "GraphPropertiesDlg_DataSource_Discharge";
        public const string GraphPropertiesDlg_DataSource_InductorCurrent = "GraphPropertiesDlg_DataSource_InductorCurrent";
        public const string GraphPropertiesDlg_DataSource_ADC = "GraphPropertiesDlg_DataSource_ADC";
        public const string GraphPropertiesDlg_DataSource_Etalon1 = "GraphPropertiesDlg_DataSource_Etalon1";
        public const string GraphPropertiesDlg_DataSource_Etalon2 = "GraphPropertiesDlg_DataSource_Etalon2";
        public const string GraphPropertiesDlg_DataSource_Etalon3 = "GraphPropertiesDlg_DataSource_Etalon3";
        public const string GraphPropertiesDlg_DataSource_Etalon4 = "GraphPropertiesDlg_DataSource_Etalon4";
        // Flowmeter
        public const string Frequencymeter_StrName = "Frequencymeter_StrName";
        /// <summary>
        /// Under a Flowmeter heading, the keys use the Frequencymeter_ prefix: StrName plus five
        /// operation keys, RS232Enable, ReadVersion, WriteMask, ResetCounters and CounterRead. Only
        /// the key text matters for lookup.
        /// </summary>
        public const string Frequencymeter_RS232Enable = "Frequencymeter_RS232Enable";
        public const string Frequencymeter_ReadVersion = "Frequencymeter_ReadVersion";
        public const string Frequencymeter_WriteMask = "Frequencymeter_WriteMask";
        public const string Frequencymeter_ResetCounters = "Frequencymeter_ResetCounters";
        public const string Frequencymeter_CounterRead = "Frequencymeter_CounterRead";
        // CalibrationProcess
        public const string CalibrationProcess_NoneSamplesValid = "CalibrationProcess_NoneSamplesValid";
        /// <summary>
        /// Six calibration keys. NoneSamplesValid, AllSamplesValid and ValidSamplesOutOf give three
        /// texts for zero, all and some valid samples. A count such as 7 valid out of 10 is not
        /// part of the text and has to be added by the caller.
        /// </summary>
        public const string CalibrationProcess_AllSamplesValid = "CalibrationProcess_AllSamplesValid";
        public const string CalibrationProcess_ValidSamplesOutOf = "CalibrationProcess_ValidSamplesOutOf";
        public const string CalibrationProcess_InsufficientAccess = "CalibrationProcess_InsufficientAccess";
        public const string CalibrationProcess_AdcCodeWithEtalonFlow = "CalibrationProcess_AdcCodeWithEtalonFlow";
        public const string CalibrationProcess_InsufficientNumberOfValidSamples = "CalibrationProcess_InsufficientNumberOfValidSamples";
        // DebugParams
        // Названия колонок
        public const string DebugParams_No = "DebugParams_No";
        /// <summary>
        /// Seven column-header keys: No, Name, Value, Address, Type, Access and Update. Their order
        /// here says nothing about column order on screen.
        /// </summary>
        public const string DebugParams_Name = "DebugParams_Name";
        public const string DebugParams_Value = "DebugParams_Value";
        public const string DebugParams_Address = "DebugParams_Address";
        public const string DebugParams_Type = "DebugParams_Type";
        public const string DebugParams_Access = "DebugParams_Access";
        public const string DebugParams_Update = "DebugParams_Update";
        // Main window
        public const string ApplicationLaunched = "ApplicationLaunched";
        // Component Connection List
        public const string Button_Add = "Button_Add";
        /// <summary>
        /// Six button keys: Add, Remove, Properties, Up, Down and RemoveAll. Button_RemoveAll and
        /// ConnectionListCtrl_RemoveAll below are different keys, so the same action can have two
        /// texts.
        /// </summary>
        public const string Button_Remove = "Button_Remove";
        public const string Button_Properties = "Button_Properties";
        public const string Button_Up = "Button_Up";
        public const string Button_Down = "Button_Down";
        public const string Button_RemoveAll = "Button_RemoveAll";
        /// <summary>
        /// Three tab keys, Direct, Modem and IPNetwork, separate from the
        /// AppSettings_Connection_Type_ value keys that name the same kinds of link.
        /// </summary>
        public const string ConnectionListTab_Direct = "ConnectionListTab_Direct";
        public const string ConnectionListTab_Modem = "ConnectionListTab_Modem";
        public const string ConnectionListTab_IPNetwork = "ConnectionListTab_IPNetwork";
        /// <summary>
        /// The list columns are Number, Name, Connection, Address, NetAddress and Comment, followed
        /// by RemoveRecord, RemoveAll and Title. Address and NetAddress are two distinct keys.
        /// </summary>
        public const string ConnectionListCtrl_Number = "ConnectionListCtrl_Number";
        public const string ConnectionListCtrl_Name = "ConnectionListCtrl_Name";
        public const string ConnectionListCtrl_Connection = "ConnectionListCtrl_Connection";
        public const string ConnectionListCtrl_Address = "ConnectionListCtrl_Address";
        public const string ConnectionListCtrl_NetAddress = "ConnectionListCtrl_NetAddress";
        public const string ConnectionListCtrl_Comment = "ConnectionListCtrl_Comment";
        public const string ConnectionListCtrl_RemoveRecord = "ConnectionListCtrl_RemoveRecord";
        public const string ConnectionListCtrl_RemoveAll = "ConnectionListCtrl_RemoveAll";
        public const string ConnectionListCtrl_Title = "ConnectionListCtrl_Title";
        /// <summary>
        /// The property keys begin with three section keys, Common, Connection and Readout, then
        /// one key per field. RepeatTout and RepeatCnt are two separate keys with no shared text.
        /// </summary>
        public const string ConnectionListCtrlProp_Common = "ConnectionListCtrlProp_Common";
        public const string ConnectionListCtrlProp_Connection = "ConnectionListCtrlProp_Connection";
        public const string ConnectionListCtrlProp_Readout = "ConnectionListCtrlProp_Readout";
        public const string ConnectionListCtrlProp_Name = "ConnectionListCtrlProp_Name";
        public const string ConnectionListCtrlProp_NetAddr = "ConnectionListCtrlProp_NetAddr";
        public const string ConnectionListCtrlProp_Comment = "ConnectionListCtrlProp_Comment";
        public const string ConnectionListCtrlProp_CommPort = "ConnectionListCtrlProp_CommPort";
        public const string ConnectionListCtrlProp_BaudRate = "ConnectionListCtrlProp_BaudRate";
        public const string ConnectionListCtrlProp_Phone = "ConnectionListCtrlProp_Phone";
        public const string ConnectionListCtrlProp_Protocol = "ConnectionListCtrlProp_Protocol";
        public const string ConnectionListCtrlProp_IPAddr = "ConnectionListCtrlProp_IPAddr";
        public const string ConnectionListCtrlProp_IPPort = "ConnectionListCtrlProp_IPPort";
        public const string ConnectionListCtrlProp_RepeatTout = "ConnectionListCtrlProp_RepeatTout";
        public const string ConnectionListCtrlProp_RepeatCnt = "ConnectionListCtrlProp_RepeatCnt";
        // Message Boxes
        public const string ConnectionListCtrlProp_ChooseRecord = "ConnectionListCtrlProp_ChooseRecord";
        // Socket Class
        public const string SocketClass_SendDataError = "SocketClass_SendDataError";
        /// <summary>
        /// The socket errors have one key for send and one for receive. GetString returns the text
        /// only; no error detail from the socket is added to it.
        /// </summary>
        public const string SocketClass_ReceiveDataError = "SocketClass_ReceiveDataError";
        // Modem Initiator
        public const string ModemInitter_OperationComplete = "ModemInitter_OperationComplete";
        /// <summary>
        /// Three modem keys: operation complete, unexpected answer and modem not found. Each is
        /// looked up with the exact literal, including the ModemInitter_ spelling of the prefix.
        /// </summary>
        public const string ModemInitter_ModemUnexpectedAnswer = "ModemInitter_ModemUnexpectedAnswer";
        public const string ModemInitter_ModemNotFound = "ModemInitter_ModemNotFound";
        // ElectronicKey
        public const string ElectronicKey_ServerKeyWorkDisabled = "ElectronicKey_ServerKeyWorkDisabled";
        /// <summary>
        /// Six ElectronicKey_ keys cover server-side key cases. They are separate from the
        /// UsbAccessKey_ keys and from Messages_ElectronicKeyNotFound and
        /// Messages_ElectronicKeyUsageFail above, so key-related messages come under three
        /// prefixes.
        /// </summary>
        public const string ElectronicKey_ServerKeyWasntFound = "ElectronicKey_ServerKeyWasntFound";
        public const string ElectronicKey_InconsistentKeyDataSize = "ElectronicKey_InconsistentKeyDataSize";
        public const string ElectronicKey_PeriodExpired = "ElectronicKey_PeriodExpired";
        public const string ElectronicKey_ServerSideError = "ElectronicKey_ServerSideError";
        public const string ElectronicKey_ServerNoConnection = "ElectronicKey_ServerNoConnection";
        // MainManager
        public const string MainManager_ConnectedDeviceNotPermited = "MainManager_ConnectedDeviceNotPermited";
        /// <summary>
        /// Common_CopyValueToClipboard and Settings_DatabaseSettingsNeeded are declared in the
        /// MainManager block but carry their own prefixes. Position in the file does not change
        /// their text or lookup.
        /// </summary>
        public const string MainManager_VersionWasCopiedInClipboard = "MainManager_VersionWasCopiedInClipboard";
        public const string MainManager_ConnectedDeviceUnsupported = "MainManager_ConnectedDeviceUnsupported";
        public const string Common_CopyValueToClipboard = "Common_CopyValueToClipboard";
        public const string Settings_DatabaseSettingsNeeded = "Settings_DatabaseSettingsNeeded";
        //
        public const string SelectAll = "SelectAll";
        /// <summary>
        /// These short general keys have no prefix. SelectAll here and GroupWrite_SelectAll are
        /// separate keys, and Close here is unrelated to WindowLabelData_Close further down.
        /// </summary>
        public const string Write2Device = "Write2Device";
        public const string Close = "Close";
        public const string ParameterNotFound = "ParameterNotFound";
        public const string FileNotFound = "FileNotFound";
        public const string Show = "Show";
        public const string UserPasswordDoesntMatch = "UserPasswordDoesntMatch";
        public const string ModemDeviceDriver_Name = "ModemDeviceDriver_Name";
        /// <summary>
        /// Nine ModemParameters_ keys, from Version to ManufData, then two ModemDeviceType_ keys.
        /// Names such as AccessLevel repeat Piterflow ones under a different prefix, so modem and
        /// flowmeter texts can be changed independently.
        /// </summary>
        public const string ModemParameters_Version = "ModemParameters_Version";
        public const string ModemParameters_ServiceCmd = "ModemParameters_ServiceCmd";
        public const string ModemParameters_Settings = "ModemParameters_Settings";
        public const string ModemParameters_Status = "ModemParameters_Status";
        public const string ModemParameters_Auth = "ModemParameters_Auth";
        public const string ModemParameters_AccessLevel = "ModemParameters_AccessLevel";
        public const string ModemParameters_UserPassOp = "ModemParameters_UserPassOp";
        public const string ModemParameters_UserPassSe = "ModemParameters_UserPassSe";
        public const string ModemParameters_ManufData = "ModemParameters_ManufData";
        public const string ModemDeviceType_Family = "ModemDeviceType_Family";
        public const string ModemDeviceType_Model = "ModemDeviceType_Model";
        // Категории окна свойств
        // "Параметры"
        public const string WindowCategoriesSettings_Common = "WindowCategoriesSettings_Common";
        /// <summary>
        /// The settings window has four section keys: Common, Connectivity, SMS and FirmwareUpdate.
        /// Then come the Common_ sub-keys, grouped by the next word: SIM, FTP, RS485, Timezone,
        /// SNTP, PSens, DiscrInput, Notify, SMS.
        /// </summary>
        public const string WindowCategoriesSettings_Connectivity = "WindowCategoriesSettings_Connectivity";
        public const string WindowCategoriesSettings_SMS = "WindowCategoriesSettings_SMS";
        public const string WindowCategoriesSettings_FirmwareUpdate = "WindowCategoriesSettings_FirmwareUpdate";
        public const string WindowCategoriesSettings_Common_SIM_Cards = "WindowCategoriesSettings_Common_SIM_Cards";
        /// <summary>
        /// The SIM and FTP groups each have Login, Password and Active fields as distinct keys, for
        /// example "..._SIM_Login" and "..._FTP_Login". They hold label text keys, not setting
        /// values.
        /// </summary>
        public const string WindowCategoriesSettings_Common_SIM_Apn = "WindowCategoriesSettings_Common_SIM_Apn";
        public const string WindowCategoriesSettings_Common_SIM_Login = "WindowCategoriesSettings_Common_SIM_Login";
        public const string WindowCategoriesSettings_Common_SIM_Password = "WindowCategoriesSettings_Common_SIM_Password";
        public const string WindowCategoriesSettings_Common_SIM_Active = "WindowCategoriesSettings_Common_SIM_Active";
        public const string WindowCategoriesSettings_Common_FTP_Server = "WindowCategoriesSettings_Common_FTP_Server";
        public const string WindowCategoriesSettings_Common_FTP_Url = "WindowCategoriesSettings_Common_FTP_Url";
        public const string WindowCategoriesSettings_Common_FTP_Login = "WindowCategoriesSettings_Common_FTP_Login";
        public const string WindowCategoriesSettings_Common_FTP_Password = "WindowCategoriesSettings_Common_FTP_Password";
        public const string WindowCategoriesSettings_Common_FTP_Active = "WindowCategoriesSettings_Common_FTP_Active";
        /// <summary>
        /// RS485_Baudrate, Timezone, Timezone_Correction, ClockSync and Misc are single keys.
        /// Timezone_Correction does not fall back to Timezone.
        /// </summary>
        public const string WindowCategoriesSettings_Common_RS485_Baudrate = "WindowCategoriesSettings_Common_RS485_Baudrate";
        public const string WindowCategoriesSettings_Common_Timezone = "WindowCategoriesSettings_Common_Timezone";
        public const string WindowCategoriesSettings_Common_Timezone_Correction = "WindowCategoriesSettings_Common_Timezone_Correction";
        public const string WindowCategoriesSettings_Common_ClockSync = "WindowCategoriesSettings_Common_ClockSync";
        public const string WindowCategoriesSettings_Common_Misc = "WindowCategoriesSettings_Common_Misc";
        /// <summary>
        /// SNTP_Server heads two field keys, URL and Port, each looked up by its full text.
        /// </summary>
        public const string WindowCategoriesSettings_Common_SNTP_Server = "WindowCategoriesSettings_Common_SNTP_Server";
        public const string WindowCategoriesSettings_Common_SNTP_Server_URL = "WindowCategoriesSettings_Common_SNTP_Server_URL";
        public const string WindowCategoriesSettings_Common_SNTP_Server_Port = "WindowCategoriesSettings_Common_SNTP_Server_Port";
        public const string WindowCategoriesSettings_Common_PSens = "WindowCategoriesSettings_Common_PSens";
        /// <summary>
        /// The PSens keys cover InUse, the low and high thresholds, the per-abonent threshold keys,
        /// MeasPeriod, ConfTime and Type, with two type-value keys after them.
        /// </summary>
        public const string WindowCategoriesSettings_Common_PSens_InUse = "WindowCategoriesSettings_Common_PSens_InUse";
        public const string WindowCategoriesSettings_Common_PSens_LowThreshold = "WindowCategoriesSettings_Common_PSens_LowThreshold";
        public const string WindowCategoriesSettings_Common_PSens_HighThreshold = "WindowCategoriesSettings_Common_PSens_HighThreshold";
        /// <summary>
        /// Four ConnectAbonent keys cover the low and the high threshold for abonent 1 and abonent
        /// 2. The abonent number is part of the text, so these are four separate lookups.
        /// </summary>
        public const string WindowCategoriesSettings_Common_PSens_LowThreshold_ConnectAbonent1 = "WindowCategoriesSettings_Common_PSens_LowThreshold_ConnectAbonent1";
        public const string WindowCategoriesSettings_Common_PSens_HighThreshold_ConnectAbonent1 = "WindowCategoriesSettings_Common_PSens_HighThreshold_ConnectAbonent1";
        public const string WindowCategoriesSettings_Common_PSens_LowThreshold_ConnectAbonent2 = "WindowCategoriesSettings_Common_PSens_LowThreshold_ConnectAbonent2";
        public const string WindowCategoriesSettings_Common_PSens_HighThreshold_ConnectAbonent2 = "WindowCategoriesSettings_Common_PSens_HighThreshold_ConnectAbonent2";
        public const string WindowCategoriesSettings_Common_PSens_MeasPeriod = "WindowCategoriesSettings_Common_PSens_MeasPeriod";
        public const string WindowCategoriesSettings_Common_PSens_ConfTime = "WindowCategoriesSettings_Common_PSens_ConfTime";
        public const string WindowCategoriesSettings_Common_PSens_Type = "WindowCategoriesSettings_Common_PSens_Type";
        /// <summary>
        /// Two sensor-type value keys, with the suffixes SDV and PIEZUS_APZ3420 kept exactly as
        /// written.
        /// </summary>
        public const string WindowCategoriesSettings_Common_PSens_Type_SDV = "WindowCategoriesSettings_Common_PSens_Type_SDV";
        public const string WindowCategoriesSettings_Common_PSens_Type_PIEZUS_APZ3420 = "WindowCategoriesSettings_Common_PSens_Type_PIEZUS_APZ3420";
        public const string WindowCategoriesSettings_Common_DiscrInputs = "WindowCategoriesSettings_Common_DiscrInputs";
        /// <summary>
        /// DiscrInputs heads keys for Input1 and Input2 and for the shared NR, NZ, Tout and Cont
        /// settings. Then come the On and Off texts and the per-server connect keys:
        /// OnConnectServer1, OffConnectServer1, OnConnectServer2 and OffConnectServer2, four in
        /// all.
        /// </summary>
        public const string WindowCategoriesSettings_Common_DiscrInput1 = "WindowCategoriesSettings_Common_DiscrInput1";
        public const string WindowCategoriesSettings_Common_DiscrInput2 = "WindowCategoriesSettings_Common_DiscrInput2";
        public const string WindowCategoriesSettings_Common_DiscrInputNR = "WindowCategoriesSettings_Common_DiscrInputNR";
        public const string WindowCategoriesSettings_Common_DiscrInputNZ = "WindowCategoriesSettings_Common_DiscrInputNZ";
        public const string WindowCategoriesSettings_Common_DiscrInputTout = "WindowCategoriesSettings_Common_DiscrInputTout";
        public const string WindowCategoriesSettings_Common_DiscrInputCont = "WindowCategoriesSettings_Common_DiscrInputCont";
        public const string WindowCategoriesSettings_Common_DiscrInputOnText = "WindowCategoriesSettings_Common_DiscrInputOnText";
        public const string WindowCategoriesSettings_Common_DiscrInputOnConnectServer1 = "WindowCategoriesSettings_Common_DiscrInputOnConnectServer1";
        public const string WindowCategoriesSettings_Common_DiscrInputOffText = "WindowCategoriesSettings_Common_DiscrInputOffText";
        public const string WindowCategoriesSettings_Common_DiscrInputOffConnectServer1 = "WindowCategoriesSettings_Common_DiscrInputOffConnectServer1";
        public const string WindowCategoriesSettings_Common_DiscrInputOnConnectServer2 = "WindowCategoriesSettings_Common_DiscrInputOnConnectServer2";
        public const string WindowCategoriesSettings_Common_DiscrInputOffConnectServer2 = "WindowCategoriesSettings_Common_DiscrInputOffConnectServer2";
        /// <summary>
        /// Four notify keys: UBatLow, BatRes, LowPressure and HighPressure, each a separate
        /// checkbox text by name.
        /// </summary>
        public const string WindowCategoriesSettings_Common_NotifyOnUBatLow = "WindowCategoriesSettings_Common_NotifyOnUBatLow";
        public const string WindowCategoriesSettings_Common_NotifyOnBatRes = "WindowCategoriesSettings_Common_NotifyOnBatRes";
        public const string WindowCategoriesSettings_Common_NotifyOnLowPressure = "WindowCategoriesSettings_Common_NotifyOnLowPressure";
        public const string WindowCategoriesSettings_Common_NotifyOnHighPressure = "WindowCategoriesSettings_Common_NotifyOnHighPressure";
        public const string WindowCategoriesSettings_Common_SMS_Info = "WindowCategoriesSettings_Common_SMS_Info";
        /// <summary>
        /// The SMS keys Info, PhoneNumber and Identifier are label keys. No phone number or
        /// identifier value is stored in this class.
        /// </summary>
        public const string WindowCategoriesSettings_Common_SMS_PhoneNumber = "WindowCategoriesSettings_Common_SMS_PhoneNumber";
        public const string WindowCategoriesSettings_Common_SMS_Identifier = "WindowCategoriesSettings_Common_SMS_Identifier";
        public const string WindowCategoriesSettings_Permissions = "WindowCategoriesSettings_Permissions";
        /// <summary>
        /// Permissions heads four keys: BleAllways and three FirmwareUpdateDisable keys for Ble,
        /// Rs485 and Gsm, which differ only in the interface name at the end.
        /// </summary>
        public const string WindowCategoriesSettings_Permissions_BleAllways = "WindowCategoriesSettings_Permissions_BleAllways";
        public const string WindowCategoriesSettings_Permissions_FirmwareUpdateDisableBle = "WindowCategoriesSettings_Permissions_FirmwareUpdateDisableBle";
        public const string WindowCategoriesSettings_Permissions_FirmwareUpdateDisableRs485 = "WindowCategoriesSettings_Permissions_FirmwareUpdateDisableRs485";
        public const string WindowCategoriesSettings_Permissions_FirmwareUpdateDisableGsm = "WindowCategoriesSettings_Permissions_FirmwareUpdateDisableGsm";
        public const string WindowCategoriesSettings_SlaveDevs = "WindowCategoriesSettings_SlaveDevs";
        /// <summary>
        /// The slave-device field keys are Device, DeviceType, DeviceNetAddr and DeviceProt. Five
        /// device-value keys follow (None, Other, Piterflow, Tv7, Adi), then List.
        /// </summary>
        public const string WindowCategoriesSettings_SlaveDevs_Device = "WindowCategoriesSettings_SlaveDevs_Device";
        public const string WindowCategoriesSettings_SlaveDevs_DeviceType = "WindowCategoriesSettings_SlaveDevs_DeviceType";
        public const string WindowCategoriesSettings_SlaveDevs_DeviceNetAddr = "WindowCategoriesSettings_SlaveDevs_DeviceNetAddr";
        public const string WindowCategoriesSettings_SlaveDevs_DeviceProt = "WindowCategoriesSettings_SlaveDevs_DeviceProt";
        public const string WindowCategoriesSettings_SlaveDevs_Device_None = "WindowCategoriesSettings_SlaveDevs_Device_None";
        public const string WindowCategoriesSettings_SlaveDevs_Device_Other = "WindowCategoriesSettings_SlaveDevs_Device_Other";
        public const string WindowCategoriesSettings_SlaveDevs_Device_Piterflow = "WindowCategoriesSettings_SlaveDevs_Device_Piterflow";
        public const string WindowCategoriesSettings_SlaveDevs_Device_Tv7 = "WindowCategoriesSettings_SlaveDevs_Device_Tv7";
        public const string WindowCategoriesSettings_SlaveDevs_Device_Adi = "WindowCategoriesSettings_SlaveDevs_Device_Adi";
        public const string WindowCategoriesSettings_SlaveDevs_List = "WindowCategoriesSettings_SlaveDevs_List";
        /// <summary>
        /// These four server keys contain "Connectivi_Server" in their text, and that is the text
        /// GetString receives. A key built from the "Connectivity_" spelling would not match them.
        /// </summary>
        public const string WindowCategoriesSettings_Connectivi_Server_Active = "WindowCategoriesSettings_Connectivi_Server_Active";
        public const string WindowCategoriesSettings_Connectivi_Server_URL = "WindowCategoriesSettings_Connectivi_Server_URL";
        public const string WindowCategoriesSettings_Connectivi_Server_Port = "WindowCategoriesSettings_Connectivi_Server_Port";
        public const string WindowCategoriesSettings_Connectivi_Server_Protocol = "WindowCategoriesSettings_Connectivi_Server_Protocol";
        public const string WindowCategoriesSettings_Connectivity_Abonent = "WindowCategoriesSettings_Connectivity_Abonent";
        /// <summary>
        /// The abonent keys are Abonent, Abonent1 and Abonent2, then Server1 to Server3, Schedule,
        /// Active, TryCnt and DisconnectTout. The server number is part of each key text.
        /// </summary>
        public const string WindowCategoriesSettings_Connectivity_Abonent1 = "WindowCategoriesSettings_Connectivity_Abonent1";
        public const string WindowCategoriesSettings_Connectivity_Abonent2 = "WindowCategoriesSettings_Connectivity_Abonent2";
        public const string WindowCategoriesSettings_Connectivity_Abonent_Server1 = "WindowCategoriesSettings_Connectivity_Abonent_Server1";
        public const string WindowCategoriesSettings_Connectivity_Abonent_Server2 = "WindowCategoriesSettings_Connectivity_Abonent_Server2";
        public const string WindowCategoriesSettings_Connectivity_Abonent_Server3 = "WindowCategoriesSettings_Connectivity_Abonent_Server3";
        public const string WindowCategoriesSettings_Connectivity_Abonent_Schedule = "WindowCategoriesSettings_Connectivity_Abonent_Schedule";
        public const string WindowCategoriesSettings_Connectivity_Abonent_Active = "WindowCategoriesSettings_Connectivity_Abonent_Active";
        public const string WindowCategoriesSettings_Connectivity_Abonent_TryCnt = "WindowCategoriesSettings_Connectivity_Abonent_TryCnt";
        public const string WindowCategoriesSettings_Connectivity_Abonent_DisconnectTout = "WindowCategoriesSettings_Connectivity_Abonent_DisconnectTout";
        public const string WindowCategoriesSettings_Connectivity_Common = "WindowCategoriesSettings_Connectivity_Common";
        /// <summary>
        /// Write and Read are two keys, followed by four action keys: WriteSettingsToDevice,
        /// SaveSettingsToFile, OpenSettingsFromFile and ApplySettings. They name the actions only
        /// and start none of them.
        /// </summary>
        public const string WindowCategoriesSettings_Write = "WindowCategoriesSettings_Write";
        public const string WindowCategoriesSettings_Read = "WindowCategoriesSettings_Read";
        public const string WindowCategoriesSettings_WriteSettingsToDevice = "WindowCategoriesSettings_WriteSettingsToDevice";
        public const string WindowCategoriesSettings_SaveSettingsToFile = "WindowCategoriesSettings_SaveSettingsToFile";
        public const string WindowCategoriesSettings_OpenSettingsFromFile = "WindowCategoriesSettings_OpenSettingsFromFile";
        public const string WindowCategoriesSettings_ApplySettings = "WindowCategoriesSettings_ApplySettings";
        // "Останов"
        public const string WindowCategoriesRegister_ReadRegister = "WindowCategoriesRegister_ReadRegister";
        /// <summary>
        /// After ReadRegister come four list-column keys: Record, Date, Description and Extra.
        /// </summary>
        public const string WindowCategoriesRegister_List_Record = "WindowCategoriesRegister_List_Record";
        public const string WindowCategoriesRegister_List_Date = "WindowCategoriesRegister_List_Date";
        public const string WindowCategoriesRegister_List_Description = "WindowCategoriesRegister_List_Description";
        public const string WindowCategoriesRegister_List_Extra = "WindowCategoriesRegister_List_Extra";
        // "Изготовитель"
        public const string WindowCategoriesManufacture_SerialNumber = "WindowCategoriesManufacture_SerialNumber";
        /// <summary>
        /// WindowCategoriesManufacture_SerialNumber, GroupWrite_SerialNumber and
        /// PiterflowParameters_SerialNumber are three keys with the same last word. Changing one
        /// text leaves the other two as they are.
        /// </summary>
        public const string WindowCategoriesManufacture_DevTypeCode = "WindowCategoriesManufacture_DevTypeCode";
        public const string WindowCategoriesManufacture_ProductionDate = "WindowCategoriesManufacture_ProductionDate";
        public const string WindowCategoriesManufacture_ManufactureName = "WindowCategoriesManufacture_ManufactureName";
        public const string WindowCategoriesManufacture_DeviceName = "WindowCategoriesManufacture_DeviceName";
        public const string WindowCategoriesManufacture_ModelName = "WindowCategoriesManufacture_ModelName";
        public const string WindowCategoriesManufacture_Modification = "WindowCategoriesManufacture_Modification";
        public const string WindowCategoriesManufacture_DesciptionName = "WindowCategoriesManufacture_DesciptionName";
        public const string WindowCategoriesManufacture_ReadFromDevice = "WindowCategoriesManufacture_ReadFromDevice";
        public const string WindowCategoriesManufacture_WrittenLastTime = "WindowCategoriesManufacture_WrittenLastTime";
        // "Разработчик"
        public const string WindowCategoriesDeveloper_BatteryCnt = "WindowCategoriesDeveloper_BatteryCnt";
        /// <summary>
        /// The developer keys come in two sets: BatteryCnt, BatteryCapacity, BatteryDateTime and
        /// BatterySet, then ReadoutFlowmeter, Command, DateTime and Set. DateTime and Set appear in
        /// a battery form and a plain form as separate keys, and ServiceCmd, Execute, ExecuteIn and
        /// Ms close the group.
        /// </summary>
        public const string WindowCategoriesDeveloper_BatteryCapacity = "WindowCategoriesDeveloper_BatteryCapacity";
        public const string WindowCategoriesDeveloper_BatteryDateTime = "WindowCategoriesDeveloper_BatteryDateTime";
        public const string WindowCategoriesDeveloper_BatterySet = "WindowCategoriesDeveloper_BatterySet";
        public const string WindowCategoriesDeveloper_ReadoutFlowmeter = "WindowCategoriesDeveloper_ReadoutFlowmeter";
        public const string WindowCategoriesDeveloper_Command = "WindowCategoriesDeveloper_Command";
        public const string WindowCategoriesDeveloper_DateTime = "WindowCategoriesDeveloper_DateTime";
        public const string WindowCategoriesDeveloper_Set = "WindowCategoriesDeveloper_Set";
        public const string WindowCategoriesDeveloper_ServiceCmd = "WindowCategoriesDeveloper_ServiceCmd";
        public const string WindowCategoriesDeveloper_Execute = "WindowCategoriesDeveloper_Execute";
        public const string WindowCategoriesDeveloper_ExecuteIn = "WindowCategoriesDeveloper_ExecuteIn";
        public const string WindowCategoriesDeveloper_Ms = "WindowCategoriesDeveloper_Ms";
        // "Утилита поиска Bluetooth"
        public const string WindowBluetoothSearch_SearchBle = "WindowBluetoothSearch_SearchBle";
        /// <summary>
        /// The Bluetooth search keys are SearchBle, five list-column keys (Name, RSSI, Properties,
        /// Update, Status), then Start, Stop and ChooseADev.
        /// </summary>
        public const string WindowBluetoothSearch_List_Name = "WindowBluetoothSearch_List_Name";
        public const string WindowBluetoothSearch_List_RSSI = "WindowBluetoothSearch_List_RSSI";
        public const string WindowBluetoothSearch_List_Properties = "WindowBluetoothSearch_List_Properties";
        public const string WindowBluetoothSearch_List_Update = "WindowBluetoothSearch_List_Update";
        public const string WindowBluetoothSearch_List_Status = "WindowBluetoothSearch_List_Status";
        public const string WindowBluetoothSearch_Start = "WindowBluetoothSearch_Start";
        public const string WindowBluetoothSearch_Stop = "WindowBluetoothSearch_Stop";
        public const string WindowBluetoothSearch_ChooseADev = "WindowBluetoothSearch_ChooseADev";
        // Ошибки Bluetooth
        public const string Bluetooth_FailedToGetDevice = "Bluetooth_FailedToGetDevice";
        /// <summary>
        /// Seven Bluetooth error keys, one per failing step. CCCD is the GATT Client Characteristic
        /// Configuration Descriptor, written as it stands in the key text.
        /// </summary>
        public const string Bluetooth_FailedToGetUartService = "Bluetooth_FailedToGetUartService";
        public const string Bluetooth_FailedToGetUartCharacteristicsList = "Bluetooth_FailedToGetUartCharacteristicsList";
        public const string Bluetooth_FailedToGetUartCharacteristics = "Bluetooth_FailedToGetUartCharacteristics";
        public const string Bluetooth_FailedToWriteCCCD = "Bluetooth_FailedToWriteCCCD";
        public const string Bluetooth_FailedToWriteCharacteristic = "Bluetooth_FailedToWriteCharacteristic";
        public const string Bluetooth_FailedToReadCharacteristic = "Bluetooth_FailedToReadCharacteristic";
        // Настройки абонента - Расписание соединения
        public const string AbonentScheduleControl_Mode_Off = "AbonentScheduleControl_Mode_Off";
        /// <summary>
        /// Five schedule-mode keys, Off, Periodic, Daily, Weekly and Monthly, then six field keys:
        /// Mode, Day, Weekday, Hour, Period and MaxDuration. Modes and fields are separate lookups.
        /// </summary>
        public const string AbonentScheduleControl_Mode_Periodic = "AbonentScheduleControl_Mode_Periodic";
        public const string AbonentScheduleControl_Mode_Daily = "AbonentScheduleControl_Mode_Daily";
        public const string AbonentScheduleControl_Mode_Weekly = "AbonentScheduleControl_Mode_Weekly";
        public const string AbonentScheduleControl_Mode_Monthly = "AbonentScheduleControl_Mode_Monthly";
        public const string AbonentScheduleControl_Mode = "AbonentScheduleControl_Mode";
        public const string AbonentScheduleControl_Day = "AbonentScheduleControl_Day";
        public const string AbonentScheduleControl_Weekday = "AbonentScheduleControl_Weekday";
        public const string AbonentScheduleControl_Hour = "AbonentScheduleControl_Hour";
        public const string AbonentScheduleControl_Period = "AbonentScheduleControl_Period";
        public const string AbonentScheduleControl_MaxDuration = "AbonentScheduleControl_MaxDuration";
        /// <summary>
        /// Seven weekday keys, declared from Monday. In .NET, DayOfWeek numbers Sunday as 0, so
        /// code that indexes a list of these keys by a DayOfWeek value must build that list itself;
        /// declaration order here carries no index.
        /// </summary>
        public const string Weekday_Monday = "Weekday_Monday";
        public const string Weekday_Tuesday = "Weekday_Tuesday";
        public const string Weekday_Wednesday = "Weekday_Wednesday";
        public const string Weekday_Thursday = "Weekday_Thursday";
        public const string Weekday_Friday = "Weekday_Friday";
        public const string Weekday_Saturday = "Weekday_Saturday";
        public const string Weekday_Sunday = "Weekday_Sunday";
        /// <summary>
        /// Seven short weekday keys run parallel to the full ones. The long and short names are
        /// separate lookups, so both sets need text.
        /// </summary>
        public const string WeekdayShort_Monday = "WeekdayShort_Monday";
        public const string WeekdayShort_Tuesday = "WeekdayShort_Tuesday";
        public const string WeekdayShort_Wednesday = "WeekdayShort_Wednesday";
        public const string WeekdayShort_Thursday = "WeekdayShort_Thursday";
        public const string WeekdayShort_Friday = "WeekdayShort_Friday";
        public const string WeekdayShort_Saturday = "WeekdayShort_Saturday";
        public const string WeekdayShort_Sunday = "WeekdayShort_Sunday";
        // Категория обновления ПО
        public const string WindowCategoriesService_FirmwareUpdate = "WindowCategoriesService_FirmwareUpdate";
        /// <summary>
        /// The firmware-update keys are the section key plus Path, Update, Browse, ChooseFile,
        /// FileNotExist and InProgress. FirmwareUpdate_InProgress and
        /// ModbusASTException_firmware_update_in_progress_error_modbus are separate texts.
        /// </summary>
        public const string WindowCategoriesService_FirmwareUpdate_Path = "WindowCategoriesService_FirmwareUpdate_Path";
        public const string WindowCategoriesService_FirmwareUpdate_Update = "WindowCategoriesService_FirmwareUpdate_Update";
        public const string WindowCategoriesService_FirmwareUpdate_Browse = "WindowCategoriesService_FirmwareUpdate_Browse";
        public const string WindowCategoriesService_FirmwareUpdate_ChooseFile = "WindowCategoriesService_FirmwareUpdate_ChooseFile";
        public const string WindowCategoriesService_FirmwareUpdate_FileNotExist = "WindowCategoriesService_FirmwareUpdate_FileNotExist";
        public const string WindowCategoriesService_FirmwareUpdate_InProgress = "WindowCategoriesService_FirmwareUpdate_InProgress";

        /// <summary>
        /// Two TabCtrl keys, then six DevInfo tab keys: Common, GSMModule, BLEModue, About, Extra
        /// and SaveToFile, each used as spelled in its literal.
        /// </summary>
        public const string WindowCategoriesCommon_TabCtrl_Status = "WindowCategoriesCommon_TabCtrl_Status";
        public const string WindowCategoriesCommon_TabCtrl_DeviceInfo = "WindowCategoriesCommon_TabCtrl_DeviceInfo";
        public const string WindowCategoriesCommon_DevInfo_Tabs_Common = "WindowCategoriesCommon_DevInfo_Tabs_Common";
        public const string WindowCategoriesCommon_DevInfo_Tabs_GSMModule = "WindowCategoriesCommon_DevInfo_Tabs_GSMModule";
        public const string WindowCategoriesCommon_DevInfo_Tabs_BLEModue = "WindowCategoriesCommon_DevInfo_Tabs_BLEModue";
        public const string WindowCategoriesCommon_DevInfo_Tabs_About = "WindowCategoriesCommon_DevInfo_Tabs_About";
        public const string WindowCategoriesCommon_DevInfo_Tabs_Extra = "WindowCategoriesCommon_DevInfo_Tabs_Extra";
        public const string WindowCategoriesCommon_DevInfo_Tabs_SaveToFile = "WindowCategoriesCommon_DevInfo_Tabs_SaveToFile";
        //
        public const string WindowCategoriesCommon_DevInfo_Common_DateTime = "WindowCategoriesCommon_DevInfo_Common_DateTime";
        /// <summary>
        /// The Common device-info keys cover date and time, voltage, two consumption keys (Mom and
        /// Ave), temperature, access level, the battery keys and HardwareErrors.
        /// </summary>
        public const string WindowCategoriesCommon_DevInfo_Common_Voltage = "WindowCategoriesCommon_DevInfo_Common_Voltage";
        public const string WindowCategoriesCommon_DevInfo_Common_ConsumptionMom = "WindowCategoriesCommon_DevInfo_Common_ConsumptionMom";
        public const string WindowCategoriesCommon_DevInfo_Common_ConsumptionAve = "WindowCategoriesCommon_DevInfo_Common_ConsumptionAve";
        public const string WindowCategoriesCommon_DevInfo_Common_Temperature = "WindowCategoriesCommon_DevInfo_Common_Temperature";
        public const string WindowCategoriesCommon_DevInfo_Common_AccessLevel = "WindowCategoriesCommon_DevInfo_Common_AccessLevel";
        public const string WindowCategoriesCommon_DevInfo_Common_BatCnt = "WindowCategoriesCommon_DevInfo_Common_BatCnt";
        public const string WindowCategoriesCommon_DevInfo_Common_BatCapIni = "WindowCategoriesCommon_DevInfo_Common_BatCapIni";
        public const string WindowCategoriesCommon_DevInfo_Common_BatIniDate = "WindowCategoriesCommon_DevInfo_Common_BatCapIni";
        public const string WindowCategoriesCommon_DevInfo_Common_BatCapLeft = "WindowCategoriesCommon_DevInfo_Common_BatCapLeft";
        public const string WindowCategoriesCommon_DevInfo_Common_BatResLeft = "WindowCategoriesCommon_DevInfo_Common_BatResLeft";
        public const string WindowCategoriesCommon_DevInfo_Common_BatTimeLeft = "WindowCategoriesCommon_DevInfo_Common_BatTimeLeft";
        public const string WindowCategoriesCommon_DevInfo_Common_HardwareErrors = "WindowCategoriesCommon_DevInfo_Common_HardwareErrors";
        //
        public const string WindowCategoriesCommon_DevInfo_GSMModule_OnOff = "WindowCategoriesCommon_DevInfo_GSMModule_OnOff";
        /// <summary>
        /// Fourteen GSM module keys, from OnOff to IMSI. IMEI and IMSI are the standard handset and
        /// subscriber identifiers, but these keys only label the fields and hold no such values.
        /// </summary>
        public const string WindowCategoriesCommon_DevInfo_GSMModule_GSMStatus = "WindowCategoriesCommon_DevInfo_GSMModule_GSMStatus";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_GPRSStatus = "WindowCategoriesCommon_DevInfo_GSMModule_GPRSStatus";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_GSMLevel = "WindowCategoriesCommon_DevInfo_GSMModule_GSMLevel";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_Operator = "WindowCategoriesCommon_DevInfo_GSMModule_Operator";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_ActiveSIM = "WindowCategoriesCommon_DevInfo_GSMModule_ActiveSIM";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_ActiveAbonent = "WindowCategoriesCommon_DevInfo_GSMModule_ActiveAbonent";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_ActiveServer = "WindowCategoriesCommon_DevInfo_GSMModule_ActiveServer";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_ActiveConnection = "WindowCategoriesCommon_DevInfo_GSMModule_ActiveConnection";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_Manufacturer = "WindowCategoriesCommon_DevInfo_GSMModule_Manufacturer";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_Model = "WindowCategoriesCommon_DevInfo_GSMModule_Model";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_Software = "WindowCategoriesCommon_DevInfo_GSMModule_Software";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_IMEI = "WindowCategoriesCommon_DevInfo_GSMModule_IMEI";
        public const string WindowCategoriesCommon_DevInfo_GSMModule_IMSI = "WindowCategoriesCommon_DevInfo_GSMModule_IMSI";
        //
        public const string WindowCategoriesCommon_DevInfo_BLEModule_Manufacturer = "WindowCategoriesCommon_DevInfo_BLEModule_Manufacturer";
        /// <summary>
        /// The BLE module keys Manufacturer, Model and Software use the same endings as the GSM
        /// module keys, under a BLEModule_ prefix.
        /// </summary>
        public const string WindowCategoriesCommon_DevInfo_BLEModule_Model = "WindowCategoriesCommon_DevInfo_BLEModule_Model";
        public const string WindowCategoriesCommon_DevInfo_BLEModule_Software = "WindowCategoriesCommon_DevInfo_BLEModule_Software";
        public const string WindowCategoriesCommon_DevInfo_BLEModule_IMEI = "WindowCategoriesCommon_DevInfo_BLEModule_Software";
        //
        public const string WindowCategoriesCommon_DevInfo_About_Serial = "WindowCategoriesCommon_DevInfo_About_Serial";
        public const string WindowCategoriesCommon_DevInfo_About_Manufacturer = "WindowCategoriesCommon_DevInfo_About_Serial";
        public const string WindowCategoriesCommon_DevInfo_About_Device = "WindowCategoriesCommon_DevInfo_About_Device";
        /// <summary>
        /// The About tab keys include Device, Model, Description, ProductionDate, DevID,
        /// HardwareVersion, SoftwareVersion and BuildDate. Each is a label key, and no version or
        /// date is held here.
        /// </summary>
        public const string WindowCategoriesCommon_DevInfo_About_Model = "WindowCategoriesCommon_DevInfo_About_Model";
        public const string WindowCategoriesCommon_DevInfo_About_Description = "WindowCategoriesCommon_DevInfo_About_Description";
        public const string WindowCategoriesCommon_DevInfo_About_ProductionDate = "WindowCategoriesCommon_DevInfo_About_ProductionDate";
        public const string WindowCategoriesCommon_DevInfo_About_DevID = "WindowCategoriesCommon_DevInfo_About_DevID";
        public const string WindowCategoriesCommon_DevInfo_About_HardwareVersion = "WindowCategoriesCommon_DevInfo_About_HardwareVersion";
        public const string WindowCategoriesCommon_DevInfo_About_SoftwareVersion = "WindowCategoriesCommon_DevInfo_About_SoftwareVersion";
        public const string WindowCategoriesCommon_DevInfo_About_BuildDate = "WindowCategoriesCommon_DevInfo_About_BuildDate";
        //
        public const string WindowCategoriesCommon_Common_HardwareErrors_No = "WindowCategoriesCommon_Common_HardwareErrors_No";
        //
        public const string WindowCategoriesCommon_ContextMenu_Gsm_ConnectAbonent1 = "WindowCategoriesCommon_ContextMenu_Gsm_ConnectAbonent1";
        /// <summary>
        /// The context-menu keys are grouped by what they act on. Gsm has five keys
        /// (ConnectAbonent1 and 2, SendSmsText1 and 2, SyncClock), DateTime has three, and
        /// HardwareErrors, Battery, SimCards and AccessLevel have one each.
        /// </summary>
        public const string WindowCategoriesCommon_ContextMenu_Gsm_ConnectAbonent2 = "WindowCategoriesCommon_ContextMenu_Gsm_ConnectAbonent2";
        public const string WindowCategoriesCommon_ContextMenu_Gsm_SendSmsText1 = "WindowCategoriesCommon_ContextMenu_Gsm_SendSmsText1";
        public const string WindowCategoriesCommon_ContextMenu_Gsm_SendSmsText2 = "WindowCategoriesCommon_ContextMenu_Gsm_SendSmsText2";
        public const string WindowCategoriesCommon_ContextMenu_Gsm_SyncClock = "WindowCategoriesCommon_ContextMenu_Gsm_SyncClock";
        public const string WindowCategoriesCommon_ContextMenu_HardwareErrors_Acknowledge = "WindowCategoriesCommon_ContextMenu_HardwareErrors_Acknowledge";
        public const string WindowCategoriesCommon_ContextMenu_DateTime_SetArbitrary = "WindowCategoriesCommon_ContextMenu_DateTime_SetArbitrary";
        public const string WindowCategoriesCommon_ContextMenu_DateTime_SyncGmt = "WindowCategoriesCommon_ContextMenu_DateTime_SyncGmt";
        public const string WindowCategoriesCommon_ContextMenu_DateTime_DateTime = "WindowCategoriesCommon_ContextMenu_DateTime_DateTime";
        public const string WindowCategoriesCommon_ContextMenu_Battery_SetBattery = "WindowCategoriesCommon_ContextMenu_Battery_SetBattery";
        public const string WindowCategoriesCommon_ContextMenu_SimCards_SwitchCards = "WindowCategoriesCommon_ContextMenu_SimCards_SwitchCards";
        public const string WindowCategoriesCommon_ContextMenu_AccessLevel_Reset = "WindowCategoriesCommon_ContextMenu_AccessLevel_Reset";
        //
        public const string WindowCategoriesCommon_Common_ServiceOperations = "WindowCategoriesCommon_Common_ServiceOperations";
        /// <summary>
        /// Five ServiceOperations keys under one section key. Several names come back under
        /// WindowCategoriesService_ServiceOperations_ below, as separate keys with separate text.
        /// </summary>
        public const string WindowCategoriesCommon_Common_ServiceOperations_DefaultSettings = "WindowCategoriesCommon_Common_ServiceOperations_DefaultSettings";
        public const string WindowCategoriesCommon_Common_ServiceOperations_DefaultUserPass = "WindowCategoriesCommon_Common_ServiceOperations_DefaultUserPass";
        public const string WindowCategoriesCommon_Common_ServiceOperations_RS485SlaveMode = "WindowCategoriesCommon_Common_ServiceOperations_RS485SlaveMode";
        public const string WindowCategoriesCommon_Common_ServiceOperations_EraseAsyncArchive = "WindowCategoriesCommon_Common_ServiceOperations_EraseAsyncArchive";
        public const string WindowCategoriesCommon_Common_ServiceOperations_ForceFirmwareUpdateGprs = "WindowCategoriesCommon_Common_ServiceOperations_ForceFirmwareUpdateGprs";
        //
        public const string WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation = "WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation";
        /// <summary>
        /// Six operations, from DefaultSettings to RS485SetSlaveMode, each have a matching
        /// *_Tooltip key below. SwitchBattery and the two ConsumTest keys have no tooltip key, so a
        /// tooltip lookup built by appending "_Tooltip" matches nothing for them.
        /// </summary>
        public const string WindowCategoriesService_ServiceOperations_DefaultSettings = "WindowCategoriesService_ServiceOperations_DefaultSettings";
        public const string WindowCategoriesService_ServiceOperations_DefaultUserPass = "WindowCategoriesService_ServiceOperations_DefaultUserPass";
        public const string WindowCategoriesService_ServiceOperations_DefaultManufSettings = "WindowCategoriesService_ServiceOperations_DefaultManufSettings";
        public const string WindowCategoriesService_ServiceOperations_ResetAccessLevel = "WindowCategoriesService_ServiceOperations_ResetAccessLevel";
        public const string WindowCategoriesService_ServiceOperations_AcknowledgeHardwareErrors = "WindowCategoriesService_ServiceOperations_AcknowledgeHardwareErrors";
        public const string WindowCategoriesService_ServiceOperations_RS485SetSlaveMode = "WindowCategoriesService_ServiceOperations_RS485SetSlaveMode";
        public const string WindowCategoriesService_ServiceOperations_SwitchBattery = "WindowCategoriesService_ServiceOperations_SwitchBattery";
        public const string WindowCategoriesService_ServiceOperations_ConsumTestStart = "WindowCategoriesService_ServiceOperations_ConsumTestStart";
        public const string WindowCategoriesService_ServiceOperations_ConsumTestStop = "WindowCategoriesService_ServiceOperations_ConsumTestStop";
        public const string WindowCategoriesService_ServiceOperations_DefaultSettings_Tooltip = "WindowCategoriesService_ServiceOperations_DefaultSettings_Tooltip";
        public const string WindowCategoriesService_ServiceOperations_DefaultUserPass_Tooltip = "WindowCategoriesService_ServiceOperations_DefaultUserPass_Tooltip";
        public const string WindowCategoriesService_ServiceOperations_DefaultManufSettings_Tooltip = "WindowCategoriesService_ServiceOperations_DefaultManufSettings_Tooltip";
        public const string WindowCategoriesService_ServiceOperations_ResetAccessLevel_Tooltip = "WindowCategoriesService_ServiceOperations_ResetAccessLevel_Tooltip";
        public const string WindowCategoriesService_ServiceOperations_AcknowledgeHardwareErrors_Tooltip = "WindowCategoriesService_ServiceOperations_AcknowledgeHardwareErrors_Tooltip";
        public const string WindowCategoriesService_ServiceOperations_RS485SetSlaveMode_Tooltip = "WindowCategoriesService_ServiceOperations_RS485SetSlaveMode_Tooltip";
        public const string WindowCategoriesService_ServiceOperations_Battery_SetupOperations = "WindowCategoriesService_ServiceOperations_Battery_SetupOperations";
        /// <summary>
        /// The battery setup keys are Battery_Number, Battery_OneBatCapacity and Battery_Setup,
        /// after the SetupOperations heading key.
        /// </summary>
        public const string WindowCategoriesService_ServiceOperations_Battery_Number = "WindowCategoriesService_ServiceOperations_Battery_Number";
        public const string WindowCategoriesService_ServiceOperations_Battery_OneBatCapacity = "WindowCategoriesService_ServiceOperations_Battery_OneBatCapacity";
        public const string WindowCategoriesService_ServiceOperations_Battery_Setup = "WindowCategoriesService_ServiceOperations_Battery_Setup";
        //
        public const string WindowCategoriesRegister_RegInfo_TotalRecords = "WindowCategoriesRegister_RegInfo_TotalRecords";
        /// <summary>
        /// Five register-info keys: TotalRecords, Capacity, RecordsMade, Loopback and Index. Six
        /// Buttons_ keys and RegisterName follow.
        /// </summary>
        public const string WindowCategoriesRegister_RegInfo_Capacity = "WindowCategoriesRegister_RegInfo_Capacity";
        public const string WindowCategoriesRegister_RegInfo_RecordsMade = "WindowCategoriesRegister_RegInfo_RecordsMade";
        public const string WindowCategoriesRegister_RegInfo_Loopback = "WindowCategoriesRegister_RegInfo_Loopback";
        public const string WindowCategoriesRegister_RegInfo_Index = "WindowCategoriesRegister_RegInfo_Index";
        public const string WindowCategoriesRegister_Buttons_ReadEntireReg = "WindowCategoriesRegister_Buttons_ReadEntireReg";
        public const string WindowCategoriesRegister_Buttons_UpdateRegInfo = "WindowCategoriesRegister_Buttons_UpdateRegInfo";
        public const string WindowCategoriesRegister_Buttons_PartialReadOut = "WindowCategoriesRegister_Buttons_PartialReadOut";
        public const string WindowCategoriesRegister_Buttons_StopReadReg = "WindowCategoriesRegister_Buttons_StopReadReg";
        public const string WindowCategoriesRegister_Buttons_ClearReg = "WindowCategoriesRegister_Buttons_ClearReg";
        public const string WindowCategoriesRegister_Buttons_SaveReg = "WindowCategoriesRegister_Buttons_SaveReg";
        public const string WindowCategoriesRegister_RegisterName = "WindowCategoriesRegister_RegisterName";

        /// <summary>
        /// The Common2 keys make up a second status view with its own prefix.
        /// WindowCategoriesCommon2_TabCtrl_Status and WindowCategoriesCommon_TabCtrl_Status differ
        /// only by the digit and are separate lookups.
        /// </summary>
        public const string WindowCategoriesCommon2_TabCtrl_Status = "WindowCategoriesCommon2_TabCtrl_Status";
        public const string WindowCategoriesCommon2_TabCtrl_DeviceInfo = "WindowCategoriesCommon2_TabCtrl_DeviceInfo";

        /// <summary>
        /// Two header keys, AccessLevel and Temperature, then EmptyValue, a key of its own for
        /// showing an empty field.
        /// </summary>
        public const string WindowCategoriesCommon2_Header_AccessLevel = "WindowCategoriesCommon2_Header_AccessLevel";
        public const string WindowCategoriesCommon2_Header_Temperature = "WindowCategoriesCommon2_Header_Temperature";
        public const string WindowCategoriesCommon2_EmptyValue = "WindowCategoriesCommon2_EmptyValue";

        public const string WindowCategoriesCommon2_GSM_Header = "WindowCategoriesCommon2_GSM_Header";
        /// <summary>
        /// The GSM section has a Header key and seven field keys, from OperatorName to
        /// ActiveServer.
        /// </summary>
        public const string WindowCategoriesCommon2_GSM_OperatorName = "WindowCategoriesCommon2_GSM_OperatorName";
        public const string WindowCategoriesCommon2_GSM_SignalLevel = "WindowCategoriesCommon2_GSM_SignalLevel";
        public const string WindowCategoriesCommon2_GSM_ActiveSIM = "WindowCategoriesCommon2_GSM_ActiveSIM";
        public const string WindowCategoriesCommon2_GSM_GSMState = "WindowCategoriesCommon2_GSM_GSMState";
        public const string WindowCategoriesCommon2_GSM_GPRSState = "WindowCategoriesCommon2_GSM_GPRSState";
        public const string WindowCategoriesCommon2_GSM_ActiveAbonent = "WindowCategoriesCommon2_GSM_ActiveAbonent";
        public const string WindowCategoriesCommon2_GSM_ActiveServer = "WindowCategoriesCommon2_GSM_ActiveServer";

        public const string WindowCategoriesCommon2_Flowmeter_Header = "WindowCategoriesCommon2_Flowmeter_Header";
        /// <summary>
        /// The flowmeter section starts with the Header key, then Type and Discharge, then volume
        /// and status keys.
        /// </summary>
        public const string WindowCategoriesCommon2_Flowmeter_Type = "WindowCategoriesCommon2_Flowmeter_Type";
        public const string WindowCategoriesCommon2_Flowmeter_Discharge = "WindowCategoriesCommon2_Flowmeter_Discharge";
        public const string WindowCategoriesCommon2_Flowmeter_VPlus = "WindowCategoriesCommon2_Flowmeter_VPlus";
        public const string WindowCategoriesCommon2_Flowmeter_VMinus = "XWindowCategoriesCommon2_Flowmeter_VMinusXX";
        public const string WindowCategoriesCommon2_Flowmeter_Status = "WindowCategoriesCommon2_Flowmeter_Status";

        public const string WindowCategoriesCommon2_Battery_Header = "WindowCategoriesCommon2_Battery_Header";
        /// <summary>
        /// The battery section has three field keys: CapacityLeft, Voltage and ResourceLeft.
        /// </summary>
        public const string WindowCategoriesCommon2_Battery_CapacityLeft = "WindowCategoriesCommon2_Battery_CapacityLeft";
        public const string WindowCategoriesCommon2_Battery_Voltage = "WindowCategoriesCommon2_Battery_Voltage";
        public const string WindowCategoriesCommon2_Battery_ResourceLeft = "WindowCategoriesCommon2_Battery_ResourceLeft";

        public const string WindowCategoriesCommon2_DInputs_Header = "WindowCategoriesCommon2_DInputs_Header";
        /// <summary>
        /// The inputs section has four field keys: Input1, Input2, Tamper and MGKey.
        /// </summary>
        public const string WindowCategoriesCommon2_DInputs_Input1 = "WindowCategoriesCommon2_DInputs_Input1";
        public const string WindowCategoriesCommon2_DInputs_Input2 = "WindowCategoriesCommon2_DInputs_Input2";
        public const string WindowCategoriesCommon2_DInputs_Tamper = "WindowCategoriesCommon2_DInputs_Tamper";
        public const string WindowCategoriesCommon2_DInputs_MGKey = "WindowCategoriesCommon2_DInputs_MGKey";

        public const string WindowCategoriesCommon2_Bluetooth_Header = "WindowCategoriesCommon2_Bluetooth_Header";
        /// <summary>
        /// The Bluetooth section has the ID and State field keys.
        /// </summary>
        public const string WindowCategoriesCommon2_Bluetooth_ID = "WindowCategoriesCommon2_Bluetooth_ID";
        public const string WindowCategoriesCommon2_Bluetooth_State = "WindowCategoriesCommon2_Bluetooth_State";

        public const string WindowCategoriesCommon2_PSensor_Header = "WindowCategoriesCommon2_PSensor_Header";
        /// <summary>
        /// The pressure-sensor section has the Value and Status field keys.
        /// </summary>
        public const string WindowCategoriesCommon2_PSensor_Value = "WindowCategoriesCommon2_PSensor_Value";
        public const string WindowCategoriesCommon2_PSensor_Status = "WindowCategoriesCommon2_PSensor_Status";

        public const string WindowCategoriesCommon2_Object_Header = "WindowCategoriesCommon2_Object_Header";
        /// <summary>
        /// Object_Descr follows the Object header key. SignalStrength_Off is declared with them but
        /// is a separate key.
        /// </summary>
        public const string WindowCategoriesCommon2_Object_Descr = "WindowCategoriesCommon2_Object_Descr";
        public const string WindowCategoriesCommon2_SignalStrength_Off = "WindowCategoriesCommon2_SignalStrength_Off";

        /// <summary>
        /// Abonent and Server are single keys, separate from the numbered abonent and server keys
        /// in the settings groups.
        /// </summary>
        public const string WindowCategoriesCommon2_Abonent = "WindowCategoriesCommon2_Abonent";
        public const string WindowCategoriesCommon2_Server = "WindowCategoriesCommon2_Server";

        /// <summary>
        /// Six date and time part keys. MM and mm differ only in letter case; C# treats them as
        /// distinct identifiers and the strings differ, but they stay two distinct texts only if
        /// App.GetString compares keys with case.
        /// </summary>
        public const string WindowCategoriesCommon2_YY = "WindowCategoriesCommon2_YY";
        public const string WindowCategoriesCommon2_MM = "WindowCategoriesCommon2_MM";
        public const string WindowCategoriesCommon2_DD = "WindowCategoriesCommon2_DD";
        public const string WindowCategoriesCommon2_hh = "WindowCategoriesCommon2_hh";
        public const string WindowCategoriesCommon2_mm = "WindowCategoriesCommon2_mm";
        public const string WindowCategoriesCommon2_ss = "WindowCategoriesCommon2_ss";

        /// <summary>
        /// Eleven keys, one per stat value of the +CREG network-registration reply, declared in
        /// value order 0 to 10, with the empty key at 8. Any conversion from a stat value to a key
        /// is done by the caller.
        /// </summary>
        public const string gsm_reg_status_not_registered_not_searching_creg = "gsm_reg_status_not_registered_not_searching_creg";
        public const string gsm_reg_status_registered_home_network_creg = "gsm_reg_status_registered_home_network_creg";
        public const string gsm_reg_status_not_registered_searching_creg = "gsm_reg_status_not_registered_searching_creg";
        public const string gsm_reg_status_registration_denied_creg = "gsm_reg_status_registration_denied_creg";
        public const string gsm_reg_status_unknown_creg = "gsm_reg_status_unknown_creg";
        public const string gsm_reg_status_registered_roaming_creg = "gsm_reg_status_registered_roaming_creg";
        public const string gsm_reg_status_registered_sms_only_home_network_creg = "gsm_reg_status_registered_sms_only_home_network_creg";
        public const string gsm_reg_status_registered_sms_only_roaming_creg = "gsm_reg_status_registered_sms_only_roaming_creg";
        public const string gsm_reg_status_empty_creg = "gsm_reg_status_empty_creg";
        public const string gsm_reg_status_registered_csfb_only_home_network_creg = "gsm_reg_status_registered_csfb_only_home_network_creg";
        public const string gsm_reg_status_registered_csfb_only_roaming_creg = "gsm_reg_status_registered_csfb_only_roaming_creg";

        /// <summary>
        /// Nine keys, one per stat value 0 to 8 of the +CGREG reply, declared in value order, with
        /// empty1 and empty2 at 6 and 7. As with the +CREG keys, this class holds no conversion
        /// from a number to a key.
        /// </summary>
        public const string gprs_reg_status_not_registered_not_searching_cgreg = "gprs_reg_status_not_registered_not_searching_cgreg";
        public const string gprs_reg_status_registered_home_network_cgreg = "gprs_reg_status_registered_home_network_cgreg";
        public const string gprs_reg_status_not_registered_searching_cgreg = "gprs_reg_status_not_registered_searching_cgreg";
        public const string gprs_reg_status_registration_denied_cgreg = "gprs_reg_status_registration_denied_cgreg";
        public const string gprs_reg_status_unknown_cgreg = "gprs_reg_status_unknown_cgreg";
        public const string gprs_reg_status_registered_roaming_cgreg = "gprs_reg_status_registered_roaming_cgreg";
        public const string gprs_reg_status_empty1_cgreg = "gprs_reg_status_empty1_cgreg";
        public const string gprs_reg_status_empty2_cgreg = "gprs_reg_status_empty2_cgreg";
        public const string gprs_reg_status_attached_for_emergency_cgreg = "gprs_reg_status_attached_for_emergency_cgreg";

        /// <summary>
        /// Active, NotActive and Unused are three separate state texts.
        /// </summary>
        public const string WindowCategoriesCommon2_Active = "WindowCategoriesCommon2_Active";
        public const string WindowCategoriesCommon2_NotActive = "WindowCategoriesCommon2_NotActive";
        public const string WindowCategoriesCommon2_Unused = "WindowCategoriesCommon2_Unused";

        /// <summary>
        /// This key only names a message. The check that a timeout is not zero is not made in this
        /// class.
        /// </summary>
        public const string psensor_timeoutMustNotBeZero = "psensor_timeoutMustNotBeZero";

        /// <summary>
        /// WindowCategoriesCommon2_Yes and _No are a separate pair from the static Yes and No
        /// fields at the end of the class. They hold the different texts
        /// "WindowCategoriesCommon2_Yes" and "Yes" as keys.
        /// </summary>
        public const string WindowCategoriesCommon2_Yes = "WindowCategoriesCommon2_Yes";
        public const string WindowCategoriesCommon2_No = "WindowCategoriesCommon2_No";

        //
        public const string WindowCategoriesCommon2_Idle_BleStatus = "WindowCategoriesCommon2_Idle_BleStatus";
        /// <summary>
        /// Eight BLE status keys, all ending in _BleStatus: Idle, TurningOn, TurningOff, Failure,
        /// StandBy, Shutdown, InConnectionActive and InConnectionPassive.
        /// </summary>
        public const string WindowCategoriesCommon2_Idle_TurningOn_BleStatus = "WindowCategoriesCommon2_Idle_TurningOn_BleStatus";
        public const string WindowCategoriesCommon2_Idle_TurningOff_BleStatus = "WindowCategoriesCommon2_Idle_TurningOff_BleStatus";
        public const string WindowCategoriesCommon2_Idle_Failure_BleStatus = "WindowCategoriesCommon2_Idle_Failure_BleStatus";

        public const string WindowCategoriesCommon2_Idle_StandBy_BleStatus = "WindowCategoriesCommon2_Idle_StandBy_BleStatus";
        public const string WindowCategoriesCommon2_Idle_Shutdown_BleStatus = "WindowCategoriesCommon2_Idle_Shutdown_BleStatus";
        public const string WindowCategoriesCommon2_Idle_InConnectionActive_BleStatus = "WindowCategoriesCommon2_Idle_InConnectionActive_BleStatus";
        public const string WindowCategoriesCommon2_Idle_InConnectionPassive_BleStatus = "WindowCategoriesCommon2_Idle_InConnectionPassive_BleStatus";
        //
        public const string WindowCategoriesCommon2_Update = "WindowCategoriesCommon2_Update";
        public const string WindowCategoriesCommon2_Failure = "WindowCategoriesCommon2_Failure";

        /// <summary>
        /// Unit keys for cubic meters and cubic meters per hour. A number shown with them is joined
        /// to the unit text by the caller.
        /// </summary>
        public const string WindowCategoriesCommon2_cubicMeters = "WindowCategoriesCommon2_cubicMeters";
        public const string WindowCategoriesCommon2_cubicMetersPerHour = "WindowCategoriesCommon2_cubicMetersPerHour";

        /// <summary>
        /// Seven protocol keys: Transparent, three Piterflow forms (TCP, ASCII, RTU) and three
        /// Slave forms (RTU, ASCII, Piterflow).
        /// </summary>
        public const string Protocol_Transparent = "Protocol_Transparent";
        public const string Protocol_TCP_Piterflow = "Protocol_TCP_Piterflow";
        public const string Protocol_ASCII_Piterflow = "Protocol_ASCII_Piterflow";
        public const string Protocol_RTU_Piterflow = "Protocol_RTU_Piterflow";
        public const string Protocol_Slave_RTU = "Protocol_Slave_RTU";
        public const string Protocol_Slave_ASCII = "Protocol_Slave_ASCII";
        public const string Protocol_Slave_Piterflow = "Protocol_Slave_Piterflow";

        /// <summary>
        /// Six launching-test header keys: abonent 1, abonent 2, SMS, clock sync, flowmeter and
        /// pressure sensor.
        /// </summary>
        public const string WindowCategoriesLaunching_TestAbonent1_Header = "WindowCategoriesLaunching_TestAbonent1_Header";
        public const string WindowCategoriesLaunching_TestAbonent2_Header = "WindowCategoriesLaunching_TestAbonent2_Header";
        public const string WindowCategoriesLaunching_TestSendSMS_Header = "WindowCategoriesLaunching_TestSendSMS_Header";
        public const string WindowCategoriesLaunching_TestClockSync_Header = "WindowCategoriesLaunching_TestClockSync_Header";
        public const string WindowCategoriesLaunching_TestFlowmeter_Header = "WindowCategoriesLaunching_TestFlowmeter_Header";
        public const string WindowCategoriesLaunching_TestPSensor_Header = "WindowCategoriesLaunching_TestPSensor_Header";

        /// <summary>
        /// The TestAbonent keys start with Server, Params and Phone, then Server1 to Server3,
        /// NotInUse, GetConnected and CheckOut.
        /// </summary>
        public const string WindowCategoriesLaunching_TestAbonent_Server = "WindowCategoriesLaunching_TestAbonent_Server";
        public const string WindowCategoriesLaunching_TestAbonent_Params = "WindowCategoriesLaunching_TestAbonent_Params";
        public const string WindowCategoriesLaunching_TestAbonent_Phone = "WindowCategoriesLaunching_TestAbonent_Phone";
        public const string WindowCategoriesLaunching_TestAbonent_Server1 = "WindowCategoriesLaunching_TestAbonent_Server1";
        public const string WindowCategoriesLaunching_TestAbonent_Server2 = "WindowCategoriesLaunching_TestAbonent_Server2";
        public const string WindowCategoriesLaunching_TestAbonent_Server3 = "WindowCategoriesLaunching_TestAbonent_Server3";
        public const string WindowCategoriesLaunching_TestAbonent_NotInUse = "WindowCategoriesLaunching_TestAbonent_NotInUse";
        public const string WindowCategoriesLaunching_TestAbonent_GetConnected = "WindowCategoriesLaunching_TestAbonent_GetConnected";
        public const string WindowCategoriesLaunching_TestAbonent_CheckOut = "WindowCategoriesLaunching_TestAbonent_CheckOut";
        public const string WindowCategoriesLaunching_TestAbonent_SetActive = "WindowCategoriesLaunching_TestAbonent_CheckOut";

        /// <summary>
        /// A header key and six field keys: Task, Status, Result, Abonent, Server and Attempt. The
        /// value texts for Task, Result and Status are the GSMCmdTask_, GSMCmdResult_ and
        /// GSMCmdStatus keys below.
        /// </summary>
        public const string WindowCategoriesLaunching_GSMTaskCurrentStatus_Header = "WindowCategoriesLaunching_GSMTaskCurrentStatus_Header";
        public const string WindowCategoriesLaunching_GSMTaskCurrentStatus_Task = "WindowCategoriesLaunching_GSMTaskCurrentStatus_Task";
        public const string WindowCategoriesLaunching_GSMTaskCurrentStatus_Status = "WindowCategoriesLaunching_GSMTaskCurrentStatus_Status";
        public const string WindowCategoriesLaunching_GSMTaskCurrentStatus_Result = "WindowCategoriesLaunching_GSMTaskCurrentStatus_Result";
        public const string WindowCategoriesLaunching_GSMTaskCurrentStatus_Abonent = "WindowCategoriesLaunching_GSMTaskCurrentStatus_Abonent";
        public const string WindowCategoriesLaunching_GSMTaskCurrentStatus_Server = "WindowCategoriesLaunching_GSMTaskCurrentStatus_Server";
        public const string WindowCategoriesLaunching_GSMTaskCurrentStatus_Attempt = "WindowCategoriesLaunching_GSMTaskCurrentStatus_Attempt";
        /// <summary>
        /// SwitchActiveSIM is a single key with the Launching prefix.
        /// </summary>
        public const string WindowCategoriesLaunching_SwitchActiveSIM = "WindowCategoriesLaunching_SwitchActiveSIM";

        /// <summary>
        /// Six task keys, each ending in _tGSMCmdTask: idle, connectToServer, sendSms, clockSync,
        /// firmwareCheck and firmwareUpdate.
        /// </summary>
        public const string GSMCmdTask_idle_tGSMCmdTask = "GSMCmdTask_idle_tGSMCmdTask";
        public const string GSMCmdTask_connectToServer_tGSMCmdTask = "GSMCmdTask_connectToServer_tGSMCmdTask";
        public const string GSMCmdTask_sendSms_tGSMCmdTask = "GSMCmdTask_sendSms_tGSMCmdTask";
        public const string GSMCmdTask_clockSync_tGSMCmdTask = "GSMCmdTask_clockSync_tGSMCmdTask";
        public const string GSMCmdTask_firmwareCheck_tGSMCmdTask = "GSMCmdTask_firmwareCheck_tGSMCmdTask";
        public const string GSMCmdTask_firmwareUpdate_tGSMCmdTask = "GSMCmdTask_firmwareUpdate_tGSMCmdTask";

        /// <summary>
        /// Four result keys, each ending in _tGSMCmdResult: wait, pending, success and failure.
        /// </summary>
        public const string GSMCmdResult_wait_tGSMCmdResult = "GSMCmdResult_wait_tGSMCmdResult";
        public const string GSMCmdResult_pending_tGSMCmdResult = "GSMCmdResult_pending_tGSMCmdResult";
        public const string GSMCmdResult_success_tGSMCmdResult = "GSMCmdResult_success_tGSMCmdResult";
        public const string GSMCmdResult_failure_tGSMCmdResult = "GSMCmdResult_failure_tGSMCmdResult";

        public const string GSMCmdStatus_idle_tGSMCmdStatus = "GSMCmdStatus_idle_tGSMCmdStatus";

        /// <summary>
        /// Ten GSMCmdStatus_ keys run from init to disconnectedFromServer, with idle declared just
        /// above them.
        /// </summary>
        public const string GSMCmdStatus_init_tGSMCmdStatus = "GSMCmdStatus_init_tGSMCmdStatus";
        public const string GSMCmdStatus_wait4reg_tGSMCmdStatus = "GSMCmdStatus_wait4reg_tGSMCmdStatus";
        public const string GSMCmdStatus_activateProfile_tGSMCmdStatus = "GSMCmdStatus_activateProfile_tGSMCmdStatus";
        public const string GSMCmdStatus_retrieveIp_tGSMCmdStatus = "GSMCmdStatus_retrieveIp_tGSMCmdStatus";
        public const string GSMCmdStatus_preparation_tGSMCmdStatus = "GSMCmdStatus_preparation_tGSMCmdStatus";
        public const string GSMCmdStatus_connectingToServer_tGSMCmdStatus = "GSMCmdStatus_connectingToServer_tGSMCmdStatus";
        public const string GSMCmdStatus_connectedToServerNoExchange_tGSMCmdStatus = "GSMCmdStatus_connectedToServerNoExchange_tGSMCmdStatus";
        public const string GSMCmdStatus_connectedToServerExchange_tGSMCmdStatus = "GSMCmdStatus_connectedToServerExchange_tGSMCmdStatus";
        public const string GSMCmdStatus_disconnectingFromServer_tGSMCmdStatus = "GSMCmdStatus_disconnectingFromServer_tGSMCmdStatus";
        public const string GSMCmdStatus_disconnectedFromServer_tGSMCmdStatus = "GSMCmdStatus_disconnectedFromServer_tGSMCmdStatus";
        /// <summary>
        /// Four SNTP status keys here and six firmware and SMS status keys below end in
        /// _tGSMCmdStatus but have no GSMCmdStatus_ prefix. A key built by putting "GSMCmdStatus_"
        /// before a state name would not match them.
        /// </summary>
        public const string connectingToSntpServer_tGSMCmdStatus = "connectingToSntpServer_tGSMCmdStatus";
        public const string connectedToSntpServer_tGSMCmdStatus = "connectedToSntpServer_tGSMCmdStatus";
        public const string disconnectingFromSntpServer_tGSMCmdStatus = "disconnectingFromSntpServer_tGSMCmdStatus";
        public const string disconnectedFromSntpServer_tGSMCmdStatus = "disconnectedFromSntpServer_tGSMCmdStatus";

        public const string checkingFirmwareUpdate_tGSMCmdStatus = "checkingFirmwareUpdate_tGSMCmdStatus";
        public const string getFtpFileList_tGSMCmdStatus = "getFtpFileList_tGSMCmdStatus";
        public const string downloadingFirmware_tGSMCmdStatus = "downloadingFirmware_tGSMCmdStatus";
        public const string disconnectingFtpServer_tGSMCmdStatus = "disconnectingFtpServer_tGSMCmdStatus";
        public const string sendingSMS_tGSMCmdStatus = "sendingSMS_tGSMCmdStatus";
        public const string updatingFirmware_tGSMCmdStatus = "updatingFirmware_tGSMCmdStatus";

        //
        public const string SettingsSaver_FileDescription = "SettingsSaver_FileDescription";
        public const string SettingsSaver_TxtFileDescription = "SettingsSaver_TxtFileDescription";

        //
        public const string WindowGetRegisterRange_RecordsAvailable = "WindowGetRegisterRange_RecordsAvailable";
        public const string WindowGetRegisterRange_ReadFrom = "WindowGetRegisterRange_ReadFrom";
        public const string WindowGetRegisterRange_ReadTo = "WindowGetRegisterRange_ReadTo";
        public const string WindowGetRegisterRange_ReadToMustnotBeMoreAvailable = "WindowGetRegisterRange_ReadToMustnotBeMoreAvailable";
        public const string WindowGetRegisterRange_ReadFromMustnotBeMoreReadTo = "WindowGetRegisterRange_ReadFromMustnotBeMoreReadTo";
        //
        public const string WindowCategoriesService_Electric_Header = "WindowCategoriesService_Electric_Header";
        public const string WindowCategoriesService_Electric_CurrentMom = "WindowCategoriesService_Electric_CurrentMom";
        public const string WindowCategoriesService_Electric_CurrentAver = "WindowCategoriesService_Electric_CurrentAver";
        public const string WindowCategoriesService_Electric_Voltage = "WindowCategoriesService_Electric_Voltage";
        public const string WindowCategoriesService_Electric_ActiveBat = "WindowCategoriesService_Electric_ActiveBat";

        /// <summary>
        /// AccessLevelNeeded_Button and AccessLevelNeeded_KeyButton are separate from the
        /// Messages_*Access_needed keys above, which have similar names.
        /// </summary>
        public const string AccessLevelNeeded_Button = "AccessLevelNeeded_Button";
        public const string AccessLevelNeeded_KeyButton = "AccessLevelNeeded_KeyButton";
        //
        public const string register_operation_result_pending = "register_operation_result_pending";
        public const string register_operation_result_success = "register_operation_result_success";
        public const string register_operation_result_failure = "register_operation_result_failure";
        public const string register_operation_result_unexpected = "register_operation_result_unexpected";
        //
        public const string register_transition_start = "register_transition_start";
        public const string register_transition_stop = "register_transition_stop";
        public const string register_transition_restart = "register_transition_restart";
        public const string register_transition_unexpected = "register_transition_unexpected";
        //
        public const string register_events_restart_regtype = "register_events_restart_regtype";
        public const string register_events_dpChange_regtype = "register_events_dpChange_regtype";
        public const string register_events_openClose_regtype = "register_events_openClose_regtype";
        public const string register_events_magnetKey_regtype = "register_events_magnetKey_regtype";
        public const string register_events_voltage_regtype = "register_events_voltage_regtype";
        public const string register_events_resource_regtype = "register_events_resource_regtype";
        public const string register_events_defaultSettings_regtype = "register_events_defaultSettings_regtype";
        public const string register_events_setSettings_regtype = "register_events_setSettings_regtype";
        public const string register_events_defaultManufData_regtype = "register_events_defaultManufData_regtype";
        public const string register_events_setManufData_regtype = "register_events_setManufData_regtype";
        public const string register_events_defaultUserPass_regtype = "register_events_defaultUserPass_regtype";
        public const string register_events_setUserPass_regtype = "register_events_setUserPass_regtype";
        public const string register_events_gsm_regtype = "register_events_gsm_regtype";
        public const string register_events_clockSync_regtype = "register_events_clockSync_regtype";
        public const string register_events_tcp_regtype = "register_events_tcp_regtype";
        public const string register_events_sms_regtype = "register_events_sms_regtype";
        public const string register_events_hardware_error_regtype = "register_events_hardware_error_regtype";
        public const string register_events_firststart_regtype = "register_events_firststart_regtype";
        public const string register_events_firmwareupdate_regtype = "register_events_firmwareupdate_regtype";
        public const string register_events_consumption_test_regtype = "register_events_consumption_test_regtype";
        public const string register_events_unexpected = "register_events_unexpected";
        public const string register_events_gsmmodule_restarted_regtype = "register_events_gsmmodule_restarted_regtype";

        //
        public const string register_discrete_input = "register_discrete_input";
        public const string register_discrete_input_unexpected = "register_discrete_input_unexpected";
        public const string register_discrete_input_state_on = "register_discrete_input_state_on";
        public const string register_discrete_input_state_off = "register_discrete_input_state_off";
        public const string register_discrete_input_state_unexpected = "register_discrete_input_state_unexpected";
        //
        public const string register_openclose_open = "register_openclose_open";
        public const string register_openclose_close = "register_openclose_close";
        public const string register_openclose_unexpected = "register_openclose_unexpected";
        //
        public const string register_pressurethreshold_less = "register_pressurethreshold_less";
        public const string register_pressurethreshold_more = "register_pressurethreshold_more";
        //
        public const string register_magnetkey_on = "register_magnetkey_on";
        public const string register_magnetkey_off = "register_magnetkey_off";
        public const string register_magnetkey_unexpected = "register_magnetkey_unexpected";
        //
        public const string register_voltage_drop = "register_voltage_drop";
        public const string register_voltage_raise = "register_voltage_raise";
        public const string register_voltage_unexpected = "register_voltage_unexpected";
        //
        public const string register_resource_drop = "register_resource_drop";
        public const string register_resource_raise = "register_resource_raise";
        public const string register_resource_unexpected = "register_resource_unexpected";
        //
        public const string register_gsmmodule_on = "register_gsmmodule_on";
        public const string register_gsmmodule_off = "register_gsmmodule_off";
        public const string register_gsmmodule_unexpected = "register_gsmmodule_unexpected";
        //
        public const string register_clocksync_header = "register_clocksync_header";
        //
        public const string register_tcp = "register_tcp";
        /// <summary>
        /// tcp, sim, attempt, abonent and server are short single keys. Any number shown with them,
        /// such as an attempt count, is joined on by the caller.
        /// </summary>
        public const string register_sim = "register_sim";
        public const string register_attempt = "register_attempt";
        public const string register_abonent = "register_abonent";
        public const string register_server = "register_server";
        //
        public const string register_sendsms_header = "register_sendsms_header";
        public const string register_sendsms_unexpected = "register_sendsms_unexpected";
        //
        public const string register_hardwareerrors_header = "register_hardwareerrors_header";
        public const string register_hardwareerrors_cleaning = "register_hardwareerrors_cleaning";
        public const string register_firststart_header = "register_firststart_header";
        public const string register_firmwareupdate_header = "register_firmwareupdate_header";

        //
        public const string register_psensor_lowthreshold = "register_psensor_lowthreshold";
        public const string register_psensor_highthreshold = "register_psensor_highthreshold";
        public const string register_psensor_threshold = "register_psensor_threshold";
        public const string volt = "volt";

        //
        public const string psensor_lower_than_threshold = "psensor_lower_than_threshold";
        public const string psensor_higher_than_threshold = "psensor_higher_than_threshold";

        //
        public const string activeBat = "activeBat";
        public const string milliAmper = "milliAmper";
        public const string amperHour = "amperHour";

        /// <summary>
        /// A result header key and three outcome keys: Success, Failure and Undefined.
        /// </summary>
        public const string consumptionTest_Result = "consumptionTest_Result";
        public const string consumptionTest_Success = "consumptionTest_Success";
        public const string consumptionTest_Failure = "consumptionTest_Failure";
        public const string consumptionTest_Undefined = "consumptionTest_Undefined";

        //
        public const string writeSerial00000Confirmation = "writeSerial00000Confirmation";

        // Окно для печати этикетки с серийным номером
        public const string WindowLabelData_Serial = "WindowLabelData_Serial";
        public const string WindowLabelData_SerialUp = "WindowLabelData_SerialUp";
        public const string WindowLabelData_SerialDown = "WindowLabelData_SerialDown";
        public const string WindowLabelData_Title = "WindowLabelData_Title";
        public const string WindowLabelData_Close = "WindowLabelData_Close";
        public const string WindowLabelData_Print = "WindowLabelData_Print";
        public const string WindowLabelData_Quantity = "WindowLabelData_Quantity";
        public const string WindowLabelData_QuantityUp = "WindowLabelData_QuantityUp";
        public const string WindowLabelData_QuantityDown = "WindowLabelData_QuantityDown";
        /// <summary>
        /// WindowCategoriesManufacture_PrintLabels and WindowCategoriesManufactureTest_PrintLabel
        /// below differ in prefix and in the plural, and they are separate keys.
        /// </summary>
        public const string WindowCategoriesManufacture_PrintLabels = "WindowCategoriesManufacture_PrintLabels";

        // Окно проверочного прибора
        public const string WindowCategoriesManufactureTest_MainTabSettings = "WindowCategoriesManufactureTest_MainTabSettings";
        public const string WindowCategoriesManufactureTest_MainTabTests = "WindowCategoriesManufactureTest_MainTabTests";

        /// <summary>
        /// Four info field keys: DevModel, Temperature, BatteryCapacityLeft and DateTime.
        /// </summary>
        public const string WindowCategoriesManufactureTest_DevModel = "WindowCategoriesManufactureTest_DevModel";
        public const string WindowCategoriesManufactureTest_Temperature = "WindowCategoriesManufactureTest_Temperature";
        public const string WindowCategoriesManufactureTest_BatteryCapacityLeft = "WindowCategoriesManufactureTest_BatteryCapacityLeft";
        public const string WindowCategoriesManufactureTest_DateTime = "WindowCategoriesManufactureTest_DateTime";
        
        /// <summary>
        /// Status and Status_NoError are two keys; the second does not fall back to the first.
        /// </summary>
        public const string WindowCategoriesManufactureTest_Status = "WindowCategoriesManufactureTest_Status";
        public const string WindowCategoriesManufactureTest_Status_NoError = "WindowCategoriesManufactureTest_Status_NoError";

        /// <summary>
        /// Three section keys: Common, InputOperations and OutputOperations.
        /// </summary>
        public const string WindowCategoriesManufactureTest_Common = "WindowCategoriesManufactureTest_Common";
        public const string WindowCategoriesManufactureTest_InputOperations = "WindowCategoriesManufactureTest_InputOperations";
        public const string WindowCategoriesManufactureTest_OutputOperations = "WindowCategoriesManufactureTest_OutputOperations";

        /// <summary>
        /// Six Cmd_ keys, from SetCfgFile to SetClearRegister, then PrintLabel. They name the
        /// commands and run none of them.
        /// </summary>
        public const string WindowCategoriesManufactureTest_Cmd_SetCfgFile = "WindowCategoriesManufactureTest_Cmd_SetCfgFile";
        public const string WindowCategoriesManufactureTest_Cmd_ClearErrors = "WindowCategoriesManufactureTest_Cmd_ClearErrors";
        public const string WindowCategoriesManufactureTest_Cmd_SetBatCapacity = "WindowCategoriesManufactureTest_Cmd_SetBatCapacity";
        public const string WindowCategoriesManufactureTest_Cmd_SetSerialNumber = "WindowCategoriesManufactureTest_Cmd_SetSerialNumber";
        public const string WindowCategoriesManufactureTest_Cmd_SetDefaultSettings = "WindowCategoriesManufactureTest_Cmd_SetDefaultSettings";
        public const string WindowCategoriesManufactureTest_Cmd_SetClearRegister = "WindowCategoriesManufactureTest_Cmd_SetClearRegister";
        public const string WindowCategoriesManufactureTest_PrintLabel = "WindowCategoriesManufactureTest_PrintLabel";

        /// <summary>
        /// Connect485, ConnectBLE and Disconnect are three button keys.
        /// </summary>
        public const string WindowCategoriesManufactureTest_Connect485 = "WindowCategoriesManufactureTest_Connect485";
        public const string WindowCategoriesManufactureTest_ConnectBLE = "WindowCategoriesManufactureTest_ConnectBLE";
        public const string WindowCategoriesManufactureTest_Disconnect = "WindowCategoriesManufactureTest_Disconnect";

        /// <summary>
        /// This key names the out-of-range message only; the voltage range itself is not defined in
        /// this class.
        /// </summary>
        public const string WindowCategoriesManufactureTest_VoltageOutOfRange = "WindowCategoriesManufactureTest_VoltageOutOfRange";
        //

        public static string OK = "OK";
        /// <summary>
        /// OK, Cancel and the other six fields from here down are static, not const. They are read
        /// at run time, can be assigned from anywhere in the assembly, and cannot serve as switch
        /// case labels or attribute arguments. Their values are the bare words, so
        /// GetString(StringProvider.Cancel) passes "Cancel".
        /// </summary>
        public static string Cancel = "Cancel";
        public static string Abort = "Abort";
        public static string Retry = "Retry";
        public static string Ignore = "Ignore";
        public static string Yes = "Yes";
        public static string No = "No";
        /// <summary>
        /// Defaults is the last of the eight static fields. Like the others it holds a bare word,
        /// "Defaults", and any change made to it at run time changes what later callers pass to
        /// GetString.
        /// </summary>
        public static string Defaults = "Defaults";

        /// <summary>
        /// Returns the display text for a key. The tag must not be null: tag.Equals is an instance
        /// call, so a null tag throws NullReferenceException before any lookup. An empty tag
        /// returns an empty string and never reaches BelmeRex.App.GetString. Any other value,
        /// including a single space, is passed through unchanged. For example,
        /// GetString(MenuItemFile) hands "MenuItemFile" to App.GetString and returns whatever that
        /// call returns.
        /// </summary>
        public static string GetString(string tag)
        {
            // Equals here is the ordinal string overload, so culture settings never change which
            // tags count as empty; only the zero-length string takes this branch.
            if (tag.Equals(""))
            {
                return "";
            }
            // The key goes on exactly as received, with no trimming or case change, and the result
            // is returned as it comes. No cache is kept, so two calls with the same tag each reach
            // App.GetString, and any change in what that call returns shows up on the next call.
            return BelmeRex.App.GetString(tag);
        }
    }
}
