/*
 * Hosts the application's main window. It owns the Source.Main object and shows each category
 * window's content in a tree view. Device and connection events arrive from worker threads through
 * the On… methods. These marshal onto the UI thread, store payloads in the single shared
 * InterParameters object, and raise private notifier events that the category windows subscribed
 * to in the constructor. The window also keeps the settings, log and help files under
 * App.StartupPath, enforces a single running instance through a locked file, and shows dialogs for
 * worker threads either synchronously through Dispatcher.Invoke or through short one-shot timers.
 * Teardown sets _isclosed first, so later marshalled calls return early.
 */
using Communications;
using BelmeRex.Modem;
using BelmeRex.Source;
using CommonNamespace;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace BelmeRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created in the constructor only after every category window exists. Code that runs
        /// earlier sees null, which OnLanguageChanged and SetStatusInfo_ConnectionParams check for.
        /// </summary>
        private BelmeRex.Source.Main _main;

        /// <summary>
        /// Hand-off slots for RequestUserPasswordFromThread. A worker thread stores its output and
        /// completion holders here, and the 10 ms timer tick fills them later on the UI thread.
        /// </summary>
        private DispatcherTimer _userPassTimer = null;
        private StringByReference _userPassOutputValue = null;
        private BoolByReference _userPassCompletedSignal = null;

        /// <summary>
        /// Hand-off slots for ShowMessageBoxFromThread. The text, caption, button and icon fields
        /// below hold one pending request, which the timer tick shows before answering through the
        /// output holder.
        /// </summary>
        private DispatcherTimer _messageBoxTimer = null;
        private MessageBoxResultByReference _messageBoxOutputValue = null;
        private BoolByReference _messageBoxCompletedSignal = null;
        private string _messageBoxText = null;
        private string _messageBoxCaption = null;
        private MessageBoxButton _messageBoxButtons;
        private MessageBoxImage _messageBoxIcon;

        /// <summary>
        /// Hand-off slots for RequestRegisterRange4ReadFromThread. The available and from/to
        /// holders are both input to the range dialog and, for from/to, its output.
        /// </summary>
        private DispatcherTimer _registerRangeTimer = null;
        private BoolByReference _registerRangeOutputOk = null;
        private uintByReference _registerRangeOutputAvailable = null;
        private uintByReference _registerRangeOutputFrom = null;
        private uintByReference _registerRangeOutputTo = null;
        private BoolByReference _registerRangeCompleted = null;

        /// <summary>
        /// true checks at closing form mainly to prevent errors from asynchronous threads
        /// </summary>
        private bool _isclosed = false;

        private Communications.CommunicationSettings _chosenCommunicationSettings = null;
        /// <summary>
        /// Settings used for the next connect. FillChosenCommunicationSettings overwrites port,
        /// type and NetAddr from _appSettings before each connect, so values set through this
        /// property for those fields last only until then.
        /// </summary>
        public Communications.CommunicationSettings ChosenCommunicationSettings { 
            get { 
                return _chosenCommunicationSettings; 
            } set { 
                _chosenCommunicationSettings = value; 
            } 
        }

        /// <summary>
        /// Window geometry and culture. They are loaded from PATH_MainWndSettings in the
        /// constructor and written back by SaveWindowData when the window closes.
        /// </summary>
        private MainWndSettings _mainWndSettings = null;
        /// <summary>
        /// Application settings, also handed to Source.Main and the settings dialog.
        /// ShowAppSettings copies new values into this same instance rather than replacing it, so
        /// holders of the reference see the change.
        /// </summary>
        private AppSettings _appSettings = null;

        /// <summary>
        /// Created in Window_Loaded. AddLineToMonitor writes to it only while it reports itself
        /// visible, so lines logged while it is hidden never appear in it.
        /// </summary>
        private MonitorWindow _monitorWindow = null;

        /// <summary>
        /// Opened in the constructor by CreateLogFile. It stays null if opening fails, and
        /// AddLineToLog then writes nothing.
        /// </summary>
        private StreamWriter _logFile = null;

        private BitmapImage _greenLamp;
        private BitmapImage _whiteLamp;

        /// <summary>
        /// Each traffic lamp turns green on a transfer and back to white 50 ms after the last one,
        /// because every new transfer restarts its timer.
        /// </summary>
        private TimeSpan _lampInterval = new TimeSpan(0, 0, 0, 0, 50);
        private DispatcherTimer _lampTimerOut;
        private DispatcherTimer _lampTimerIn;

        /// <summary>
        /// The shared context passed as the EventArgs of every private notifier. Handlers read the
        /// connection state, the writing flag and the per-event payload fields from it.
        /// </summary>
        private BelmeRex.Source.InterParameters _interParameters = null;
        /// <summary>
        /// Serialises the elapsed-time check in _timerUpdateCurrent_Tick together with
        /// _lastAddDataTime.
        /// </summary>
        private object _syncAddData = new object();
        private DateTime _lastAddDataTime = DateTime.Now;

        /// <summary>
        /// Toolbar icons swapped by OnConnectDisconnectCmdNotifier: the connect image while
        /// disconnected, the disconnect image while a connection is open or opening.
        /// </summary>
        private BitmapImage _toolbarConnectImage;
        private BitmapImage _toolbarDisconnectImage;

        /// <summary>
        /// Created lazily by ShowBusyIndicator and then reused. It is hidden, not closed, between
        /// operations.
        /// </summary>
        private WindowBusyIndicator _busyIndicator = null;

        /// <summary>
        /// Help viewer processes started by ShowQuickStart, tracked with their file paths.
        /// Window_Closed kills any that are still running.
        /// </summary>
        private List<HelpStarter> _quickStartProcesses = null;
        /// <summary>
        /// Pairs a started process with the file path it was opened for, so ShowQuickStart can tell
        /// whether that file already has a live viewer.
        /// </summary>
        class HelpStarter
        {
            public HelpStarter(Process process, string path)
            {
                this.Process = process;
                this.Path = path;
            }
            public Process Process;
            public string Path;
        }

        /// <summary>
        /// Category windows created in the constructor. Their CategoriesContent elements are hosted
        /// in this window's tree and content grid, and each window is added to _windowsCreated so
        /// Window_Closed closes it.
        /// </summary>
        private WindowCategoriesCommon2 _wndCommon2;
        private WindowCategoriesSettings _wndSettings;
        private WindowCategoriesStatus _wndStatus;
        private WindowCategoriesManufacture _wndManufacture;
        private WindowCategoriesManufactureTest _wndManufactureTest;
        private WindowCategoriesDeveloper _wndDeveloper;
        private WindowCategoriesRegister _wndRegister;
        private WindowCategoriesService _wndService;
        private WindowCategoriesLaunching _wndLaunching;

        /// <summary>
        /// Keeps references to the header parts of one tree node, so ChangeCategoryName can later
        /// replace its caption after a language switch without rebuilding the tree.
        /// </summary>
        class MainWindow_CategoriesDescription
        {
            private StackPanel _panel;
            private Image _image;
            private TextBlock _textBlock;
            private TreeViewItem _treeViewItem;

            public StackPanel Panel
            {
                get
                {
                    return _panel;
                }
                set
                {
                    _panel = value;
                }
            }
            public Image Image
            {
                get
                {
                    return _image;
                }
                set
                {
                    _image = value;
                }
            }
            public TextBlock TextBlock
            {
                get
                {
                    return _textBlock;
                }
                set
                {
                    _textBlock = value;
                }
            }
            public TreeViewItem TreeViewItem
            {
                get
                {
                    return _treeViewItem;
                }
                set
                {
                    _treeViewItem = value;
                }
            }
        }
        /// <summary>
        /// Node descriptions returned by AddItemToTreeView. AddCategories sets Common2, Settings,
        /// Register, Launching and Service, and ChangeCategoryName skips any description that is
        /// null.
        /// </summary>
        private MainWindow_CategoriesDescription _treeViewItem_Common2;
        private MainWindow_CategoriesDescription _treeViewItem_Settings;
        private MainWindow_CategoriesDescription _treeViewItem_Status;
        private MainWindow_CategoriesDescription _treeViewItem_Manufacture;
        private MainWindow_CategoriesDescription _treeViewItem_ManufactureTest;
        private MainWindow_CategoriesDescription _treeViewItem_Developer;
        private MainWindow_CategoriesDescription _treeViewItem_Register;
        private MainWindow_CategoriesDescription _treeViewItem_Service;
        private MainWindow_CategoriesDescription _treeViewItem_Launching;

        /// <summary>
        /// Auxiliary windows whose lifetime ends with this one: the category windows and the busy
        /// indicator. Window_Closed walks the list and closes each entry.
        /// </summary>
        private List<Window> _windowsCreated = null;

        /// <summary>
        /// Drives the main timer. Its interval follows AppSettings.Common.ReadoutTout and is reset
        /// by SetUpdateCurrentTimer whenever the settings change.
        /// </summary>
        private DispatcherTimer _timerUpdateCurrent = null;

        /// <summary>
        /// Private fan-out events. The constructor subscribes the category windows' handlers, and
        /// the On… methods raise them on the UI thread with _interParameters as the argument. A
        /// handler that needs a payload field must read it during the call, because several raisers
        /// clear it right afterwards.
        /// </summary>
        private event EventHandler ConnectionStatusNotifier;
        private event EventHandler UpdateASTParametersNotifier;
        private event EventHandler WritingCompletedNotifier;
        private event EventHandler WritingNotifier;
        private event EventHandler AppSettingsChangedNotifier;
        private event EventHandler MainTimerNotifier;
        private event EventHandler AsyncArchInfoReadNotifier;
        private event EventHandler RegisterRecordsReadNotifier;
        private event EventHandler ReadFlowmeterNotifier;
        private event EventHandler ReadRegisterNotifier;
        private event EventHandler FirmwareUpdateStatusChangedHandler;
        private event EventHandler ConnectDisconnectCmdNotifier;

        /// <summary>
        /// Gives other code in the assembly access to the Source.Main instance; it is null until
        /// the constructor creates it.
        /// </summary>
        internal Main Main { get { return _main; } }

        /// <summary>
        /// Root for all Settings, Log and Help paths. It is taken from App.StartupPath at the start
        /// of the constructor, before CheckAlreadyExecuted builds its lock-file path from it.
        /// </summary>
        private string _workFolder = "";

        /// <summary>
        /// Last connection counter copied from MainManager.ConnectionCnt in
        /// OnConnectionsStatusChanged.
        /// </summary>
        private ulong _connectionCnt = 0ul;

        /// <summary>
        /// User help file names. Help_GetFileName picks the En name only for en-US and the Ru name
        /// for every other culture.
        /// </summary>
        private const string _helpUserNameRu = "QuickStart-ru.chm";
        private const string _helpUserNameEn = "QuickStart-en.chm";

        private const string _helpServiceNameRu = "QuickStart(Service)-ru.chm";
        private const string _helpServiceNameEn = "QuickStart(Service)-en.chm";

        /// <summary>
        /// The order of steps matters. The single-instance check runs before InitializeComponent.
        /// Folders and settings are prepared before the category windows are created. Source.Main
        /// is created after those windows, and _interParameters reaches each window only once Main
        /// exists, because it carries MainManager.
        /// </summary>
        public MainWindow()
        {
            _workFolder = App.StartupPath;

            try
            {
                // If CheckAlreadyExecuted reports another instance, the user is told, the splash
                // is closed and this window closes itself before InitializeComponent runs. An
                // exception in this block is swallowed, and startup continues.
                if (!CheckAlreadyExecuted())
                {
                    MyMessageBox(CommonNamespace.StringProvider.GetString("ApplicationLaunched"), CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    if (App.Splash != null)
                        App.Splash.Close();
                    this.Close();
                    return;
                }
            }
            catch (Exception)
            {
                ;
            }

            InitializeComponent();

            // Registered as the application main window before the category windows are built.
            // Window_Loaded sets it again.
            Application.Current.MainWindow = this;

            _windowsCreated = new List<Window>();

            // Lamp images are loaded by relative URI. ChangeLampState switches between them for
            // both the in and out lamps.
            _greenLamp = new BitmapImage(new Uri("Resources/Pics/green_lamp.ico", UriKind.Relative));
            _whiteLamp = new BitmapImage(new Uri("Resources/Pics/white_lamp.ico", UriKind.Relative));

            _toolbarConnectImage = new BitmapImage(new Uri(@"/BelmeRex;component/Resources/Pics/Icons_N/SychronizeListHS.png", UriKind.Relative));
            _toolbarDisconnectImage = new BitmapImage(new Uri(@"/BelmeRex;component/Resources/Pics/Icons_N/Clearallrequests_8816.png", UriKind.Relative));

            // The lamp timers run only after ChangeLampState starts them. Each tick turns its own
            // lamp white again.
            _lampTimerOut = new DispatcherTimer();
            _lampTimerOut.Tick += new EventHandler(_lampTimerOut_Tick);
            _lampTimerOut.Interval = _lampInterval;

            _lampTimerIn = new DispatcherTimer();
            _lampTimerIn.Tick += new EventHandler(_lampTimerIn_Tick);
            _lampTimerIn.Interval = _lampInterval;

            // The three hand-off timers use a 10 ms interval and stop themselves in their first
            // tick, so each request is served once on the UI thread.
            _userPassTimer = new DispatcherTimer();
            _userPassTimer.Tick += _userPassTimer_Tick;
            _userPassTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);

            _messageBoxTimer = new DispatcherTimer();
            _messageBoxTimer.Tick += _messageBoxTimer_Tick;
            _messageBoxTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);

            _registerRangeTimer = new DispatcherTimer();
            _registerRangeTimer.Tick += _registerRangeTimer_Tick;
            _registerRangeTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);

            // Folders are created before the log file and the settings files are opened inside
            // them. A failure shows an exception message but does not stop startup.
            CreateFolder(FOLDER_Settings);
            CreateFolder(FOLDER_Settings_Exe);
            CreateFolder(FOLDER_Log);

            CreateFolder(FOLDER_Log);
            CreateLogFile(PATH_LogFile);

            // When Load returns null, defaults are created and saved at once, so the file exists
            // on the next start.
            if ((_mainWndSettings = ReStoreMainWndSettings()) == null)
            {
                _mainWndSettings = new CommonNamespace.MainWndSettings();
                StoreMainWndSettings(_mainWndSettings);
            }

            if ((_appSettings = ReStoreAppSettings()) == null)
            {
                _appSettings = new AppSettings();
                StoreAppSettings(_appSettings);
            }

            // The update timer starts before any connection exists. Its tick returns early while
            // MainManager.OpenConnection is false.
            _timerUpdateCurrent = new DispatcherTimer();
            _timerUpdateCurrent.Tick += _timerUpdateCurrent_Tick;
            SetUpdateCurrentTimer();

            // This window subscribes to its own connect command before _wndManufactureTest does,
            // so menu and toolbar are updated first when the event is raised.
            ConnectDisconnectCmdNotifier += OnConnectDisconnectCmdNotifier;

            // Each category window is subscribed only to the notifiers it handles. For example,
            // only Common2, ManufactureTest, Developer and Launching receive
            // ReadFlowmeterNotifier, and only _wndRegister receives the register and archive
            // events.
            _wndCommon2 = new WindowCategoriesCommon2(this);
            ConnectionStatusNotifier += _wndCommon2.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndCommon2.OnUpdateASTParametersHandler;
            WritingNotifier += _wndCommon2.OnWritingChangedHandler;
            ReadFlowmeterNotifier += _wndCommon2.OnReadFlowmeterNotifier;
            WritingCompletedNotifier += _wndCommon2.OnWritingCompletedNotifier;
            AppSettingsChangedNotifier += _wndCommon2.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndCommon2);

            _wndSettings = new WindowCategoriesSettings(this);
            ConnectionStatusNotifier += _wndSettings.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndSettings.OnUpdateASTParametersHandler;
            WritingNotifier += _wndSettings.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndSettings.OnWritingCompletedNotifier;
            AppSettingsChangedNotifier += _wndSettings.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndSettings);

            _wndStatus = new WindowCategoriesStatus(this);
            ConnectionStatusNotifier += _wndStatus.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndStatus.OnUpdateASTParametersHandler;
            WritingNotifier += _wndStatus.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndStatus.OnWritingCompletedNotifier;
            AppSettingsChangedNotifier += _wndStatus.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndStatus);

            _wndManufacture = new WindowCategoriesManufacture(this);
            ConnectionStatusNotifier += _wndManufacture.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndManufacture.OnUpdateASTParametersHandler;
            WritingNotifier += _wndManufacture.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndManufacture.OnWritingCompletedNotifier;
            AppSettingsChangedNotifier += _wndManufacture.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndManufacture);

            _wndManufactureTest = new WindowCategoriesManufactureTest(this);
            ConnectionStatusNotifier += _wndManufactureTest.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndManufactureTest.OnUpdateASTParametersHandler;
            WritingNotifier += _wndManufactureTest.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndManufactureTest.OnWritingCompletedNotifier;
            ReadFlowmeterNotifier += _wndManufactureTest.OnReadFlowmeterNotifier;
            AppSettingsChangedNotifier += _wndManufactureTest.OnAppSettingsChangedHandler;
            ConnectDisconnectCmdNotifier += _wndManufactureTest.OnConnectDisconnectCmdNotifier;
            // Gives the test category a direct delegate to ConnectDisconnect, so it can toggle the
            // connection itself with a forced connection type.
            _wndManufactureTest._callConnectDisconnect = ConnectDisconnect;
            _windowsCreated.Add(_wndManufactureTest);

            _wndDeveloper = new WindowCategoriesDeveloper(this);
            ConnectionStatusNotifier += _wndDeveloper.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndDeveloper.OnUpdateASTParametersHandler;
            WritingNotifier += _wndDeveloper.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndDeveloper.OnWritingCompletedNotifier;
            ReadFlowmeterNotifier += _wndDeveloper.OnReadFlowmeterNotifier;
            AppSettingsChangedNotifier += _wndDeveloper.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndDeveloper);

            _wndRegister = new WindowCategoriesRegister(this);
            ConnectionStatusNotifier += _wndRegister.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndRegister.OnUpdateASTParametersHandler;
            WritingNotifier += _wndRegister.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndRegister.OnWritingCompletedNotifier;
            AsyncArchInfoReadNotifier += _wndRegister.OnReadAsyncArchInfoNotifier;
            ReadRegisterNotifier += _wndRegister.OnReadRegisterNotifier;
            RegisterRecordsReadNotifier += _wndRegister.OnReadRegisteRecordsNotifier;
            AppSettingsChangedNotifier += _wndRegister.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndRegister);

            _wndService = new WindowCategoriesService(this);
            // Firmware progress events go only to the service category.
            FirmwareUpdateStatusChangedHandler += _wndService.OnFirmwareUpdateStatusChangedHandler;
            ConnectionStatusNotifier += _wndService.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndService.OnUpdateASTParametersHandler;
            WritingNotifier += _wndService.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndService.OnWritingCompletedNotifier;
            AppSettingsChangedNotifier += _wndService.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndService);

            _wndLaunching = new WindowCategoriesLaunching(this);
            ConnectionStatusNotifier += _wndLaunching.OnConnectionsStatusChangedHandler;
            UpdateASTParametersNotifier += _wndLaunching.OnUpdateASTParametersHandler;
            WritingNotifier += _wndLaunching.OnWritingChangedHandler;
            WritingCompletedNotifier += _wndLaunching.OnWritingCompletedNotifier;
            ReadFlowmeterNotifier += _wndLaunching.OnReadFlowmeterNotifier;
            AppSettingsChangedNotifier += _wndLaunching.OnAppSettingsChangedHandler;
            _windowsCreated.Add(_wndLaunching);

            // The language menu and the culture are set before AddCategories, so the tree captions
            // are read in the chosen language.
            AddLanguageMenuChoice();
            InitLanguage();
            AddCategories();

            // Source.Main receives this window and the loaded settings.
            _main = new Source.Main(this, _appSettings, true);

            // The shared context starts as disconnected. MainManager and Main must be set before
            // any notifier is raised, because OnConnectionsStatusChanged and the handlers read
            // them.
            _interParameters = new BelmeRex.Source.InterParameters();
            _interParameters.ConnectionStatus = CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected;
            _interParameters.MainManager = _main.MainManager;
            _interParameters.Main = _main;
            _interParameters.MainWnd = this;

            _wndCommon2.InterParameters = _interParameters;
            _wndSettings.InterParameters = _interParameters;
            _wndStatus.InterParameters = _interParameters;
            _wndManufacture.InterParameters = _interParameters;
            _wndManufactureTest.InterParameters = _interParameters;
            _wndDeveloper.InterParameters = _interParameters;
            _wndRegister.InterParameters = _interParameters;
            _wndService.InterParameters = _interParameters;
            _wndLaunching.InterParameters = _interParameters;

            // Runs after _interParameters exists, because SetStatusInfo_ConnectionStatus reads its
            // ConnectionStatus.
            InitDynamicTexts();

            // Starts from MainManager's defaults and then overlays port, type and NetAddr from
            // _appSettings.
            _chosenCommunicationSettings = new Communications.CommunicationSettings();
            _chosenCommunicationSettings.CopyFrom(_main.MainManager.ProvideDefaultCommunicationSettings());
            FillChosenCommunicationSettings();

            // Reporting disconnected once pushes the initial state to the status bar and to every
            // subscribed category window.
            OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected);

            // The operation panel in the status bar starts collapsed to zero width.
            Statusbar_OperationPanel.Width = 0;

            // Selecting the root node raises SelectedItemChanged, which puts the Common2 content
            // into the content grid.
            _treeViewItem_Common2.TreeViewItem.IsSelected = true;

            // Mirrors Main's current OpenConnection flag and raises the connect command, so the
            // menu check and the toolbar match it at startup.
            _interParameters.ConnectionCmd = _main.OpenConnection;
            if (ConnectDisconnectCmdNotifier != null)
                ConnectDisconnectCmdNotifier(this, _interParameters);
        }

        private void HideControlsForFirmwareUpdate()
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // InitWindowPos applies the saved size, position and state unless the saved state was
            // Minimized.
            InitWindowPos();

            Application.Current.MainWindow = this;

            if (App.Splash != null)
                App.Splash.Close();

            // The monitor window is created once, owned by this window, and the menu check is
            // synchronised with its visibility.
            if (_monitorWindow == null)
            {
                _monitorWindow = new MonitorWindow();
                _monitorWindow.Owner = this;
                menuViewMonitor.IsChecked = _monitorWindow.IsVisible;
            }

            SetStatusInfo_ConnectionParams();
            SetStatusInfo_ConnectionStatus();
            this.Focus();

            // VersionPermitted_IsControlled returns false, so the version file is not checked or
            // created on load.
            if (VersionPermitted_IsControlled())
                VersionPermitted_CheckIfExist();
        }

        /// <summary>
        /// Paths are rebuilt from _workFolder on each access. For example, FOLDER_Settings_Exe is
        /// &lt;work&gt;\Settings\Exe and holds mainwndsettings.txt, appsettings.txt and
        /// validate.txt.
        /// </summary>
        public string FOLDER_Settings { get { return _workFolder + @"\Settings"; } }
        public string FOLDER_Settings_Exe { get { return FOLDER_Settings + @"\Exe"; } }
        public string PATH_MainWndSettings { get { return FOLDER_Settings_Exe + @"\mainwndsettings.txt"; } }
        public string PATH_AppSettings { get { return FOLDER_Settings_Exe + @"\appsettings.txt"; } }

        public string FOLDER_Log { get { return _workFolder + @"\Log"; } }
        public string PATH_LogFile { get { return FOLDER_Log + @"\log.txt"; } }

        public string FOLDER_Help { get { return _workFolder + @"\Help"; } }

        public string FOLDER_Settings_Manuf { get { return FOLDER_Settings + @"\Manuf"; } }
        public string PATH_VersionControl { get { return FOLDER_Settings_Manuf + @"\versions.txt"; } }

        /// <summary>
        /// Creates the indicator on first use, owned by this window and listed in _windowsCreated.
        /// It is then centred over the window before being shown.
        /// </summary>
        private void ShowBusyIndicator()
        {
            if (_busyIndicator == null)
            {
                _busyIndicator = new WindowBusyIndicator();
                _busyIndicator.Owner = this;
                _windowsCreated.Add(_busyIndicator);
            }
            if (_busyIndicator != null)
            {
                UpdateBusyIndicatorPosition();
                _busyIndicator.Show();
            }
        }
        /// <summary>
        /// Hides the indicator and returns focus to this window; does nothing if it was never
        /// created.
        /// </summary>
        private void HideBusyIndicator()
        {
            if (_busyIndicator != null)
            {
                _busyIndicator.Hide();
                this.Focus();
            }
        }

        public CommonNamespace.MainWndSettings MainWndSettings { get { return _mainWndSettings; } }

        public AppSettings AppSettings { get { return _appSettings; } }

        private void AppSettingsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void AppSettingsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowAppSettings();
        }

        private void ExitAppCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ExitAppCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("ExitApplication"), CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                Application.Current.Shutdown();
        }

        /// <summary>
        /// Resetting the access level is offered only while the device is paired and no write is in
        /// progress. WPF re-queries this check, so the command enables itself as ConnectionStatus
        /// and WritingActive change.
        /// </summary>
        private void ResetAccessLevelCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_interParameters != null && _interParameters.ConnectionStatus == CommonNamespace.ILoggerDescription.ConnectionStatus.paired && !_interParameters.WritingActive);
        }
        private void ResetAccessLevelCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ResetAccessLevel();
        }

        /// <summary>
        /// Uses the same paired and not-writing rule as the access-level reset.
        /// </summary>
        private void NewUserPasswordCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_interParameters != null && _interParameters.ConnectionStatus == CommonNamespace.ILoggerDescription.ConnectionStatus.paired && !_interParameters.WritingActive);
        }
        private void NewUserPasswordCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            NewUserPassword();
        }

        private void HelpAboutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void HelpAboutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowAboutDialog();
        }

        private void ConnectCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// With modifyConnectType false, ConnectDisconnect keeps the connection type from settings
        /// and does not read the tType.size argument.
        /// </summary>
        private void ConnectCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ConnectDisconnect(false, CommunicationParams.tType.size);
        }

        private void QuickStartCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reports false, so the quick-start command stays disabled and its Executed handler is
            // not reached through this command.
            e.CanExecute = false;
        }
        private void QuickStartCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowQuickStart();
        }

        private void ConnectionList_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ConnectionList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowConnectionList();
        }

        /// <summary>
        /// Raised by App.LanguageChanged. It checks exactly the menu item whose Tag equals the new
        /// culture, then forwards the culture to Main if Main exists yet.
        /// </summary>
        void OnLanguageChanged(object sender, EventArgs e)
        {
            System.Globalization.CultureInfo currentLanguage = App.Language;

            foreach (MenuItem lang in this.menuLanguage.Items)
            {
                System.Globalization.CultureInfo language = lang.Tag as System.Globalization.CultureInfo;
                lang.IsChecked = language != null && language.Equals(currentLanguage);
            }

            if (_main != null)
                _main.OnLanguageChanged(currentLanguage);
        }

        /// <summary>
        /// Setting App.Language raises LanguageChanged, which updates the menu checks, and the
        /// dynamic texts are rebuilt afterwards. A click whose sender or tag is not a culture still
        /// refreshes the texts.
        /// </summary>
        void OnChangeLanguageClick(object sender, EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                System.Globalization.CultureInfo language = mi.Tag as System.Globalization.CultureInfo;
                if (language != null)
                    App.Language = language;
            }
            InitDynamicTexts();
        }

        /// <summary>
        /// Subscribes to App.LanguageChanged, then builds one checkable item per App.Languages
        /// entry, tagged with its CultureInfo. The two language handlers above rely on that tag.
        /// </summary>
        void AddLanguageMenuChoice()
        {
            App.LanguageChanged += this.OnLanguageChanged;

            System.Globalization.CultureInfo currentLanguage = App.Language;

            //create the menu items
            this.menuLanguage.Items.Clear();
            foreach (System.Globalization.CultureInfo lang in App.Languages)
            {
                MenuItem menuLang = new MenuItem();
                menuLang.Header = lang.DisplayName;
                menuLang.Tag = lang;
                menuLang.IsChecked = lang.Equals(currentLanguage);
                menuLang.Click += new RoutedEventHandler(this.OnChangeLanguageClick);

                this.menuLanguage.Items.Add(menuLang);
            }
        }

        /// <summary>
        /// Shows the box on the UI thread and returns the user's answer. From another thread it
        /// re-enters itself through Dispatcher.Invoke, blocking the caller until the user answers.
        /// After closing, before initialisation from another thread, or on any exception it returns
        /// Cancel without showing anything, so callers cannot tell Cancel from no answer.
        /// </summary>
        public MessageBoxResult MyMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                        return MessageBox.Show(this, messageBoxText, caption, button, icon);
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return (MessageBoxResult)this.Dispatcher.Invoke(new MyMessageBoxDelegate(MyMessageBox), messageBoxText, caption, button, icon);
                        else
                            return MessageBoxResult.Cancel;
                    }
                }
                else
                    return MessageBoxResult.Cancel;
            }
            catch (Exception)
            {
                return MessageBoxResult.Cancel;
            }
        }
        private delegate MessageBoxResult MyMessageBoxDelegate(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// _isclosed is set first, so every marshalling method here refuses further work from
        /// background threads during teardown. Each cleanup step has its own try block, so a
        /// failure in one step does not skip the rest, and errors are discarded.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                _isclosed = true;

                try
                {
                    // Main is uninitialised before the window data is saved and the other windows
                    // are closed.
                    if (_main != null)
                        _main.UnInitialize();
                }
                catch (Exception eEx)
                {
                    eEx.GetType();
                }

                try
                {
                    SaveWindowData();
                }
                catch (Exception sEx)
                {
                    sEx.GetType();
                }

                try
                {
                    if (_monitorWindow != null)
                    {
                        _monitorWindow.Kill();
                    }
                }
                catch (Exception mwEx)
                {
                    mwEx.GetType();
                }

                try
                {
                    // Closes the windows by index and skips null entries. A failure closing one
                    // window does not stop the others.
                    for (int i = 0; i < _windowsCreated.Count; i++)
                    {
                        try
                        {
                            if (_windowsCreated[i] != null)
                            {
                                _windowsCreated[i].Close();
                            }
                        }
                        catch (Exception wcEx)
                        {
                            wcEx.GetType();
                        }
                    }
                }
                catch (Exception wcEx)
                {
                    wcEx.GetType();
                }

                try
                {
                    if (_quickStartProcesses != null)
                    {
                        // Always removes the head entry in finally, so the loop ends even when
                        // HasExited or Kill throws.
                        while (_quickStartProcesses.Count > 0)
                        {
                            try
                            {
                                if (_quickStartProcesses[0].Process != null)
                                {
                                    if (!_quickStartProcesses[0].Process.HasExited)
                                    {
                                        _quickStartProcesses[0].Process.Kill();
                                    }
                                }
                            }
                            catch (Exception cEx1)
                            {
                                cEx1.GetType();
                            }
                            finally
                            {
                                _quickStartProcesses.RemoveAt(0);
                            }
                        }
                    }
                }
                catch (Exception cEx2)
                {
                    cEx2.GetType();
                }
            }
            catch (Exception e0Ex)
            {
                e0Ex.GetType();
            }
        }

        /// <summary>
        /// Creates the directory only if it is missing. Errors are shown as an exception message
        /// instead of being thrown.
        /// </summary>
        private void CreateFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }

        /// <summary>
        /// FileMode.Create truncates the log on each start. FileShare.Read lets other programs read
        /// it while it stays open for writing.
        /// </summary>
        private void CreateLogFile(string path)
        {
            try
            {
                _logFile = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read), System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }

        /// <summary>
        /// The load/save wrappers keep the settings paths in one place. Load returns null when no
        /// usable settings exist, which the constructor checks.
        /// </summary>
        public CommonNamespace.MainWndSettings ReStoreMainWndSettings()
        {
            return CommonNamespace.MainWndSettings.Load(PATH_MainWndSettings);
        }
        public void StoreMainWndSettings(CommonNamespace.MainWndSettings mainWndSettings)
        {
            mainWndSettings.Save(PATH_MainWndSettings);
        }

        public AppSettings ReStoreAppSettings()
        {
            return AppSettings.Load(PATH_AppSettings);
        }
        public void StoreAppSettings(AppSettings appSettings)
        {
            appSettings.Save(PATH_AppSettings);
        }

        /// <summary>
        /// Re-reads every language-dependent text: the title, both status-bar connection fields and
        /// each tree caption. It is called at startup, after a language click, after a settings
        /// change and before connecting.
        /// </summary>
        private void InitDynamicTexts()
        {
            this.Title = App.GetAppName();
            SetStatusInfo_ConnectionParams();
            SetStatusInfo_ConnectionStatus();

            ChangeCategoryName(_treeViewItem_Common2, CommonNamespace.StringProvider.GetString("Windows_Categories_Common"));
            ChangeCategoryName(_treeViewItem_Settings, CommonNamespace.StringProvider.GetString("Windows_Categories_Settings"));
            ChangeCategoryName(_treeViewItem_Status, CommonNamespace.StringProvider.GetString("Windows_Categories_Status"));
            ChangeCategoryName(_treeViewItem_Manufacture, CommonNamespace.StringProvider.GetString("Windows_Categories_Manufacture"));
            ChangeCategoryName(_treeViewItem_Developer, CommonNamespace.StringProvider.GetString("Windows_Categories_Developer"));
            ChangeCategoryName(_treeViewItem_Register, CommonNamespace.StringProvider.GetString("Windows_Categories_Register"));
            ChangeCategoryName(_treeViewItem_Service, CommonNamespace.StringProvider.GetString("Windows_Categories_Service"));
            ChangeCategoryName(_treeViewItem_Launching, CommonNamespace.StringProvider.GetString("Windows_Categories_Launching"));
            ChangeCategoryName(_treeViewItem_ManufactureTest, CommonNamespace.StringProvider.GetString("Windows_Categories_Testing"));
        }

        /// <summary>
        /// Modal, owned by this window.
        /// </summary>
        private void ShowAboutDialog()
        {
            WindowAbout aboutWindow = new WindowAbout();
            aboutWindow.Owner = this;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Toggles the monitor window's visibility and keeps the menu check equal to the result.
        /// </summary>
        private void menuViewMonitor_Click(object sender, RoutedEventArgs e)
        {
            if (_monitorWindow != null)
            {
                if (!_monitorWindow.IsVisible)
                    _monitorWindow.Show();
                else
                    _monitorWindow.Hide();
                menuViewMonitor.IsChecked = _monitorWindow.IsVisible;
            }
        }

        /// <summary>
        /// On the UI thread it shows the warning box and then logs the message, so the log entry is
        /// written only after the user closes the box. Other threads marshal synchronously. Any
        /// exception is swallowed here, because many catch blocks call this method.
        /// </summary>
        internal void ShowExceptionMessageBox(string msg)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        MyMessageBox(msg, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        LogException(msg);
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new ShowExceptionMessageBoxDelegate(ShowExceptionMessageBox), msg);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private delegate void ShowExceptionMessageBoxDelegate(string msg);

        /// <summary>
        /// Appends CRLF if it is missing, then prefixes date, time and three-digit milliseconds
        /// (Millisecond 7 becomes .007). The same line goes to the monitor and the log file. Other
        /// threads marshal synchronously.
        /// </summary>
        internal void LogInformation(string str)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        DateTime currTime = System.DateTime.Now;
                        if (!str.EndsWith("\r\n"))
                        {
                            str += "\r\n";
                        }
                        str = String.Format("{0} {1}.{2}: {3}", CommonNamespace.DateFormatter.Date_DDMMYYYY(currTime), CommonNamespace.DateFormatter.Date_HHMMSS(currTime), currTime.Millisecond.ToString("D3"), str);
                        AddLineToMonitor(str);
                        AddLineToLog(str);
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new LogInformationDelegate(LogInformation), str);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void LogInformationDelegate(string str);

        /// <summary>
        /// Formats exactly like LogInformation, but writes through AddLineToExceptionLog, which
        /// appends to the same log file.
        /// </summary>
        internal void LogException(string str)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        DateTime currTime = System.DateTime.Now;
                        if (!str.EndsWith("\r\n"))
                        {
                            str += "\r\n";
                        }
                        str = String.Format("{0} {1}.{2}: {3}", CommonNamespace.DateFormatter.Date_DDMMYYYY(currTime), CommonNamespace.DateFormatter.Date_HHMMSS(currTime), currTime.Millisecond.ToString("D3"), str);
                        AddLineToMonitor(str);
                        AddLineToExceptionLog(str);
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new LogExceptionDelegate(LogException), str);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void LogExceptionDelegate(string str);

        /// <summary>
        /// Formats the buffer slice with Common.ShowHexBuffer, logs it, and flashes the out lamp
        /// when isOut is true or the in lamp otherwise.
        /// </summary>
        internal void LogDataExchanged(string header, byte[] buffer, int offset, int count, bool isOut)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        LogInformation(CommonNamespace.Common.ShowHexBuffer(header, buffer, offset, count, isOut));
                        ChangeLampState(isOut, true);
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new LogDataExchangedDelegate(LogDataExchanged), header, buffer, offset, count, isOut);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void LogDataExchangedDelegate(string header, byte[] buffer, int offset, int count, bool isOut);

        /// <summary>
        /// Writes only while the monitor is created and visible. It touches the window directly, so
        /// callers must already be on the UI thread.
        /// </summary>
        public void AddLineToMonitor(string str)
        {
            if (_monitorWindow != null)
            {
                if (_monitorWindow.MyIsVisible)
                {
                    _monitorWindow.AddLine(str);
                }
            }
        }

        /// <summary>
        /// Flushes after each write, so the file holds every line even if the process ends
        /// abruptly.
        /// </summary>
        public void AddLineToLog(string str)
        {
            try
            {
                if (_logFile != null)
                {
                    _logFile.Write(str);
                    _logFile.Flush();
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        /// <summary>
        /// Exception lines share the ordinary log file.
        /// </summary>
        public void AddLineToExceptionLog(string str)
        {
            AddLineToLog(str);
        }

        /// <summary>
        /// Stores culture, size, position and state. A minimized state is stored as well, and
        /// InitWindowPos ignores such a record on the next start.
        /// </summary>
        private void SaveWindowData()
        {
            _mainWndSettings.Culture = App.Language.Name;

            _mainWndSettings.Width = this.Width;
            _mainWndSettings.Height = this.Height;
            _mainWndSettings.WindowState = this.WindowState;
            _mainWndSettings.XPosition = this.Left;
            _mainWndSettings.YPosition = this.Top;

            StoreMainWndSettings(_mainWndSettings);
        }

        /// <summary>
        /// Picks the App.Languages entry whose Name equals the saved culture. First throws
        /// InvalidOperationException when none matches, and GetDefaultLanguage then supplies the
        /// first language. The chosen name is written back, so the saved culture names a listed
        /// language.
        /// </summary>
        private void InitLanguage()
        {
            if (_mainWndSettings != null)
            {
                try
                {
                    System.Globalization.CultureInfo defaultCulture = null;
                    try
                    {
                        defaultCulture = App.Languages.Where(l => l.Name.Equals(_mainWndSettings.Culture)).First();
                    }
                    catch (InvalidOperationException ioEx)
                    {
                        ioEx.GetType();
                        defaultCulture = GetDefaultLanguage();
                    }
                    catch (Exception eEx)
                    {
                        eEx.GetType();
                        defaultCulture = GetDefaultLanguage();
                    }

                    if (defaultCulture != null)
                    {
                        _mainWndSettings.Culture = defaultCulture.Name;
                        App.Language = defaultCulture;
                    }
                }
                catch (Exception e)
                {
                    ShowExceptionMessageBox(e.Message);
                }
            }
        }

        /// <summary>
        /// Restores geometry only when the saved state is not Minimized, so the window never
        /// reopens minimized from settings.
        /// </summary>
        private void InitWindowPos()
        {
            if (_mainWndSettings != null)
            {
                if (_mainWndSettings.WindowState != WindowState.Minimized)
                {
                    this.Width = _mainWndSettings.Width;
                    this.Height = _mainWndSettings.Height;
                    this.Left = _mainWndSettings.XPosition;
                    this.Top = _mainWndSettings.YPosition;
                    this.WindowState = _mainWndSettings.WindowState;
                }
            }
        }

        /// <summary>
        /// Both branches return the first listed language. With an empty list the exception leaves
        /// this method and reaches InitLanguage's outer catch.
        /// </summary>
        private System.Globalization.CultureInfo GetDefaultLanguage()
        {
            try
            {
                return App.Languages[0];
            }
            catch (Exception eEx)
            {
                eEx.GetType();
                return App.Languages[0];
            }
        }

        /// <summary>
        /// Each node's Tag holds a category's content element. Selecting a node replaces the whole
        /// content of CategoriesContent with it, and a node with a null Tag leaves the current
        /// content in place.
        /// </summary>
        private void treeView_Categories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                TreeViewItem newitem = (TreeViewItem)e.NewValue;
                TreeViewItem olditem = (TreeViewItem)e.OldValue;
                if (newitem.Tag != null)
                {
                    CategoriesContent.Children.Clear();
                    CategoriesContent.Children.Add(newitem.Tag as UIElement);
                }
            }
            catch (Exception cEx)
            {
                ShowExceptionMessageBox(cEx.Message);
            }
        }

        /// <summary>
        /// Does nothing until _main exists. Serial and modem types show the port and baud rate
        /// separated by a space, network shows address:port, BLE shows a fixed label, and missing
        /// settings show ---. An unknown type shows an exception message and leaves the text empty.
        /// </summary>
        private void SetStatusInfo_ConnectionParams()
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            string szConnParams = "";

                            if (_main != null)
                            {
                                CommunicationSettings CommunicationSettings = _main.MainManager.ProvideCommunicationSettings();

                                if (CommunicationSettings != null)
                                {
                                    switch (CommunicationSettings.CommunicationType)
                                    {
                                        case CommunicationParams.tType.directcom:
                                        case CommunicationParams.tType.modemcom:
                                            szConnParams = String.Format("{0} {1}", CommunicationSettings.CommPort, CommunicationSettings.BaudRate);
                                            break;
                                        case CommunicationParams.tType.ipnet:
                                            szConnParams = String.Format("{0}:{1}", CommunicationSettings.IpAddress, CommunicationSettings.IpPort);
                                            break;
                                        case CommunicationParams.tType.ble:
                                            szConnParams = "Bluetooth LE";
                                            break;
                                        default:
                                            ShowExceptionMessageBox(String.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), CommunicationSettings.CommunicationType.ToString()));
                                            break;
                                    }
                                }
                                else
                                {
                                    szConnParams = "---";
                                }

                                textBlockConnectionParams.Text = szConnParams;
                            }
                        }
                        catch (Exception e)
                        {
                            ShowExceptionMessageBox(e.Message);
                        }
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new SetStatusInfo_ConnectionParamsDelegate(SetStatusInfo_ConnectionParams));
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void SetStatusInfo_ConnectionParamsDelegate();

        /// <summary>
        /// Returns disconnected, with a message, if reading the shared context throws.
        /// </summary>
        internal CommonNamespace.ILoggerDescription.ConnectionStatus GetConnectionStatus()
        {
            try
            {
                return _interParameters.ConnectionStatus;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected;
            }
        }

        /// <summary>
        /// Updates the shared status, then notifies the category windows and the status bar in a
        /// fixed order. Other threads marshal synchronously.
        /// </summary>
        internal void OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus status)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        // The success text appears only on the transition into paired, which is
                        // checked before the new status is stored. Repeated paired reports leave
                        // the status text alone.
                        if (_interParameters.ConnectionStatus != CommonNamespace.ILoggerDescription.ConnectionStatus.paired && status == CommonNamespace.ILoggerDescription.ConnectionStatus.paired)
                            SetStatusInfo_Status(CommonNamespace.StringProvider.GetString("Status_Success"));
                        _interParameters.ConnectionStatus = status;
                        if (_connectionCnt != _interParameters.MainManager.ConnectionCnt)
                        {
                            _connectionCnt = _interParameters.MainManager.ConnectionCnt;
                        }

                        // UpdateASTParametersNotifier runs before ConnectionStatusNotifier, and
                        // both see the status already stored in _interParameters.
                        if (UpdateASTParametersNotifier != null)
                            UpdateASTParametersNotifier(this, _interParameters);

                        SetStatusInfo_ConnectionStatus();

                        if (ConnectionStatusNotifier != null)
                            ConnectionStatusNotifier(this, _interParameters);

                        // A disconnect hides the busy indicator, so an operation cut off by the
                        // disconnect does not leave it showing.
                        if (_interParameters.ConnectionStatus == CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected)
                            OnHideBusyIndicator();
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnConnectionsStatusChangedDelegate(OnConnectionsStatusChanged), status);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnConnectionsStatusChangedDelegate(CommonNamespace.ILoggerDescription.ConnectionStatus status);

        /// <summary>
        /// Stores the flag before notifying, so handlers and the command CanExecute checks read the
        /// new value. The busy indicator follows the flag.
        /// </summary>
        internal void OnWritingChanged(bool active)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        _interParameters.WritingActive = active;
                        if (WritingNotifier != null)
                            WritingNotifier(this, _interParameters);
                        if (active)
                            ShowBusyIndicator();
                        else
                            HideBusyIndicator();
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnWritingChangedDelegate(OnWritingChanged), active);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnWritingChangedDelegate(bool active);

        /// <summary>
        /// Shows the busy indicator from any thread; from other threads it waits until the UI
        /// thread has done so.
        /// </summary>
        internal void OnShowBusyIndicator()
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        ShowBusyIndicator();
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnShowBusyIndicatorDelegate(ShowBusyIndicator));
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnShowBusyIndicatorDelegate();

        /// <summary>
        /// Hides the busy indicator from any thread, marshalling like OnShowBusyIndicator.
        /// </summary>
        internal void OnHideBusyIndicator()
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        HideBusyIndicator();
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnHideBusyIndicatorDelegate(HideBusyIndicator));
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnHideBusyIndicatorDelegate();

        /// <summary>
        /// Re-raises UpdateASTParametersNotifier on the UI thread without changing the shared
        /// context.
        /// </summary>
        internal void OnUpdateASTParameters()
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        if (UpdateASTParametersNotifier != null)
                            UpdateASTParametersNotifier(this, _interParameters);
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnUpdateASTParametersDelegate(OnUpdateASTParameters));
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnUpdateASTParametersDelegate();

        /// <summary>
        /// Progress values are copied into UpdateFirmwareStatus only when a handler is subscribed.
        /// Unlike the payloads of the other notifiers, they stay there after the call.
        /// </summary>
        internal void OnFirmwareUpdateStatusChangedHandler(uint FirmwareUpdateBinDataWritten, uint FirmwareUpdateBinDataToCopy, uint FirmwareUpdateBinDataLength, bool Finished, bool Result)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        if (FirmwareUpdateStatusChangedHandler != null)
                        {
                            _interParameters.UpdateFirmwareStatus.FirmwareUpdateBinDataWritten = FirmwareUpdateBinDataWritten;
                            _interParameters.UpdateFirmwareStatus.FirmwareUpdateBinDataToCopy = FirmwareUpdateBinDataToCopy;
                            _interParameters.UpdateFirmwareStatus.FirmwareUpdateBinDataLength = FirmwareUpdateBinDataLength;
                            _interParameters.UpdateFirmwareStatus.Finished = Finished;
                            _interParameters.UpdateFirmwareStatus.Result = Result;
                            FirmwareUpdateStatusChangedHandler(this, _interParameters);
                        }
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnFirmwareUpdateStatusChangedHandlerDelegate(OnFirmwareUpdateStatusChangedHandler), FirmwareUpdateBinDataWritten, FirmwareUpdateBinDataToCopy, FirmwareUpdateBinDataLength, Finished, Result);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnFirmwareUpdateStatusChangedHandlerDelegate(uint FirmwareUpdateBinDataWritten, uint FirmwareUpdateBinDataToCopy, uint FirmwareUpdateBinDataLength, bool Finished, bool Result);

        /// <summary>
        /// Reports write completion. An empty paramsLeft sets the success text. Three remaining
        /// items give the failure text followed by ". 3 " and the localized "left" text. A null
        /// list fails on Count and ends in an exception message.
        /// </summary>
        internal void OnUpdateWriteParameters(List<Modem.ModemDevice.ModemDevice_WriteData> paramsLeft, Window caller, object Context)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        if (WritingCompletedNotifier != null)
                        {
                            // Payload fields exist only for the duration of the notifier call and
                            // are cleared afterwards, so a handler must copy anything it needs
                            // later.
                            _interParameters.WriteParamsLeft = paramsLeft;
                            _interParameters.Params4WriteCaller = caller;
                            _interParameters.Params4WriteCallerContext = Context;
                            WritingCompletedNotifier(this, _interParameters);
                            _interParameters.WriteParamsLeft = null;
                            _interParameters.Params4WriteCaller = null;
                            _interParameters.Params4WriteCallerContext = null;
                        }
                        if (paramsLeft.Count == 0)
                        {
                            SetStatusInfo_Status(CommonNamespace.StringProvider.GetString("Status_Success"));
                        }
                        else
                        {
                            SetStatusInfo_Status(String.Format("{0}. {1} {2}", CommonNamespace.StringProvider.GetString("Status_Failure"), paramsLeft.Count, CommonNamespace.StringProvider.GetString("Status_WriteExecuteLeft")));
                        }
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnUpdateWriteParametersDelegate(OnUpdateWriteParameters), paramsLeft, caller, Context);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnUpdateWriteParametersDelegate(List<Modem.ModemDevice.ModemDevice_WriteData> paramsLeft, Window caller, object Context);

        /// <summary>
        /// Publishes archive information to the register category for the duration of the call and
        /// clears it afterwards. Nothing is stored when there are no subscribers.
        /// </summary>
        internal void OnReadAsyncArchInfo(ModemDevice_ArchAsyncInfo param)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        if (AsyncArchInfoReadNotifier != null)
                        {
                            _interParameters.AsyncArchInfo = param;
                            AsyncArchInfoReadNotifier(this, _interParameters);
                            _interParameters.AsyncArchInfo = null;
                        }
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnReadAsyncArchInfoDelegate(OnReadAsyncArchInfo), param);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnReadAsyncArchInfoDelegate(ModemDevice_ArchAsyncInfo param);

        /// <summary>
        /// Operation phases reported by read processes. The start phase shows the busy indicator,
        /// stop and idle hide it, and running leaves it unchanged.
        /// </summary>
        internal enum tState
        {
            idle_state, start_state, running_state, stop_state, size_state
        }
        /// <summary>
        /// The busy indicator follows the state even when nothing is subscribed. OperationState is
        /// exposed only during the call and reset to idle afterwards.
        /// </summary>
        internal void OnReadRegisterProcess(MainWindow.tState state)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        switch (state)
                        {
                            case tState.start_state:
                                ShowBusyIndicator();
                                break;
                            case tState.stop_state:
                            case tState.idle_state:
                                HideBusyIndicator();
                                break;
                        }
                        if (ReadRegisterNotifier != null)
                        {
                            _interParameters.OperationState = state;
                            ReadRegisterNotifier(this, _interParameters);
                            _interParameters.OperationState = MainWindow.tState.idle_state;
                        }
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnReadRegisterProcessDelegate(OnReadRegisterProcess), state);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnReadRegisterProcessDelegate(MainWindow.tState state);

        /// <summary>
        /// Exposes the read register records only during the RegisterRecordsReadNotifier call.
        /// </summary>
        internal void OnReadRegister(List<Modem.ModemDevice_RegisterRecord> param)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        if (RegisterRecordsReadNotifier != null)
                        {
                            _interParameters.RegisterRecords = param;
                            RegisterRecordsReadNotifier(this, _interParameters);
                            _interParameters.RegisterRecords = null;
                        }
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnReadRegisterDelegate(OnReadRegister), param);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnReadRegisterDelegate(List<Modem.ModemDevice_RegisterRecord> param);

        /// <summary>
        /// Unlike OnReadRegisterProcess, the busy indicator changes only when ReadFlowmeterNotifier
        /// has subscribers. The map, result and state are reset to null, false and idle after the
        /// call.
        /// </summary>
        internal void OnReadFlowmeter(MainWindow.tState state, bool result, ModemDevice_MemoryMap slaveMemoryMap)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        if (ReadFlowmeterNotifier != null)
                        {
                            switch (state)
                            {
                                case tState.start_state:
                                    ShowBusyIndicator();
                                    break;
                                case tState.stop_state:
                                case tState.idle_state:
                                    HideBusyIndicator();
                                    break;
                            }
                            _interParameters.SlaveMeoryMap = slaveMemoryMap;
                            _interParameters.OperationResult = result;
                            _interParameters.OperationState = state;
                            ReadFlowmeterNotifier(this, _interParameters);
                            _interParameters.SlaveMeoryMap = null;
                            _interParameters.OperationResult = false;
                            _interParameters.OperationState = tState.idle_state;
                        }
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new OnReadFlowmeterDelegate(OnReadFlowmeter), state, result, slaveMemoryMap);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void OnReadFlowmeterDelegate(tState state, bool result, ModemDevice_MemoryMap slaveMemoryMap);

        /// <summary>
        /// Maps disconnected, connected and paired to their localized texts; any other value gives
        /// an empty text. The text is updated only when the call comes on the UI thread, which is
        /// where this window calls it.
        /// </summary>
        private void SetStatusInfo_ConnectionStatus()
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        string szConnStatus = "";

                        switch (_interParameters.ConnectionStatus)
                        {
                            case CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected:
                                szConnStatus = CommonNamespace.StringProvider.GetString("ConnectionStatus_Disconnected");
                                break;
                            case CommonNamespace.ILoggerDescription.ConnectionStatus.connected:
                                szConnStatus = CommonNamespace.StringProvider.GetString("ConnectionStatus_Connecting");
                                break;
                            case CommonNamespace.ILoggerDescription.ConnectionStatus.paired:
                                szConnStatus = CommonNamespace.StringProvider.GetString("ConnectionStatus_Paired");
                                break;
                        }
                        textBlockConnectionStatus.Text = szConnStatus;
                    }
                }
                else
                {
                    if (this.IsInitialized && !_isclosed)
                        this.Dispatcher.Invoke(new SetStatusInfo_ConnectionStatusDelegate(SetStatusInfo_ConnectionStatus));
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void SetStatusInfo_ConnectionStatusDelegate();

        /// <summary>
        /// Sets the free-text status field from any thread, marshalling synchronously when needed.
        /// </summary>
        internal void SetStatusInfo_Status(string strName)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        textBlockStatus.Text = strName;
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            this.Dispatcher.Invoke(new SetStatusInfo_StatusDelegate(SetStatusInfo_Status), strName);
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }
        private delegate void SetStatusInfo_StatusDelegate(string strName);

        /// <summary>
        /// Overwrites port and connection type from _appSettings.Common and sets NetAddr to 245 on
        /// each call. Other fields, such as BluetoothAddress, keep their previous values.
        /// </summary>
        private void FillChosenCommunicationSettings()
        {
            ChosenCommunicationSettings.CommPort = _appSettings.Common.CommPort;
            ChosenCommunicationSettings.CommunicationType = _appSettings.Common.ConnType;
            ChosenCommunicationSettings.NetAddr = 245;
        }

        /// <summary>
        /// Toggles the connection, using the menu check as the current state. When connecting, it
        /// refreshes the settings, optionally forces the connection type and, for BLE, asks for a
        /// device, returning with nothing changed if the user cancels. It then flips
        /// Main.OpenConnection and raises ConnectDisconnectCmdNotifier.
        /// </summary>
        internal void ConnectDisconnect(bool modifyConnectType, CommunicationParams.tType connectType)
        {
            UInt64 bluetoothAddress = 0;

            // A checked menu item means a connection is open or opening, so this call disconnects.
            bool fOpenConnection = menuActionsConnect.IsChecked;

            if (!fOpenConnection)
            {
                FillChosenCommunicationSettings();
                if (modifyConnectType)
                    ChosenCommunicationSettings.CommunicationType = connectType;

                if (ChosenCommunicationSettings.CommunicationType == CommunicationParams.tType.ble)
                {
                    if (!ChooseBLEDevice(ref bluetoothAddress))
                        return;
                    else
                        ChosenCommunicationSettings.BluetoothAddress = bluetoothAddress;
                }

                if (ChosenCommunicationSettings == null)
                {
                    if (!ShowConnectionList())
                        return;
                }
                InitDynamicTexts();
            }

            // Main receives the command first; the notifier handler then reads
            // _main.OpenConnection back to set the menu check.
            _main.OpenConnection = !fOpenConnection;
            _interParameters.ConnectionCmd = !fOpenConnection;
            if (ConnectDisconnectCmdNotifier != null)
                ConnectDisconnectCmdNotifier(this, _interParameters);
        }
        /// <summary>
        /// Handles only an argument whose exact type is InterParameters. Connecting shows the
        /// connecting text and switches the toolbar to Disconnect. Disconnecting clears the status,
        /// restores Connect and hides the busy indicator. Errors are ignored.
        /// </summary>
        public void OnConnectDisconnectCmdNotifier(object sender, EventArgs e)
        {
            try
            {
                if (e.GetType() == typeof(InterParameters))
                {
                    InterParameters ip = (e as InterParameters);
                    if (ip.ConnectionCmd)
                    {
                        SetStatusInfo_Status(CommonNamespace.StringProvider.GetString("Status_Conection") + "...");
                        menuActionsConnect.IsChecked = _main.OpenConnection;
                        // A resource reference rather than a fixed string, so the label follows
                        // later language changes.
                        toolbarConnectText.SetResourceReference(Label.ContentProperty, "Toolbar_Disconnect");  
                        toolbarConnectImage.Source = _toolbarDisconnectImage;
                    }
                    else
                    {
                        SetStatusInfo_Status("");
                        menuActionsConnect.IsChecked = _main.OpenConnection;
                        toolbarConnectText.SetResourceReference(Label.ContentProperty, "Toolbar_Connect");  
                        toolbarConnectImage.Source = _toolbarConnectImage;
                        HideBusyIndicator();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stopping the timer first and restarting it on each true call keeps the lamp green
        /// through a steady stream of transfers. It turns white 50 ms after the last one.
        /// </summary>
        private void ChangeLampState(bool isOut, bool state)
        {
            Image image = (isOut ? imageLampOut : imageLampIn);
            DispatcherTimer timer = (isOut ? _lampTimerOut : _lampTimerIn);

            timer.Stop();
            if (state)
            {
                image.Source = _greenLamp;

                timer.Start();
            }
            else
            {
                image.Source = _whiteLamp;
            }
        }
        /// <summary>
        /// Timer ends: turns the out lamp white, and ChangeLampState leaves the timer stopped.
        /// </summary>
        private void _lampTimerOut_Tick(object sender, EventArgs e)
        {
            ChangeLampState(true, false);
        }
        /// <summary>
        /// Timer ends: turns the in lamp white, and ChangeLampState leaves the timer stopped.
        /// </summary>
        private void _lampTimerIn_Tick(object sender, EventArgs e)
        {
            ChangeLampState(false, false);
        }


        /// <summary>
        /// Builds a node whose header is a horizontal panel with an optional 16 px icon and an
        /// optional caption. The tag is stored for the selection handler, and the node is added
        /// under parentItem, or at the tree root when parentItem is null. The returned description
        /// keeps the parts for later renaming.
        /// </summary>
        private MainWindow_CategoriesDescription AddItemToTreeView(TreeView tree, TreeViewItem parentItem, string text, string imagepath, object tag)
        {
            TreeViewItem newItem = new TreeViewItem();
            HeaderedItemsControl phiControl = new HeaderedItemsControl();
            MainWindow_CategoriesDescription newDescription = new MainWindow_CategoriesDescription();

            StackPanel headerpanel = new StackPanel();
            headerpanel.Orientation = Orientation.Horizontal;
            headerpanel.Name = "HeaderPanel";
            newDescription.Panel = headerpanel;

            if (imagepath != null)
            {
                Image image = new Image();
                // imagepath is relative to the assembly's Resources folder.
                image.Source = new BitmapImage(new Uri(@"/BelmeRex;component/Resources/" + imagepath, UriKind.Relative));
                image.Width = 16;
                image.Name = "Image";
                image.VerticalAlignment = VerticalAlignment.Center;
                image.Margin = new Thickness(2, 2, 2, 2);
                // Nearest-neighbour scaling draws the small icon without smoothing.
                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
                newDescription.Image = image;
                headerpanel.Children.Add(image);
            }
            if (text != null)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.Text = text;
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.Name = "TextBlock";
                textBlock.Padding = new Thickness(0, 0, 10, 0);
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.Margin = new Thickness(2, 2, 2, 2);
                newDescription.TextBlock = textBlock;
                headerpanel.Children.Add(textBlock);
            }

            // HANDLE PARENT ITEM
            phiControl.Items.Add(headerpanel);
            newItem.Header = phiControl;
            newItem.Tag = tag;
            if (parentItem != null)
            {
                parentItem.Items.Add(newItem);
            }
            else
            {
                tree.Items.Add(newItem);
            }

            newDescription.TreeViewItem = newItem;
            return newDescription;
        }

        /// <summary>
        /// The grid where the selected category's content element is placed.
        /// </summary>
        internal Grid CategoriesContent
        {
            get { return gridContent_ContentPanels_PanelContent; }
        }

        internal Grid CategoriesContentData
        {
            get { return gridContent_ContentPanels_PanelContentData; }
        }

        /// <summary>
        /// Clears the tree and builds it again. Common2 is the root, and Settings, Register,
        /// Launching and Service become its children in that order.
        /// </summary>
        private void AddCategories()
        {
            treeView_Categories.Items.Clear();

            _treeViewItem_Common2 = AddItemToTreeView(treeView_Categories, null, CommonNamespace.StringProvider.GetString("Windows_Categories_Common"), "Pics/Icons_N/Open.png", _wndCommon2.CategoriesContent);
            _treeViewItem_Settings = AddItemToTreeView(treeView_Categories, _treeViewItem_Common2.TreeViewItem, CommonNamespace.StringProvider.GetString("Windows_Categories_Settings"), "Pics/Icons_N/ShowRulelinesHS.png", _wndSettings.CategoriesContent);
            _treeViewItem_Register = AddItemToTreeView(treeView_Categories, _treeViewItem_Common2.TreeViewItem, CommonNamespace.StringProvider.GetString("Windows_Categories_Register"), "Pics/Icons_N/ShowRulelinesHS.png", _wndRegister.CategoriesContent);
            _treeViewItem_Launching = AddItemToTreeView(treeView_Categories, _treeViewItem_Common2.TreeViewItem, CommonNamespace.StringProvider.GetString("Windows_Categories_Launching"), "Pics/Icons_N/ShowRulelinesHS.png", _wndLaunching.CategoriesContent);
            _treeViewItem_Service = AddItemToTreeView(treeView_Categories, _treeViewItem_Common2.TreeViewItem, CommonNamespace.StringProvider.GetString("Windows_Categories_Service"), "Pics/Icons_N/ShowRulelinesHS.png", _wndService.CategoriesContent);
        }


        /// <summary>
        /// Runs Main's key search on the UI thread, marshalling synchronously from other threads.
        /// Returns false once the window is closed or on error.
        /// </summary>
        internal bool FindElectronicKey()
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        return _main.FindElectronicKey();
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return (bool)this.Dispatcher.Invoke((FindElectronicKeyDelegate)FindElectronicKey);
                        else
                            return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return false;
            }
        }
        private delegate bool FindElectronicKeyDelegate();

        /// <summary>
        /// Passes the array and the strerror holder to Main, so anything Main writes into them is
        /// visible to the calling thread after Invoke returns. Returns false once the window is
        /// closed or on error.
        /// </summary>
        internal bool CryptOnElectronicKey(byte[] array, int length, ushort devtype, uint serial, StringByReference strerror)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        return _main.CryptOnElectronicKey(array, length, devtype, serial, strerror);
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return (bool)this.Dispatcher.Invoke((CryptOnElectronicKeyDelegate)CryptOnElectronicKey, array, length, devtype, serial, strerror);
                        else
                            return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return false;
            }
        }
        private delegate bool CryptOnElectronicKeyDelegate(byte[] array, int length, ushort devtype, uint serial, StringByReference strerror);

        /// <summary>
        /// Shows the input dialog and returns its Value on OK, or null on cancel, after closing or
        /// on error. Callers cast the object themselves.
        /// </summary>
        internal object RequestUserInput(string strTitle, string strParameter, object value)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        WindowUserInputPrimitives windowUserInputPrimitives = new WindowUserInputPrimitives(strTitle, strParameter, value);
                        if (windowUserInputPrimitives != null)
                        {
                            windowUserInputPrimitives.Owner = this;
                            if (windowUserInputPrimitives.ShowDialog().Value)
                                return windowUserInputPrimitives.Value;
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return this.Dispatcher.Invoke(new RequestUserInputDelegate(RequestUserInput), strTitle, strParameter, value);
                        else
                            return null;
                    }
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return null;
            }
        }
        private delegate object RequestUserInputDelegate(string strTitle, string strParameter, object value);

        /// <summary>
        /// Same contract as RequestUserInput, but uses the password input dialog.
        /// </summary>
        internal object RequestUserPassword(string strTitle, string strParameter, object value)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        WindowUserInputPassword windowUserInputPassword = new WindowUserInputPassword(strTitle, strParameter, value);
                        if (windowUserInputPassword != null)
                        {
                            windowUserInputPassword.Owner = this;
                            if (windowUserInputPassword.ShowDialog().Value)
                                return windowUserInputPassword.Value;
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return this.Dispatcher.Invoke(new RequestUserPasswordDelegate(RequestUserPassword), strTitle, strParameter, value);
                        else
                            return null;
                    }
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return null;
            }
        }
        private delegate object RequestUserPasswordDelegate(string strTitle, string strParameter, object value);

        /// <summary>
        /// On OK, copies the edited values into the shared _appSettings and saves them. It then
        /// refreshes the connection settings, texts and timer interval before notifying the
        /// category windows. Cancel leaves everything unchanged.
        /// </summary>
        private void ShowAppSettings()
        {
            try
            {
                WindowAppSettings AppSettingsWnd = new WindowAppSettings(_appSettings);
                AppSettingsWnd.Owner = this;
                if (AppSettingsWnd.ShowDialog().Value == true)
                {
                    _appSettings.CopyFrom(AppSettingsWnd.AppSettings);
                    StoreAppSettings(_appSettings);
                    FillChosenCommunicationSettings();
                    InitDynamicTexts();
                    SetUpdateCurrentTimer();

                    if (AppSettingsChangedNotifier != null)
                        AppSettingsChangedNotifier(this, _interParameters);
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }

        /// <summary>
        /// Sets the caption only when it differs. A description built without a caption (null
        /// TextBlock) is left unchanged.
        /// </summary>
        private void ChangeCategoryName(MainWindow_CategoriesDescription item, string text)
        {
            if (item != null)
            {
                if (item.TreeViewItem != null)
                {
                    if (item.TextBlock != null)
                    {
                        if (!item.TextBlock.Text.Equals(text))
                            item.TextBlock.Text = text;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for the current password with an empty initial value and returns the entered
        /// string, or null if the user cancels. After the dialog it calls Focus on the element
        /// focused in this window and then on the keyboard-focused element.
        /// </summary>
        internal string RequestUserpassword()
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        string newPassword = (string)RequestUserPassword(CommonNamespace.StringProvider.GetString("UserPassword"), CommonNamespace.StringProvider.GetString("CurrentPassword"), "");

                        IInputElement elem_1 = FocusManager.GetFocusedElement(this);
                        IInputElement elem_2 = Keyboard.FocusedElement;
                        if (elem_1 != null)
                            elem_1.Focus();
                        if (elem_2 != null)
                            elem_2.Focus();

                        return newPassword;
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return (string)this.Dispatcher.Invoke(new RequestUserpasswordDelegate(RequestUserpassword));
                        else
                            return null;
                    }
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return null;
            }
        }
        private delegate string RequestUserpasswordDelegate();

        /// <summary>
        /// Passes the command straight to Main; the CanExecute rule above limits when it is
        /// reached.
        /// </summary>
        private void ResetAccessLevel()
        {
            _main.ResetAccessLevel();
        }

        private void NewUserPassword()
        {
            _main.NewUserPassword();
        }

        /// <summary>
        /// Keeps the busy indicator centred when the window is resized.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateBusyIndicatorPosition();
        }
        /// <summary>
        /// Keeps the busy indicator centred when the window is moved.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            UpdateBusyIndicatorPosition();
        }
        /// <summary>
        /// Centres the indicator over the client area. A window origin at screen (100, 50), 800
        /// wide, with a 200-wide indicator gives Left = 100 + 400 − 100 = 400. Skipped while
        /// minimized.
        /// </summary>
        private void UpdateBusyIndicatorPosition()
        {
            if (_busyIndicator != null)
            {
                if (this.WindowState != System.Windows.WindowState.Minimized)
                {
                    Point pt = this.PointToScreen(new Point(0, 0));
                    _busyIndicator.Left = pt.X + this.ActualWidth / 2 - _busyIndicator.ActualWidth / 2;
                    _busyIndicator.Top = pt.Y + this.ActualHeight / 2 - _busyIndicator.ActualHeight / 2;
                }
            }
        }

        /// <summary>
        /// ReadoutTout is in milliseconds (500 gives a half-second tick). The timer is stopped
        /// first, so the new interval counts from the restart.
        /// </summary>
        private void SetUpdateCurrentTimer()
        {
            _timerUpdateCurrent.Stop();
            _timerUpdateCurrent.Interval = new TimeSpan(0, 0, 0, 0, _appSettings.Common.ReadoutTout);
            _timerUpdateCurrent.Start();
        }
        /// <summary>
        /// Acts only while a connection is open. MainTimerNotifier fires only when at least
        /// ReadoutTout ms have passed since the last firing: with 1000 ms, a tick 990 ms after it
        /// raises nothing and the next tick is awaited. Exceptions are discarded, so the timer
        /// keeps running.
        /// </summary>
        private void _timerUpdateCurrent_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters == null)
                {
                    return;
                }
                if (_interParameters.MainManager == null)
                {
                    return;
                }
                if (!_interParameters.MainManager.OpenConnection)
                {
                    return;
                }

                lock (_syncAddData)
                {
                    // the main time switch
                    DateTime currentTime;
                    TimeSpan timeSlice = new TimeSpan(0, 0, 0, 0, _appSettings.Common.ReadoutTout);
                    if ((currentTime = System.DateTime.Now) - _lastAddDataTime >= timeSlice)
                    {
                        _lastAddDataTime = currentTime;
                        if (MainTimerNotifier != null)
                        {
                            MainTimerNotifier(this, _interParameters);
                        }
                    }
                }
            }
            catch (Exception eEx)
            {
                eEx.GetType();
            }
        }

        /// <summary>
        /// Held open with FileShare.None; this open handle is what makes a second instance's open
        /// attempt fail.
        /// </summary>
        private FileStream validateFile = null;
        /// <summary>
        /// Returns false only when opening the lock file throws an IOException with last Win32
        /// error 32, which the constructor treats as another instance running. Every other outcome
        /// returns true.
        /// </summary>
        public bool CheckAlreadyExecuted()
        {
            string path = FOLDER_Settings_Exe + @"\validate.txt";

            try
            {
                validateFile = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                if (Marshal.GetLastWin32Error() == 32)
                    return false;
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Returns false, so ConnectDisconnect stops when it reaches this call.
        /// </summary>
        private bool ShowConnectionList()
        {
            return false;
        }

        /// <summary>
        /// Ensures the Help folder exists. Returns false after showing the error if it cannot be
        /// created.
        /// </summary>
        private bool Help_CheckFolderExists()
        {
            try
            {
                if (!Directory.Exists(FOLDER_Help))
                    Directory.CreateDirectory(FOLDER_Help);
                return true;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return false;
            }
        }

        /// <summary>
        /// For each listed language, writes the embedded help resource into the Help folder when
        /// the file is missing. Every non-en-US culture maps to the same Ru file, so later
        /// languages find it already present.
        /// </summary>
        private void Help_CheckFilesExist()
        {
            string pathName = "";
            string fileName = "";
            byte[] fileBinary = null;
            int i;

            if (!Help_CheckFolderExists())
                return;

            for (i = 0; i < App.Languages.Count; i++)
            {
                if (!(fileName = Help_GetFileName(App.Languages[i].Name)).Equals(""))
                {
                    if ((fileBinary = Help_GetFileBinary(App.Languages[i].Name)) != null)
                    {
                        Help_CheckFileExists_Create(pathName = FOLDER_Help + @"\" + fileName, fileBinary);
                    }
                }
            }
        }

        /// <summary>
        /// "en-US" selects the English file name; any other culture name, including null, selects
        /// the Ru one.
        /// </summary>
        private string Help_GetFileName(string language)
        {
            string retStr = "";

            if (language == "en-US")
                retStr = _helpUserNameEn;
            else
                retStr = _helpUserNameRu;

            return retStr;
        }

        /// <summary>
        /// Uses the same culture rule as Help_GetFileName, returning the matching embedded resource
        /// bytes.
        /// </summary>
        private byte[] Help_GetFileBinary(string language)
        {
            byte[] retArr = null;

            if (language == "en-US")
                retArr = Properties.Resources.QuickStart_en;
            else
                retArr = Properties.Resources.QuickStart_ru;

            return retArr;
        }

        /// <summary>
        /// Writes the bytes only when the file does not exist yet, so an existing file is kept as
        /// it is. CreateNew also fails rather than overwrite if the file appears in between.
        /// </summary>
        private void Help_CheckFileExists_Create(string path, byte[] fileBinary)
        {
            try
            {
                if (!File.Exists(path))
                {
                    using (BinaryWriter bwVersion = new BinaryWriter(File.Open(path, FileMode.CreateNew)))
                    {
                        bwVersion.Write(fileBinary, 0, fileBinary.Length);
                        bwVersion.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
            }
        }

        /// <summary>
        /// Opens the help file for the current culture unless a tracked viewer for the same path is
        /// still running. The first pass drops one exited entry for this path; if any entry for the
        /// path remains, nothing starts. For example, with a running En viewer tracked, en-US
        /// starts nothing while another culture starts and tracks a new viewer.
        /// </summary>
        private void ShowQuickStart()
        {
            int i;
            string pathname = "";
            bool doStart = false;

            try
            {
                pathname = FOLDER_Help + @"\" + Help_GetFileName(App.Language.Name);

                if (_quickStartProcesses == null)
                {
                    _quickStartProcesses = new List<HelpStarter>();
                    doStart = true;
                }
                else
                {
                    for (i = 0; i < _quickStartProcesses.Count; i++)
                    {
                        if (_quickStartProcesses[i] != null)
                        {
                            if (_quickStartProcesses[i].Path.Equals(pathname))
                            {
                                if (_quickStartProcesses[i].Process.HasExited)
                                {
                                    // RemoveAt
                                    _quickStartProcesses.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }

                    if (_quickStartProcesses.Count == 0)
                        doStart = true;
                    else
                    {
                        for (i = 0; i < _quickStartProcesses.Count; i++)
                        {
                            if (_quickStartProcesses[i].Path.Equals(pathname))
                            {
                                break;
                            }
                        }
                        if (i == _quickStartProcesses.Count)
                            doStart = true;
                    }
                }

                if (doStart)
                {
                    // Process.Start opens the file with its associated program. A null result
                    // means no new process was started, and nothing is tracked.
                    Process process = Process.Start(pathname);
                    if (process != null)
                        _quickStartProcesses.Add(new HelpStarter(process, pathname));
                }
            }
            catch (Exception eEx)
            {
                eEx.GetType();
            }
        }

        /// <summary>
        /// Helper for the category windows that writes status text and colour into the given label.
        /// Disconnected is grey. Connecting is grey when the device WasConnected and dark blue
        /// otherwise. Paired is sea green with the serial padded to eight digits (1234 becomes
        /// 00001234). Null interParameters give a black "Disconnected". On error the label is left
        /// unchanged.
        /// </summary>
        internal static void UpdateConnectionsStatus(CommonNamespace.ILoggerDescription.ConnectionStatus status, BelmeRex.Source.InterParameters interParameters, Label Label_MainInfo)
        {
            try
            {
                string strText = "";
                string strType = "";

                Brush DarkGray = Brushes.DarkGray;
                Brush DarkBlue = Brushes.DarkBlue;
                Brush SeaGreen = Brushes.SeaGreen;
                Brush Black = Brushes.Black;

                Brush foreColorBrush = Black;
                if (interParameters != null)
                {
                    strType = String.Format("{0}", interParameters.MainManager.ModemDevice.GetStrDeviceType());
                    switch (status)
                    {
                        case CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected:
                            if (interParameters.MainManager.ModemDevice.WasConnected)
                                strText = String.Format("{0} \"{1}\"", CommonNamespace.StringProvider.GetString("ConnectionStatus_DisconnectedFrom"), strType);
                            else
                                strText = CommonNamespace.StringProvider.GetString("ConnectionStatus_Disconnected");

                            foreColorBrush = DarkGray;
                            break;

                        case CommonNamespace.ILoggerDescription.ConnectionStatus.connected:
                            if (interParameters.MainManager.ModemDevice.WasConnected)
                            {
                                strText = String.Format("{0} \"{1}\"", CommonNamespace.StringProvider.GetString("ConnectionStatus_ConnectingTo"), strType);

                                foreColorBrush = DarkGray;
                            }
                            else
                            {
                                strText = CommonNamespace.StringProvider.GetString("ConnectionStatus_Connecting");

                                foreColorBrush = DarkBlue;
                            }
                            break;

                        case CommonNamespace.ILoggerDescription.ConnectionStatus.paired:
                            strText = String.Format("{0} \"{1}\" {2}", CommonNamespace.StringProvider.GetString("ConnectionStatus_PairedWith"), strType, interParameters.MainManager.ModemDevice.GetSerial().ToString("D8"));

                            foreColorBrush = SeaGreen;
                            break;
                    }
                }
                else
                {
                    strText = CommonNamespace.StringProvider.GetString("ConnectionStatus_Disconnected");
                }
                Label_MainInfo.Content = strText;
                Label_MainInfo.Foreground = foreColorBrush;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the BLE search dialog. On OK it stores the chosen address in the ref argument and
        /// returns true; otherwise it leaves the argument untouched and returns false.
        /// </summary>
        internal bool ChooseBLEDevice(ref UInt64 bluetoothAddress)
        {
            try
            {
                WindowBluetoothSearch2 bleWnd = new WindowBluetoothSearch2();
                bleWnd.Owner = this;
                if (bleWnd.ShowDialog().Value == true)
                {
                    bluetoothAddress = bleWnd.BluetoothAddress;
                    return true;
                }
            }
            catch (Exception eEx)
            {
                WindowAppSettings.ShowExceptionMessageBox(eEx.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns false regardless of manuf.
        /// </summary>
        public static bool IsEnabled_BLEConst(ModemDevice_ManufDataInt manuf)
        {
            bool fRetVal = false;
            return fRetVal;
        }
        /// <summary>
        /// Returns true regardless of manuf.
        /// </summary>
        public static bool IsEnabled_DeviceList(ModemDevice_ManufDataInt manuf)
        {
            bool fRetVal = true;
            return fRetVal;
        }
        /// <summary>
        /// Casts the modification number to the Modifications enum. Only _011_modification enables
        /// the sensor; other values, or an exception such as a null manuf, give false.
        /// </summary>
        public static bool IsEnabled_PSensor(ModemDevice_ManufDataInt manuf)
        {
            bool fRetVal = false;

            try
            {
                ModemDevice_ManufDataInt.Modifications Modification = (ModemDevice_ManufDataInt.Modifications)manuf.Modification;
                switch (Modification)
                {
                    case ModemDevice_ManufDataInt.Modifications._001_modification:
                        break;
                    case ModemDevice_ManufDataInt.Modifications._011_modification:
                        fRetVal = true;
                        break;
                }
            }
            catch (Exception eEx)
            {
                eEx.GetType();
            }
            return fRetVal;
        }

        /// <summary>
        /// Runs on the UI thread: it stops itself, shows the password dialog and stores the answer,
        /// and only then sets the completion flag, so a waiting thread sees the value before
        /// completed. The holders are released afterwards.
        /// </summary>
        private void _userPassTimer_Tick(object sender, EventArgs e)
        {
            _userPassTimer.Stop();
            _userPassOutputValue.Value = RequestUserpassword();
            _userPassCompletedSignal.Value = true;
            _userPassOutputValue = null;
            _userPassCompletedSignal = null;
        }
        /// <summary>
        /// Called from a worker thread and returns at once; the worker waits until completed.Value
        /// becomes true. There is one request slot, so a second call before the tick replaces the
        /// first call's holders.
        /// </summary>
        internal void RequestUserPasswordFromThread(StringByReference output, BoolByReference completed)
        {
            _userPassOutputValue = output;
            _userPassCompletedSignal = completed;
            if (!_userPassTimer.IsEnabled)
                _userPassTimer.Start();
        }

        /// <summary>
        /// Shows the stored request, writes the result and then signals completion. Unlike the
        /// password tick, it keeps the holders afterwards.
        /// </summary>
        private void _messageBoxTimer_Tick(object sender, EventArgs e)
        {
            _messageBoxTimer.Stop();
            _messageBoxOutputValue.Value = MyMessageBox(_messageBoxText, _messageBoxCaption, _messageBoxButtons, _messageBoxIcon);
            _messageBoxCompletedSignal.Value = true;
        }

        /// <summary>
        /// Stores one pending message-box request and starts the 10 ms timer if it is idle. The
        /// caller waits on completed and then reads output.
        /// </summary>
        internal void ShowMessageBoxFromThread(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, MessageBoxResultByReference output, BoolByReference completed)
        {
            _messageBoxOutputValue = output;
            _messageBoxCompletedSignal = completed;
            _messageBoxText = messageBoxText;
            _messageBoxCaption = caption;
            _messageBoxButtons = button;
            _messageBoxIcon = icon;

            if (!_messageBoxTimer.IsEnabled)
                _messageBoxTimer.Start();
        }

        /// <summary>
        /// Asks for a register range on the UI thread, stores whether the user confirmed, and then
        /// signals completion.
        /// </summary>
        private void _registerRangeTimer_Tick(object sender, EventArgs e)
        {
            _registerRangeTimer.Stop();
            _registerRangeOutputOk.Value = RequestRegisterRange4ReadHandler(_registerRangeOutputAvailable, _registerRangeOutputFrom, _registerRangeOutputTo);
            _registerRangeCompleted.Value = true;
        }

        /// <summary>
        /// Stores the holders for one pending request and starts the timer if it is idle. A second
        /// call before the tick replaces the first call's holders.
        /// </summary>
        internal void RequestRegisterRange4ReadFromThread(BoolByReference outputOk, uintByReference available, uintByReference outputFrom, uintByReference outputTo, BoolByReference completed)
        {
            _registerRangeOutputOk = outputOk;
            _registerRangeOutputAvailable = available;
            _registerRangeOutputFrom = outputFrom;
            _registerRangeOutputTo = outputTo;
            _registerRangeCompleted = completed;

            if (!_registerRangeTimer.IsEnabled)
                _registerRangeTimer.Start();
        }
        /// <summary>
        /// Seeds the dialog with available, from and to. On OK it writes the chosen range back into
        /// from and to and returns true; available is never changed. Returns false on cancel, after
        /// closing or on error.
        /// </summary>
        internal bool RequestRegisterRange4ReadHandler(uintByReference available, uintByReference from, uintByReference to)
        {
            try
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        WindowGetRegisterRange windowGetRegisterRange = new WindowGetRegisterRange(available.Value, from.Value, to.Value);
                        if (windowGetRegisterRange != null)
                        {
                            windowGetRegisterRange.Owner = this;
                            if (windowGetRegisterRange.ShowDialog().Value)
                            {
                                from.Value = windowGetRegisterRange.ReadFrom;
                                to.Value = windowGetRegisterRange.ReadTo;
                                return true;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return (bool)this.Dispatcher.Invoke(new RequestRegisterRange4ReadHandlerDelegate(RequestRegisterRange4ReadHandler), available, from, to);
                        else
                            return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                ShowExceptionMessageBox(e.Message);
                return false;
            }
        }
        private delegate bool RequestRegisterRange4ReadHandlerDelegate(uintByReference available, uintByReference from, uintByReference to);

        /// <summary>
        /// Returns false, so CheckPermission returns true and Window_Loaded skips the version file.
        /// </summary>
        private bool VersionPermitted_IsControlled()
        {
            return false;
        }
        /// <summary>
        /// Loads the version list if the file exists; otherwise it writes a file with a single
        /// default entry, so later checks have a list to compare against.
        /// </summary>
        private void VersionPermitted_CheckIfExist()
        {
            ModemDevice_VersionControlArray versionControl = new ModemDevice_VersionControlArray();
            if (File.Exists(PATH_VersionControl))
            {
                versionControl.Load(PATH_VersionControl);
            }
            else
            {
                versionControl.Array.Add(new Modem.ModemDevice_VersionControl("AST", "011", 0x0100, 0x0101, "XX Mon YYYY"));
                versionControl.Save(PATH_VersionControl);
            }
        }

        private delegate bool VersionPermitted_CheckPermissionDelegate(ModemDevice_Version version);
        /// <summary>
        /// With version control on, it checks on the UI thread, marshalling synchronously from
        /// other threads. With control off it returns true without touching the dispatcher.
        /// </summary>
        internal bool VersionPermitted_CheckPermission(ModemDevice_Version version)
        {
            if (VersionPermitted_IsControlled())
            {
                if (!_isclosed)
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        return VersionPermitted_CheckPermissionIntEx(version);
                    }
                    else
                    {
                        if (this.IsInitialized && !_isclosed)
                            return (bool)this.Dispatcher.Invoke(new VersionPermitted_CheckPermissionDelegate(VersionPermitted_CheckPermission), version);
                        else
                            return false;
                    }
                }
                else
                    return false;
            }
            else
                return true;
        }
        /// <summary>
        /// When the version is not permitted, it explains why, then disconnects and returns false.
        /// A supported but unlisted version has its descriptor string copied to the clipboard. An
        /// unsupported one is described by raw fields, with versions in four hex digits (26 becomes
        /// 001A).
        /// </summary>
        private bool VersionPermitted_CheckPermissionIntEx(ModemDevice_Version version)
        {
            try
            {
                if (VersionPermitted_CheckPermissionInt(version) == false)
                {
                    string strError = "";

                    ModemDevice_VersionControl desiredVersion = ModemDevice_VersionControl.MakeInstance(version);
                    if (!desiredVersion.Unsupported)
                    {
                        strError = String.Format("{0}\r\n{1} \"{2}\"\r\n\r\n{3}", CommonNamespace.StringProvider.GetString("MainManager_ConnectedDeviceNotPermited"), Modem.ModemDevice.GetStrDeviceType(version), version.StrTextVers, CommonNamespace.StringProvider.GetString("MainManager_VersionWasCopiedInClipboard"));
                        Clipboard.SetText(desiredVersion.MakeString());
                    }
                    else
                    {
                        strError = String.Format("{0}\r\n\r\nDevType={1}\r\nModification={2}\r\nHardware=0x{3}\r\nSoftware=0x{4}\r\nBuild date={5}", CommonNamespace.StringProvider.GetString("MainManager_ConnectedDeviceUnsupported"), version.DeviceType, version.Manuf.Modification, version.HardwareVersion.ToString("X4"), version.SoftwareVersion.ToString("X4"), version.StrTextVers);
                    }
                    _interParameters.MainWnd.MyMessageBox(strError, CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    // ConnectDisconnect decides from the menu state, so with a connection open
                    // this call disconnects.
                    _interParameters.MainWnd.ConnectDisconnect(false, CommunicationParams.tType.size);

                    return false;
                }
                else
                    return true;
            }
            catch (Exception eEx)
            {
                eEx.GetType();
            }
            return false;
        }
        /// <summary>
        /// Permits a version only if it is supported and equals an entry of the version file. A
        /// missing file, a failed load, no match or an exception all give false.
        /// </summary>
        private bool VersionPermitted_CheckPermissionInt(ModemDevice_Version version)
        {
            try
            {
                if (VersionPermitted_IsControlled())
                {
                    VersionPermitted_CheckIfExist();
                }

                ModemDevice_VersionControl desiredVersion = ModemDevice_VersionControl.MakeInstance(version);

                if (!desiredVersion.Unsupported)
                {
                    ModemDevice_VersionControlArray versionControl = new ModemDevice_VersionControlArray();
                    if (File.Exists(PATH_VersionControl) && versionControl.Load(PATH_VersionControl))
                    {
                        for (int i = 0; i < versionControl.Array.Count; i++)
                        {
                            if (versionControl.Array[i].Equals(desiredVersion))
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                    return false;
            }
            catch (Exception eEx)
            {
                ShowExceptionMessageBox(eEx.Message);
            }

            return false;
        }
    }
}
