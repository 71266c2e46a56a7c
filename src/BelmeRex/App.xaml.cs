/*
 * Starts the WPF application and switches its interface language at run time. The constructor
 * registers the code-page encodings, records the executable's folder, fills the list of supported
 * cultures, subscribes OnLanguageChanged and shows the splash window once. Setting Language
 * changes both thread cultures, replaces the merged dictionary whose source begins with
 * "Resources/lang." and then raises LanguageChanged. OnLanguageChanged then relabels the
 * MessageBoxManager buttons through StringProvider. GetString reads a string resource by key and
 * falls back to a fixed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Resources;
using System.Globalization;
using System.Threading;
using CommonNamespace;

namespace BelmeRex
{
  /// <summary>
  /// Логика взаимодействия для App.xaml
  /// </summary>
  public partial class App : Application
  {
    private static string _startuppath;
    public static WindowSplashScreen Splash;

    /// <summary>
    /// The setter can replace the folder computed in the constructor.
    /// </summary>
    public static string StartupPath { get { return _startuppath; } set { _startuppath = value; } }

    public App()
    {
      // .NET has code page 1251 (log file, password, CSV export) only through this provider.
      System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
      // Taken from the executing assembly's location, so it does not depend on the current working
      // directory.
      _startuppath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      this.InitLanguages();

      // Splash is static, so only the first App instance creates and shows it.
      if (Splash == null)
      {
        Splash = new WindowSplashScreen();
        Splash.Show();
        // Blocks the constructing thread for 500 ms after the splash is shown.
        System.Threading.Thread.Sleep(500);
      }
    }

    protected override void OnExit(ExitEventArgs e)
    {
      MessageBoxManager.Unregister();
      base.OnExit(e);
    }

    private static List<CultureInfo> _languages = new List<CultureInfo>();

    private void InitLanguages()
    {
      // The list is static, so it is cleared before refilling; otherwise a second App instance
      // would add ru-RU and en-US again.
      _languages.Clear();
      //Добавляем в список поддерживаемых локализаций
      _languages.Add(new CultureInfo("ru-RU"));
      _languages.Add(new CultureInfo("en-US"));
      //подписываемся на событие изменения языка приложения
      LanguageChanged += new EventHandler(OnLanguageChanged);
    }

    public static event EventHandler LanguageChanged;

    public static List<CultureInfo> Languages
    {
      get { return _languages; }
    }

    public static CultureInfo Language
    {
      // Reads the UI culture of the calling thread, which the setter changes together with the
      // formatting culture.
      get { return Thread.CurrentThread.CurrentUICulture; }
      set
      {
        if (value == null) throw new ArgumentNullException("value");
        // CultureInfo has no == overload, so this compares references; an equal but separate
        // instance still runs the full switch.
        if (value == Thread.CurrentThread.CurrentUICulture) return;

        //1. Меняем язык приложения:
        Thread.CurrentThread.CurrentUICulture = value;
        // Setting CurrentCulture too makes number and date formatting follow the chosen language.
        Thread.CurrentThread.CurrentCulture = value;

        //2. Создаём ResourceDictionary для новой культуры
        ResourceDictionary dict = new ResourceDictionary();
        // Only "en-US" gets a suffixed file, "Resources/lang.en-US.xaml"; ru-RU and any other
        // culture load the default "Resources/lang.xaml".
        if (value.Name == "en-US")
        {
          dict.Source = new Uri(string.Format("Resources/lang.{0}.xaml", value.Name), UriKind.Relative);
        }
        else
        {
          dict.Source = new Uri("Resources/lang.xaml", UriKind.Relative);
        }

        //3. Находим старую ResourceDictionary и удаляем его и добавляем новую ResourceDictionary
        ResourceDictionary oldDict = (from d in Application.Current.Resources.MergedDictionaries
                                      where d.Source != null && d.Source.OriginalString.StartsWith("Resources/lang.")
                                      select d).FirstOrDefault();
        if (oldDict != null)
        {
          // The new dictionary goes back at the old index, so its precedence among the merged
          // dictionaries stays the same, because later dictionaries win on duplicate keys.
          int ind = Application.Current.Resources.MergedDictionaries.IndexOf(oldDict);
          Application.Current.Resources.MergedDictionaries.Remove(oldDict);
          Application.Current.Resources.MergedDictionaries.Insert(ind, dict);
        }
        else
        {
          // No language dictionary was merged yet, so the new one is appended last.
          Application.Current.Resources.MergedDictionaries.Add(dict);
        }
        //вызываем событие
        if (LanguageChanged != null)
          LanguageChanged(Application.Current, new EventArgs());
      }
    }

    public static string GetString(string tag)
    {
      string sDefault = "string not found";
      string sRet = null;

      try
      {
        // FindResource throws for a missing key or a null tag, and the cast throws when the
        // resource is not a string; both cases are swallowed here.
        sRet = (string)Application.Current.FindResource(tag);
      }
      catch (Exception)
      {
      }

      if (sRet == null)
      {
        // Callers therefore never get null; an unknown key yields "string not found".
        return sDefault;
      }

      return sRet;
    }

    /// <summary>
    /// Обновляет надписи кнопок окон сообщений при изменении языка
    /// </summary>
    private void OnLanguageChanged(object sender, EventArgs e)
    {
      // Unregisters first, then sets all seven button labels and registers again.
      MessageBoxManager.Unregister();

      MessageBoxManager.OK = StringProvider.GetString(StringProvider.OK);
      MessageBoxManager.Cancel = StringProvider.GetString(StringProvider.Cancel);
      MessageBoxManager.Abort = StringProvider.GetString(StringProvider.Abort);
      MessageBoxManager.Retry = StringProvider.GetString(StringProvider.Retry);
      MessageBoxManager.Ignore = StringProvider.GetString(StringProvider.Ignore);
      MessageBoxManager.Yes = StringProvider.GetString(StringProvider.Yes);
      MessageBoxManager.No = StringProvider.GetString(StringProvider.No);
      MessageBoxManager.Register();
    }

    public static string GetAppName()
    {
      return StringProvider.GetString("AppNameUser");
    }

  }
}
