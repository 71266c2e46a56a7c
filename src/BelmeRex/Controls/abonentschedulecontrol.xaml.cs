/*
 * Edits a modem abonent schedule: mode, day of month, hour, period, maximum duration and a weekday
 * mask. The constructor fills the mode, day and hour combo boxes and collects the seven weekday
 * check boxes in Monday-to-Sunday order, and that order fixes which mask position each day uses.
 * SetValues loads a settings object into the controls and then refreshes panel visibility.
 * GetValues reads the values back, and for day and hour it uses panel visibility to choose between
 * the combo box and a fixed default. Panel visibility must therefore match the current mode before
 * GetValues runs, and the mode combo box's selection handler keeps it so.
 */
using CommonNamespace;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using static BelmeRex.Modem.ModemDevice_Settings.ModemDevice_Settings_Abonent.ModemDevice_Settings_Abonent_Schedule;

namespace BelmeRex.Controls
{
    public partial class AbonentScheduleControl : UserControl
    {
        /// <summary>
        /// Index i of this list is the position passed to GET_BIT and SET_BIT for the Weekdays
        /// mask, so Monday takes index 0 and Sunday index 6.
        /// </summary>
        private List<CheckBox> weekDaysCheckBoxes = new List<CheckBox>();
        public AbonentScheduleControl()
        {
            InitializeComponent();
            InitControls();

        }
        private void InitControls()
        {
            comboBoxMode.Items.Clear();
            // Casts the integers 0 to 4 to tSchedule, giving five mode items in numeric order;
            // SetValues finds a mode by comparing values, not by index.
            for (int i = 0; (i) < (5); ++i)
                comboBoxMode.Items.Add(new ComboBox_Mode((tSchedule)(i)));

            comboBoxDay.Items.Clear();
            // Day items hold 1 to 31 with two-digit text, so index i holds day i + 1; for example,
            // index 24 holds 25 and shows "25". SetValues relies on this when it selects Day - 1.
            for (int i = 0; (i) < (31); ++i)
                comboBoxDay.Items.Add(new ComboBox_Byte((byte)(i + 1), String.Format("{0:D2}", (i + 1))));

            comboBoxHour.Items.Clear();
            // Hour items hold 0 to 23 at the index equal to their value, with text such as
            // "07:00:00" for 7, so SetValues can select index Hour directly.
            for (int i = 0; (i) < (24); ++i)
                comboBoxHour.Items.Add(new ComboBox_Byte((byte)(i), String.Format("{0:D2}:00:00", (i))));

            // Selects the first mode so the visibility refresh at the end of this method has a
            // mode to act on.
            comboBoxMode.SelectedIndex = 0;

            // The order of these additions fixes the weekday positions: Monday first, Sunday last.
            weekDaysCheckBoxes.Add(checkMonday);
            weekDaysCheckBoxes.Add(checkTuesday);
            weekDaysCheckBoxes.Add(checkWendesday);
            weekDaysCheckBoxes.Add(checkThursday);
            weekDaysCheckBoxes.Add(checkFriday);
            weekDaysCheckBoxes.Add(checkSaturday);
            weekDaysCheckBoxes.Add(checkSunday);

            UpdateControlsVisibility();
        }
        /// <summary>
        /// Wraps a tSchedule so the combo box shows localized text through ToString while the item
        /// keeps the enum value. A value outside the five handled cases, or an exception during
        /// lookup, shows "UNK".
        /// </summary>
        internal class ComboBox_Mode
        {
            private tSchedule _mode;
            public tSchedule Mode { get => _mode; set => _mode = value; }

            public ComboBox_Mode(tSchedule mode)
            {
                _mode = mode;
            }
            public override string ToString()
            {
                try
                {
                    switch (_mode)
                    {
                        case tSchedule.off_tSchedule:
                            return StringProvider.GetString("AbonentScheduleControl_Mode_Off");
                        case tSchedule.periodic_tSchedule:
                            return StringProvider.GetString("AbonentScheduleControl_Mode_Periodic");
                        case tSchedule.dailyMode_tSchedule:
                            return StringProvider.GetString("AbonentScheduleControl_Mode_Daily");
                        case tSchedule.weeklyMode_tSchedule:
                            return StringProvider.GetString("AbonentScheduleControl_Mode_Weekly");
                        case tSchedule.monthlyMode_tSchedule:
                            return StringProvider.GetString("AbonentScheduleControl_Mode_Monthly");
                        default:
                            return "UNK";
                    }
                }
                catch (System.Exception) { }
                return "UNK";
            }
        }
        /// <summary>
        /// Maps 1 (Monday) through 7 (Sunday) to localized weekday names; any other value, or a
        /// lookup exception, shows "UNK".
        /// </summary>
        internal class ComboBox_Weekday
        {
            private byte _weekday;
            public byte Weekday { get => _weekday; set => _weekday = value; }
            public ComboBox_Weekday(byte weekday)
            {
                _weekday = weekday;
            }
            public override string ToString()
            {
                try
                {
                    switch (_weekday)
                    {
                        case 1:
                            return StringProvider.GetString("Weekday_Monday");
                        case 2:
                            return StringProvider.GetString("Weekday_Tuesday");
                        case 3:
                            return StringProvider.GetString("Weekday_Wednesday");
                        case 4:
                            return StringProvider.GetString("Weekday_Thursday");
                        case 5:
                            return StringProvider.GetString("Weekday_Friday");
                        case 6:
                            return StringProvider.GetString("Weekday_Saturday");
                        case 7:
                            return StringProvider.GetString("Weekday_Sunday");
                        default:
                            return "UNK";
                    }
                }
                catch (System.Exception) { }
                return "UNK";
            }
        }
        /// <summary>
        /// Pairs a stored byte with its display text; ToString returns the text, so the day box
        /// shows "05" while Byte holds 5.
        /// </summary>
        internal class ComboBox_Byte
        {
            private byte _byte;
            private string _string;
            public byte Byte { get => _byte; set => _byte = value; }
            public string String { get => _string; set => _string = value; }
            public ComboBox_Byte(byte b, string str)
            {
                _byte = b;
                _string = str;
            }
            public override string ToString()
            {
                try
                {
                    return _string;
                }
                catch (System.Exception) { }
                return "UNK";
            }
        }
        private bool _durationVisibility = true;
        /// <summary>
        /// The setter shows or collapses the max-duration panel, and the stored flag changes only
        /// if setting the Visibility did not throw. GetValues still parses textBoxMaxDuration
        /// whatever this is set to.
        /// </summary>
        public bool DurationVisibility
        {
            get
            {
                return _durationVisibility;
            }
            set
            {
                try
                {
                    if (value == true)
                    {
                        panelMaxDuration.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        panelMaxDuration.Visibility = Visibility.Collapsed;
                    }
                    _durationVisibility = value;
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// A null argument returns without touching any control. Each field is loaded in its own
        /// try block, so a failure on one field leaves the others loaded.
        /// </summary>
        internal void SetValues(Modem.ModemDevice_Settings.ModemDevice_Settings_Abonent.ModemDevice_Settings_Abonent_Schedule settings)
        {
            if (settings == null)
                return;

            try
            {
                try
                {
                    // Matches the mode by enum value. If no item matches, the earlier selection is
                    // kept, and index 0 is chosen only when nothing is selected at all.
                    for (int i = 0; (i) < (comboBoxMode.Items.Count); ++i)
                        if (comboBoxMode.Items[i] != null && comboBoxMode.Items[i].GetType() == typeof(ComboBox_Mode) && ((ComboBox_Mode)comboBoxMode.Items[i]).Mode == (tSchedule)settings.Mode)
                        {
                            comboBoxMode.SelectedItem = comboBoxMode.Items[i];
                            break;
                        }
                    if (comboBoxMode.SelectedItem == null)
                        comboBoxMode.SelectedIndex = 0;
                }
                catch (System.Exception) { }
                try
                {
                    // Day 1 to 31 maps to index 0 to 30; for example, Day 25 selects index 24. Any
                    // exception here is swallowed, and the remaining fields still load.
                    comboBoxDay.SelectedIndex = settings.Day - 1;
                }
                catch (System.Exception) { }
                try
                {
                    // The index equals the hour because the hour items run from 0 to 23 in order.
                    comboBoxHour.SelectedIndex = settings.Hour;
                }
                catch (System.Exception) { }
                try
                {
                    textBoxPeriod.Text = settings.Period.ToString();
                }
                catch (System.Exception) { }
                try
                {
                    textBoxMaxDuration.Text = settings.MaxDuration.ToString();
                }
                catch (System.Exception) { }
                try
                {
                    // Check box i takes the value GET_BIT gives for index i of Weekdays, and
                    // GetValues writes it back with SET_BIT at the same index.
                    for (int i = 0; (i) < (weekDaysCheckBoxes.Count); ++i)
                        weekDaysCheckBoxes[i].IsChecked = Bits.GET_BIT(settings.Weekdays, i);
                }
                catch (System.Exception) { }
            }
            catch (System.Exception) { }
            // GetValues decides by panel visibility which fields to read, so the panels must match the
            // loaded mode even when the selection did not change.
            UpdateControlsVisibility();
        }
        /// <summary>
        /// Returns false for null settings, for a missing mode, day or hour selection, or for an
        /// error escaping the inner blocks. A failed period, max-duration or weekday read shows a
        /// message, leaves that field unchanged and still returns true.
        /// </summary>
        internal bool GetValues(Modem.ModemDevice_Settings.ModemDevice_Settings_Abonent.ModemDevice_Settings_Abonent_Schedule settings)
        {
            try
            {
                if (settings == null)
                    return false;

                try
                {
                    try
                    {
                        if (comboBoxMode.SelectedItem != null)
                            settings.Mode = (byte)((ComboBox_Mode)comboBoxMode.SelectedItem).Mode;
                        else
                        {
                            WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(String.Format("{0} {1}", StringProvider.GetString("WindowCategoriesSettings_Connectivity_Abonent"), StringProvider.GetString("AbonentScheduleControl_Mode"))));
                            // Returning here leaves every later field unwritten, although nothing
                            // has been assigned yet.
                            return false;
                        }
                    }
                    catch (Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); return false; }
                }
                catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); }
                try
                {
                    // A collapsed panel means the mode does not use the field, and then the fixed
                    // default is written.
                    if (panelDay.Visibility == Visibility.Visible)
                    {
                        // After a visibility refresh, the day panel is visible only in monthly
                        // mode. In every other mode the else branch stores 25, whatever the day
                        // box shows.
                        if (comboBoxDay.SelectedItem != null)
                            settings.Day = ((ComboBox_Byte)comboBoxDay.SelectedItem).Byte;
                        else
                        {
                            WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(String.Format("{0} {1}", StringProvider.GetString("WindowCategoriesSettings_Connectivity_Abonent"), StringProvider.GetString("AbonentScheduleControl_Day"))));
                            return false;
                        }
                    }
                    else
                        settings.Day = 25;
                }
                catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); }
                try
                {
                    // The hour panel is visible in daily, weekly and monthly modes. In off and
                    // periodic modes the else branch stores 3.
                    if (panelHour.Visibility == Visibility.Visible)
                    {
                        if (comboBoxHour.SelectedItem != null)
                            settings.Hour = ((ComboBox_Byte)comboBoxHour.SelectedItem).Byte;
                        else
                        {
                            WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(String.Format("{0} {1}", StringProvider.GetString("WindowCategoriesSettings_Connectivity_Abonent"), StringProvider.GetString("AbonentScheduleControl_Hour"))));
                            return false;
                        }
                    }
                    else
                        settings.Hour = 3;
                }
                catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); }
                try
                {
                    // Period is parsed in every mode, even when its panel is collapsed. Empty,
                    // non-numeric or out-of-range text such as "70000" throws and shows a message,
                    // and Period keeps its previous value.
                    settings.Period = UInt16.Parse(textBoxPeriod.Text);
                }
                catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); }
                try
                {
                    // Parsed regardless of DurationVisibility, with the same failure handling as
                    // Period.
                    settings.MaxDuration = UInt16.Parse(textBoxMaxDuration.Text);
                }
                catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); }
                try
                {
                    // The mask starts at zero so that unchecked days are cleared. A check box left
                    // in the indeterminate state makes IsChecked.Value throw, which leaves
                    // Weekdays unchanged.
                    UInt32 weekdays = 0;
                    for (int i = 0; (i) < (weekDaysCheckBoxes.Count); ++i)
                        if (weekDaysCheckBoxes[i].IsChecked.Value)
                            Bits.SET_BIT(ref weekdays, i);
                    // Only the low eight bits survive the byte cast, and positions 0 to 6 are all
                    // the check boxes use.
                    settings.Weekdays = (byte)weekdays;
                }
                catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); }
            }
            catch (System.Exception ex)
            {
                WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Shows only the panels the selected mode uses: period for periodic; hour for daily,
        /// weekly and monthly; weekdays for weekly; day for monthly. Off hides all four. With no
        /// selection nothing changes, and the max-duration panel is left to DurationVisibility.
        /// </summary>
        private void UpdateControlsVisibility()
        {
            try
            {
                if (comboBoxMode.SelectedItem != null)
                    switch (((ComboBox_Mode)comboBoxMode.SelectedItem).Mode)
                    {
                        case tSchedule.off_tSchedule:
                            panelDay.Visibility = Visibility.Collapsed;
                            panelHour.Visibility = Visibility.Collapsed;
                            panelPeriod.Visibility = Visibility.Collapsed;
                            panelWeekDays.Visibility = Visibility.Collapsed;
                            break;
                        case tSchedule.periodic_tSchedule:
                            panelDay.Visibility = Visibility.Collapsed;
                            panelHour.Visibility = Visibility.Collapsed;
                            panelPeriod.Visibility = Visibility.Visible;
                            panelWeekDays.Visibility = Visibility.Collapsed;
                            break;
                        case tSchedule.dailyMode_tSchedule:
                            panelDay.Visibility = Visibility.Collapsed;
                            panelHour.Visibility = Visibility.Visible;
                            panelPeriod.Visibility = Visibility.Collapsed;
                            panelWeekDays.Visibility = Visibility.Collapsed;
                            break;
                        case tSchedule.weeklyMode_tSchedule:
                            panelDay.Visibility = Visibility.Collapsed;
                            panelHour.Visibility = Visibility.Visible;
                            panelPeriod.Visibility = Visibility.Collapsed;
                            panelWeekDays.Visibility = Visibility.Visible;
                            break;
                        case tSchedule.monthlyMode_tSchedule:
                            panelDay.Visibility = Visibility.Visible;
                            panelHour.Visibility = Visibility.Visible;
                            panelPeriod.Visibility = Visibility.Collapsed;
                            panelWeekDays.Visibility = Visibility.Collapsed;
                            break;
                    }
            }
            catch (System.Exception ex) { WindowAppSettings.ShowExceptionMessageBox(ex.Message); }
        }
        /// <summary>
        /// Keeps the panels in step with the chosen mode, which decides the fields GetValues reads.
        /// </summary>
        private void ComboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateControlsVisibility();
        }
    }
}
