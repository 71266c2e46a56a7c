/*
 * Asks for one primitive value in a modal text-box dialog and returns it with the same runtime
 * type it was given. Setting Value records the value's type in _typeValue and shows the value as
 * text. On OK the text is parsed back to that type, so a caller who passes an int gets an int
 * back. Handled types are string, ushort, short, uint, int, float and double, with float and
 * double going through FloatFormatter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommonNamespace;


namespace BelmeRex {
    /// <summary>
    /// Interaction logic for WindowUserInputPrimitives.xaml
    /// </summary>
    public partial class WindowUserInputPrimitives : Window {
        #region Class context

        #region Class variables

        private string _strTitle = "Title";
        private string _strParameter = "Enter the parameter";
        private Object _value = "---";

        /// <summary>
        /// Runtime type of the last non-null Value; it drives both display and parsing. It stays
        /// null when the constructor is given null, and OK then does nothing.
        /// </summary>
        private Type _typeValue = null;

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
        public Object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // A null value leaves both the text box and _typeValue unchanged.
                if ( _value != null )
                {
                    _typeValue = _value.GetType();

                    if ( _typeValue != null )
                    {
                        // A type not listed in these branches still sets _typeValue but leaves the
                        // text box as it was; OK then keeps the original value and closes.
                        if ( _typeValue == typeof( string ) )
                        {
                            textBoxValue.Text = (string)_value;
                        }
                        else if ( _typeValue == typeof( ushort ) )
                        {
                            textBoxValue.Text = ( (ushort)_value ).ToString();
                        }
                        else if ( _typeValue == typeof( short ) )
                        {
                            textBoxValue.Text = ( (short)_value ).ToString();
                        }
                        else if ( _typeValue == typeof( uint ) )
                        {
                            textBoxValue.Text = ( (uint)_value ).ToString();
                        }
                        else if ( _typeValue == typeof( int ) )
                        {
                            textBoxValue.Text = ( (int)_value ).ToString();
                        }
                        else if ( _typeValue == typeof( float ) )
                        {
                            textBoxValue.Text = FloatFormatter.Set( (float)_value );
                        }
                        else if ( _typeValue == typeof( double ) )
                        {
                            textBoxValue.Text = FloatFormatter.SetD( (double)_value );
                        }
                    }
                }
            }
        }

        #endregion

        #region Class lifecycle

        public WindowUserInputPrimitives( string strTitle, string strParameter, Object value ) {
            InitializeComponent();

            StrTitle = strTitle;
            StrParameter = strParameter;

            // Set through the property so that _typeValue and the text are both set;
            // InitializeComponent must run first because the setters write to the controls.
            Value = value;
        }

        #endregion

        #region Class events subscribers

        private void Window_Loaded( object sender, RoutedEventArgs e ) {
            try
            {
                textBoxValue.Focus();
                if ( textBoxValue.Text != null )
                {
                    if ( ! textBoxValue.Text.Equals( "" ) )
                    {
                        // Puts the caret after the existing text, so typing continues it instead
                        // of inserting at the start.
                        textBoxValue.CaretIndex = textBoxValue.Text.Length;
                    }
                }
            }
            catch ( System.Exception )
            {
                // Do nothing
            }
        }

        private void buttonOk_Click( object sender, RoutedEventArgs e ) {
            // With no recorded type there is nothing to parse, and the dialog stays open.
            if ( _typeValue != null )
            {
                try
                {
                    if ( _typeValue != typeof( string ) )
                    {
                        // Empty input is rejected for non-string types with an informative message
                        // before parsing is tried; for strings, empty text is an accepted result.
                        if ( textBoxValue.Text.Equals( "" ) )
                        {
                            System.Windows.MessageBox.Show( StringProvider.GetString( "Messages_ValueNotEntered" ), 
                            StringProvider.GetString( "MessageBoxes_Information" ), MessageBoxButton.OK, MessageBoxImage.Asterisk );
                            return;
                        }
                    }

                    if ( _typeValue == typeof( string ) )
                    {
                        _value = textBoxValue.Text;
                    }
                    else if ( _typeValue == typeof( ushort ) )
                    {
                        // Parse throws on non-numeric or out-of-range text, such as "70000" or
                        // "-1" for ushort, and the catch below keeps the dialog open.
                        _value = ushort.Parse( textBoxValue.Text );
                    }
                    else if ( _typeValue == typeof( short ) )
                    {
                        _value = short.Parse( textBoxValue.Text );
                    }
                    else if ( _typeValue == typeof( uint ) )
                    {
                        _value = uint.Parse( textBoxValue.Text );
                    }
                    else if ( _typeValue == typeof( int ) )
                    {
                        _value = int.Parse( textBoxValue.Text );
                    }
                    else if ( _typeValue == typeof( float ) )
                    {
                        _value = FloatFormatter.Get( textBoxValue.Text );
                    }
                    else if ( _typeValue == typeof( double ) )
                    {
                        _value = FloatFormatter.GetD( textBoxValue.Text );
                    }
                }
                catch ( System.Exception ex )
                {
                    System.Windows.MessageBox.Show( ex.Message, StringProvider.GetString( "MessageBoxes_Exception" ), MessageBoxButton.OK,
                        MessageBoxImage.Exclamation );
                    return;
                }

                // Reached after a successful parse, or for a type without a parse branch, which
                // keeps the original value.
                this.DialogResult = true;
            }
        }

        private void buttonCancel_Click( object sender, RoutedEventArgs e ) {
            this.DialogResult = false;
        }

        #endregion

        #endregion
    }
}
