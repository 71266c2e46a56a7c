/*
 * A WPF label control that shows a device's model, textDevProtection and serial texts beside a QR
 * code image. The text properties read and write the XAML text blocks directly. Setting
 * QrCodeContent stores the string and rebuilds the image: QRCoder encodes it, draws a
 * System.Drawing bitmap, and Common.ImageSourceFromBitmap turns that into a WPF image source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QRCoder;
using System.Windows.Media;
using CommonNamespace;


namespace BelmeRex.Controls
{
    /// <summary>
    /// Interaction logic for LabelDataControl.xaml
    /// </summary>
    public partial class LabelDataControl : UserControl
    {
        #region Fields...
        /// <summary>
        /// Starts as the construction time as text, but no image is drawn from it; the QR image
        /// stays empty until QrCodeContent is assigned.
        /// </summary>
        private string _qrCodeContent = DateTime.Now.ToString();
        #endregion


        #region Properties...
        public string Model
        {
            get { return textDevModel.Text; }
            set { textDevModel.Text = value; }
        }
        public string IP
        {
            get { return textDevProtection.Text; }
            set { textDevProtection.Text = value; }
        }
        public string Serial
        {
            get { return textDevSerial.Text; }
            set { textDevSerial.Text = value; }
        }
        public double InitialWidth
        {
            get { return gridMain.Width; }
        }
        public double InitialHeight
        {
            get { return gridMain.Height; }
        }
        public string QrCodeContent
        {
            get { return _qrCodeContent; }
            set
            {
                _qrCodeContent = value;
                // Every assignment rebuilds the bitmap, even when the new value equals the old
                // one.
                UpdateQRCode(_qrCodeContent);
                }
            }
        public Thickness FrameThickness
        {
            get { return borderMain.BorderThickness;  }
            set { borderMain.BorderThickness = value; }
            }

        #endregion


        //-----------------------------------------------------------------
        public LabelDataControl()
        {
            InitializeComponent();
        }

        //-----------------------------------------------------------------
        private void UpdateQRCode(string QRCodeContent)
        {
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(QRCodeContent, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);

            // Each QR module is drawn 20 pixels square, so a 21-module code is 420 pixels across
            // before any quiet zone.
            System.Drawing.Bitmap imgQrCode = qrCode.GetGraphic(20);

            imageQRCode.Source = Common.ImageSourceFromBitmap(imgQrCode);
        }
    }
}
