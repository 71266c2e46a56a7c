/*
 * Dialog for editing a battery count and a battery capacity. The constructor stores the starting
 * values, Window_Loaded writes them into the two text boxes, and OK parses both boxes back.
 * Callers read BatCnt and BatCapacity after the dialog returns true. Any parse error shows the
 * exception text in a message box and leaves the dialog open.
 */
using System;
using System.Text;
using System.Windows;
using CommonNamespace;

namespace BelmeRex
{
    /// <summary>
    /// Логика взаимодействия для WindowUserInputBattery.xaml
    /// </summary>
    public partial class WindowUserInputBattery : Window
    {
        private float _batCapacity;
        private int _batCnt;
        
        public float BatCapacity { get { return _batCapacity; } set { _batCapacity = value; } }
        public int BatCnt { get { return _batCnt; } set { _batCnt = value; } }


        internal WindowUserInputBattery(float batCapacity, int batCnt)
        {
            InitializeComponent();
            BatCapacity = batCapacity;
            BatCnt = batCnt;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    textBoxBatteryCnt.Text = _batCnt.ToString();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // If the count cannot be displayed, the capacity box is never filled.
                    return;
                }

                try
                {
                    // The capacity is displayed with one decimal place, so a value such as 12.34
                    // shows as 12.3.
                    textBoxBatteryCapacity.Text = FloatFormatter.Set(_batCapacity, "F1");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            catch (Exception)
            {
            }


        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    // Uses the current culture. Text such as "abc" raises FormatException and
                    // "3000000000" raises OverflowException, and either one keeps the dialog open.
                    _batCnt = int.Parse(textBoxBatteryCnt.Text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                try
                {
                    // If this step fails, _batCnt already holds the newly parsed count, so BatCnt
                    // reflects the edit even though DialogResult is never set to true.
                    _batCapacity = FloatFormatter.Get(textBoxBatteryCapacity.Text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Reached only when both fields parsed; setting DialogResult closes a modal dialog.
            this.DialogResult = true;

        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the fields as they were when the dialog was closed.
            this.DialogResult = false;
        }

    }
}
