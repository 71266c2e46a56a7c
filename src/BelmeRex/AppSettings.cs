namespace BelmeRex
{
    using System;
    using System.Collections.Generic;
    using Communications;
    using CommonNamespace;

    /// <summary>
    /// Параметры общего рода (логические)
    /// </summary>
    public class AppSettings_Common
    {
        public int ReadoutTout;
        public string CommPort;
        public CommunicationParams.tType ConnType;
        
        /// <summary>
        /// Значения по умолчанию
        /// </summary>
        public AppSettings_Common()
        {
            // Defaults for a fresh instance. A new field must also be added to CopyFrom and
            // Equals, or copies and comparisons will silently skip it.
            ReadoutTout = 1000;
            CommPort = "COM1";
            ConnType = CommunicationParams.tType.directcom;
        }

        /// <summary>
        /// Безопасное клонирование
        /// </summary>
        public void CopyFrom(AppSettings_Common src)
        {
            // Copies values into this instance instead of replacing it, so existing references to
            // this object see the new values.
            ReadoutTout = src.ReadoutTout;
            CommPort = src.CommPort;
            ConnType = src.ConnType;
        }

        /// <summary>
        /// Проверка совпадения содержимого
        /// </summary>
        public bool Equals(AppSettings_Common cmp)
        {
            // This overloads Equals and does not override object.Equals. Any differing field makes
            // the result false, and cmp must not be null.
            int cnt = 0;

            if (ReadoutTout != cmp.ReadoutTout) cnt++;
            // CommPort on this side must be non-null, or this call throws. The comparison is
            // ordinal and case-sensitive, so "com1" and "COM1" differ.
            if (!CommPort.Equals(cmp.CommPort)) cnt++;
            if (ConnType != cmp.ConnType) cnt++;
            return (cnt == 0);
        }
    }   // AppSettings_Common

    /// <summary>
    /// Список соединений предыдущих сеансов работы для одного типа связи
    /// </summary>
    public class AppSettings_ConnectionArray
    {
        private List<CommunicationSettings> _array;

        /// <summary>
        /// Значение свойства "Список соединений предыдущих сеансов работы для одного типа связи"
        /// </summary>
        public List<CommunicationSettings> Array
        {
            // Assigning null here makes CopyFrom and Equals throw, because both dereference _array
            // directly.
            get { return _array; }
            set { _array = value; }
        }

        /// <summary>
        /// Значения по умолчанию
        /// </summary>
        public AppSettings_ConnectionArray()
        {
            _array = new List<CommunicationSettings>();
        }

        /// <summary>
        /// Безопасное клонирование
        /// </summary>
        public void CopyFrom(AppSettings_ConnectionArray src)
        {
            // The list is cleared before src is read, so src must be a different instance. Each
            // element is copied into a new CommunicationSettings, so the two lists share no
            // elements.
            _array.Clear();
            for (int i = 0; i < src.Array.Count; ++i)
            {
                CommunicationSettings cs = new CommunicationSettings();
                cs.CopyFrom(src.Array[i]);
                _array.Add(cs);
            }
        }

        /// <summary>
        /// Проверка совпадения содержимого
        /// </summary>
        public bool Equals(AppSettings_ConnectionArray cmp)
        {
            int i, cnt = 0;
            // The comparison is order-sensitive. A length mismatch counts as a difference, and the
            // loop stops at the shorter length to stay in range. For example, [A,B] vs [A,B,C]
            // gives cnt=1, so the result is false.
            int minCount = Math.Min(_array.Count, cmp._array.Count);

            if (_array.Count != cmp._array.Count) cnt++;
            for (i = 0; i < minCount; ++i)
            {
                if (!_array[i].Equals(cmp._array[i])) cnt++;
            }
            return (cnt == 0);
        }
    }

    /// <summary>
    /// Список соединений предыдущих сеансов работы для всех типов связи
    /// </summary>
    public class AppSettings_ConnectionList
    {
        #region Свойства

        private AppSettings_ConnectionArray _directArray;

        /// <summary>
        /// Значение свойства "массив настроек проводных подключений"
        /// </summary>
        public AppSettings_ConnectionArray DirectArray
        {
            get { return _directArray; }
            set { _directArray = value; }
        }

        private AppSettings_ConnectionArray _modemArray;

        /// <summary>
        /// Значение свойства "массив настроек модемных подключений"
        /// </summary>
        public AppSettings_ConnectionArray ModemArray
        {
            get { return _modemArray; }
            set { _modemArray = value; }
        }

        private AppSettings_ConnectionArray _ipnetArray;

        /// <summary>
        /// Значение свойства "массив настроек TCP/IP подключений"
        /// </summary>
        public AppSettings_ConnectionArray IpNetArray
        {
            get { return _ipnetArray; }
            set { _ipnetArray = value; }
        }
        #endregion Свойства

        /// <summary>
        /// Значения по умолчанию
        /// </summary>
        public AppSettings_ConnectionList()
        {
            _directArray = new AppSettings_ConnectionArray();
            _modemArray = new AppSettings_ConnectionArray();
            _ipnetArray = new AppSettings_ConnectionArray();
        }

        /// <summary>
        /// Безопасное клонирование
        /// </summary>
        public void CopyFrom(AppSettings_ConnectionList src)
        {
            // Each array is copied in place, so references already held to DirectArray, ModemArray
            // or IpNetArray stay valid.
            _directArray.CopyFrom(src._directArray);
            _modemArray.CopyFrom(src._modemArray);
            _ipnetArray.CopyFrom(src._ipnetArray);
        }

        /// <summary>
        /// Проверка совпадения содержимого
        /// </summary>
        public bool Equals(AppSettings_ConnectionList cmp)
        {
            int cnt = 0;
            if (!_directArray.Equals(cmp._directArray)) cnt++;
            if (!_modemArray.Equals(cmp._modemArray)) cnt++;
            if (!_ipnetArray.Equals(cmp._ipnetArray)) cnt++;
            return (cnt == 0);
        }
    }

    /// <summary>
    /// Доступ и сериализация параметров приложения
    /// </summary>
    public class AppSettings
    {
        #region Свойства

        private AppSettings_Common _common;

        /// <summary>
        /// Значение свойства "Параметры общего рода (логические)"
        /// </summary>
        public AppSettings_Common Common
        {
            get { return _common; }
            set { _common = value; }
        }

        private AppSettings_ConnectionList _connectionList;

        /// <summary>
        /// Значение свойства "Список соединений предыдущих сеансов работы"
        /// </summary>
        public AppSettings_ConnectionList ConnectionList
        {
            get { return _connectionList; }
            set { _connectionList = value; }
        }
        #endregion Свойства

        /// <summary>
        /// Инициализация параметризованных значений по умолчанию
        /// </summary>
        public AppSettings()
        {
            // Both parts are created here, because CopyFrom and Equals dereference them without
            // null checks.
            _common = new AppSettings_Common();
            _connectionList = new AppSettings_ConnectionList();
        }

        /// <summary>
        /// Безопасное клонирование
        /// </summary>
        public void CopyFrom(AppSettings src)
        {
            _common.CopyFrom(src._common);
            _connectionList.CopyFrom(src._connectionList);
        }

        /// <summary>
        /// Проверка совпадения содержимого
        /// </summary>
        public bool Equals(AppSettings cmp)
        {
            int cnt = 0;
            if (!_common.Equals(cmp._common)) cnt++;
            if (!_connectionList.Equals(cmp._connectionList)) cnt++;
            return (cnt == 0);
        }

        /// <summary>
        /// Чтение параметров приложения из файла настроек
        /// </summary>
        public static AppSettings Load(string filename)
        {
            return (AppSettings)Serializer.Load(typeof(AppSettings), filename);
        }

        /// <summary>
        /// Выполняет запись параметров приложения в файл настроек
        /// </summary>
        public bool Save(string filename)
        {
            return Serializer.Save(this, filename);
        }
    }
}
