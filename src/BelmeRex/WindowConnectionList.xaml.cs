/*
 * Lets the user pick, add, edit and delete saved connection entries, grouped on three tabs:
 * direct, modem and IP network. The constructor copies the caller's connection list and current
 * choice, then SetValues builds one list of WindowConnectionList_Values rows per tab and binds it
 * to that tab's ListView. Each row wraps the same CommunicationSettings object that sits in the
 * matching array, so the button handlers change the array and the row list together and then
 * refresh the view. The OK handler stores the chosen row's settings in ChosenSettings and closes
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Interop;
using CommonNamespace;
using Communications;

namespace BelmeRex
{
  /// <summary>
  /// Interaction logic for WindowConnectionList.xaml
  /// </summary>
  public partial class WindowConnectionList : Window
  {
    #region Public definition

    /// <summary>
    /// Main window, used as owner context for the properties dialog and for reporting exceptions;
    /// may be null.
    /// </summary>
    private MainWindow _mainWnd;
    /// <summary>
    /// Working copy built in the constructor; Add, Remove and Remove All change its arrays
    /// directly. Assigning a new list later does not rebuild the rows, which stay bound to the
    /// arrays read by SetValues.
    /// </summary>
    public AppSettings_ConnectionList ConnectionList
    {
      get { return _connectionList; }
      set { _connectionList = value; }
    }
    /// <summary>
    /// Set by GetValues when OK succeeds to the chosen row's settings object, which is the same
    /// object held in ConnectionList, not a copy.
    /// </summary>
    public CommunicationSettings ChosenSettings
    {
      get { return _chosenSettings; }
      set { _chosenSettings = value; }
    }

    #endregion

    #region Private declaration

    /// <summary>
    /// Row lists for the three tabs, in the same order as the arrays and list views in SetValues;
    /// each row list backs one ListView's ItemsSource.
    /// </summary>
    private List<WindowConnectionList_Values> _strDirect = new List<WindowConnectionList_Values>();
    private List<WindowConnectionList_Values> _strModem = new List<WindowConnectionList_Values>();
    private List<WindowConnectionList_Values> _strIpNet = new List<WindowConnectionList_Values>();
    private AppSettings_ConnectionList _connectionList = null;
    private CommunicationSettings _chosenSettings = null;
    /// <summary>
    /// Copy of the caller's current choice, used only to preselect the matching tab and row when
    /// the dialog opens.
    /// </summary>
    private CommunicationSettings _chosenCommunicationSettings = null;

    #endregion

    public WindowConnectionList(MainWindow mainWnd, AppSettings_ConnectionList connectionList, CommunicationSettings chosenCommunicationSettings)
    {
      _mainWnd = mainWnd;
      // Copies the caller's list, so edits affect the working copy; a null list leaves an empty
      // one.
      _connectionList = new AppSettings_ConnectionList();
      if (connectionList != null)
      {
        _connectionList.CopyFrom(connectionList);
      }
      _chosenCommunicationSettings = new CommunicationSettings();
      _chosenCommunicationSettings.CopyFrom(chosenCommunicationSettings);
      // InitializeComponent must run before SetValues, which reads the tab control and list views
      // it creates.
      InitializeComponent();
      SetValues();
    }

    private void SetValues()
    {
      int ii;
      int nDevices;
      ListView selectedListView = null;
      WindowConnectionList_Values values;

      // The three arrays are index-aligned: index 0 direct, 1 modem, 2 IP network, so entry ii of
      // each array belongs together.
      AppSettings_ConnectionArray[] connectionArray = { _connectionList.DirectArray, _connectionList.ModemArray, _connectionList.IpNetArray };
      List<WindowConnectionList_Values>[] connectionValues = { _strDirect, _strModem, _strIpNet };
      ListView[] listViews = { this.listView_Direct, this.listView_Modem, this.listView_IPNetwork };

      // Both arrays hold three items, so all three tabs are filled.
      nDevices = Math.Min(connectionArray.Length, connectionValues.Length);
      for (ii = 0; ii < nDevices; ii++)
      {
        for (int jj = 0; jj < connectionArray[ii].Array.Count; jj++)
        {
          // The row number shown is jj + 1, so the first entry of each tab displays "1".
          values = new WindowConnectionList_Values(jj, connectionArray[ii].Array[jj]);
          connectionValues[ii].Add(values);
          values.UpdateValues();
        }
        // Binding the plain List is what lets the handlers cast ItemsSource back to
        // List<WindowConnectionList_Values>; since a List raises no change events, every later
        // change calls Items.Refresh.
        listViews[ii].ItemsSource = connectionValues[ii];
      }

      // Opens the tab matching the current connection type; for ble no tab is chosen and
      // selectedListView stays null, so no row is preselected.
      switch (_chosenCommunicationSettings.CommunicationType)
      {
        case CommunicationParams.tType.directcom:
          tabControl1.SelectedItem = tabItem_Direct;
          selectedListView = listView_Direct;
          break;
        case CommunicationParams.tType.modemcom:
          tabControl1.SelectedItem = tabItem_Modem;
          selectedListView = listView_Modem;
          break;
        case CommunicationParams.tType.ipnet:
          tabControl1.SelectedItem = tabItem_IpNetwork;
          selectedListView = listView_IPNetwork;
          break;
        case CommunicationParams.tType.ble:
          {
            break;
          }
      }

      if (selectedListView != null)
      {
        // Selects the first row whose settings compare equal to the current choice; if none match,
        // nothing is selected.
        for (ii = 0; ii < selectedListView.Items.Count; ii++)
        {
          values = (WindowConnectionList_Values)selectedListView.Items[ii];
          if (values.Settings.Equals(_chosenCommunicationSettings))
          {
            selectedListView.SelectedItem = selectedListView.Items[ii];
            break;
          }
        }
      }
    }

    private void buttonOk_Click(object sender, RoutedEventArgs e)
    {
      // The dialog stays open when GetValues fails, for example when no row could be chosen.
      if (GetValues())
      {
        this.DialogResult = true;
      }
    }

    /// <summary>
    /// Maps the selected tab to its connection type; tType.size serves as the "no known tab"
    /// result, which every caller treats as nothing to do.
    /// </summary>
    private CommunicationParams.tType GetCommunicationType()
    {
      CommunicationParams.tType communicationType = CommunicationParams.tType.size;

      if (tabControl1.SelectedItem == tabItem_Direct)
      {
        communicationType = CommunicationParams.tType.directcom;
      }
      else if (tabControl1.SelectedItem == tabItem_Modem)
      {
        communicationType = CommunicationParams.tType.modemcom;
      }
      else if (tabControl1.SelectedItem == tabItem_IpNetwork)
      {
        communicationType = CommunicationParams.tType.ipnet;
      }
      return communicationType;
    }

    private void buttonRemove_Click(object sender, RoutedEventArgs e)
    {
      ListView selectedListView = null;
      WindowConnectionList_Values values;
      AppSettings_ConnectionArray appSettings_ConnectionArray = null;
      List<WindowConnectionList_Values> vv;

      // Chooses the array and list view of the open tab; with no known tab both stay null and the
      // null checks below end the handler.
      CommunicationParams.tType communicationType = GetCommunicationType();
      {
        if (communicationType != CommunicationParams.tType.size)
        {
          switch (communicationType)
          {
            default:
              return;
            case CommunicationParams.tType.directcom:
              appSettings_ConnectionArray = _connectionList.DirectArray;
              selectedListView = this.listView_Direct;
              break;
            case CommunicationParams.tType.modemcom:
              appSettings_ConnectionArray = _connectionList.ModemArray;
              selectedListView = this.listView_Modem;
              break;
            case CommunicationParams.tType.ipnet:
              appSettings_ConnectionArray = _connectionList.IpNetArray;
              selectedListView = this.listView_IPNetwork;
              break;
            case CommunicationParams.tType.ble:
              return;
          }
        }
      }
      if (appSettings_ConnectionArray == null)
      {
        return;
      }
      if (selectedListView == null)
      {
        return;
      }
      if (selectedListView.ItemsSource == null)
      {
        return;
      }
      // Only the exact list type bound by SetValues is accepted, so the cast below yields a list.
      if (selectedListView.ItemsSource.GetType() != typeof(List<WindowConnectionList_Values>))
      {
        return;
      }
      vv = selectedListView.ItemsSource as List<WindowConnectionList_Values>;
      // With a single row it is the target even if nothing is selected; with two or more a
      // selection is required, and with zero rows SelectedItem is null, so the user is asked to
      // choose a record.
      if (vv.Count == 1)
      {
        values = vv[0];
      }
      else if (selectedListView.SelectedItem != null)
      {
        values = selectedListView.SelectedItem as WindowConnectionList_Values;
      }
      else
      {
        System.Windows.MessageBox.Show(
          StringProvider.GetString("ConnectionListCtrlProp_ChooseRecord"),
          StringProvider.GetString("MessageBoxes_Information"),
          System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        return;
      }
      if (values != null)
      {
        // The confirmation text is the localized prompt followed by the row name in quotes, such
        // as: prompt "Main line"?
        if (System.Windows.MessageBox.Show(
          string.Format("{0} \"{1}\"?", StringProvider.GetString("ConnectionListCtrl_RemoveRecord"), values.Name),
          StringProvider.GetString("MessageBoxes_Confirmation"),
          System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
        {

          // Removes both the stored settings object and its row; numbers of the remaining rows are
          // not recalculated.
          appSettings_ConnectionArray.Array.Remove(values.Settings);
          vv.Remove(values);
          // Refresh redraws the view because the bound List sends no notice of the removal.
          selectedListView.Items.Refresh();
        }
      }
    }

    private void buttonRemoveAll_Click(object sender, RoutedEventArgs e)
    {
      ListView selectedListView = null;
      AppSettings_ConnectionArray appSettings_ConnectionArray = null;

      // Same tab-to-array mapping as the Remove handler.
      CommunicationParams.tType communicationType = GetCommunicationType();
      {
        if (communicationType != CommunicationParams.tType.size)
        {
          switch (communicationType)
          {
            default:
              return;
            case CommunicationParams.tType.directcom:
              appSettings_ConnectionArray = _connectionList.DirectArray;
              selectedListView = this.listView_Direct;
              break;
            case CommunicationParams.tType.modemcom:
              appSettings_ConnectionArray = _connectionList.ModemArray;
              selectedListView = this.listView_Modem;
              break;
            case CommunicationParams.tType.ipnet:
              appSettings_ConnectionArray = _connectionList.IpNetArray;
              selectedListView = this.listView_IPNetwork;
              break;
            case CommunicationParams.tType.ble:
              return;
          }
        }
      }
      if (appSettings_ConnectionArray == null)
      {
        return;
      }
      if (selectedListView == null)
      {
        return;
      }
      if (selectedListView.ItemsSource.GetType() != typeof(List<WindowConnectionList_Values>))
      {
        return;
      }
      // After confirmation, empties both the stored array and the bound row list of the open tab
      // only; the other two tabs are untouched.
      if (System.Windows.MessageBox.Show(
          string.Format("{0}?", StringProvider.GetString("ConnectionListCtrl_RemoveAll")),
          StringProvider.GetString("MessageBoxes_Confirmation"),
          System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
      {
        appSettings_ConnectionArray.Array.Clear();
        (selectedListView.ItemsSource as List<WindowConnectionList_Values>).Clear();
        selectedListView.Items.Refresh();
      }
    }

    private void buttonProperties_Click(object sender, RoutedEventArgs e)
    {
      ListView selectedListView = null;
      WindowConnectionList_Values values = null;
      AppSettings_ConnectionArray appSettings_ConnectionArray = null;
      List<WindowConnectionList_Values> vv;

      // Same tab-to-array mapping and row choice as the Remove handler.
      CommunicationParams.tType communicationType = GetCommunicationType();
      {
        if (communicationType != CommunicationParams.tType.size)
        {
          switch (communicationType)
          {
            default:
              return;
            case CommunicationParams.tType.directcom:
              appSettings_ConnectionArray = _connectionList.DirectArray;
              selectedListView = this.listView_Direct;
              break;
            case CommunicationParams.tType.modemcom:
              appSettings_ConnectionArray = _connectionList.ModemArray;
              selectedListView = this.listView_Modem;
              break;
            case CommunicationParams.tType.ipnet:
              appSettings_ConnectionArray = _connectionList.IpNetArray;
              selectedListView = this.listView_IPNetwork;
              break;
            case CommunicationParams.tType.ble:
              return;
          }
        }
      }
      if (appSettings_ConnectionArray == null)
      {
        return;
      }
      if (selectedListView == null)
      {
        return;
      }
      if (selectedListView.ItemsSource == null)
      {
        return;
      }
      if (selectedListView.ItemsSource.GetType() != typeof(List<WindowConnectionList_Values>))
      {
        return;
      }
      vv = selectedListView.ItemsSource as List<WindowConnectionList_Values>;
      if (vv.Count == 1)
      {
        values = vv[0];
      }
      else if (selectedListView.SelectedItem != null)
      {
        values = selectedListView.SelectedItem as WindowConnectionList_Values;
      }
      else
      {
        System.Windows.MessageBox.Show(
          StringProvider.GetString("ConnectionListCtrlProp_ChooseRecord"),
          StringProvider.GetString("MessageBoxes_Information"),
          System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        return;
      }
      if (values != null)
      {
        // ShowProperties edits the row's settings object in place, so the array entry, being the
        // same object, changes too; UpdateValues then rebuilds the row's display strings from it.
        if (ShowProperties(values.Settings))
        {
          values.UpdateValues();
          selectedListView.Items.Refresh();
        }
      }
    }

    /// <summary>
    /// Opens the modal properties window owned by this dialog; on OK copies the edited values into
    /// the given object and returns true. Cancel returns false and leaves it unchanged. Any
    /// exception raised while creating or showing the window is reported through the main window
    /// and also returns false.
    /// </summary>
    private bool ShowProperties(CommunicationSettings settings)
    {
      bool finished = false;
      try
      {
        WindowConnectionListProp connectionListProp = new WindowConnectionListProp(_mainWnd, settings);
        connectionListProp.Owner = this;
        // ShowDialog returns a nullable bool; Value is read directly, and false here means cancel.
        if (connectionListProp.ShowDialog().Value)
        {
          // Copying into the existing object, rather than replacing it, keeps the references held
          // by the array and by the row valid.
          settings.CopyFrom(connectionListProp.Settings);
          finished = true;
        }
      }
      catch (Exception e)
      {
        ShowExceptionMessageBox(e.Message);
      }
      return finished;
    }

    /// <summary>
    /// Forwards the message to the main window; does nothing when there is none, and exceptions
    /// raised while showing it are ignored so error reporting cannot fail the caller.
    /// </summary>
    private void ShowExceptionMessageBox(string msg)
    {
      if (_mainWnd != null)
      {
        try
        {
          _mainWnd.ShowExceptionMessageBox(msg);
        }
        catch (Exception) { }
      }
    }

    private void buttonAdd_Click(object sender, RoutedEventArgs e)
    {
      ListView selectedListView = null;
      CommunicationSettings settings = null;
      WindowConnectionList_Values values = null;
      AppSettings_ConnectionArray appSettings_ConnectionArray = null;

      // Same tab-to-array mapping as the other handlers; the new entry takes the open tab's
      // connection type.
      CommunicationParams.tType communicationType = GetCommunicationType();
      {
        if (communicationType != CommunicationParams.tType.size)
        {
          switch (communicationType)
          {
            default:
              return;
            case CommunicationParams.tType.directcom:
              appSettings_ConnectionArray = _connectionList.DirectArray;
              selectedListView = this.listView_Direct;
              break;
            case CommunicationParams.tType.modemcom:
              appSettings_ConnectionArray = _connectionList.ModemArray;
              selectedListView = this.listView_Modem;
              break;
            case CommunicationParams.tType.ipnet:
              appSettings_ConnectionArray = _connectionList.IpNetArray;
              selectedListView = this.listView_IPNetwork;
              break;
            case CommunicationParams.tType.ble:
              return;
          }
        }
      }
      if (appSettings_ConnectionArray == null)
      {
        return;
      }
      if (selectedListView == null)
      {
        return;
      }
      if ((settings = new CommunicationSettings()) == null)
      {
        return;
      }
      // The type is set before the properties window opens so it edits the fields for the open
      // tab's kind.
      settings.CommunicationType = communicationType;
      // The row is created before the settings are appended, so Array.Count is still the old count
      // and the row number comes out as count + 1; with two stored entries the new row shows "3",
      // matching its position.
      if (ShowProperties(settings))
      {
        (selectedListView.ItemsSource as List<WindowConnectionList_Values>).Add(values = new WindowConnectionList_Values(appSettings_ConnectionArray.Array.Count, settings));
        appSettings_ConnectionArray.Array.Add(settings);
        selectedListView.Items.Refresh();
      }
    }

    private bool GetValues()
    {
      ListView selectedListView = null;
      WindowConnectionList_Values values = null;

      // Unlike the editing handlers, ble and unknown types fail right away, so OK keeps the dialog
      // open.
      CommunicationParams.tType communicationType = GetCommunicationType();
      {
        if (communicationType != CommunicationParams.tType.size)
        {
          switch (communicationType)
          {
            case CommunicationParams.tType.directcom:
              selectedListView = this.listView_Direct;
              break;
            case CommunicationParams.tType.modemcom:
              selectedListView = this.listView_Modem;
              break;
            case CommunicationParams.tType.ipnet:
              selectedListView = this.listView_IPNetwork;
              break;
            case CommunicationParams.tType.ble:
            default:
              return false;
          }
        }
      }

      if (selectedListView == null)
      {
        return false;
      }
      // Picks the row the same way as Remove: the only row, else the selected one; an empty tab or
      // no selection gives null and shows the "choose a record" message.
      List<WindowConnectionList_Values> vv = selectedListView.ItemsSource as List<WindowConnectionList_Values>;
      if (vv.Count == 1)
      {
        values = vv[0];
      }
      else
      {
        values = (WindowConnectionList_Values)selectedListView.SelectedItem;
      }
      if (values == null)
      {
        System.Windows.MessageBox.Show(
          StringProvider.GetString("ConnectionListCtrlProp_ChooseRecord"),
          StringProvider.GetString("MessageBoxes_Information"),
          System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        return false;
      }
      this.ChosenSettings = values.Settings;
      return true;
    }
  }

  /// <summary>
  /// Display row for one connection entry, bound by the list views; besides the text columns it
  /// carries fixed styling values and the underlying settings object.
  /// </summary>
  class WindowConnectionList_Values
  {
    #region Public definition

    /// <summary>
    /// The "###" placeholders are replaced by the constructor and UpdateValues, so they never reach
    /// a bound view through the constructors shown.
    /// </summary>
    private string _number = "Number ###";
    public string Number
    {
      get { return _number; }
      set { _number = value; }
    }
    private string _name = "Name ###";
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }
    private string _connection = "Connection ###";
    public string Connection
    {
      get { return _connection; }
      set { _connection = value; }
    }
    private string _address = "Address ###";
    public string Address
    {
      get { return _address; }
      set { _address = value; }
    }
    private string _netaddr = "Net addr ###";
    public string NetAddress
    {
      get { return _netaddr; }
      set { _netaddr = value; }
    }
    private string _comment = "Comment ###";
    public string Comment
    {
      get { return _comment; }
      set { _comment = value; }
    }
    private System.Windows.Media.Brush _color;
    public System.Windows.Media.Brush Color
    {
      get { return _color; }
      set { _color = value; }
    }
    private System.Windows.Media.FontFamily _fontFamily;
    public System.Windows.Media.FontFamily FontFamily
    {
      get { return _fontFamily; }
      set { _fontFamily = value; }
    }
    private double _fontSize;
    public double FontSize
    {
      get { return _fontSize; }
      set { _fontSize = value; }
    }
    private System.Windows.FontStyle _fontStyle;
    public System.Windows.FontStyle FontStyle
    {
      get { return _fontStyle; }
      set { _fontStyle = value; }
    }
    private System.Windows.FontWeight _fontWeight;
    public System.Windows.FontWeight FontWeight
    {
      get { return _fontWeight; }
      set { _fontWeight = value; }
    }
    private System.Windows.Visibility _visibility;
    public System.Windows.Visibility Visibility
    {
      get { return _visibility; }
      set { _visibility = value; }
    }
    private CommunicationSettings _settings;
    public CommunicationSettings Settings
    {
      get { return _settings; }
      set { _settings = value; }
    }

    #endregion

    /// <summary>
    /// Parameterless form: number "0" from -1 + 1, then UpdateValues blanks every text field
    /// because settings is null.
    /// </summary>
    public WindowConnectionList_Values()
      : this(-1, null)
    {
    }
    public WindowConnectionList_Values(int ownnumber, CommunicationSettings settings)
    {
      // Converts the zero-based index to the one-based text shown: index 0 becomes "1".
      _number = (ownnumber + 1).ToString();
      _settings = settings;

      this.InitView();
      this.UpdateValues();
    }

    /// <summary>
    /// Fixed styling for each row: black text, size 11, normal style and weight, visible; the font
    /// family string lists fallbacks tried in order.
    /// </summary>
    private void InitView()
    {
      _color = System.Windows.Media.Brushes.Black;
      _fontFamily = new System.Windows.Media.FontFamily("Verdana, Arial, Times New Roman");
      _fontSize = 11.0;
      _fontStyle = System.Windows.FontStyles.Normal;
      _fontWeight = System.Windows.FontWeights.Normal;
      _visibility = System.Windows.Visibility.Visible;
    }

    /// <summary>
    /// Rebuilds the text columns from the settings object; must be called after the settings
    /// change, as the properties handler does. Number is only cleared when there are no settings,
    /// so otherwise it keeps the value given by the constructor.
    /// </summary>
    internal void UpdateValues()
    {
      if (_settings == null)
      {
        _number = "";
        _name = "";
        _connection = "";
        _address = "";
        _netaddr = "";
        _comment = "";
      }
      else
      {
        _name = _settings.Name;
        switch (_settings.CommunicationType)
        {
          case CommunicationParams.tType.directcom:
            _connection = string.Format("{0} : {1}", _settings.CommPort, _settings.BaudRate);
            break;
          case CommunicationParams.tType.modemcom:
            _connection = string.Format("{0} : {1} [{2}]", _settings.CommPort, _settings.BaudRate, _settings.PhoneNumber);
            break;
          case CommunicationParams.tType.ipnet:
            _connection = string.Format("{0} : {1}", _settings.IpAddress, _settings.IpPort);
            break;
          case CommunicationParams.tType.ble:
            _connection = string.Format("{0} : {1}", "BLE", BluetoothLEClass.FormatBluetoothAddress(_settings.BluetoothAddress));
            break;

          default:
            // Any other type shows a localized "unexpected state" text instead of throwing.
            _connection = StringProvider.GetString("fUnexpectedState");
            break;
        }
        _address = _settings.Address;
        // NetAddr is turned into text here so the bound column always gets a string.
        _netaddr = _settings.NetAddr.ToString();
        _comment = _settings.Comment;
      }
    }
  }
}
