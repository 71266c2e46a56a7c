/*
 * Describes the modem's parameters as one shared table of Param entries. Each entry gives an
 * address, public type, value type, access flags, byte length and name. The table is built once,
 * by the private constructor that runs on the first Get call, from the static Addr and Size of
 * each device structure. Lookups scan the list in order and return the first entry whose public
 * type or address matches, or null if none does. ModemDevice_Data.GetParam copies what these
 * lookups return before adjusting it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using CommonNamespace;

namespace BelmeRex.Modem
{
    // Класс описывает параметр, его тип и адрес.
    class ModemDevice_ParamsDescr
    {
        /// <summary>
        /// Filled only by the constructor. Its order is the order in which entries were added, and
        /// GetKnownParam indexes by that order.
        /// </summary>
        private List<Param> _params;

        /// <summary>
        /// Single shared instance, created on first use by Get.
        /// </summary>
        private static ModemDevice_ParamsDescr _this;

        internal class Param
        {
            /// <summary>
            /// The authorization record is a 16-byte array plus a 4-byte time, giving the 20 bytes
            /// that ModemDevice_Authorization.Size reports.
            /// </summary>
            public const int AUTORIZATION_ARRAY_SIZE = 16;
            public const int AUTORIZATION_TIME_SIZE = 4;
            public const int AUTORIZATION_STRUCT_SIZE =  (AUTORIZATION_ARRAY_SIZE + AUTORIZATION_TIME_SIZE);

            /// <summary>
            /// Values combine with |. freeaccess (0) sets no flag, and the manufacturing entry uses
            /// keyaccess | buttonaccess, which is 0x06.
            /// </summary>
            [FlagsAttribute]
            public enum tAccess : int
            {
                freeaccess = 0x00,
                passaccess = 0x01,
                keyaccess = 0x02,
                buttonaccess = 0x04,
                readonlyaccess = 0xFF
            }

            public enum tValueType : int
            {
                USHORT =      0,
                SSHORT =      1,
                ULONG =       2,
                SLONG =       3,
                FLOAT =       4,
                DOUBLE =      5,
                CHARARRAY =   6,
                BYTEARRAY =   7
            }

            public enum tDateTime : int
            {
                None =     0,
                Date =     1,
                Time =     2,
                DateTime = 3
            }

            /// <summary>
            /// Size (9) follows the nine named types. It also marks a Param built without a public
            /// type, as the four-argument constructor does.
            /// </summary>
            public enum tPublicType : int
            {
                Version = 0,
                ServiceCmd = 1,
                Settings = 2,
                Status = 3,
                Authorization = 4,
                AccessLevel = 5,
                UserPasswordOp = 6,
                UserPasswordSe = 7,
                Manufacture = 8,
                Size = 9
            }

            private tPublicType _publicType;
            private UInt16 _addr;
            private tAccess _access;
            private tValueType _valueType;
            private int _length;        // длина параметра в байтах
            private string _strname;
            private ListDescriptor _list;       // список возможных значений (если имеем дело с перечислением)
            private tDateTime _dateTimeType;

            public tPublicType PublicType
            {
                get { return _publicType; }
                set { _publicType = value; }
            }

            public UInt16 Addr
            {
                get { return _addr; }
                set { _addr = value; }
            }

            public tAccess Access
            {
                get { return _access; }
                set { _access = value; }
            }

            public tValueType ValueType
            {
                get { return _valueType; }
                set { _valueType = value; }
            }

            public int Length
            {
                get { return _length; }
                set { _length = value; }
            }

            public string StrName
            {
                get { return _strname; }
                set { _strname = value; }
            }

            public ListDescriptor List
            {
                get { return _list; }
                set { _list = value; }
            }

            public tDateTime DateTimeType
            {
                get { return _dateTimeType; }
                set { _dateTimeType = value; }
            }
              
            public Param(UInt16 addr, tPublicType publicType, tValueType valueType, tAccess access, int length, string strname, ListDescriptor list)
                : this(addr, publicType, valueType, access, length, strname)
            {
                this._list = list;
            }

            /// <summary>
            /// For parameters shown as dates or times. List keeps the null set by the base
            /// constructor.
            /// </summary>
            public Param(UInt16 addr, tPublicType publicType, tValueType valueType, tAccess access, int length, string strname, tDateTime dateTimeType)
                : this(addr, publicType, valueType, access, length, strname)
            {
                this._dateTimeType = dateTimeType;                
            }

            /// <summary>
            /// ModemDevice_Data.GetParam uses this overload to copy every field of an existing
            /// entry.
            /// </summary>
            public Param(UInt16 addr, tPublicType publicType, tValueType valueType, tAccess access, int length, string strname, ListDescriptor list, tDateTime dateTimeType)
                : this(addr, publicType, valueType, access, length, strname)
            {
                this._dateTimeType = dateTimeType;
                this._list = list;
            }

            /// <summary>
            /// Runs the four-argument constructor first, then sets the public type and name. The
            /// longer overloads add the list, the date-time kind, or both, after this.
            /// </summary>
            public Param(UInt16 addr, tPublicType publicType, tValueType valueType, tAccess access, int length, string strname)
                :this(addr, valueType, access, length)
            {
                this._publicType = publicType;
                this._strname = strname;
            }

            /// <summary>
            /// Base of the constructor chain. It sets address, value type, access and length, and
            /// fills the rest with placeholders: public type Size, a debug name, no list and no
            /// date-time kind. The longer constructors overwrite those placeholders.
            /// </summary>
            public Param(UInt16 addr, tValueType valueType, tAccess access, int length)
            {
                this._addr = addr;
                this._valueType = valueType;
                this._access = access;
                this._length = length;
                this._publicType = tPublicType.Size;
                this._strname = "debug param";
                this._list = null;
                this._dateTimeType = tDateTime.None;
            }

            /// <summary>
            /// The name goes through StringProvider.GetString rather than being printed as stored.
            /// A combined access flag such as keyaccess | buttonaccess prints as both names
            /// separated by a comma.
            /// </summary>
            public override string ToString()
            {
                return String.Format("Name=\"{0}\"; address={1}; length={2}; access={3}; valueType={4} public type={5}",
                    StringProvider.GetString(_strname),
                    _addr.ToString(),
                    _length.ToString(),
                    _access.ToString(),
                    _valueType.ToString(),
                    _publicType.ToString());

            }
        }
        
        public int GetKnownParamCnt()
        {
            return _params.Count;
        }

        /// <summary>
        /// Returns null rather than throwing for an index outside 0 to count - 1. With the nine
        /// entries built here, index 9 gives null.
        /// </summary>
        public Param GetKnownParam(int index)
        {
            if (index >= 0 && index < GetKnownParamCnt())
            {
                return _params[index];
            }
            return null;
        }

        /// <summary>
        /// Linear scan that returns the first entry of that type. In the table built here each
        /// named public type appears once, and Size matches no entry.
        /// </summary>
        public Param GetParam(Param.tPublicType type)
        {
            for (int i = 0; i < _params.Count; i++)
            {
                if (_params[i].PublicType == type)
                {
                    return _params[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Compares only the entry's start address, so an address inside a multi-byte entry does
        /// not match. If two entries shared an address, the earlier one in table order would win.
        /// </summary>
        public Param GetParam(UInt16 addr)  // обертка над внутренней структурой _params
        {
            for (int i = 0; i < _params.Count; i++)
            {
                if (_params[i].Addr == addr)
                {
                    return _params[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the table on the first call; every later call returns the same instance.
        /// </summary>
        public static ModemDevice_ParamsDescr Get()
        {
            if (_this == null)
            {
                _this = new ModemDevice_ParamsDescr();
            }
            return _this;
        }
        
        private ModemDevice_ParamsDescr()  
        {
            // Заполняем стуруктуру адресами и длинами:
            if (_params == null)
            {
                ModemDevice_Version registerVersion = new ModemDevice_Version();
                ModemDevice_ServiceCmd registerServiceCmd = new ModemDevice_ServiceCmd();
                ModemDevice_Settings registerSettings = new ModemDevice_Settings();
                ModemDevice_Status registerStatus = new ModemDevice_Status();
                ModemDevice_Authorization registerAuthorization = new ModemDevice_Authorization();

                // Entries go in at indices 0 to 8 in public-type order, Version first and
                // Manufacture last, each sized from its structure's Size. AccessLevel alone is a
                // USHORT of Marshal.SizeOf(ushort) = 2 bytes; every other entry is a byte array.
                // Access is readonlyaccess for Version, Status and AccessLevel; freeaccess for the
                // service command, authorization and operator password; passaccess for settings
                // and the service password; and keyaccess | buttonaccess for manufacturing data.
                _params = new List<Param>();
                //версия прошивки и параметры модема
                _params.Add(new Param(
                    ModemDevice_Version.Addr,
                    Param.tPublicType.Version,
                    Param.tValueType.BYTEARRAY,
                    Param.tAccess.readonlyaccess,
                    ModemDevice_Version.Size,
                    "ModemParameters_Version"));
                // сервисные параметры
                //  сервисная комманда
                _params.Add(new Param(
                    ModemDevice_ServiceCmd.Addr,
                    Param.tPublicType.ServiceCmd,
                    Param.tValueType.BYTEARRAY,
                    Param.tAccess.freeaccess,
                    ModemDevice_ServiceCmd.Size,
                    "ModemParameters_ServiceCmd"));
                // настройки
                _params.Add(new Param(
                    ModemDevice_Settings.Addr,
                    Param.tPublicType.Settings,
                    Param.tValueType.BYTEARRAY,
                    Param.tAccess.passaccess,
                    ModemDevice_Settings.Size,
                    "ModemParameters_Settings"));
                // статус
                _params.Add(new Param(
                    ModemDevice_Status.Addr,
                    Param.tPublicType.Status,
                    Param.tValueType.BYTEARRAY,
                    Param.tAccess.readonlyaccess,
                    ModemDevice_Status.Size,
                    "ModemParameters_Status"));
                // авторизация
                _params.Add(new Param(
                    ModemDevice_Authorization.Addr,
                    Param.tPublicType.Authorization,
                    Param.tValueType.BYTEARRAY,
                    Param.tAccess.freeaccess,
                    ModemDevice_Authorization.Size,
                    "ModemParameters_Auth"));
                //      текущий уровень доступа
                _params.Add(new Param(
                    ModemDevice_Status.AddrAccessLevel,
                    Param.tPublicType.AccessLevel,
                    Param.tValueType.USHORT,
                    Param.tAccess.readonlyaccess,
                    System.Runtime.InteropServices.Marshal.SizeOf(typeof(ushort)),
                    "ModemParameters_AccessLevel"));
                //      пароль оператора
                _params.Add(new Param(
                    ModemDevice_UserPass.AddrOp,
                    Param.tPublicType.UserPasswordOp,
                    Param.tValueType.BYTEARRAY,
                    Param.tAccess.freeaccess,
                    ModemDevice_UserPass.Size,
                    "ModemParameters_UserPassOp"));
                //      пароль сервиса
                _params.Add(new Param(
                    ModemDevice_UserPass.AddrSe,
                    Param.tPublicType.UserPasswordSe,
                    Param.tValueType.BYTEARRAY,
                    Param.tAccess.passaccess,
                    ModemDevice_UserPass.Size,
                    "ModemParameters_UserPassSe"));

                //производственные параметры
                _params.Add(new Param(
                    ModemDevice_ManufData.Addr,
                    Param.tPublicType.Manufacture,
                    Param.tValueType.BYTEARRAY,
                    (Param.tAccess.keyaccess | Param.tAccess.buttonaccess),
                    ModemDevice_ManufData.Size,
                    "ModemParameters_ManufData"));
            }
        }
    }
}
