namespace BelmeRex
{
    using System.Windows.Input;

    /// <summary>
    /// Список используемых команд меню
    /// </summary>
    public static class CustomCommands
    {
        /// <summary>
        /// Выход из програмии
        /// </summary>
        public static readonly RoutedUICommand ExitApp = new RoutedUICommand(
            "ExitApp (text)", "ExitApp (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.X, ModifierKeys.Control),
            });

        /// <summary>
        /// Подключение к основному модулю
        /// </summary>
        public static readonly RoutedUICommand Connect = new RoutedUICommand(
            "Connect (text)", "Connect (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F5),
            });

        /// <summary>
        /// Окно настроек
        /// </summary>
        public static readonly RoutedUICommand AppSettings = new RoutedUICommand(
            "AppSettings (text)", "AppSettings (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F2),
            });

        /// <summary>
        /// Настройки диагностики
        /// </summary>
        public static readonly RoutedUICommand DiagnosticsSetup = new RoutedUICommand(
            "DiagnosticsSetup (text)", "DiagnosticsSetup (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F9),
            });

        /// <summary>
        /// Сброс прав доступа
        /// </summary>
        public static readonly RoutedUICommand ResetAccessLevel = new RoutedUICommand(
            "ResetAccessLevel (text)", "ResetAccessLevel (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F10),
            });

        /// <summary>
        /// Создание нового пользователя
        /// </summary>
        public static readonly RoutedUICommand NewUserPassword = new RoutedUICommand(
            "NewUserPassword (text)", "NewUserPassword (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F11),
            });

        /// <summary>
        /// Вывод окна "О программе"
        /// </summary>
        public static readonly RoutedUICommand HelpAbout = new RoutedUICommand(
            "HelpAbout (text)", "HelpAbout (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F12),
            });

        /// <summary>
        /// Выполняется быстрый запуск
        /// </summary>
        public static readonly RoutedUICommand QuickStart = new RoutedUICommand(
            "QuickStart (text)", "QuickStart (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F1),
            });

        /// <summary>
        /// Восстановить размер графиков
        /// </summary>
        public static readonly RoutedUICommand ResetGraph = new RoutedUICommand(
            "ResetGraph (text)", "ResetGraph (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F3),
            });

        /// <summary>
        /// Вывести список соединений
        /// </summary>
        public static readonly RoutedUICommand ConnectionList = new RoutedUICommand(
            "ConnectionList (text)", "ConnectionList (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F4),
            });

        /// <summary>
        /// Сохранить граф событий
        /// </summary>
        public static readonly RoutedUICommand DataSave = new RoutedUICommand(
            "DataSave (text)", "DataSave (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift),
            });

        /// <summary>
        /// Открыть файл и повтоить считанные данные
        /// </summary>
        public static readonly RoutedUICommand DataOpenAndWrite = new RoutedUICommand(
            "DataOpenAndWrite (text)", "DataOpenAndWrite (name)", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.O, ModifierKeys.Control | ModifierKeys.Shift),
            });
    }
}
