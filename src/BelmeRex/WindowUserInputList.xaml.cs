/*
 * Lets the user pick one entry from a ListDescriptor in a modal combo box dialog. Setting List
 * rebuilds the combo items in descriptor order, so combo index i is descriptor index i, and
 * setting Value selects the index that the descriptor's Find returns. On OK, the internal value at
 * the chosen index becomes Value. The constructor sets List before Value so that the initial
 * selection can be found.
 */
using System.Windows;
using System.Windows.Controls;
using CommonNamespace;


namespace BelmeRex {
    /// <summary>
    /// Interaction logic for WindowUserInputList.xaml
    /// </summary>
    public partial class WindowUserInputList : Window {
        #region Class context

        #region Class variables

        private string _strTitle = "Title";
        private string _strParameter = "Choose the parameter";
        private ListDescriptor _list = null;
        /// <summary>
        /// Internal value, not display text, of the current choice; replaced on OK.
        /// </summary>
        private object _value = null;

        #endregion
        #region Class properties

        public string StrTitle {
            get {
                return _strTitle;
            }
            set {
                _strTitle = value;
                base.Title = _strTitle;
            }
        }

        public string StrParameter {
            get {
                return _strParameter;
            }
            set {
                _strParameter = value;
                textBlockParameter.Text = _strParameter;
            }
        }

        internal ListDescriptor List {
            get {
                return _list;
            }
            set {
                _list = value;

                // Clearing first makes a new list replace the items rather than extend them, and
                // it drops the current selection, so Value has to be set again afterwards.
                comboBoxValue.Items.Clear();
                if ( _list != null )
                {
                    for ( int i = 0; i < _list.GetLength(); i++ )
                    {
                        // Each item pairs the display text with the internal value at the same
                        // index.
                        comboBoxValue.Items.Add( new WindowUserInputList_Value( _list.GetValueDisplay( i ), _list.GetValueInternal( i ) ) );
                    }
                }
            }
        }

        public object Value {
            get {
                return _value;
            }
            set {
                _value = value;
                // Selects the matching item at once, so List must already be set.
                SetValue();
            }
        }

        #endregion
        #region Class inner types

        /// <summary>
        /// Combo item that pairs the display text, returned by ToString for the combo box, with the
        /// internal value.
        /// </summary>
        public class WindowUserInputList_Value {
            private string _valDisplay = null;
            private object _valInternal = null;

            public string ValueDisplay {
                get {
                    return _valDisplay;
                }
                set {
                    _valDisplay = value;
                }
            }

            public object ValueInternal {
                get {
                    return _valInternal;
                }
                set {
                    _valInternal = value;
                }
            }

            internal WindowUserInputList_Value( string valDisplay, object valInternal ) {
                _valDisplay = valDisplay;
                _valInternal = valInternal;
            }
            
            override
            public string ToString() {
                return _valDisplay;
            }
        }

        #endregion

        #region Class lifecycle

        internal WindowUserInputList( string strTitle, string strParameter, object value,
            ListDescriptor list ) {
            InitializeComponent();

            StrTitle = strTitle;
            StrParameter = strParameter;

            // List first: SetValue looks the value up in _list and selects among the items filled
            // here; in the reverse order nothing would be selected.
            List = list;
            Value = value;
        }

        #endregion

        #region Class implementation

        private void SetValue() {
            try
            {
                if ( _value != null && _list != null )
                {
                    int ix;
                    // The result of Find is used directly as the combo index, which relies on the
                    // items being added in descriptor order; -1 is treated as not found and clears
                    // the selection.
                    if ( ( ix = _list.Find( _value ) ) != -1 )
                    {
                        comboBoxValue.SelectedIndex = ix;
                    }
                    else
                    {
                        comboBoxValue.SelectedIndex = -1;
                    }
                }
                else
                {
                    // With no value or no list, the selection is cleared.
                    comboBoxValue.SelectedIndex = -1;
                }
            }
            catch ( System.Exception ex )
            {
                MessageBox.Show( ex.Message, StringProvider.GetString( "MessageBoxes_Exception" ),
                MessageBoxButton.OK, MessageBoxImage.Exclamation );
            }
        }

        #endregion

        #region Class events subscribers

        private void Window_Loaded( object sender, RoutedEventArgs e ) {
            try
            {
                comboBoxValue.Focus();
            }
            catch ( System.Exception )
            {
                // Do nothing
            }
        }

        private void buttonOk_Click( object sender, RoutedEventArgs e ) {
            try
            {
                // A selection is required only when both an initial value and a list were given.
                // With no initial value, a chosen item is taken; with none chosen, OK closes with Value unchanged.
                if ( _list != null && ( _value != null || comboBoxValue.SelectedIndex != -1 ) )
                {
                    if ( comboBoxValue.SelectedIndex == -1 )
                    {
                        MessageBox.Show( StringProvider.GetString( "Messages_ValueNotChosen" ),
                            StringProvider.GetString( "MessageBoxes_Information" ), MessageBoxButton.OK, MessageBoxImage.Asterisk );
                        return;
                    }

                    // Reads the internal value from the descriptor at the selected index, not from
                    // the item; the items were built from these same indexes.
                    _value = _list.GetValueInternal( comboBoxValue.SelectedIndex );
                }
            }
            catch ( System.Exception ex )
            {
                MessageBox.Show( ex.Message, StringProvider.GetString( "MessageBoxes_Exception" ), MessageBoxButton.OK,
                    MessageBoxImage.Exclamation );
                return;
            }

            // Also reached when _list is null, which leaves Value as it was given.
            this.DialogResult = true;
        }

        private void buttonCancel_Click( object sender, RoutedEventArgs e ) {
            this.DialogResult = false;
        }

        #endregion

        #endregion
    }
}
