/*
 * Edits a pair of SMS informer messages, one for the on state and one for the off state, each with
 * an enable check box. Values are staged in the properties. A caller sets them, then calls
 * SetValues to show them. After GetValues succeeds, the caller reads the edited values back from
 * the same properties.
 */
using static BelmeRex.Modem.ModemDevice_Settings;
using System;
using System.Windows.Controls;

namespace BelmeRex.Controls
{
    public partial class SMSInformerControl : UserControl
    {
        public SMSInformerControl()
        {
            this.InitializeComponent();

            // Limits each text box to one character less than STR_DP_INFORMER_LENGTH.
            textBoxOnState.MaxLength = ModemDevice_Settings_SMS.ModemDevice_Settings_SMS_DPInformer.STR_DP_INFORMER_LENGTH - 1;
            textBoxOffState.MaxLength = ModemDevice_Settings_SMS.ModemDevice_Settings_SMS_DPInformer.STR_DP_INFORMER_LENGTH - 1;
        }

        public bool EnableOn { get => _enableOn; set => _enableOn = value; }
        public string OnMessage { get => _onMessage; set => _onMessage = value; }

        public bool EnableOff { get => _enableOff; set => _enableOff = value; }
        public string OffMessage { get => _offMessage; set => _offMessage = value; }


        private bool _enableOn = true;
        private string _onMessage = "";
        private bool _enableOff = true;
        private string _offMessage = "";

        /// <summary>
        /// Copies the staged fields into the controls, so the properties must be set first. Both
        /// check boxes start ticked and both texts start empty if nothing was set.
        /// </summary>
        internal void SetValues()
        {
            try
            {
                checkBoxOnState.IsChecked = _enableOn;
                textBoxOnState.Text = _onMessage;
                checkBoxOffState.IsChecked = _enableOff;
                textBoxOffState.Text = _offMessage;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// IsChecked.Value throws when a check box holds no value. The exception is shown and false
        /// is returned, and any fields copied before it keep their new values.
        /// </summary>
        internal bool GetValues()
        {
            try
            {
                _enableOn = checkBoxOnState.IsChecked.Value;
                _onMessage = textBoxOnState.Text;
                _enableOff = checkBoxOffState.IsChecked.Value;
                _offMessage = textBoxOffState.Text;
            }
            catch (Exception ex)
            {
                WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                return false;
            }

            return true;
        }

    }
}
