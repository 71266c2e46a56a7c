/*
 * Asks for a date and time in a modal dialog that uses two hosted WinForms DateTimePicker
 * controls, one for the date and one for the time. The pickers are created when the window loads,
 * so the constructor only stores the initial value, and Window_Loaded pushes it into them through
 * the Value setter. On OK, the day comes from the date picker and the hour, minute and second from
 * the time picker, and the result is left in Value for the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommonNamespace;

using System.Drawing;

using System.Windows.Forms.Integration;


namespace BelmeRex {
    /// <summary>
    /// Interaction logic for WindowUserInputDateTime.xaml
    /// </summary>
    public partial class WindowUserInputDateTime : Window {
        #region Class context

        #region Class variables

        private string _strTitle = "Title";
        private string _strParameter = "Choose the parameter";
        private DateTime _value = DateTime.MinValue;

        /// <summary>
        /// Null until Window_Loaded creates them; the Value setter skips them while they are null.
        /// </summary>
        private System.Windows.Forms.DateTimePicker _dateTimeDate;
        private System.Windows.Forms.DateTimePicker _dateTimeTime;

        #endregion
        #region Class properties

        public string StrTitle
        {
            get
            {
                return _strTitle;
            }
            set
            {
                _strTitle = value;
                base.Title = _strTitle;
            }
        }
        public string StrParameter
        {
            get
            {
                return _strParameter;
            }
            set
            {
                _strParameter = value;
                textBlockParameter.Text = _strParameter;
            }
        }
        public DateTime Value
        {
            get
            {
                return _value;
            }
            set
            {
                // _value is kept even when a picker rejects it. DateTimePicker throws for values
                // outside its MinDate to MaxDate range, DateTime.MinValue among them, and the
                // message box reports that.
                _value = value;
                try
                {
                    if ( _dateTimeDate != null )
                    {
                        _dateTimeDate.Value = _value;
                    }

                    if ( _dateTimeTime != null )
                    {
                        _dateTimeTime.Value = _value;
                    }
                }
                catch ( System.Exception ex )
                {
                    System.Windows.MessageBox.Show( ex.Message, StringProvider.GetString( "MessageBoxes_Exception" ),
                        MessageBoxButton.OK, MessageBoxImage.Exclamation );
                }
            }
        }

        #endregion

        #region Class lifecycle

        internal WindowUserInputDateTime( string strTitle, string strParameter, DateTime value ) {
            InitializeComponent();

            StrTitle = strTitle;
            StrParameter = strParameter;

            // Written to the field rather than through Value, because the pickers don't exist yet;
            // Window_Loaded applies it later.
            _value = value;
        }

        #endregion

        #region Class events subscribers

        private void Window_Loaded( object sender, RoutedEventArgs e ) {
            try
            {
                _dateTimeDate = new System.Windows.Forms.DateTimePicker();
                _dateTimeDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
                _dateTimeDate.Location = new System.Drawing.Point( 0, 0 );
                // Each picker is sized to its host's WPF Width and Height, cast to whole pixels.
                _dateTimeDate.Size = new System.Drawing.Size( (int)windowsFormsHostDate.Width, (int)windowsFormsHostDate.Height );
                windowsFormsHostDate.Child = _dateTimeDate;

                _dateTimeTime = new System.Windows.Forms.DateTimePicker();
                _dateTimeTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
                _dateTimeTime.Location = new System.Drawing.Point( 0, 0 );
                _dateTimeTime.Size = new System.Drawing.Size( (int)windowsFormsHostTime.Width, (int)windowsFormsHostTime.Height );
                // Spin buttons replace the drop-down calendar, so the time picker edits only the
                // time part.
                _dateTimeTime.ShowUpDown = true;
                windowsFormsHostTime.Child = _dateTimeTime;

                // Pushes the value stored by the constructor into both pickers now that they
                // exist.
                Value = _value;

                try
                {
                    if ( _dateTimeDate != null )
                    {
                        _dateTimeDate.Focus();
                    }
                }
                catch ( System.Exception ex )
                {
                    System.Windows.MessageBox.Show( ex.Message, StringProvider.GetString( "MessageBoxes_Exception" ),
                        MessageBoxButton.OK, MessageBoxImage.Exclamation );
                    return;
                }
            }
            catch
            {
            }
        }

        private void buttonOk_Click( object sender, RoutedEventArgs e ) {
            try
            {
                try
                {
                    DateTime dtmDate = _dateTimeDate.Value;
                    DateTime dtmTime = _dateTimeTime.Value;
                    // Drops milliseconds: a day from the date picker and 14:30:15 from the time
                    // picker give that day at 14:30:15.000. If the pickers were never created, the
                    // null access throws and is reported here.
                    _value = new DateTime( dtmDate.Year, dtmDate.Month, dtmDate.Day, dtmTime.Hour, dtmTime.Minute, dtmTime.Second );
                }
                catch ( System.Exception ex )
                {
                    System.Windows.MessageBox.Show( ex.Message, StringProvider.GetString( "MessageBoxes_Exception" ),
                        MessageBoxButton.OK, MessageBoxImage.Exclamation );
                    return;
                }
            }
            catch ( System.Exception ex )
            {
                System.Windows.MessageBox.Show( ex.Message, StringProvider.GetString( "MessageBoxes_Exception" ),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation );
                return;
            }

            this.DialogResult = true;
        }

        private void buttonCancel_Click( object sender, RoutedEventArgs e ) {
            this.DialogResult = false;
        }

        private void buttonSetCurrentTime_Click( object sender, RoutedEventArgs e ) {
            // Goes through the Value setter so both pickers show the current time; OK still
            // rebuilds the result from the pickers.
            this.Value = DateTime.Now;
        }

        #endregion

        #endregion
    }
}
