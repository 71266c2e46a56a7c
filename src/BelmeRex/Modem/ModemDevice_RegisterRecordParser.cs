/*
 * Turns one modem event-register record into the text and styling that a WPF list row binds to,
 * and keeps a bindable collection of such rows. The constructor stores the row position and
 * record, picks default font settings and an event-dependent colour, formats number, time,
 * description and extra status text, then raises PropertyChanged so bound views read the new
 * values. The description is chosen by the record's event code, which selects one static
 * formatter; each formatter reads values at fixed offsets in the record's Data byte array and
 * looks up localized words through StringProvider. Formatters turn out-of-range codes and
 * exceptions into readable text instead of throwing, so one odd record still yields a row. The
 * collection class copies each incoming record before wrapping it and numbers rows by their order
 * of addition.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using CommonNamespace;


namespace BelmeRex.Modem
{
    // Отображение записи регистра событий
    class ModemDevice_RegisterRecordParser : INotifyPropertyChanged
    {
        /// <summary>
        /// Placeholder display text; the constructor's FormValues call replaces all five values
        /// before any PropertyChanged is raised.
        /// </summary>
        string _idx = "---";
        string _recordNo = "---";
        string _dateTime = "---";
        string _descr = "---";
        string _extra = "---";
        /// <summary>
        /// Styling state filled by InitView; the public setters below only store a new value and
        /// raise no change notification.
        /// </summary>
        Brush _color;
        FontFamily _fontFamily;
        double _fontSize;
        FontStyle _fontStyle;
        FontWeight _fontWeight;
        Visibility _visibility;


        /// <summary>
        /// Read-only formatted columns; they change only through FormValues, which runs once from
        /// the constructor.
        /// </summary>
        public string Idx { get { return _idx; } }
        public string RecordNo { get { return _recordNo; } }
        public string DateTime { get { return _dateTime; } }
        public string Descr { get { return _descr; } }
        public string Extra { get { return _extra; } }

        /// <summary>
        /// Style properties a view can bind to; InitView supplies their starting values.
        /// </summary>
        public Brush Color { get { return _color; } set { _color = value; } }
        public FontFamily FontFamily { get { return _fontFamily; } set { _fontFamily = value; } }
        public double FontSize { get { return _fontSize; } set { _fontSize = value; } }
        public FontStyle FontStyle { get { return _fontStyle; } set { _fontStyle = value; } }
        public FontWeight FontWeight { get { return _fontWeight; } set { _fontWeight = value; } }
        public Visibility Visibility { get { return _visibility; } set { _visibility = value; } }


        #region Конструктор
        /// <summary>
        /// The order matters: _record must be set before InitView, because InitView reads the event
        /// code and data from it; inside InitView a missing record would be swallowed by its catch
        /// and leave the row black. ForceUpdate runs last so notifications carry the finished
        /// values.
        /// </summary>
        public ModemDevice_RegisterRecordParser(int idx, ModemDevice_RegisterRecord rec)
        {
            _iidx = idx;
            _record = rec;
            InitView();
            FormValues(_record);
            ForceUpdate();
        }
        #endregion Конструктор


        #region Обновление данных в представлении
        /// <summary>
        /// Zero-based position of the row in its collection; FormValues shows it plus one.
        /// </summary>
        int _iidx;
        /// <summary>
        /// The record this row formats; the collection class passes in a fresh instance filled by
        /// CopyFrom rather than the caller's object.
        /// </summary>
        ModemDevice_RegisterRecord _record;



        /// <summary>
        /// Сообщить об изменении данных
        /// </summary>
        void ForceUpdate()
        {
            // Raises a change for each bound column and style property so a view attached before
            // this call refreshes everything at once.
            OnPropertyChanged("Idx");
            OnPropertyChanged("RecordNo");
            OnPropertyChanged("DateTime");
            OnPropertyChanged("Descr");
            OnPropertyChanged("Color");
            OnPropertyChanged("FontFamily");
            OnPropertyChanged("FontSize");
            OnPropertyChanged("FontStyle");
            OnPropertyChanged("FontWeight");
            OnPropertyChanged("Visibility");
        }
        #endregion Обновление данных в представлении

    
        #region Реализация INotifyPropertyChanged - сообщение представлению об изменении данных в источнике
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value
            // even if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion Реализация INotifyPropertyChanged - сообщение представлению об изменении данных в источнике
        

        #region Преобразование данных для отображения

        /// <summary>
        /// Инициализация значений для представления
        /// </summary>
        void InitView()
        {
            // Defaults for every row; the event-specific part below may only change the colour.
            _color = Brushes.Black;
            // WPF reads a comma-separated family name as a fallback list, using the first font
            // that is installed.
            _fontFamily = new FontFamily("Verdana, Arial, Times New Roman");
            _fontSize = 11.0;
            _fontStyle = FontStyles.Normal;
            _fontWeight = FontWeights.Normal;
            _visibility = Visibility.Visible;

            // Any exception here, such as a Data array too short for the read, is swallowed and
            // leaves the colour as already set.
            try
            {
                // Only codes below 22 are cast to the event enum; larger codes keep the default
                // black brush.
                if (_record.Event < 22)
                {
                    switch ((ModemDevice_RegisterRecord.tRegisterRecType)_record.Event)
                    {
                        case ModemDevice_RegisterRecord.tRegisterRecType.restart_regtype:
                            _color = Brushes.Red;
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.gsmmodule_restarted_regtype:
                            _color = Brushes.Blue;
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.hardware_error_regtype:
                            {
                                // The first four Data bytes hold the hardware error bits; a
                                // non-zero value is shown red, while zero, which HwrError_ToString
                                // reports as errors having cleared, stays black.
                                if (BitConverter.ToUInt32(_record.Data, 0) != 0)
                                    _color = Brushes.Red;
                            }
                            break;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Форматирование значений для представления
        /// </summary>
        void FormValues(ModemDevice_RegisterRecord rec)
        {
            // Format "D4" pads to four digits, so position 0 is shown as "0001".
            _idx = (_iidx + 1).ToString("D" + 4);
            // The archive counter is shown one-based and padded to six digits: a counter of 41
            // becomes "000042".
            _recordNo = (rec.ArchCounter + 1).ToString("D" + 6);

            // Builds day.month.year hour:minute:second with two-digit fields; the year is stored
            // as an offset from 2000, so Day 5, Mon 3, Year 24, Hour 7, Min 8, Sec 9 gives
            // "05.03.2024 07:08:09".
            _dateTime = string.Format("{0}.{1}.{2} {3}:{4}:{5}",
                    rec.Chrono.Day.ToString("D" + 2),
                    rec.Chrono.Mon.ToString("D" + 2),
                    (rec.Chrono.Year + 2000).ToString("D" + 2),
                    rec.Chrono.Hour.ToString("D" + 2),
                    rec.Chrono.Min.ToString("D" + 2),
                    rec.Chrono.Sec.ToString("D" + 2));

            // Both helpers catch their own exceptions, so formatting always completes and the
            // constructor goes on to ForceUpdate.
            _descr = GetGescription(rec);
            _extra = GetExtra(rec);
        }


        /// <summary>
        /// Описание события
        /// </summary>
        string GetGescription(ModemDevice_RegisterRecord rec)
        {
            // Starts empty so that a failure inside a formatter leaves just the exception message
            // as the description.
            string s = "";

            try
            {
                // Codes 22 and above are not cast and are reported as unexpected with the raw
                // number; codes below 22 without a dedicated case fall through to Common_ToString,
                // which covers the settings, manufacturer data and password events.
                if (rec.Event < 22)
                {
                    switch ((ModemDevice_RegisterRecord.tRegisterRecType)rec.Event)
                    {
                        case ModemDevice_RegisterRecord.tRegisterRecType.restart_regtype:
                            s += Restart_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.dpChange_regtype:
                            s += DpChange_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.openClose_regtype:
                            s += OpenClose_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.magnetKey_regtype:
                            s += Magnet_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.voltage_regtype:
                            s += Voltage_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.resource_regtype:
                            s += Resource_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.gsm_regtype:
                            s += Gsm_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.clockSync_regtype:
                            s += ClockSync_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.tcp_regtype:
                            s += Tcp_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.sms_regtype:
                            s += Sms_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.hardware_error_regtype:
                            s += HwrError_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.firststart_regtype:
                            s += FirstStart_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.firmwareupdate_regtype:
                            s += FirmwareUpdate_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.consumption_test_regtype:
                            s += ConsumTest_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.gsmmodule_restarted_regtype:
                            s += GSMRestarted_ToString(rec);
                            break;
                        case ModemDevice_RegisterRecord.tRegisterRecType.psensorThreshold_regtype:
                            s += PSensor_ToString(rec);
                            break;
                        default:
                            s += Common_ToString(rec);
                            break;
                    }
                }
                else
                {
                    s += string.Format("{0} [{1}]", (CommonNamespace.StringProvider.GetString("register_events_unexpected")), rec.Event);
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the visible description instead of propagating out of
                // the constructor.
                s += e.Message;
            }

            return s;
        }


        /// <summary>
        /// Дополнительная информация
        /// </summary>
        string GetExtra(ModemDevice_RegisterRecord rec)
        {
            string s = "";

            try
            {
                // The extra column reads status fields of the record (Bits, Voltage, BatCapLeft,
                // ConsumptionMom) rather than the Data bytes.
                s += ExtraInfo_ToString(rec);
            }
            catch (Exception e)
            {
                s += e.Message;
            }

            return s;
        }


        #region Преобразование отдельных событий в строку
        /// <summary>
        /// Задержка перезапуска
        /// </summary>
        internal static string Restart_ToString(ModemDevice_RegisterRecord rec)
        {
            // Reads a 32-bit value from Data[0..3]; the format "X" plus 2 * sizeof(UInt32) is
            // "X8", so a value of 0x1A prints as "0x0000001A".
            string s = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_events_restart_regtype"),
                string.Format("0x{0}",  (BitConverter.ToUInt32(rec.Data, 0).ToString("X" + 2 * sizeof(UInt32)))));

            return s;
        }


        /// <summary>
        /// Измерение потребления
        /// </summary>
        internal static string ConsumTest_ToString(ModemDevice_RegisterRecord rec)
        {
            // Reads a 32-bit value from Data[0..3] and prints it in decimal padded to three
            // digits: 7 becomes "007".
            string s = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_events_consumption_test_regtype"),
                string.Format("{0}", (BitConverter.ToUInt32(rec.Data, 0).ToString("D" + 3))));

            return s;
        }


        /// <summary>
        /// Изменение состояния ДД
        /// </summary>
        internal static string DpChange_ToString(ModemDevice_RegisterRecord rec)
        {
            // Data[1] selects the discrete input and Data[0] the transition; both are
            // range-checked before being cast to their enums.
            string s = "";
            ModemDevice_RegisterRecord.tDpNumber dpNum = ModemDevice_RegisterRecord.tDpNumber.size_dpNumber;
            ModemDevice_RegisterRecord.tTransition trans = ModemDevice_RegisterRecord.tTransition.size_transition;


            // Only input numbers 0 and 1 are decoded, shown one-based as inputs 1 and 2; any other
            // value is printed raw and the transition byte is then not decoded.
            if (rec.Data[1] < 2)
            {
                dpNum = (ModemDevice_RegisterRecord.tDpNumber)rec.Data[1];
                switch (dpNum)
                {
                    case ModemDevice_RegisterRecord.tDpNumber.dp1_dpNumber:
                        s += string.Format("{0} {1} ",  CommonNamespace.StringProvider.GetString("register_discrete_input"), 1);
                        break;
                    case ModemDevice_RegisterRecord.tDpNumber.dp2_dpNumber:
                        s += string.Format("{0} {1} ", CommonNamespace.StringProvider.GetString("register_discrete_input"), 2);
                        break;
                    default :
                        {
                            s += string.Format("{0} [{1}] ", CommonNamespace.StringProvider.GetString("register_discrete_input_unexpected"), rec.Data[1]);
                        }
                        break;
                }

                // Transition codes below 3 are cast; onOff is shown as the input turning off and
                // offOn as turning on, while a code below 3 that matches neither case and any code
                // of 3 or more are printed raw as unexpected.
                if (rec.Data[0] < 3)
                {
                    trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                    switch (trans)
                    {
                        case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                            s += CommonNamespace.StringProvider.GetString("register_discrete_input_state_off");
                            break;
                        case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                            s += CommonNamespace.StringProvider.GetString("register_discrete_input_state_on");
                            break;
                        default:
                            {
                                s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_discrete_input_state_unexpected"), rec.Data[0]);
                            }
                            break;
                    }
                }
                else
                {
                    s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_discrete_input_state_unexpected"), rec.Data[0]);
                }
            }
            else
            {
                s += string.Format("{0} [{1}] ", CommonNamespace.StringProvider.GetString("register_discrete_input_unexpected"), rec.Data[1]);
            }

            return s;
        }


        /// <summary>
        /// Открытие / закрытие
        /// </summary>
        internal static string OpenClose_ToString(ModemDevice_RegisterRecord rec)
        {
            // Data[0] holds the transition: onOff is shown as closing, offOn as opening, and any
            // other value is printed raw as unexpected.
            string s = "";
            ModemDevice_RegisterRecord.tTransition trans = ModemDevice_RegisterRecord.tTransition.size_transition;


            if (rec.Data[0] < 3)
            {
                trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        s += CommonNamespace.StringProvider.GetString("register_openclose_close");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        s += CommonNamespace.StringProvider.GetString("register_openclose_open");
                        break;
                    default:
                        {
                            s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_openclose_unexpected"), rec.Data[0]);
                        }
                        break;
                }
            }
            else
            {
                s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_openclose_unexpected"), rec.Data[0]);
            }

            return s;
        }


        /// <summary>
        /// Магнит
        /// </summary>
        internal static string Magnet_ToString(ModemDevice_RegisterRecord rec)
        {
            // Data[0] holds the transition: onOff maps to the magnet-key "off" text, offOn to
            // "on", anything else is printed raw.
            string s = "";
            ModemDevice_RegisterRecord.tTransition trans = ModemDevice_RegisterRecord.tTransition.size_transition;


            if (rec.Data[0] < 3)
            {
                trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        s += CommonNamespace.StringProvider.GetString("register_magnetkey_off");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        s += CommonNamespace.StringProvider.GetString("register_magnetkey_on");
                        break;
                    default:
                        {
                            s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_magnetkey_unexpected"), rec.Data[0]);
                        }
                        break;
                }
            }
            else
            {
                s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_magnetkey_unexpected"), rec.Data[0]);
            }

            return s;
        }


        /// <summary>
        /// Изменение напряжения питания
        /// </summary>
        internal static string Voltage_ToString(ModemDevice_RegisterRecord rec)
        {
            // Data[0] holds the transition, mapped with onOff to the "raise" text and offOn to the
            // "drop" text; two floats follow at offsets 4 and 8.
            string s = "";
            ModemDevice_RegisterRecord.tTransition trans = ModemDevice_RegisterRecord.tTransition.size_transition;


            if (rec.Data[0] < 3)
            {
                trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        s += CommonNamespace.StringProvider.GetString("register_voltage_raise");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        s += CommonNamespace.StringProvider.GetString("register_voltage_drop");
                        break;
                    default:
                        {
                            s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_voltage_unexpected"), rec.Data[0]);
                        }
                        break;
                }
                // Appended for every transition code below 3, including the unexpected one; the
                // value at offset 4 comes first and the value at offset 8 is put in parentheses,
                // both with "F3".
                s += string.Format(" {0}V ({1}V)", FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 4), "F3"), FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 8), "F3"));
            }
            else
            {
                s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_voltage_unexpected"), rec.Data[0]);
            }

            return s;
        }


        /// <summary>
        /// Изменение ресурса
        /// </summary>
        internal static string Resource_ToString(ModemDevice_RegisterRecord rec)
        {
            // Same layout as Voltage_ToString but with percent units: transition in Data[0],
            // floats at offsets 4 and 8.
            string s = "";
            ModemDevice_RegisterRecord.tTransition trans = ModemDevice_RegisterRecord.tTransition.size_transition;


            if (rec.Data[0] < 3)
            {
                trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        s += CommonNamespace.StringProvider.GetString("register_resource_raise");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        s += CommonNamespace.StringProvider.GetString("register_resource_drop");
                        break;
                    default:
                        {
                            s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_resource_unexpected"), rec.Data[0]);
                        }
                        break;
                }
                // Appended for every transition code below 3; the offset-4 value comes first and
                // the offset-8 value in parentheses, both formatted with "F3" and a percent sign.
                s += string.Format(" {0}% ({1}%)", FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 4), "F3"), FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 8), "F3"));
            }
            else
            {
                s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_resource_unexpected"), rec.Data[0]);
            }

            return s;
        }


        /// <summary>
        /// Состояние GSM модуля
        /// </summary>
        internal static string Gsm_ToString(ModemDevice_RegisterRecord rec)
        {
            // Data[0] holds the transition: onOff is shown as the GSM module off, offOn as on;
            // other values are printed raw as unexpected.
            string s = "";
            ModemDevice_RegisterRecord.tTransition trans = ModemDevice_RegisterRecord.tTransition.size_transition;


            if (rec.Data[0] < 3)
            {
                trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        s += CommonNamespace.StringProvider.GetString("register_gsmmodule_off");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        s += CommonNamespace.StringProvider.GetString("register_gsmmodule_on");
                        break;
                    default:
                        {
                            s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_gsmmodule_unexpected"), rec.Data[0]);
                        }
                        break;
                }
            }
            else
            {
                s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_gsmmodule_unexpected"), rec.Data[0]);
            }

            return s;
        }


        /// <summary>
        /// Сессия синхронизации часов
        /// </summary>
        internal static string ClockSync_ToString(ModemDevice_RegisterRecord rec)
        {
            // opRes holds the session state: a finished session shows the result byte from
            // Data[1], start and restart have their own texts.
            string s = "";
            string opRes = "";

            try
            {
                // There is no range check before the cast; C# allows any byte value in an enum, so
                // an unknown code reaches the default branch and is printed as a number.
                ModemDevice_RegisterRecord.tTransition trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        opRes = GetStringResult(rec.Data[1]);
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        opRes = CommonNamespace.StringProvider.GetString("register_transition_start");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.onOn_transition:
                        opRes = CommonNamespace.StringProvider.GetString("register_transition_restart");
                        break;
                    default:
                        opRes = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_transition_unexpected"), (byte)trans);
                        break;
                }

                // SIM and attempt numbers in Data[2] and Data[3] are stored zero-based and shown
                // one-based; the URL text comes from Common.GetStringFromByteArray called on Data
                // with 4 and 24.
                s += string.Format("{0} {1}{2}, {3} {4} URL '{5}' {6}",
                    CommonNamespace.StringProvider.GetString("register_clocksync_header"),
                    CommonNamespace.StringProvider.GetString("register_sim"),
                    (rec.Data[2] + 1),
                    CommonNamespace.StringProvider.GetString("register_attempt"),
                    (rec.Data[3] + 1),
                    Common.GetStringFromByteArray(rec.Data, 4, 24),
                    opRes);
            }
            catch (Exception e)
            {
                // A Data array too short for these reads lands here and yields "Clock sync"
                // followed by the exception message.
                s += string.Format("Clock sync {0})", e.Message);
            }

            return s;
        }


        /// <summary>
        /// Сессия TCP
        /// </summary>
        internal static string Tcp_ToString(ModemDevice_RegisterRecord rec)
        {
            string s = "";
            string opRes = "";

            try
            {
                // Same transition handling as ClockSync_ToString: Data[0] picks the state and
                // Data[1] holds the result of a finished session.
                ModemDevice_RegisterRecord.tTransition trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        opRes = GetStringResult(rec.Data[1]);
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        opRes = CommonNamespace.StringProvider.GetString("register_transition_start");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.onOn_transition:
                        opRes = CommonNamespace.StringProvider.GetString("register_transition_restart");
                        break;
                    default:
                        opRes = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_transition_unexpected"), (byte)trans);
                        break;
                }

                // SIM, subscriber, server and attempt numbers sit in Data[2] to Data[5] and are
                // each shown one-based; the URL is read by Common.GetStringFromByteArray with 8
                // and 24, so Data[6] and Data[7] are not shown.
                s += string.Format("{0} {1}{2} {3} {4} {5} {6} {7} {8} URL '{9}' {10}",
                    CommonNamespace.StringProvider.GetString("register_tcp"),
                    CommonNamespace.StringProvider.GetString("register_sim"),
                    (rec.Data[2] + 1),
                    CommonNamespace.StringProvider.GetString("register_abonent"),
                    (rec.Data[3] + 1),
                    CommonNamespace.StringProvider.GetString("register_server"),
                    (rec.Data[4] + 1),
                    CommonNamespace.StringProvider.GetString("register_attempt"),
                    (rec.Data[5] + 1),
                    Common.GetStringFromByteArray(rec.Data, 8, 24),
                    opRes);
            }
            catch (Exception e)
            {
                s += string.Format("TCP {0})", e.Message);
            }

            return s;
        }


        /// <summary>
        /// Sms сообщение
        /// </summary>
        internal static string Sms_ToString(ModemDevice_RegisterRecord rec)
        {
            // ss holds the decoded message kind, which is appended to the SIM, attempt and stored
            // text and to the session state in opRes.
            string s = "";
            string opRes = "";
            string ss = "";

            try
            {
                ModemDevice_RegisterRecord.tTransition trans = (ModemDevice_RegisterRecord.tTransition)rec.Data[0];
                switch (trans)
                {
                    case ModemDevice_RegisterRecord.tTransition.onOff_transition:
                        opRes = GetStringResult(rec.Data[1]);
                        break;
                    case ModemDevice_RegisterRecord.tTransition.offOn_transition:
                        opRes = CommonNamespace.StringProvider.GetString("register_transition_start");
                        break;
                    case ModemDevice_RegisterRecord.tTransition.onOn_transition:
                        opRes = CommonNamespace.StringProvider.GetString("register_transition_restart");
                        break;
                    default:
                        opRes = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_transition_unexpected"), (byte)trans);
                        break;
                }

                // Data[4] selects the message kind; only codes below 8 are cast, larger ones are
                // printed raw. Data[5] is an input index, Data[6] a one-byte flag, and offsets 8
                // and 12 hold floats.
                if (rec.Data[4] < 8)
                {
                    switch ((ModemDevice_RegisterRecord.tSmsText)rec.Data[4])
                    {
                        case ModemDevice_RegisterRecord.tSmsText.opened_smstext:
                            // A flag value of exactly 1 means opened; every other value is shown
                            // as closed.
                            if (rec.Data[6] == 1)
                                ss = string.Format("{0}", CommonNamespace.StringProvider.GetString("register_openclose_open"));
                            else
                                ss = string.Format("{0}", CommonNamespace.StringProvider.GetString("register_openclose_close"));
                            break;
                        case ModemDevice_RegisterRecord.tSmsText.dp_smstext:
                            // The input index in Data[5] is shown one-based; a flag of 1 shows the
                            // input on, anything else off.
                            ss = string.Format("{0} {1} {2}", CommonNamespace.StringProvider.GetString("register_discrete_input"),
                                (rec.Data[5] + 1),
                                (rec.Data[6] == 1 ? CommonNamespace.StringProvider.GetString("register_discrete_input_state_on") : CommonNamespace.StringProvider.GetString("register_discrete_input_state_off")));
                            break;
                        case ModemDevice_RegisterRecord.tSmsText.voltage_smstext:
                            // A flag of 1 selects the "drop" text, anything else "raise"; the
                            // offset-8 value is printed first and the offset-12 value in
                            // parentheses, with one decimal.
                            ss = string.Format("{0} {1}V ({2}V)", (rec.Data[6] == 1 ? CommonNamespace.StringProvider.GetString("register_voltage_drop") : CommonNamespace.StringProvider.GetString("register_voltage_raise")),
                                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 8), "F1"),
                                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 12), "F1"));
                            break;
                        case ModemDevice_RegisterRecord.tSmsText.resource_smstext:
                            // Same choice of text by the flag in Data[6], with the two floats
                            // given two decimals and a percent sign.
                            ss = string.Format("{0} {1}% ({2}%)", (rec.Data[6] == 1 ? CommonNamespace.StringProvider.GetString("register_resource_drop") : CommonNamespace.StringProvider.GetString("register_resource_raise")),
                                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 8), "F2"),
                                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 12), "F2"));
                            break;
                        case ModemDevice_RegisterRecord.tSmsText.test1_smstext:
                            ss = string.Format("{0}", "Test message 1!");
                            break;
                        case ModemDevice_RegisterRecord.tSmsText.test2_smstext:
                            ss = string.Format("{0}", "Test message 2!");
                            break;

                        // Both pressure kinds share one layout; the sign is chosen from the raw
                        // code, where 6 gives "<" and the other pressure code gives ">"; the
                        // offset-12 value follows the sign and the offset-8 value is shown as P=.
                        case ModemDevice_RegisterRecord.tSmsText.pressure_low_smstext:
                        case ModemDevice_RegisterRecord.tSmsText.pressure_high_smstext:
                            ss = string.Format("P{0}{1} (P={2})",
                                (rec.Data[4] == 6) ? "<" : ">",
                                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 12), "F2"),
                                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 8), "F2"));
                            break;

                        default:
                            ss = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_sendsms_unexpected"), rec.Data[4]);
                            break;
                    }
                }
                else
                {
                    ss = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_sendsms_unexpected"), rec.Data[4]);
                }

                // The text stored in the record is read from offset 16 by
                // Common.GetStringFromByteArray with 24, and shown in quotes after the decoded
                // kind.
                s += string.Format("{0} {1}{2}, {3} {4} '{5}' '{6}' {7}",
                    CommonNamespace.StringProvider.GetString("register_sendsms_header"),
                    CommonNamespace.StringProvider.GetString("register_sim"),
                    (rec.Data[2] + 1),
                    CommonNamespace.StringProvider.GetString("register_attempt"),
                    (rec.Data[3] + 1),
                    ss,
                    Common.GetStringFromByteArray(rec.Data, 16, 24),
                    opRes);
            }
            catch (Exception e)
            {
                // Reads past the end of Data or any other failure produce "SMS" followed by the
                // exception message.
                s += string.Format("SMS {0})", e.Message);
            }

            return s;
        }


        /// <summary>
        /// Записи изменения служебной информации (настроек, пользователей и т.п.)
        /// </summary>
        internal static string Common_ToString(ModemDevice_RegisterRecord rec)
        {
            // Reached from the default branch of GetGescription for codes below 22 that have no
            // dedicated formatter; these events carry no Data fields and print only a localized
            // name.
            string s = "";

            try
            {
                switch ((ModemDevice_RegisterRecord.tRegisterRecType)rec.Event)
                {
                    case ModemDevice_RegisterRecord.tRegisterRecType.defaultSettings_regtype:
                        s += CommonNamespace.StringProvider.GetString("register_events_defaultSettings_regtype");
                        break;
                    case ModemDevice_RegisterRecord.tRegisterRecType.setSettings_regtype:
                        s += CommonNamespace.StringProvider.GetString("register_events_setSettings_regtype");
                        break;
                    case ModemDevice_RegisterRecord.tRegisterRecType.defaultManufData_regtype:
                        s += CommonNamespace.StringProvider.GetString("register_events_defaultManufData_regtype");
                        break;
                    case ModemDevice_RegisterRecord.tRegisterRecType.setManufData_regtype:
                        s += CommonNamespace.StringProvider.GetString("register_events_setManufData_regtype");
                        break;
                    case ModemDevice_RegisterRecord.tRegisterRecType.defaultUserPass_regtype:
                        s += CommonNamespace.StringProvider.GetString("register_events_defaultUserPass_regtype");
                        break;
                    case ModemDevice_RegisterRecord.tRegisterRecType.setUserPass_regtype:
                        s += CommonNamespace.StringProvider.GetString("register_events_setUserPass_regtype");
                        break;
                    default:
                        {
                            // Codes below 22 that are not one of the six settings-type events end
                            // up here and are printed with their raw number.
                            s += string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_events_unexpected"), rec.Event);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                s += string.Format("Common {0})", e.Message);
            }

            return s;
        }


        /// <summary>
        /// Ошибки соединения GSM модема
        /// </summary>
        internal static string HwrError_ToString(ModemDevice_RegisterRecord rec)
        {
            string s = "";
            string errs = "";

            try
            {
                s += CommonNamespace.StringProvider.GetString("register_hardwareerrors_header") + ": ";

                // The 32-bit error word is in Data[0..3]; the same value drives the red colour
                // chosen in InitView.
                uint hrs = BitConverter.ToUInt32(rec.Data, 0);
                if (hrs != 0)
                {
                    // A non-zero word is turned into text by
                    // ModemDevice_Status.GetStrHardwareErrors; the records without errors get a
                    // fixed "cleaning" text instead.
                    errs = ModemDevice_Status.GetStrHardwareErrors(hrs);
                }
                else // запись в журнал, что ошибки ушли
                {
                    errs = CommonNamespace.StringProvider.GetString("register_hardwareerrors_cleaning");
                }

                s += errs;
            }
            catch (Exception e)
            {
                s += string.Format("Hwr error ({0})", e.Message);
            }

            return s;
        }


        /// <summary>
        /// Первый старт устройств
        /// </summary>
        internal static string FirstStart_ToString(ModemDevice_RegisterRecord rec)
        {
            // Reads a 16-bit value from Data[0..1] and prints it as four hex digits ("X" plus 2 *
            // sizeof(UInt16)): 0x0102 becomes "SW 0102".
            string s = string.Format("{0} [SW {1}]", CommonNamespace.StringProvider.GetString("register_firststart_header"),
                string.Format("{0}", (BitConverter.ToUInt16(rec.Data, 0).ToString("X" + 2 * sizeof(UInt16)))));

            return s;
        }


        /// <summary>
        /// Новая версия ПО
        /// </summary>
        internal static string FirmwareUpdate_ToString(ModemDevice_RegisterRecord rec)
        {
            // The previous version is read from Data[0..1] and the new one from Data[2..3], so
            // 0x0102 and 0x0103 give "SW 0102->0103".
            string s = string.Format("{0} [SW {1}->{2}]", CommonNamespace.StringProvider.GetString("register_firmwareupdate_header"),
                string.Format("{0}", (BitConverter.ToUInt16(rec.Data, 0).ToString("X" + 2 * sizeof(UInt16)))),
                string.Format("{0}", (BitConverter.ToUInt16(rec.Data, 2).ToString("X" + 2 * sizeof(UInt16)))));

            return s;
        }


        /// <summary>
        /// Перезапуск GSM модуля
        /// </summary>
        internal static string GSMRestarted_ToString(ModemDevice_RegisterRecord rec)
        {
            // This event shows only its localized name; the record's data bytes are not read.
            string s = string.Format("{0}",
                CommonNamespace.StringProvider.GetString("register_events_gsmmodule_restarted_regtype"));

            return s;
        }
        

        /// <summary>
        /// Порог датчика давления, данные были переданы на GSM модуль
        /// </summary>
        internal static string PSensor_ToString(ModemDevice_RegisterRecord rec)
        {
            // A zero in Data[0] selects "<" and any other value ">"; the offset-8 value follows
            // the sign and the offset-4 value is shown as P=, so the float order differs from the
            // pressure SMS layout.
            string s = string.Format("P{0}{1} (P={2})",
                (rec.Data[0] == 0) ? "<" : ">",
                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 8), "F2"),
                FloatFormatter.Set(BitConverter.ToSingle(rec.Data, 4), "F2"));

            return s;
        }


        /// <summary>
        /// Результат операции
        /// </summary>
        internal static string GetStringResult(byte result)
        {
            // Shared by the clock-sync, TCP and SMS formatters to describe the result byte of a
            // finished session; if the lookup throws, the catch returns whatever s held, at most
            // an empty string.
            string s = "";

            try
            {
                switch ((ModemDevice_RegisterRecord.tOpResult)result)
                {
                    case ModemDevice_RegisterRecord.tOpResult.pending_opResult:
                        s = CommonNamespace.StringProvider.GetString("register_operation_result_pending");
                        break;
                    case ModemDevice_RegisterRecord.tOpResult.success_opResult:
                        s = CommonNamespace.StringProvider.GetString("register_operation_result_success");
                        break;
                    case ModemDevice_RegisterRecord.tOpResult.failure_opResult:
                        s = CommonNamespace.StringProvider.GetString("register_operation_result_failure");
                        break;
                    default:
                        // Result codes outside pending, success and failure are printed raw, for
                        // example "[7]" after the unexpected text.
                        s = string.Format("{0} [{1}]", CommonNamespace.StringProvider.GetString("register_operation_result_unexpected"), result);
                        break;
                }
            }
            catch
            {
            }

            return s;
        }

        /// <summary>
        /// Builds the extra column from status fields stored with every record, unrelated to the
        /// event type, so it is formatted the same way for all rows.
        /// </summary>
        internal static string ExtraInfo_ToString(ModemDevice_RegisterRecord rec)
        {
            // Bits: [3-0] - активная батарея; [5-4] - активная симкарта; [7-6] - уровень сигнала
            int activeBat = 0;  // активная батарея = 0, вторая = 1
            int activeSim = 0;  // активная симкарта = 0, вторая = 1
            int gsmSignal = 0;  // уровень сигнала

            // The mask keeps the low four bits for the battery, two bits from bit 4 for the SIM,
            // and up to four bits from bit 6 for the signal; Bits = 0x91 gives battery 1, SIM 1
            // and signal 2, shown as battery 2 and SIM2.
            activeBat = (rec.Bits) & 15;
            activeSim = (rec.Bits >> 4) & 3;
            gsmSignal = (rec.Bits >> 6) & 15;

            // The stored voltage is divided by 1000, so 3600 becomes 3.6 and is shown with the
            // "volt" unit text.
            float voltage = rec.Voltage / 1000.0f;
            uint batCapLeft = rec.BatCapLeft;
            // Remaining capacity is divided by one million before being shown with the "amperHour"
            // unit: 2500000 becomes 2.5.
            double batCapLeftAh = batCapLeft / 1000000.0;

            float consumMom = rec.ConsumptionMom;
           

            string gsmSignalStr = "";
            // The signal level indexes the ModemDevice_Status.StrGSMSignal table; an index past
            // its end falls back to "=---", so the column reads "L=---".
            if (gsmSignal < ModemDevice_Status.StrGSMSignal.Length)
            {
                gsmSignalStr = ModemDevice_Status.StrGSMSignal[gsmSignal];
            }
            else
            {
                gsmSignalStr = "=---";
            }

            // Produces "U=voltage(unit), battery label=number, SIMn, L plus signal text,
            // C=capacity(unit), I=current(unit)", with capacity given seven decimals through
            // FloatFormatter.SetD and voltage and current three decimals.
            string s = string.Format("U={0}({1}), {2}={3}, {4}{5}, {6}{7}, {8}={9}({10}), {11}={12}({13})",
                    FloatFormatter.Set(voltage, "F3"),
                    CommonNamespace.StringProvider.GetString("volt"),
                    CommonNamespace.StringProvider.GetString("activeBat"),
                    (activeBat + 1),
                    "SIM",
                    (activeSim + 1),
                    "L",
                    gsmSignalStr,
                    "C",
                    FloatFormatter.SetD(batCapLeftAh, "F7"),
                    CommonNamespace.StringProvider.GetString("amperHour"),
                    "I",
                    FloatFormatter.Set(consumMom, "F3"),
                    CommonNamespace.StringProvider.GetString("milliAmper")
                    );

            return s;
        }
        #endregion Преобразование отдельных событий в строку
        #endregion Преобразование данных для отображения
    }


    // Массив записей с регистра событий для отображения
    class ModemDevice_RegisterRecordParserArray
    {
        /// <summary>
        /// The bound collection; ObservableCollection notifies views on Add and Clear, while each
        /// row notifies its own property changes.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ModemDevice_RegisterRecordParser> _array;
        public System.Collections.ObjectModel.ObservableCollection<ModemDevice_RegisterRecordParser> Array { get { return _array; } }


        /// <summary>
        /// Конструктор
        /// </summary>
        public ModemDevice_RegisterRecordParserArray()
        {
            // The collection is created once and never replaced, so views bound to Array stay
            // connected across Clear calls.
            _array = new System.Collections.ObjectModel.ObservableCollection<ModemDevice_RegisterRecordParser>();
        }


        /// <summary>
        /// Добавить запись в массив
        /// </summary>
        internal void Add(ModemDevice_RegisterRecord rec)
        {
            // The row receives a separate instance filled by CopyFrom instead of the caller's
            // object.
            ModemDevice_RegisterRecord cp = new ModemDevice_RegisterRecord();

            cp.CopyFrom(rec);
            // The current count is the zero-based position of the new row, so the first record
            // added is shown as "0001".
            _array.Add(new ModemDevice_RegisterRecordParser(_array.Count, cp));
        }


        /// <summary>
        /// Очистить массив
        /// </summary>
        internal void Clear()
        {
            // Emptying the collection also resets numbering, because the next Add sees a count of
            // zero again.
            _array.Clear();
        }
    }
}
