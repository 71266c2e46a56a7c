/*
 * A card that shows one SIM slot's state from a modem's settings and status. The caller sets Sim,
 * Settings and Status and then calls UpdateData. UpdateData counts the SIMs enabled in the
 * settings, colors the slot label, picks the active or passive icon, and fills the operator name
 * and a five-step signal bar. The two icons are static: the first card builds them and all later
 * cards share them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using CommonNamespace;
using BelmeRex.Modem;



namespace BelmeRex.Controls
{
    /// <summary>
    /// Interaction logic for SIMCardControl.xaml
    /// </summary>
    public partial class SIMCardControl : UserControl
    {
        #region Fields...
        /// <summary>
        /// Zero-based slot index: 0 is shown as SIM1 and reads the SIM1 status fields, and any
        /// other value reads the SIM2 fields.
        /// </summary>
        private int _sim;
        /// <summary>
        /// Both stay null until assigned; a null here makes UpdateData throw inside its try, so the
        /// card is left partly or wholly unrefreshed.
        /// </summary>
        private ModemDevice_Settings _settings = null;
        private ModemDevice_Status _status = null;

        /// <summary>
        /// Shared by all instances and loaded by the first constructor, from resources in the
        /// BelmeRex assembly.
        /// </summary>
        private static BitmapImage _pngSIMActive = null;
        private static BitmapImage _pngSIMPassive = null;
        #endregion


        #region Properties...
        public int Sim
        {
            get { return _sim; }
            set { _sim = value; }
        }
        internal ModemDevice_Settings Settings
        {
            get { return _settings; }
            set { _settings = value; }
            }
        internal ModemDevice_Status Status
            {
            get { return _status; }
            set { _status = value; }
            }
        #endregion


        //-----------------------------------------------------------------
        public SIMCardControl()
        {
            InitializeComponent();

            // Only the first card constructed builds the images; later cards reuse the same
            // instances.
            if (_pngSIMActive == null)
                _pngSIMActive = new BitmapImage(new Uri(@"/BelmeRex;component/Resources/Pics/Sims/sim_a.png", UriKind.Relative));
            if (_pngSIMPassive == null)
                _pngSIMPassive = new BitmapImage(new Uri(@"/BelmeRex;component/Resources/Pics/Sims/sim_p.png", UriKind.Relative));
            }

        //-----------------------------------------------------------------
        public void UpdateData()
            {
            int i;
            int ActiveSIM = 0;
            byte Signal = 0;
            // Placeholder text used wherever no operator name can be shown.
            string EmptyStr = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");

            // Any exception, for example from null Settings or Status, is swallowed; elements set
            // before the failure keep their new values and the rest keep the old ones.
            try
                {
                // Counts enabled SIMs; Active values {1, 0} give ActiveSIM = 1 and {1, 1} give 2.
                for(i=0; i<_settings.Sim.Length; i++)
                    {
                    if (_settings.Sim[i].Active != 0)
                        ActiveSIM += 1;
                    }

                labelSIM.Content = String.Format("SIM{0}", _sim + 1);
                // Dark green only when GSM is on and the modem reports this slot as the active
                // one; otherwise dark gray.
                labelSIM.Foreground = _status.GsmOn != 0 && _status.ActiveSim == _sim ? Brushes.DarkGreen : Brushes.DarkGray;

                // The active icon also needs at least one SIM enabled, so with none enabled every
                // card shows the passive icon.
                if (_status.ActiveSim == _sim && ActiveSIM > 0)
                    imageSIM.Source = _pngSIMActive;
                else
                    imageSIM.Source = _pngSIMPassive;

                if (ActiveSIM > 0)
                    {
                    // Details appear for the active slot, or for the other slot when exactly two
                    // SIMs are enabled. Example: with one SIM enabled and slot 0 active, the card
                    // for slot 1 goes to the else branch and shows no signal.
                    if (_status.ActiveSim == _sim ||
                        (_status.ActiveSim != _sim && ActiveSIM == 2))
                        {
                        string str = _sim == 0 ? _status.OperatorNameSIM1 : _status.OperatorNameSIM2;
                        if (str != null)
                            labelOperator.Content = str;
                        else
                            labelOperator.Content = EmptyStr;
                        // Levels 1 to 5 fill the bar in steps of 20, so level 3 gives 60 in
                        // goldenrod; level 1 is pink, and 4 and 5 are dark green.
                        Signal = (_sim == 0) ? _status.SignalStrengthSIM1 : _status.SignalStrengthSIM2;
                        switch (Signal)
                            {
                            case 1:
                                labelDbm.Content         = ModemDevice_Status.StrGSMSignal[Signal];
                                labelDbm.Foreground      = Brushes.Pink;
                                progressSignalLevel.Value = 20;
                                progressSignalLevel.Foreground = Brushes.Pink;
                                break;
                            case 2:
                                labelDbm.Content         = ModemDevice_Status.StrGSMSignal[Signal];
                                labelDbm.Foreground      = Brushes.Goldenrod;
                                progressSignalLevel.Value = 40;
                                progressSignalLevel.Foreground = Brushes.Goldenrod;
                                break;
                            case 3:
                                labelDbm.Content         = ModemDevice_Status.StrGSMSignal[Signal];
                                labelDbm.Foreground      = Brushes.Goldenrod;
                                progressSignalLevel.Value = 60;
                                progressSignalLevel.Foreground = Brushes.Goldenrod;
                                break;
                            case 4:
                                labelDbm.Content         = ModemDevice_Status.StrGSMSignal[Signal];
                                labelDbm.Foreground      = Brushes.DarkGreen;
                                progressSignalLevel.Value = 80;
                                progressSignalLevel.Foreground = Brushes.DarkGreen;
                                break;
                            case 5:
                                labelDbm.Content         = ModemDevice_Status.StrGSMSignal[Signal];
                                labelDbm.Foreground      = Brushes.DarkGreen;
                                progressSignalLevel.Value = 100;
                                progressSignalLevel.Foreground = Brushes.DarkGreen;
                                break;
                            case 0:
                            default:
                                // Any value above 5 is reset to 0 first, so StrGSMSignal is
                                // indexed at 0 rather than out of range.
                                Signal = 0;
                                labelDbm.Content         = ModemDevice_Status.StrGSMSignal[Signal];
                                labelDbm.Foreground      = Brushes.Red;
                                progressSignalLevel.Value = 0;
                                progressSignalLevel.Foreground = Brushes.Red;
                                break;
                            }
                        }
                    else
                        {
                        // Same empty-signal display as level 0, plus the operator cleared.
                        labelDbm.Content = ModemDevice_Status.StrGSMSignal[0];
                        labelDbm.Foreground = Brushes.Red;
                        progressSignalLevel.Value = 0;
                        progressSignalLevel.Foreground = Brushes.Red;
                        labelOperator.Content = EmptyStr;
                        }
                    }
                else
                    {
                    labelDbm.Content = ModemDevice_Status.StrGSMSignal[0];
                    labelDbm.Foreground = Brushes.Red;
                    progressSignalLevel.Value = 0;
                    progressSignalLevel.Foreground = Brushes.Red;
                    labelOperator.Content = EmptyStr;
                    }
                }
            catch (Exception)
                {
                }
            }
    }
}
