/*
 * A row control that hands out its XAML-defined labels and buttons through getter-only properties,
 * so other code can fill their text and attach click handlers while the elements themselves stay
 * fixed; its visibility-change handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;



namespace BelmeRex.Controls
{
    /// <summary>
    /// Interaction logic for OneItemTestControl.xaml
    /// </summary>
    public partial class OneItemTestControl : UserControl
    {
        public OneItemTestControl()
        {
            InitializeComponent();
        }

        //-----------------------------------------------------
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        //-----------------------------------------------------
        public Label Col1Label      { get { return labelCol1; } }
        public Label Col2Label      { get { return labelCol2; } }
        public Button ButtonCheck   { get { return buttonCheck; } }
        public Label Col4Label      { get { return labelCol4; } }
        public Button ButtonExtra   { get { return buttonExtra; } }
        }
    }
