/*
 * A header strip whose text label sits between two line borders in a grid. Each dependency
 * property has a static change callback that casts the sender back to PanelHeader and copies the
 * new value onto one named element: the label's content, foreground or font size, both borders'
 * brush, or the width of the left or right column. WPF runs these callbacks only when the
 * effective value changes, so the registered defaults are not pushed onto the elements. Until a
 * property is set to something else, the elements show whatever the XAML gave them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommonNamespace;



namespace BelmeRex.Controls
{
    /// <summary>
    /// Interaction logic for PanelHeader.xaml
    /// </summary>
    public partial class PanelHeader : UserControl
        {
        #region MyText Property...
        public string MyText
            {
            get { return (string)GetValue(MyTextProperty); }
            set { SetValue(MyTextProperty, value); }
            }
        /// <summary>
        /// Default "XXX" is what MyText reads back, not necessarily what the label shows, since the
        /// callback does not run for the default.
        /// </summary>
        public static readonly DependencyProperty MyTextProperty =
            DependencyProperty.Register("MyText", typeof(string), typeof(PanelHeader), new PropertyMetadata("XXX", MyTextChanged));

        private static void MyTextChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
            {
            PanelHeader v = (PanelHeader)depObj;
            Label label = v.text;
            // Setting MyText to null clears the label's content.
            label.Content = args.NewValue as string;
            }
        #endregion


        #region MyLineColor Property...
        public Brush MyLineColor
            {
            get { return (Brush)this.GetValue(MyLineColorProperty); }
            set { this.SetValue(MyLineColorProperty, value); }
            }
        /// <summary>
        /// One brush feeds both lines, so setting MyLineColor recolors left and right together; the
        /// default is Green.
        /// </summary>
        public static readonly DependencyProperty MyLineColorProperty =
            DependencyProperty.Register("MyLineColor", typeof(Brush), typeof(PanelHeader), new PropertyMetadata(Brushes.Green, MyLineColorChanged));

        private static void MyLineColorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
            {
            PanelHeader v = (PanelHeader) depObj;
            Border leftLine = v.leftLine;
            Border rightLine = v.rightLine;
            leftLine.BorderBrush = (Brush)args.NewValue;
            rightLine.BorderBrush = (Brush)args.NewValue;
            }
        #endregion


        #region MyTextColor Property...
        public Brush MyTextColor
            {
            get { return (Brush)this.GetValue(MyTextColorProperty); }
            set { this.SetValue(MyTextColorProperty, value); }
            }
        /// <summary>
        /// Separate from MyLineColor, so text and lines can differ even though both default to
        /// Green.
        /// </summary>
        public static readonly DependencyProperty MyTextColorProperty =
            DependencyProperty.Register("MyTextColor", typeof(Brush), typeof(PanelHeader), new PropertyMetadata(Brushes.Green, MyTextColorChanged));

        private static void MyTextColorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
            {
            PanelHeader v = (PanelHeader)depObj;
            Label label = v.text;
            label.Foreground = (Brush)args.NewValue;
            }
        #endregion


        #region MyTextSize Property...
        public double MyTextSize
            {
            get { return (double)this.GetValue(MyTextSizeProperty); }
            set { this.SetValue(MyTextSizeProperty, value); }
            }
        /// <summary>
        /// The default must be a double literal such as 10.0; an int default would make
        /// registration throw because its type would not match typeof(double).
        /// </summary>
        public static readonly DependencyProperty MyTextSizeProperty =
            DependencyProperty.Register("MyTextSize", typeof(double), typeof(PanelHeader), new PropertyMetadata(10.0, MyTextSizeChanged));

        private static void MyTextSizeChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
            {
            PanelHeader v = (PanelHeader)depObj;
            Label label = v.text;
            label.FontSize = (double)args.NewValue;
            }
        #endregion


        #region MyLeftLineWidth Property...
        public GridLength MyLeftLineWidth
            {
            get { return (GridLength)this.GetValue(MyLeftLineWidthProperty); }
            set { this.SetValue(MyLeftLineWidthProperty, value); }
            }
        /// <summary>
        /// GridLength.Auto sizes the column to its content; a star value such as new GridLength(1,
        /// GridUnitType.Star) instead lets the line take a share of the spare width.
        /// </summary>
        public static readonly DependencyProperty MyLeftLineWidthProperty =
            DependencyProperty.Register("MyLeftLineWidth", typeof(GridLength), typeof(PanelHeader), new PropertyMetadata(GridLength.Auto, MyLeftLineWidthChanged));

        private static void MyLeftLineWidthChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
            {
            PanelHeader v = (PanelHeader)depObj;
            ColumnDefinition cd = v.leftSegment;
            // The value goes straight onto the grid's ColumnDefinition, so the new width is
            // applied on the next layout pass.
            cd.Width = (GridLength)args.NewValue;
            }
        #endregion


        #region MyRightLineWidth Property...
        public GridLength MyRightLineWidth
            {
            get { return (GridLength)this.GetValue(MyRightLineWidthProperty); }
            set { this.SetValue(MyRightLineWidthProperty, value); }
            }
        public static readonly DependencyProperty MyRightLineWidthProperty =
            DependencyProperty.Register("MyRightLineWidth", typeof(GridLength), typeof(PanelHeader), new PropertyMetadata(GridLength.Auto, MyRightLineWidthChanged));

        private static void MyRightLineWidthChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
            {
            PanelHeader v = (PanelHeader)depObj;
            ColumnDefinition cd = v.rightSegment;
            cd.Width = (GridLength)args.NewValue;
            }
        #endregion


        //-----------------------------------------------------------------
        public PanelHeader()
            {
            // The named elements the callbacks write to exist only after this call.
            InitializeComponent();
            }
        }
    }
