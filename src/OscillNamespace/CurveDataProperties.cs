using System.Drawing;

namespace OscillNamespace
{
    /// <summary>
    /// How one curve is shown: its color and line width, whether it is drawn (Enable), has a value
    /// box (Current) and a legend entry (Legend), its name and its vertical offset in scale units.
    /// Pen, CurrentPen and Brush follow Color and Width; they are made when first used after a
    /// change, so setting Color and then Width builds them once.
    /// </summary>
    class CurveDataProperties
    {
        private Color m_color = Color.White;
        private int m_width = 1;
        private Pen m_pen;
        private Pen m_currentPen;
        private Brush m_brush;

        public bool Enable;
        public bool Current;
        public bool Legend = true;
        public string Name = "";
        public float YOffset;

        public Color Color
        {
            get { return m_color; }
            set
            {
                m_color = value;
                ResetTools();
            }
        }

        public int Width
        {
            get { return m_width; }
            set
            {
                m_width = value;
                ResetTools();
            }
        }

        /// <summary>
        /// Draws the curve: Color, Width pixels wide.
        /// </summary>
        public Pen Pen
        {
            get { return m_pen ?? (m_pen = new Pen(m_color, m_width)); }
        }

        /// <summary>
        /// Frames the value box: Color, 1 pixel.
        /// </summary>
        public Pen CurrentPen
        {
            get { return m_currentPen ?? (m_currentPen = new Pen(m_color)); }
        }

        /// <summary>
        /// Fills the legend swatch.
        /// </summary>
        public Brush Brush
        {
            get { return m_brush ?? (m_brush = new SolidBrush(m_color)); }
        }

        public void Set(CurveDataProperties prop)
        {
            Enable = prop.Enable;
            Current = prop.Current;
            Legend = prop.Legend;
            Name = prop.Name;
            YOffset = prop.YOffset;
            m_color = prop.m_color;
            m_width = prop.m_width;
            ResetTools();
        }

        private void ResetTools()
        {
            m_pen = null;
            m_currentPen = null;
            m_brush = null;
        }
    }
}
