/*
 * Window hosting a printable report grid with a label control inside. It exposes the grid and that
 * control, can scale the grid, and can detach the grid from the window's logical tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using BelmeRex;
using BelmeRex.Controls;
using CommonNamespace;

namespace BelmeRex
{
    public partial class WindowLabelDataPrimitive : Window
    {
        private LabelDataControl _qrCodeCtrl = null;
        public LabelDataControl QrCodeCtrl { get { return this._qrCodeCtrl; } }

        public WindowLabelDataPrimitive()
        {
            InitializeComponent();

            for (int i = 0; i < this.reportContent.Children.Count; i++)
            {
                if (this.reportContent.Children[i].GetType() == typeof(LabelDataControl))
                {
                    _qrCodeCtrl = (LabelDataControl)this.reportContent.Children[i];
                    break;
                }
            }

        }

        public Grid ReportContent { get { return this.reportContent; } }
        //==========================================================================================================
        internal void DetachContent()
        {
            // After this the grid is no longer a logical child of the window, which WPF requires
            // before the grid can take another logical parent.
            this.RemoveLogicalChild(this.reportContent);
        }

        internal void Zoom(Double rate)
        {
            // A rate of 2 doubles the grid's size in layout, not just in rendering.
            this.reportContent.LayoutTransform = new ScaleTransform(rate, rate);
        }



    }
}
