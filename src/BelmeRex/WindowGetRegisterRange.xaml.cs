/*
 * Dialog that asks for a range of records to read, showing how many are available along with
 * prefilled start and end values. The properties write their values into the label and text boxes.
 * OK parses the text boxes, checks the range and closes the dialog only when the check passes.
 * Callers read ReadFrom and ReadTo afterwards.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using BelmeRex;
using CommonNamespace;

namespace BelmeRex
{
    public partial class WindowGetRegisterRange : Window
    {
        private UInt32 _recordsAvailable;
        /// <summary>
        /// Setting this also updates the label, so the upper bound checked in GetValues matches
        /// what the user sees.
        /// </summary>
        public UInt32 RecordssAvailable { get { return _recordsAvailable; } set { _recordsAvailable = value; this.labelRecordsAvailable.Content = string.Format("{0}", _recordsAvailable); } }

        private UInt32 _readFrom;
        public UInt32 ReadFrom { get { return _readFrom; } set { _readFrom = value; this.textReadFrom.Text = string.Format("{0}", _readFrom); } }

        private UInt32 _readTo;
        public UInt32 ReadTo { get { return _readTo; } set { _readTo = value; this.textReadTo.Text = string.Format("{0}", _readTo); } }

        public WindowGetRegisterRange(UInt32 recordsAvailable, UInt32 readFrom, UInt32 readTo)
        {
            InitializeComponent();

            RecordssAvailable = recordsAvailable;
            ReadFrom = readFrom;
            ReadTo = readTo;
        }

        internal static void ShowExceptionMessageBox(string msg)
        {
            MessageBox.Show(msg, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        internal static void ShowInformationMessageBox(string msg)
        {
            MessageBox.Show(msg, StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Builds the localized not-chosen text followed by the parameter in quotes, for example
        /// text ("Port").
        /// </summary>
        internal static string FormatNotChosenMessage(string parameter)
        {
            string msg = string.Format("{0} (\"{1}\")", StringProvider.GetString("AppSettings_ParameterNotChosen"), parameter);

            return msg;
        }


        private void SetValues()
        {

        }

        /// <summary>
        /// Rejects the input when either box is not a whole number within UInt32 range, when the
        /// end exceeds the available count, or when the start exceeds the end. For example, with
        /// 100 available, 10 to 120 fails and 10 to 100 passes.
        /// </summary>
        private bool GetValues()
        {
            try
            {
                UInt32 readFrom = UInt32.Parse(this.textReadFrom.Text);

                UInt32 readTo = UInt32.Parse(this.textReadTo.Text);

                if (readTo > _recordsAvailable)
                {
                    MessageBox.Show(StringProvider.GetString("WindowGetRegisterRange_ReadToMustnotBeMoreAvailable"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                if (readFrom > readTo)
                {
                    MessageBox.Show(StringProvider.GetString("WindowGetRegisterRange_ReadFromMustnotBeMoreReadTo"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                // Writes the backing fields rather than the properties, so the text boxes are not
                // reformatted on success.
                this._readFrom = readFrom;
                this._readTo = readTo;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Leaving DialogResult unset on failure keeps the dialog open for correction.
            if (GetValues())
                DialogResult = true;
        }

    }
}
