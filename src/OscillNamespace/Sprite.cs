using System.Drawing;
using System.Windows.Forms;

namespace OscillNamespace
{
    /// <summary>
    /// A picture drawn over the chart at a position relative to a corner or the middle of the plot
    /// or of the whole control, with an optional tooltip and mouse callbacks (coordinates relative
    /// to the picture's top-left).
    /// </summary>
    class Sprite
    {
        public enum Align
        {
            topLeft,
            topRight,
            topMiddle,
            bottomLeft,
            bottomRight,
            bottomMiddle,
            centerMiddle
        }

        public enum BaseRect
        {
            clientRect,
            plotRect
        }

        public delegate void SpriteMouseHandler(Sprite sprite, int x, int y);

        public Bitmap m_bmp;
        public Point m_pos;
        public bool m_visible = true;
        public Align m_align = Align.topLeft;
        public BaseRect m_baseRect = BaseRect.plotRect;
        /// <summary>
        /// "" shows no tooltip.
        /// </summary>
        public string m_tooltipstr = "";
        public string m_tooltiptitle = "";
        public ToolTipIcon m_tooltipicon = ToolTipIcon.None;
        public SpriteMouseHandler callOnMouseMove;
        public SpriteMouseHandler callOnDoubleClick;
    }
}
