/*
 * Modal prompt for one value. The constructor sets the title, the label and the initial value, and
 * the value's runtime type decides how OK treats the input. Only a string value is shown in the
 * password box and read back from it; for other types OK only requires non-empty input.
 */
namespace BelmeRex {
    using CommonNamespace;
    using System;
    using System.Windows;

    /// <summary>
    /// Логика взаимодействия для WindowUserInputPassword.xaml
    /// </summary>
    public partial class WindowUserInputPassword : Window {
        private string _strTitle = "Title";
        private string _strParameter = "Enter the parameter";
        private object _value = "---";
        private Type _typeValue = null;

        //Свойства
        public string StrTitle {
            get { return _strTitle; }
            set {
                _strTitle = value;
                this.Title = _strTitle;
            }
        }

        public string StrParameter {
            get { return _strParameter; }
            set {
                _strParameter = value;
                this.textBlockParameter.Text = _strParameter;
            }
        }

        /// <summary>
        /// The type is recorded only for a non-null value, so with null OK does nothing. Only a
        /// string is copied into the password box.
        /// </summary>
        public object Value {
            get { return _value; }
            set {
                _value = value;
                if (_value != null) {
                    _typeValue = _value.GetType();
                    if (_typeValue != null) {
                        if (_typeValue == typeof(string)) {
                            this.textBoxValue.Password = (string)this._value;                       
                        }                     
                    }
                }
            }
        }

        //Конструкторы
        public WindowUserInputPassword(string strTitle, string strParameter, object value) {
            // InitializeComponent must run first because the property setters write to
            // textBlockParameter and textBoxValue.
            InitializeComponent();
            StrTitle = strTitle;
            StrParameter = strParameter;
            Value = value;
        }

        //Обработчики событий
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                this.textBoxValue.Focus();//Установка фокуса на текстовое поле
            } catch (Exception) {
            }
        }
        private void buttonOk_Click(object sender, RoutedEventArgs e) {
            if (_typeValue != null) {
                try {
                    // For a non-string value an empty box is refused and the dialog stays open.
                    if ((_typeValue != typeof(System.String)) && (textBoxValue.Password.Equals(""))) {
                        System.Windows.MessageBox.Show(StringProvider.GetString("Messages_ValueNotEntered"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    if (_typeValue == typeof(System.String))
                        _value = textBoxValue.Password;

                } catch (Exception ex) {
                    System.Windows.MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Setting DialogResult closes the modal dialog and makes ShowDialog return true;
                // for a string value the entered text is then available from Value.
                this.DialogResult = true;
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }

        private void checkBoxShow_Checked(object sender, RoutedEventArgs e) {            
            if(checkBoxShow.IsChecked.Value)
                textBoxValue.PasswordChar = ' ';
            else
                textBoxValue.PasswordChar = '*';
        }
    }    
}
