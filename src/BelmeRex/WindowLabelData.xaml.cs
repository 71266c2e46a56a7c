/*
 * Window for printing product labels. The user picks a starting serial number and a count, sees a
 * scaled preview of one label, and prints one page per serial. The serial and count are read from
 * an XML file at startup and written back before each print. The preview and every printed page
 * are LabelDataControl instances filled by the same Create helpers, so both show the same model,
 * formatted serial and QR text. Printing goes through a WPF print dialog whose page numbers map
 * one to one onto the serial list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using BelmeRex;
using BelmeRex.Controls;
using CommonNamespace;

namespace BelmeRex
{
    public partial class WindowLabelData : Window
    {
        /// <summary>
        /// First LabelDataControl found in the preview grid; stays null if the grid holds none.
        /// </summary>
        private LabelDataControl _qrCodeCtrl = null;

        private string _workFolder = "";

        private WindowLabelData_Data _data;


        public WindowLabelData()
        {
            // The settings paths below are built from this folder, so it must be set before
            // ReStoreData runs.
            _workFolder = App.StartupPath;

            InitializeComponent();

            for (int i = 0; i < this.gridQRCodeHolder.Children.Count; i++)
            {
                if (this.gridQRCodeHolder.Children[i].GetType() == typeof(LabelDataControl))
                {
                    _qrCodeCtrl = (LabelDataControl)this.gridQRCodeHolder.Children[i];
                    break;
                }
            }

            // ReStoreData yields null when the file is missing or unreadable; in that case the
            // defaults of serial 1 and quantity 1 are used.
            if ((_data = ReStoreData()) == null)
                _data = new WindowLabelData_Data();

            // D8 pads to eight digits, so serial 42 shows as 00000042.
            this.textBoxSerial.Text = _data.Serial.ToString("D8");

            this.textBoxQuantity.Text = _data.Quantity.ToString();
        }

        
        /// <summary>
        /// Paths are joined with backslashes, giving StartupPath\Settings\Exe\printlabels.txt for
        /// the stored label data.
        /// </summary>
        public String FOLDER_Settings { get { return _workFolder + @"\Settings"; } }
        
        public String FOLDER_Settings_Exe { get { return FOLDER_Settings + @"\Exe"; } }

        //==========================================================================================================
        public String PATH_PrintLabelsData { get { return FOLDER_Settings_Exe + @"\printlabels.txt"; } }

        
        //==========================================================================================================
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void gridQRCodeHolder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateQRCodeCtrl();
        }

        private string CreateSerial(uint serial)
        {
            // Prefixes the number sign and pads to eight digits, so 1234 becomes №00001234.
            return string.Format("№{0}", serial.ToString("D8"));
        }

        private string CreateModel()
        {
            return "АСТ-011";
        }

        private string CreateProtection()
        {
            return "IP67";
        }

        /// <summary>
        /// Joins five space-separated parts: a fixed organization string, the model from
        /// CreateModel, the protection class from CreateProtection, the serial from CreateSerial
        /// and a fixed web address.
        /// </summary>
        private string CreateQrCodeContent(string strModel, string strProtection, uint serial)
        {
            return string.Format("{0} {1} {2} {3} {4}",
                "ООО \"ТЕРМОТРОНИК\"",
                CreateModel(),
                CreateProtection(),
                CreateSerial(serial),
                "valvotia.ru"
                );
        }

        /// <summary>
        /// Refreshes the preview from the serial text box and scales it to fill the holder's
        /// height. Any failure, such as non-numeric text, is swallowed and the preview keeps its
        /// last content.
        /// </summary>
        private void UpdateQRCodeCtrl()
        {
            try
            {
                UInt32 serial = UInt32.Parse(this.textBoxSerial.Text);

                double dstWidth = this.gridQRCodeHolder.ActualWidth;
                double dstHeight = this.gridQRCodeHolder.ActualHeight;

                double lblWidth = 0, lblHeight = 0;
                double coeff = 0;

                LabelDataControl ctrl = this._qrCodeCtrl;

                lblWidth = ctrl.InitialWidth;
                lblHeight = ctrl.InitialHeight;

                // Height alone sets the scale, which is applied to both axes to keep proportions;
                // a 300-unit-high holder and a 150-unit label give a factor of 2.
                coeff = dstHeight / lblHeight;

                ctrl.Model = CreateModel();
                ctrl.Serial = CreateSerial(serial);
                ctrl.QrCodeContent = CreateQrCodeContent(ctrl.Model, CreateProtection(), serial);

                this._qrCodeCtrl.LayoutTransform = new ScaleTransform(coeff, coeff);
            }
            catch (Exception ex)
            {

            }
        }

        private void buttonSerialUp_Click(object sender, RoutedEventArgs e)
        {
            ChangeNumber(true);
        }

        private void buttonSerialDown_Click(object sender, RoutedEventArgs e)
        {
            ChangeNumber(false);
        }

        /// <summary>
        /// dir true steps up and false steps down, clamped to 0 and UInt32.MaxValue; unparsable
        /// text leaves the box unchanged.
        /// </summary>
        private void ChangeNumber(bool dir)
        {
            try
            {
                UInt32 value = UInt32.Parse(this.textBoxSerial.Text);

                if (dir)
                {
                    if (value < UInt32.MaxValue)
                        value++;
                }
                else
                {
                    if (value > 0)
                        value--;
                }

                // Keeps the eight-digit padding so the box matches the format used at startup.
                this.textBoxSerial.Text = value.ToString("D8");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the settings file cannot be loaded, because
        /// Serializer.Load catches all errors.
        /// </summary>
        internal WindowLabelData_Data ReStoreData()
        {
            WindowLabelData_Data data = null;

            data = WindowLabelData_Data.Load(this.PATH_PrintLabelsData);

            return data;
        }
        //==========================================================================================================

        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int i;
                List<UInt32> serials = new List<UInt32>();

                // Parsing happens before saving, so a bad serial or count throws into the silent
                // catch and nothing is saved or printed.
                _data.Serial = UInt32.Parse(this.textBoxSerial.Text);
                _data.Quantity = UInt32.Parse(this.textBoxQuantity.Text);

                // Storing the values first lets the next opening of this window start from them,
                // even if the print dialog is then cancelled.
                _data.Save(this.PATH_PrintLabelsData);

                if (_data.Quantity > 0)
                {
                    // Builds consecutive serials from the start value; serial 5 with quantity 3
                    // gives 5, 6 and 7.
                    for (i = 0; i < _data.Quantity; i++)
                    {
                        serials.Add((uint)(_data.Serial + i));
                    }
                }

                OnPrint(serials);

            }
            catch (Exception)
            {
            }
        }

        private void textBoxSerial_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateQRCodeCtrl();
        }

        //==========================================================================================================
        //==========================================================================================================
        internal void OnPrint(List<UInt32> serials)
        {
            try
            {
                // Fixed layout choices for this print: labels at the top-left with no offset and
                // at full size.
                double _leftOffset = 0.0;
                double _rightOffset = 0.0;
                bool _center = false;
                double _zoom = 100.0;

                System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();

                printDlg.UserPageRangeEnabled = true;

                printDlg.MinPage = 1;

                // One page is built per serial, so page n carries the nth serial in the list.
                printDlg.MaxPage = (uint)serials.Count;

                bool? ok = printDlg.ShowDialog();

                if (ok == true)
                {
                    // When the user did not pick pages, the range covers every page from MinPage
                    // to MaxPage.
                    PageRange _printPageRange = printDlg.PageRangeSelection == PageRangeSelection.UserPages ? printDlg.PageRange : new PageRange((int)printDlg.MinPage, (int)printDlg.MaxPage);

                    // The document is built for all serials, and the paginator then limits output
                    // to the chosen range.
                    var paginator = new PageRangeDocumentPaginator(this.CreateFixedDocument(serials, printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight, _leftOffset, _rightOffset, _center, _zoom).DocumentPaginator, _printPageRange);

                    printDlg.PrintDocument(paginator, "ASTLabel");
                }

            }
            catch (Exception ex)
            {
                ShowExceptionMessageBox(ex);
            }
        }

        private FixedDocument CreateFixedDocument(List<UInt32> serials, double pageWidth, double pageHeight, double LeftOffset, double RightOffset, bool Center, double Zoom)
        {
            // Each serial gets its own FixedPage of the printable size holding one freshly built
            // label. An error shows a message and returns the document with whatever pages were
            // added before it.
            int i;

            Grid gridContent = null;
            FixedPage page = null;

            LabelDataControl lblCtrl = null;

            FixedDocument fixedDoc = null;

            // Zoom arrives as a percentage, so 100 becomes a scale of 1.0.
            double _zoom = Zoom / 100.0;

            try
            {
                fixedDoc = new FixedDocument();
                fixedDoc.DocumentPaginator.PageSize = new Size(pageWidth, pageHeight);

                for (i = 0; i < serials.Count; i++)
                {
                    lblCtrl = new LabelDataControl();

                    lblCtrl.Model = CreateModel();
                    lblCtrl.Serial = CreateSerial(serials[i]);
                    lblCtrl.QrCodeContent = CreateQrCodeContent(CreateModel(), CreateProtection(), serials[i]);
                    // LengthConverter turns centimetre text into device-independent units; here it
                    // gives zero frame thickness.
                    lblCtrl.FrameThickness = new Thickness((Double)(new LengthConverter().ConvertFrom("0cm")));
                    lblCtrl.LayoutTransform = new ScaleTransform(_zoom, _zoom);

                    page = new FixedPage();
                    page.Width = pageWidth;
                    page.Height = pageHeight;

                    gridContent = new Grid();

                    gridContent.Width = pageWidth;
                    gridContent.Height = pageHeight;
                    gridContent.VerticalAlignment = VerticalAlignment.Stretch;
                    gridContent.HorizontalAlignment = HorizontalAlignment.Stretch;

                    if (Center)
                    {
                        lblCtrl.VerticalAlignment = VerticalAlignment.Center;
                        lblCtrl.HorizontalAlignment = HorizontalAlignment.Center;
                        lblCtrl.Margin = new Thickness(0.0);
                    }
                    else
                    {
                        lblCtrl.VerticalAlignment = VerticalAlignment.Top;
                        lblCtrl.HorizontalAlignment = HorizontalAlignment.Left;
                        // The offsets are converted from centimetres at about 37.8 units per
                        // centimetre and fill the left and top positions of the margin.
                        lblCtrl.Margin = new Thickness((Double)(new LengthConverter().ConvertFrom(LeftOffset.ToString() + "cm")), (Double)(new LengthConverter().ConvertFrom(RightOffset.ToString() + "cm")), 0.0, 0.0);
                    }
                    gridContent.Children.Add(lblCtrl);
                    page.Children.Add(gridContent);

                    var pageContent = new PageContent();
                    ((IAddChild)(pageContent)).AddChild(page);
                    fixedDoc.Pages.Add(pageContent);

                    lblCtrl = null;
                }
            }
            catch (System.Exception ex)
            {
                ShowExceptionMessageBox(ex);
            }

            return fixedDoc;
        }
        //==========================================================================================================
        private void ShowExceptionMessageBox(System.Exception ex)
        {
            MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void textBoxQuantity_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void buttonQuantityUp_Click(object sender, RoutedEventArgs e)
        {
            ChangeQuantity(true);
        }

        private void buttonQuantityDown_Click(object sender, RoutedEventArgs e)
        {
            ChangeQuantity(false);
        }

        /// <summary>
        /// dir true adds one and false removes one, with a floor of 1 rather than the 0 used for
        /// serials; unparsable text leaves the box as it is.
        /// </summary>
        private void ChangeQuantity(bool dir)
        {
            try
            {
                uint value = UInt32.Parse(this.textBoxQuantity.Text);

                if (dir)
                {
                    if (value < UInt32.MaxValue)
                        value++;
                }
                else
                {
                    if (value > 1)
                        value--;
                }

                this.textBoxQuantity.Text = value.ToString();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
