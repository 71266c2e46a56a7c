using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace OscillNamespace
{
    [ToolboxItem(true)]
    [ToolboxBitmap("Oscill.bmp")]
    class Oscill : UserControl
    {

        private
            const int MAX_GROUP_CNT = 2;
        private
            const int CURRENT_OPAQUE = 255;
        private
            const int NOTVALID_OPAQUE = 50;

        private BufferedGraphicsContext m_context = null;

        private PointsDataArray[] m_dataArray = new PointsDataArray[MAX_GROUP_CNT];
        private float m_xmul = 0;
        private float m_accumOffset = 0;
        private int m_maxPoints = 0;
        private int m_currentOpaque = CURRENT_OPAQUE;
        private int m_notValidOpaque = NOTVALID_OPAQUE;
        private bool m_plotdcready = false;
        private bool m_repaintPlot = true;
        private bool m_repaintClient = true;
        private bool m_notvalid = false;
        private BufferedGraphics m_plotdcw = null;
        private BufferedGraphics m_plotdcs = null;
        private object m_sync = new object();
        private bool m_startPoint = true;
        private Color m_bgColor = Color.DarkGray;
        private Brush m_bgBrush = Brushes.DarkGray;
        private Brush m_bgBrushTransparent = new SolidBrush(Color.FromArgb(CURRENT_OPAQUE, Color.DarkGray));
        private Pen m_gridPenDash;
        private Color m_gridColor = Color.White;
        private Pen m_gridPen = Pens.White;
        private Pen m_labelPen1 = Pens.Red;
        private Pen m_labelPen2 = Pens.Green;
        private Brush m_notValidBrush = new SolidBrush(Color.FromArgb(NOTVALID_OPAQUE, Color.White));
        private Color m_notValidColor = Color.White;
        private Color m_selectFrameColor = Color.LightGreen;
        private Pen m_selectFramePen = Pens.LightGreen;
        private bool m_selectFrame = false;
        private bool m_leftVisible = true;
        private bool m_rightVisible = true;
        private bool m_headerVisible = true;
        private bool m_footerVisible = true;
        private BufferedGraphics m_clientdc = null;
        private Rectangle m_clientrect;
        private Rectangle m_headerrect;
        private Rectangle m_footerrect;
        private Rectangle m_leftrect;
        private Rectangle m_rightrect;
        private Rectangle m_plotrect;
        private string[] m_minMaxStrValues_L = new string[MAX_GROUP_CNT + 1];
        private string[] m_minMaxStrValues_R = new string[MAX_GROUP_CNT + 1];
        private Size[] m_minMaxSizes_L = new Size[MAX_GROUP_CNT + 1];
        private Size[] m_minMaxSizes_R = new Size[MAX_GROUP_CNT + 1];
        private int m_minMaxOffsetXNear = 1;
        private int m_minMaxOffsetXFar = 1;
        private int m_minMaxOffsetY = 0;
        private Font m_minMaxFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);
        private Brush m_minMaxBrush = Brushes.White;
        private Color m_minMaxColor = Color.White;
        private Sprite[] m_sprites = null;
        private Rectangle[] m_spritesRect = null;
        private Rectangle[] m_currentRect_L = new Rectangle[PointsData.GetCurvesCnt()];
        private Rectangle[] m_currentRect_R = new Rectangle[PointsData.GetCurvesCnt()];
        private int m_currentWidth = 40;
        private Rectangle[] m_legendRect = new Rectangle[PointsData.GetCurvesCnt() * MAX_GROUP_CNT];
        private int m_colorXsize = 2;
        private int _accLastTime;

        private string m_headerText = "Graph name";
        private Font m_headerTextFont = new Font("Microsoft Sans Serif", 12, FontStyle.Regular);
        private Color m_headerTextColor = Color.White;
        private Brush m_headerTextBrush = Brushes.White;
        private string m_currentFormat = "";

        private bool m_drawRects = false;

        private List<PointsData[]> _accValues = new List<PointsData[]>();

        private Point tooltipPoint;

        private IContainer components;
        private ToolTip toolTip1;

        internal Oscill()
        {
            InitializeComponent();
            // Paint does all drawing through the Paint handler in a back buffer, skips background
            // erase, and redraws on resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            m_context = BufferedGraphicsManager.Current;
            int i;
            
            for (i = 0; i < m_dataArray.Length; i++)
            {
                m_dataArray[i] = new PointsDataArray();
            }
            m_gridPenDash = new Pen(m_gridColor);
            m_gridPenDash.DashStyle = DashStyle.Dash;
            m_gridPenDash.DashPattern = new float[] { 1, 3 };

            // Assigned to the field, so no Alloc runs here; the MaxPoints = 40 inside
            // ImitateFilling is what allocates the arrays.
            m_maxPoints = 100;
            ImitateFilling();
            
            Invalidate();
        }

        /// <summary>
        /// Demo content: three curves in group 0 follow a 0..10..1 sawtooth of 20 values, each
        /// starting at a different phase and wrapping at the table end. Example: the first sample
        /// is 0, 5, 10, the next 1, 6, 9. Requires at least three curves per PointsData.
        /// </summary>
        private void ImitateFilling()
        {
            int i,j;
            int[] valIndexs = { 0, 5, 10 };
            float[] valimits = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };

            PointsData[] dataArr = new PointsData[MAX_GROUP_CNT];
            CurveDataProperties[] propByGroup = new CurveDataProperties[valIndexs.Length];
            try
            { 
                for (i = 0; i < dataArr.Length; i++)
                {
                    dataArr[i] = new PointsData();
                }
                

                for (i = 0; i < propByGroup.Length; i++)
                {
                    propByGroup[i] = new CurveDataProperties();
                    if (i == 0)
                    {
                        propByGroup[i].Color = Color.Green;
                    }
                    else if (i == 1)
                    {
                        propByGroup[i].Color = Color.Brown;
                    }
                    else if (i == 2)
                    {
                        propByGroup[i].Color = Color.BurlyWood;
                    }
                    else
                    {
                        propByGroup[i].Color = Color.Magenta;
                    }
                    propByGroup[i].Enable = true;
                    propByGroup[i].Name = string.Format("Curve {0}", i);
                    propByGroup[i].Width = i * 2 + 1;
                    SetCurveProperties(0, i, propByGroup[i]);
                }
                // 40 points against 20 samples fills half the plot width.
                MaxPoints = valimits.Length * 2;
                SetGroupMinMaxValue(0, 0, 10);

                for (i = 0; i < valimits.Length; i++)
                {
                    for (j = 0; j < valIndexs.Length; j++)
                    {
                        if (valIndexs[j] >= valimits.Length) {
                            valIndexs[j] = 0;
                        }
                        dataArr[0].GetData(j).Val = valimits[valIndexs[j]++];
                    }
                    AddPoint(dataArr,true);
                }
                RepaintClient();
                RepaintPlot();
            }
            catch (Exception e) { AddLog(e); }
        }

        private void AddLog(Exception ex)
        {
        }

        /// <summary>
        /// Allocations larger than MaximumBuffer get a throwaway buffer each time; sizing it to the
        /// control keeps them in the shared context. The context is
        /// BufferedGraphicsManager.Current, shared by the whole application.
        /// </summary>
        private void Oscill_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                m_context.MaximumBuffer = new Size(Width + 1, Height + 1);
                CalcGeometric();
            }
            catch (Exception ex) { AddLog(ex); }
        }

        [Browsable(false)]
        internal Rectangle HeaderRect
        {
            get
            {
                lock (m_sync)
                {
                    return m_headerrect;
                }
            }
        }
        [Browsable(false)]
        internal Rectangle FooterRect
        {
            get
            {
                lock (m_sync)
                {
                    return m_footerrect;
                }
            }
        }
        [Browsable(false)]
        internal Rectangle LeftRect
        {
            get
            {
                lock (m_sync)
                {
                    return m_leftrect;
                }
                }
        }
        [Browsable(false)]
        internal Rectangle RightRect
        {
            get
            {
                lock (m_sync)
                {
                    return m_rightrect;
                }
            }
        }
        [Browsable(false)]
        internal Rectangle PlotRect
        {
            get
            {
                lock (m_sync)
                {
                    return m_plotrect;
                }
            }
        }

        [Browsable(false)]
        internal int MaxPoints
        {
            get
            {
                lock (m_sync)
                {
                    return m_maxPoints;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_maxPoints != value)
                    {
                        try
                        {
                            int i;
                            m_maxPoints = value;
                            for (i = 0; i < m_dataArray.Length; i++)
                            {
                                m_dataArray[i].Alloc(m_maxPoints);
                            }
                            CalcXMul();
                            m_repaintPlot = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                        }
                        }
                        }
                }
        /// <summary>
        /// Both the client area and the plot buffer are filled with m_bgBrush, so both need
        /// repainting.
        /// </summary>
        [Browsable(false)]
        internal Color BgColor
        {
            get
            {
                lock (m_sync)
                {
                    return m_bgColor;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_bgColor != value)
                    {
                        try
                        {
                            m_bgColor = value;
                            m_bgBrush = new SolidBrush(m_bgColor);
                            m_bgBrushTransparent = new SolidBrush(Color.FromArgb(m_currentOpaque, m_bgColor));
                            m_repaintClient = true;
                            m_repaintPlot = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        [Browsable(false)]
        internal Color NotValidColor
        {
            get
            {
                lock (m_sync)
                {
                    return m_notValidColor;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_notValidColor != value)
                    {
                        try
                        {
                            m_notValidColor = value;
                            m_notValidBrush = new SolidBrush(Color.FromArgb(m_notValidOpaque, m_notValidColor));
                            m_repaintClient = true;
                            m_repaintPlot = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        [Browsable(false)]
        internal Color MinMaxColor
        {
            get
            {
                lock (m_sync)
                {
                    return m_minMaxColor;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_minMaxColor != value)
                    {
                        try
                        {
                            m_minMaxColor = value;
                            m_minMaxBrush = new SolidBrush(m_minMaxColor);
                            m_repaintClient = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }
        [Browsable(false)]
        internal Font MinMaxFont
        {
            get
            {
                lock (m_sync)
                {
                    return m_minMaxFont;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_minMaxFont != value)
                    {
                        try
                        {
                            m_minMaxFont = value;
                            m_repaintClient = true;
                            CalcGeometric();
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }
        [Browsable(false)]
        internal bool LeftVisible
        {
            get
            {
                lock (m_sync)
                {
                    return m_leftVisible;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_leftVisible != value)
                    {
                        try
                        {
                            m_leftVisible = value;
                            CalcGeometric();
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }
        [Browsable(false)]
        internal bool RightVisible
        {
            get
            {
                lock (m_sync)
                {
                    return m_rightVisible;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_rightVisible != value)
                    {
                        try
                        {
                            m_rightVisible = value;
                            CalcGeometric();
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        [Browsable(false)]
        internal bool HeaderVisible
        {
            get
            {
                lock (m_sync)
                {
                    return m_headerVisible;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_headerVisible != value)
                    {
                        try
                        {
                            m_headerVisible = value;
                            CalcGeometric();
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }
        [Browsable(false)]
        internal bool FooterVisible
        {
            get
            {
                lock (m_sync)
                {
                    return m_footerVisible;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_footerVisible != value)
                    {
                        try
                        {
                            m_footerVisible = value;
                            CalcGeometric();
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        /// <summary>
        /// Grid lines are drawn on every paint and the plot border comes from the client buffer, so
        /// only the client needs repainting.
        /// </summary>
        [Browsable(false)]
        internal Color GridColor
        {
            get
            {
                lock (m_sync)
                {
                    return m_gridColor;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_gridColor != value)
                    {
                        try
                        {
                            m_gridColor = value;
                            m_gridPen = new Pen(m_gridColor);
                            m_gridPenDash = new Pen(m_gridColor);
                            m_gridPenDash.DashStyle = DashStyle.Dash;
                            m_gridPenDash.DashPattern = new float[] { 1, 3 };
                            m_repaintClient = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        /// <summary>
        /// No change check: box positions are recomputed on every assignment. Boxes are drawn on
        /// every paint, so no repaint flag is needed.
        /// </summary>
        [Browsable(false)]
        internal int CurrentWidth
        {
            get
            {
                lock (m_sync)
                {
                    return m_currentWidth;
                }
            }
            set
            {
                lock (m_sync)
                {
                    try
                    {
                        m_currentWidth = value;
                        CalcCurrentPosition();
                    }
                    catch (Exception ex) { AddLog(ex); }
                }
            }
        }


        [Browsable(false)]
        internal string HeaderText
        {
            get
            {
                lock (m_sync)
                {
                    return m_headerText;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_headerText != value)
                    {
                        try
                        {
                            m_headerText = value;
                            m_repaintClient = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }
        [Browsable(false)]
        internal Font HeaderTextFont
        {
            get
            {
                lock (m_sync)
                {
                    return m_headerTextFont;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_headerTextFont != value)
                    {
                        try
                        {
                            m_headerTextFont = value;
                            CalcGeometric();
                            m_repaintClient = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }
        [Browsable(false)]
        internal Color HeaderTextColor
        {
            get
            {
                lock (m_sync)
                {
                    return m_headerTextColor;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_headerTextColor != value)
                    {
                        try
                        {
                            m_headerTextColor = value;
                            m_headerTextBrush = new SolidBrush(m_headerTextColor);
                            m_repaintClient = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        /// <summary>
        /// Label markers are drawn into the plot buffer, so the plot must be rebuilt to show a new
        /// pen.
        /// </summary>
        [Browsable(false)]
        internal Pen LabelPen1
        {
            get
            {
                lock (m_sync)
                {
                    return m_labelPen1;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_labelPen1 != value)
                    {
                        try
                        {
                            m_labelPen1 = value;
                            m_repaintPlot = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        [Browsable(false)]
        internal Pen LabelPen2
        {
            get
            {
                lock (m_sync)
                {
                    return m_labelPen2;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_labelPen2 != value)
                    {
                        try
                        {
                            m_labelPen2 = value;
                            m_repaintPlot = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        /// <summary>
        /// Public scale is percent 0–100; stored alpha is 0–255. Example: setting 50 stores 127,
        /// and reading back gives 127 × 100 / 255 = 49 by integer division. Values outside 0–100
        /// give an alpha that Color.FromArgb rejects with an exception.
        /// </summary>
        [Browsable(false)]
        internal float CurrentOpaque
        {
            get
            {
                lock (m_sync)
                {
                    return m_currentOpaque * 100 / CURRENT_OPAQUE;
                }
            }
            set
            {
                lock (m_sync)
                {
                    int tmp = (int)((float)((float)value * 255) / 100f);
                    if (m_currentOpaque != tmp)
                    {
                        m_currentOpaque = tmp;
                        m_bgBrushTransparent = new SolidBrush(Color.FromArgb(m_currentOpaque, m_bgColor));
                        m_repaintPlot = true;
                    }
                }
            }
        }

        [Browsable(false)]
        internal float NotValidOpaque
        {
            get
            {
                lock (m_sync)
                {
                    return m_notValidOpaque * 100 / CURRENT_OPAQUE;
                }
            }
            set
            {
                lock (m_sync)
                {
                    int tmp = (int)((float)((float)value * 255) / 100f);
                    if (m_notValidOpaque != tmp)
                    {
                        m_notValidOpaque = tmp;
                        m_notValidBrush = new SolidBrush(Color.FromArgb(m_notValidOpaque, m_notValidColor));
                        m_repaintPlot = true;
                    }
                }
            }
        }

        /// <summary>
        /// Value boxes use the new format on the next paint. Scale labels are formatted in
        /// CalcMinMaxSizes, so they take it the next time CalcGeometric runs.
        /// </summary>
        [Browsable(false)]
        internal string CurrentFormat
        {
            get
            {
                lock (m_sync)
                {
                    return m_currentFormat;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_currentFormat != value)
                    {
                        try
                        {
                            m_currentFormat = value;
                            m_repaintPlot = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        [Browsable(false)]
        internal bool SelectedFrame
        {
            get
            {
                lock (m_sync)
                {
                    return m_selectFrame;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_selectFrame != value)
                    {
                        try
                        {
                            m_selectFrame = value;
                            m_repaintClient = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }
        [Browsable(false)]
        internal Color SelectedFrameColor
        {
            get
            {
                lock (m_sync)
                {
                    return m_selectFrameColor;
                }
            }
            set
            {
                lock (m_sync)
                {
                    if (m_selectFrameColor != value)
                    {
                        try
                        {
                            m_selectFrameColor = value;
                            m_selectFramePen = new Pen(m_selectFrameColor, 1);
                            m_repaintClient = true;
                        }
                        catch (Exception ex) { AddLog(ex); }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the sprite list. Rects start empty, so nothing is hit-testable until the next
        /// paint fills them.
        /// </summary>
        internal void SetSprites(Sprite[] sprites)
        {
            lock (m_sync)
            {
                try
                {
                    int i;
                    m_sprites = sprites;
                    m_spritesRect = new Rectangle[sprites.Length];
                    for (i = 0; i < sprites.Length; i++)
                    {
                        m_spritesRect[i] = new Rectangle();
                    }
                }
                catch (Exception ex) { AddLog(ex); }
            }
        }

        /// <summary>
        /// Returns true only when min or max actually changed. A negative group throws inside the
        /// try and ends as false. Label widths depend on the range, hence the layout recalculation.
        /// </summary>
        internal bool SetGroupMinMaxValue(int group, float min, float max)
        {
            lock (m_sync)
            {
                try
                {
                    bool ret = false;
                    if (group < m_dataArray.Length)
                    {
                        if (m_dataArray[group].MinValue != min)
                        {
                            m_dataArray[group].MinValue = min;
                            ret = true;
                        }
                        if (m_dataArray[group].MaxValue != max)
                        {
                            m_dataArray[group].MaxValue = max;
                            ret = true;
                        }
                        if (ret)
                        {
                            CalcGeometric();
                            m_repaintClient = true;
                            m_repaintPlot = true;
                        }
                        return ret;
                    }
                }
                catch (Exception ex) { AddLog(ex); }
                return false;
            }
        }

        /// <summary>
        /// Enable, Current, Legend and Name change legend and value-box layout, so geometry is
        /// recalculated along with both repaints.
        /// </summary>
        internal bool SetCurveProperties(int group, int curve, CurveDataProperties prop)
        {
            lock (m_sync)
            {
                try
                {
                    if (group < m_dataArray.Length)
                    {
                        if (curve < PointsData.GetCurvesCnt())
                        {
                            m_dataArray[group].GetProperties(curve).Set(prop);
                            CalcGeometric();
                            CalcCurrentPosition();
                            m_repaintClient = true;
                            m_repaintPlot = true;
                            return true;
                        }
                    }
                }
                catch (Exception ex) { AddLog(ex); }
                return false;
            }
        }

        /// <summary>
        /// Copies the samples and queues them. The queue is flushed to the plot when 100 ms have
        /// passed since the last flush or immediate is set. Until then queued samples are stored
        /// here only, not drawn or counted. Returns false if the array length is not the group
        /// count. Nothing here invalidates the control.
        /// </summary>
        internal bool AddPoint(PointsData[] values, bool immediate)
        {
            bool ret = true;
            lock (m_sync)
            {
                try
                {
                    if (values.Length == m_dataArray.Length)
                    {
                        int i;
                        // Copies are kept, so callers may refill and reuse their own arrays, as
                        // ImitateFilling does.
                        PointsData[] localV = new PointsData[values.Length];
                        for (i = 0; i < values.Length; i++)
                        {
                            localV[i] = new PointsData();
                            localV[i].CopyFrom(values[i]);
                        }
                        _accValues.Add(localV);
                        // Int subtraction is unchecked, so the difference stays correct when
                        // TickCount wraps.
                        int delta = Environment.TickCount - _accLastTime;
                        if ((delta >= 100) | immediate)
                        {
                            ret = AddPointInt(_accValues);
                            _accLastTime = Environment.TickCount;
                            _accValues.Clear();
                        }
                        return ret;
                    }
                }
                catch (Exception ex) { AddLog(ex); }
                return false;
            }
        }

        /// <summary>
        /// Empties every group and marks the plot for a rebuild. RepaintPlot resets m_startPoint
        /// and the accumulator when it runs.
        /// </summary>
        internal bool Clear()
        {
            lock (m_sync)
            {
                try
                {
                    int i;
                    for (i = 0; i < m_dataArray.Length; i++)
                    {
                        m_dataArray[i].Clear();
                    }
                    m_accumOffset = 0;
                    m_repaintPlot = true;
                    m_notvalid = false;
                    return true;
                }
                catch (Exception ex) { AddLog(ex); }
                    return false;
                }
        }

        /// <summary>
        /// Rebuilds the plot buffer from the stored samples, newest on the right edge. Both passes
        /// start from a reset accumulator and m_startPoint, so they produce the same shift
        /// sequence. After the replay the fraction left in m_accumOffset continues seamlessly for
        /// live AddPoint calls.
        /// </summary>
        private bool RepaintPlot()
        {
            bool ret = false;
            try
            {
                if (m_plotrect.Width > 0 && m_plotrect.Height > 0)
                {
                    int i, groupIndex, startIndex, shift;
                    int count = 0, accumOffset = 0;

                    Graphics g = m_plotdcw.Graphics;
                    m_startPoint = true;
                    m_accumOffset = 0;

                    count = Math.Min(m_maxPoints, m_dataArray[0].GetCount());

                    g.FillRectangle(m_bgBrush, m_plotrect);

                    // First pass only sums the shifts to learn how far left the oldest shown
                    // sample sits. OffsetDisable moves no pixels.
                    for (i = 0; i < count; i++)
                    {
                        accumOffset += ShiftGraph(tOffset.OffsetDisable, 0);
                    }

                    m_startPoint = true;
                    m_accumOffset = 0;
                    // Only the newest count samples are drawn. When more are stored than
                    // MaxPoints, the older ones are skipped.
                    startIndex = m_dataArray[0].GetCount() - count;

                    for (i = 0; i < count; i++)
                    {
                        shift = ShiftGraph(tOffset.OffsetDisable, 0);
                        accumOffset -= shift;
                        for (groupIndex = 0; groupIndex < m_dataArray.Length; groupIndex++)
                        {
                            PointsData prevPointData = null;
                            // The sample just before startIndex is still used as the left end of
                            // the first segment, so the curve reaches the left edge.
                            if (startIndex + i > 0)
                            {
                                prevPointData = m_dataArray[groupIndex].GetAt(startIndex + i - 1);
                            }
                            PaintGroupPoint(m_dataArray[groupIndex].GetAt(startIndex + i),
                                prevPointData,
                                      m_dataArray[groupIndex].GetProperties(),
                                      m_dataArray[groupIndex].MinValue,
                                      m_dataArray[groupIndex].MaxValue,
                                      m_dataArray[groupIndex].RangeValue,
                                      shift,
                                      accumOffset);
                        }
                    }
                    ret = true;
                }
            }
            catch (Exception ex) { AddLog(ex); }
            return ret;
        }

        /// <summary>
        /// Draws a batch of samples into the plot buffer and appends them to the group arrays. The
        /// first pass only totals the shifts. The second pass places each sample at the distance
        /// its later samples will still occupy. Example: three samples with shifts 4, 4, 4 scroll
        /// 12 px once, then draw 8, 4 and 0 px left of the right edge.
        /// </summary>
        private bool AddPointInt(List<PointsData[]> array)
        {
            int i, j, index = 0;
            int accumOffset = 0;
            PointsData[] dataToPaint = null;
            PointsData prevDataToPaint = null;
            int[] shift = new int[array.Count];

            try
            {
                for (i = 0; i < array.Count; i++)
                {
                    if (i < array.Count - 1)
                    {
                        shift[i] = ShiftGraph(tOffset.OffsetDisable, 0);
                    }
                    else
                    {
                        // Only the last batched sample scrolls the bitmap, and it scrolls by its
                        // own shift plus the shifts of all earlier ones. The whole batch then
                        // costs one BitBlt instead of one per sample.
                        shift[i] = ShiftGraph(tOffset.OffsetParam, accumOffset);
                    }
                    accumOffset += shift[i];
                }
                for (i = 0; i < array.Count; i++)
                {
                    dataToPaint = array[i];
                    // What remains in accumOffset is the width taken by samples after this one. It
                    // reaches 0 for the last sample, which lands on the right edge.
                    accumOffset -= shift[i];
                    for (j = 0; j < m_dataArray.Length; j++)
                    {
                        prevDataToPaint = null;
                        // An empty group has no previous sample, so only the current point is
                        // computed and no segment is drawn.
                        if ((index = m_dataArray[j].GetCount()) > 0)
                        {
                            prevDataToPaint = m_dataArray[j].GetAt(index - 1);
                        }
                        PaintGroupPoint(dataToPaint[j],
                                        prevDataToPaint,
                                        m_dataArray[j].GetProperties(),
                                        m_dataArray[j].MinValue,
                                        m_dataArray[j].MaxValue,
                                        m_dataArray[j].RangeValue,
                                        shift[i],
                                        accumOffset);
                        // Appended only after painting, so the previous stored sample is still the
                        // left end of the segment just drawn.
                        m_dataArray[j].Add(dataToPaint[j]);
                    }
                }
                return true;
            }
            catch (Exception ex) { AddLog(ex); }
            return false;
        }

        private enum tOffset : int
        {
            OffsetEnable = 0,       // offset by m_xmul
            OffsetDisable = 1,      // nooffset
            OffsetParam = 2,        // offset by offsetparam parameter
        }

        /// <summary>
        /// Advances the fractional x position by m_xmul and returns the whole pixels gained.
        /// OffsetDisable moves no pixels. OffsetEnable and OffsetParam move the plot buffer left by
        /// that amount (OffsetParam adds offsetparam). The return value never includes offsetparam.
        /// </summary>
        private int ShiftGraph(tOffset mode, int offsetparam)
        {
            try
            {
                int offsetX = 0;
                int shiftX;
                if (m_plotrect.Width > 0 && m_plotrect.Height > 0)
                {
                    // The first sample after a start or replay has nothing to its left. It only
                    // clears m_startPoint and returns 0.
                    if (!m_startPoint)
                    {
                        if (float.IsNaN(m_accumOffset))
                        {
                            m_accumOffset = 0;
                        }
                        // The fraction is carried over so spacing stays right on average. Example:
                        // width 200 and 40 points give m_xmul about 5.128, so shifts come out 5,
                        // 5, ... with an occasional 6, and the remainder stays below 1.
                        m_accumOffset += m_xmul;
                        if (m_accumOffset >= 1)
                        {
                            offsetX = (int)m_accumOffset;
                            m_accumOffset -= offsetX;
                        }
                        shiftX = (mode == tOffset.OffsetEnable) ? offsetX : offsetX + offsetparam;
                        if (shiftX > 0)
                        {
                            if (mode == tOffset.OffsetEnable || mode == tOffset.OffsetParam)
                            {
                                Graphics g = m_plotdcw.Graphics;
                                Rectangle newPartRect = new Rectangle();
                                IntPtr hdc = new IntPtr();
                                try
                                {
                                    hdc = g.GetHdc();
                                    newPartRect.X = m_plotrect.X + m_plotrect.Width - shiftX;
                                    newPartRect.Y = m_plotrect.Y;
                                    newPartRect.Width = shiftX;
                                    newPartRect.Height = m_plotrect.Height;

                                    // Copies the plot-sized block shiftX pixels to the left on the
                                    // same device context. The strip uncovered on the right is
                                    // filled next.
                                    Win32.BitBlt(hdc, 0, 0, m_plotrect.Width, m_plotrect.Height, hdc,
                                        shiftX, 0, (int)CopyPixelOperation.SourceCopy);
                                }
                                catch (Exception ex) { AddLog(ex); }
                                finally
                                {
                                    try
                                    {
                                        if (hdc != IntPtr.Zero)
                                        {
                                            g.ReleaseHdc(hdc);
                                        }
                                    }
                                    catch (Exception ex) { AddLog(ex); }
                                }
                                // Runs after ReleaseHdc. The Graphics must not be drawn on while
                                // its HDC is held.
                                try
                                {
                                    if (newPartRect.Height != 0)
                                    {
                                        g.FillRectangle(m_bgBrush, newPartRect);
                                    }
                                }
                                catch (Exception ex) { AddLog(ex); }
                            }
                        }
                    }
                    else
                    {
                        m_startPoint = false;
                    }
                }
                return offsetX;
            }
            catch (Exception ex) { AddLog(ex); }
            return 0;
        }

        /// <summary>
        /// Draws every enabled curve of one group for one sample. Returns false if the properties
        /// array does not hold exactly one entry per curve.
        /// </summary>
        private bool PaintGroupPoint(PointsData value,
            PointsData prevValue,
            CurveDataProperties[] properties,
            float min,
            float max,
            float range,
            int offset,
            int startoffset)
        {
            try
            {
                if (m_plotrect.Width > 0 && m_plotrect.Height > 0)
                {
                    bool label1 = value.Label1, label2 = value.Label2, notvalid = value.NotValid | m_notvalid;
                    int curvesCount = PointsData.GetCurvesCnt();
                    if (properties.Length == curvesCount)
                    {
                        int i;
                        for (i = 0; i < curvesCount; i++)
                        {
                            if (properties[i].Enable)
                            {
                                PointData data = value.GetData(i);
                                PointData prevData = prevValue != null ? prevValue.GetData(i) : null;
                                PaintPoint(data, prevData, properties[i], min, max, range, offset, startoffset, label1, label2, notvalid);
                                // Label markers are full-height lines, so only the first enabled
                                // curve draws them.
                                label1 = false;
                                label2 = false;
                            }
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex) { AddLog(ex); }
            return false;
        }

        /// <summary>
        /// Draws one curve segment from the previous sample (offset px further left) to this
        /// sample, startoffset px left of the plot's right edge. It also draws the not-valid band
        /// and label markers at this x.
        /// </summary>
        private void PaintPoint(PointData data,
                                PointData prevData,
                                CurveDataProperties prop,
                                float min,
                                float max,
                                float range,
                                int offset,
                                int startoffset,
                                bool label1,
                                bool label2,
                                bool notvalid)
        {
            try
            {
                if (m_plotrect.Width > 0 && m_plotrect.Height > 0)
                {
                    bool drawLine = true;
                    Point[] Pt = new Point[2];
                    for (int j = 0; j < 2; j++)
                    {
                        PointData val = (j == 0) ? data : prevData;
                        int x = m_plotrect.X + (m_plotrect.Width - 1) - startoffset;
                        int y;
                        if (j == 0 || (j != 0 && val != null))
                        {
                            if (range != 0 && !float.IsNaN(val.Val))
                            {
                                // Maps the value to pixels from the bottom edge, rounded. Example:
                                // value 5, min 0, YOffset 0, height 100, range 10 give 50, so y =
                                // Y + 50. A zero range or NaN value suppresses the segment.
                                y = m_plotrect.Y + m_plotrect.Height - (int)(((val.Val - min + prop.YOffset) * m_plotrect.Height / (range)) + 0.5f);
                            }
                            else
                            {
                                drawLine = false;
                                y = 0;
                            }
                        }
                        else
                        {
                            // With no previous sample, the left end copies the current y and no
                            // line is drawn. Markers and the band are still handled.
                            drawLine = false;
                            y = Pt[0].Y;
                        }
                        if (j != 0)
                        {
                            x -= offset;
                        }
                        Pt[j] = new Point(x, y);
                    }
                    Graphics g = m_plotdcw.Graphics;
                    if (notvalid)
                    {
                        // The band spans the horizontal gap to the previous sample. With no gap
                        // (first sample, or a shift of 0) m_notvalid is set. The next point then
                        // draws the band through PaintGroupPoint's OR.
                        if (Pt[0].X - Pt[1].X > 0)
                        {
                            g.FillRectangle(m_notValidBrush, Pt[1].X, m_plotrect.Y, Pt[0].X - Pt[1].X, m_plotrect.Y + m_plotrect.Height - 1);
                            m_notvalid = false;
                        }
                        else
                        {
                            m_notvalid = true;
                        }
                    }
                    if (label1)
                    {
                        g.DrawLine(m_labelPen1, new Point(Pt[0].X, m_plotrect.Y), new Point(Pt[0].X, m_plotrect.Y + m_plotrect.Height - 1));
                    }
                    if (label2)
                    {
                        g.DrawLine(m_labelPen2, new Point(Pt[0].X, m_plotrect.Y), new Point(Pt[0].X, m_plotrect.Y + m_plotrect.Height - 1));
                    }
                    if (drawLine)
                    {
                        g.DrawLine(prop.Pen, Pt[1], Pt[0]);
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Pixels per sample step. n samples span n − 1 steps, so the first and last hit both
        /// edges. Example: width 396 and 100 points give 4. A MaxPoints of 1 makes the divisor
        /// zero; float division then yields infinity or NaN rather than throwing.
        /// </summary>
        private void CalcXMul()
        {
            try
            {
                Rectangle r = m_plotrect;
                if (m_maxPoints > 0)
                {
                    m_xmul = ((float)r.Width) / (m_maxPoints - 1);
                }
                else
                {
                    m_xmul = 0;
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Lays out header, footer, side columns and plot from the client size, and reallocates
        /// buffers whose rect changed. Order matters: side widths come from the label sizes, the
        /// footer height from legends fitted between those widths, and the side and plot heights
        /// from header and footer. Returns true if any rect changed.
        /// </summary>
        private bool CalcGeometric()
        {
            try
            {
                bool res = false;
                Size tmp, tmpL, tmpR;
                int legendsHeight = 0;
                Rectangle clientrect_old = m_clientrect;
                Rectangle headerrect_old = m_headerrect;
                Rectangle footerrect_old = m_footerrect;
                Rectangle leftrect_old = m_leftrect;
                Rectangle rightrect_old = m_rightrect;
                Rectangle plotrect_old = m_plotrect;

                m_clientrect = this.ClientRectangle;

                tmpL = CalcMinMaxSizes(m_dataArray[0].MinValue, m_dataArray[0].MaxValue, m_minMaxStrValues_L, m_minMaxSizes_L);
                tmpR = CalcMinMaxSizes(m_dataArray[1].MinValue, m_dataArray[1].MaxValue, m_minMaxStrValues_R, m_minMaxSizes_R);

                if (m_headerVisible)
                {
                    m_headerrect.X = 0;
                    m_headerrect.Y = 0;
                    m_headerrect.Width = m_clientrect.Width;
                    // Header height is the font's line height plus 4 px padding.
                    m_headerrect.Height = TextRenderer.MeasureText("ABC", m_headerTextFont).Height + 4;
                    if (m_headerrect.Width < 0)
                    {
                        m_headerrect.Width = 0;
                    }
                    if (m_headerrect.Height < 0)
                    {
                        m_headerrect.Height = 0;
                    }
                }
                else
                {
                    m_headerrect.Width = 0;
                    m_headerrect.Height = 0;
                }

                legendsHeight = CalcLegends(tmpL.Width, tmpR.Width);

                if (m_footerVisible)
                {
                    m_footerrect.X = 0;
                    m_footerrect.Y = m_clientrect.Height - (legendsHeight);
                    m_footerrect.Width = m_clientrect.Width;
                    m_footerrect.Height = (legendsHeight);
                    if (m_footerrect.Width < 0)
                    {
                        m_footerrect.Width = 0;
                    }
                    if (m_footerrect.Height < 0)
                    {
                        m_footerrect.Height = 0;
                    }
                }
                else
                {
                    m_footerrect.Width = 0;
                    m_footerrect.Height = 0;
                }

                if (m_leftVisible)
                {
                    tmp = tmpL;
                    m_leftrect.X = 0;
                    m_leftrect.Y = m_headerVisible ? m_headerrect.Height : 0;
                    m_leftrect.Width = (tmp.Width + m_minMaxOffsetXNear + m_minMaxOffsetXFar);
                    m_leftrect.Height = m_clientrect.Height;
                    if (m_headerVisible) { m_leftrect.Height -= m_headerrect.Height; }
                    if (m_footerVisible) { m_leftrect.Height -= m_footerrect.Height; }
                    if (m_leftrect.Width < 0)
                    {
                        m_leftrect.Width = 0;
                    }
                    if (m_leftrect.Height < 0)
                    {
                        m_leftrect.Height = 0;
                    }
                }
                else
                {
                    m_leftrect.Width = 0;
                    m_leftrect.Height = 0;
                }

                if (m_rightVisible)
                {
                    tmp = tmpR;
                    m_rightrect.X = m_clientrect.Width - tmp.Width - m_minMaxOffsetXNear - m_minMaxOffsetXFar;
                    m_rightrect.Y = m_headerVisible ? m_headerrect.Height : 0;
                    m_rightrect.Width = (tmp.Width + m_minMaxOffsetXNear + m_minMaxOffsetXFar);
                    m_rightrect.Height = m_clientrect.Height;
                    if (m_headerVisible) { m_rightrect.Height -= m_headerrect.Height; }
                    if (m_footerVisible) { m_rightrect.Height -= m_footerrect.Height; }
                    if (m_rightrect.Width < 0)
                    {
                        m_rightrect.Width = 0;
                    }
                    if (m_rightrect.Height < 0)
                    {
                        m_rightrect.Height = 0;
                    }
                }
                else
                {
                    m_rightrect.Width = 0;
                    m_rightrect.Height = 0;
                }

                m_plotrect.X = m_leftVisible ? m_leftrect.Width : 0;
                m_plotrect.Y = m_headerVisible ? m_headerrect.Height : 0;
                m_plotrect.Width = m_clientrect.Width;
                if (m_leftVisible) { m_plotrect.Width -= m_leftrect.Width; }
                if (m_rightVisible) { m_plotrect.Width -= m_rightrect.Width; }

                m_plotrect.Height = m_clientrect.Height;
                if (m_headerVisible) { m_plotrect.Height -= m_headerrect.Height; }
                if (m_footerVisible) { m_plotrect.Height -= m_footerrect.Height; }

                // Keeps a 3 px gap around the plot for the 1 px border RepaintClient draws just
                // outside it.
                if (m_headerVisible || m_footerVisible || m_leftVisible || m_rightVisible)
                {
                    m_plotrect.Inflate(-3, -3);
                }

                if (m_plotrect.Width < 0)
                {
                    m_plotrect.Width = 0;
                }
                if (m_plotrect.Height < 0)
                {
                    m_plotrect.Height = 0;
                }
                if (clientrect_old != m_clientrect)
                {
                    if (m_clientrect.Width > 0 && m_clientrect.Height > 0)
                    {
                        if (m_clientdc != null)
                        {
                            m_clientdc.Dispose();
                        }
                        m_clientdc = m_context.Allocate(this.CreateGraphics(), m_clientrect);
                    }
                    res = true;
                }
                if (headerrect_old != m_headerrect)
                {
                    res = true;
                }
                if (footerrect_old != m_footerrect)
                {
                    res = true;
                }
                if (leftrect_old != m_leftrect)
                {
                    res = true;
                }
                if (rightrect_old != m_rightrect)
                {
                    res = true;
                }
                // A new plot buffer starts blank. m_plotdcready stays false until RepaintPlot has
                // filled it, so an empty buffer is never rendered.
                if (plotrect_old != m_plotrect)
                {
                    if (m_plotrect.Width > 0 && m_plotrect.Height > 0)
                    {
                        if (m_plotdcw != null)
                        {
                            m_plotdcw.Dispose();
                        }
                        m_plotdcw = m_context.Allocate(this.CreateGraphics(), m_plotrect);

                        if (m_plotdcs != null)
                        {
                            m_plotdcs.Dispose();
                        }
                        m_plotdcs = m_context.Allocate(this.CreateGraphics(), m_plotrect);
                        m_plotdcready = false;
                    }
                    res = true;
                }

                // Value boxes and legend centering depend on m_plotrect, so they are redone on
                // every call, even when nothing changed.
                CalcCurrentPosition();
                AlignLegends();

                // Repaint flags are consumed by Oscill_Paint. The change shows only after the
                // control is invalidated.
                if (res)
                {
                    m_repaintClient = true;
                    m_repaintPlot = true;
                    CalcXMul();
                }
                return res;
            }
            catch (Exception ex) { AddLog(ex); }
            return false;
        }

        /// <summary>
        /// Stacks value boxes from the top of the plot: group 0 at the left edge, group 1 at the
        /// right. Each is m_currentWidth + 2 wide and text height + 2 tall, 5 px apart. Example:
        /// text height 13 gives rows 20 px apart. Boxes with a negative coordinate are collapsed to
        /// empty.
        /// </summary>
        private void CalcCurrentPosition()
        {
            try
            {
                Rectangle[] currentRect = null;
                int height = TextRenderer.MeasureText("ABC", m_minMaxFont).Height;
                int xOffset = 5, yOffset = 5, ySpacer = 5;
                int i, j;
                int curY, width;
                for (i = 0; i < m_dataArray.Length; i++)
                {
                    curY = yOffset;
                    width = 0;
                    currentRect = (i == 0) ? m_currentRect_L : m_currentRect_R;
                    for (j = 0; j < PointsData.GetCurvesCnt(); j++)
                    {
                        if (m_dataArray[i].GetProperties(j).Current)
                        {
                            width = m_currentWidth;
                            currentRect[j].X = (i == 0) ? m_plotrect.X + xOffset : m_plotrect.X + m_plotrect.Width - xOffset - width - 1;
                            currentRect[j].Y = m_plotrect.Y + curY;
                            currentRect[j].Width = width + 2;
                            currentRect[j].Height = height + 2;
                            curY += currentRect[j].Height + ySpacer;
                            if (currentRect[j].X < 0 ||
                                currentRect[j].Y < 0 ||
                                currentRect[j].Width < 0 ||
                                currentRect[j].Height < 0)
                            {
                                currentRect[j].Width = 0;
                                currentRect[j].Height = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Lays legends left to right between the side columns and wraps when one would cross the
        /// right edge. Y is relative to the footer; PaintLegends adds m_footerrect.Y. Returns the
        /// footer height, 0 when no legend is shown.
        /// </summary>
        private int CalcLegends(int leftWidth, int rightWidth)
        {
            try
            {
                int i, j, index;
                int yOffset = 5, ySpacer = 5;
                int locX = 0, locY = 0;
                int footerHeight = 0;
                int curveIndex = 0;
                int xSpacer = 2;
                int ySpacer1 = 2;
                Rectangle rect = new Rectangle();
                rect.X = m_leftVisible ? leftWidth : 0;
                rect.Width = this.ClientRectangle.Width;
                if (m_leftVisible) { rect.Width -= leftWidth; }
                if (m_rightVisible) { rect.Width -= rightWidth; }
                if (rect.Width < 0)
                {
                    rect.Width = 0;
                }

                for (i = 0; i < m_dataArray.Length; i++)
                {
                    for (j = 0; j < PointsData.GetCurvesCnt(); j++)
                    {
                        // Group 0's curves come first: index = group × curve count + curve.
                        curveIndex = i * PointsData.GetCurvesCnt() + j;
                        CurveDataProperties prop = (m_dataArray[i].GetProperties(j));
                        if ((prop.Enable || prop.Current) && prop.Legend && m_footerVisible)
                        {
                            Size sz = TextRenderer.MeasureText(prop.Name, m_minMaxFont);
                            m_legendRect[curveIndex].X = rect.X + locX;
                            m_legendRect[curveIndex].Y = yOffset + locY;
                            // Text width plus a square swatch as wide as the text is tall, plus
                            // m_colorXsize. Example: text 60×13 gives 75.
                            m_legendRect[curveIndex].Width = sz.Width + sz.Height + m_colorXsize;
                            m_legendRect[curveIndex].Height = sz.Height;
                            if (m_legendRect[curveIndex].X + m_legendRect[curveIndex].Width <= rect.X + rect.Width)
                            {
                                locX += m_legendRect[curveIndex].Width + xSpacer;
                            }
                            else
                            {
                                locX = 0;
                                locY += m_legendRect[curveIndex].Height + ySpacer1;
                                m_legendRect[curveIndex].X = rect.X + locX;
                                m_legendRect[curveIndex].Y = yOffset + locY;
                                locX += m_legendRect[curveIndex].Width + xSpacer;
                            }
                        }
                        else
                        {
                            m_legendRect[curveIndex].X = 0;
                            m_legendRect[curveIndex].Y = 0;
                            m_legendRect[curveIndex].Width = 0;
                            m_legendRect[curveIndex].Height = 0;
                        }
                    }
                }
                // Footer height is the lowest legend bottom plus ySpacer. Zero-height (hidden)
                // legends add nothing.
                for (index = 0; index < m_legendRect.Length; index++)
                {
                    locY = m_legendRect[index].Height > 0 ? m_legendRect[index].Y + m_legendRect[index].Height + ySpacer : 0;
                    if (locY > footerHeight)
                    {
                        footerHeight = locY;
                    }
                }
                return footerHeight;
            }
            catch (Exception ex) { AddLog(ex); }
            return 0;
        }

        /// <summary>
        /// Centers each row of legends over the plot width. X is shifted with +=, so this must run
        /// only right after CalcLegends has laid rows out afresh; a second run would move them
        /// again.
        /// </summary>
        private void AlignLegends()
        {
            try
            {
                int rectInRow = 0;
                int rectOffset = 0;
                int i, j;
                int xLeftTotal = 0;
                int xRightTotal = 0;
                int xDiff = 0;
                int yLeft = 0;

                i = 0;
                while (i < m_legendRect.Length)
                {
                    rectOffset = 0;
                    xRightTotal = 0;
                    rectInRow = 0;
                    for (j = i; j < m_legendRect.Length; j++)
                    {
                        if (m_legendRect[j].Width != 0 && m_legendRect[j].Height != 0)
                        {
                            if (xRightTotal == 0)
                            {
                                xLeftTotal = m_legendRect[j].X;
                                yLeft = m_legendRect[j].Y;
                                xRightTotal++;
                            }
                            // Rects on the same Y as the first non-empty one in this scan form one
                            // row. xDiff ends at that row's right edge.
                            if (yLeft == m_legendRect[j].Y)
                            {
                                xDiff = m_legendRect[j].X + m_legendRect[j].Width;
                                i++;
                                rectInRow++;
                            }
                            else
                            {
                                rectOffset++;
                            }
                        }
                        else
                        {
                            i++;
                            rectInRow++;
                        }
                        // A rect on a new row, or the end of the array, closes the row. Example:
                        // plot width 300 and a row spanning 150 px shift each legend in it by 75.
                        if (rectOffset > 0 || j == m_legendRect.Length - 1)
                        {
                            xRightTotal = (m_plotrect.Width - (xDiff - xLeftTotal)) / 2;
                            for (int k = 0; k < rectInRow; k++)
                            {
                                // Empty rects were counted in the row to keep indices aligned, but
                                // they are not moved.
                                if (m_legendRect[i + k - rectInRow].Width != 0 && m_legendRect[i + k - rectInRow].Height != 0)
                                {
                                    m_legendRect[i + k - rectInRow].X += xRightTotal;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Each curve with Current set shows the last stored value of its group, or "---" when the
        /// group is empty or the value is NaN. Drawing is clipped to the plot.
        /// </summary>
        private void PaintCurrent(Graphics g)
        {
            try
            {
                int index;
                string str;
                Rectangle[] currentRect = null;
                PointsData data = null;
                StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Alignment = StringAlignment.Center;

                g.SetClip(m_plotrect);
                for (int i = 0; i < m_dataArray.Length; i++)
                {
                    currentRect = (i == 0) ? m_currentRect_L : m_currentRect_R;
                    index = m_dataArray[i].GetCount();
                    data = (index > 0) ? m_dataArray[i].GetAt(index - 1) : null;
                    for (int j = 0; j < PointsData.GetCurvesCnt(); j++)
                    {
                        CurveDataProperties prop = m_dataArray[i].GetProperties(j);
                        if (prop.Current)
                        {
                            if (data != null)
                            {
                                if (!float.IsNaN(data.GetData(j).Val))
                                {
                                    str = data.GetData(j).Val.ToString(m_currentFormat);
                                }
                                else
                                {
                                    str = "---";
                                }
                            }
                            else
                            {
                                str = "---";
                            }
                            // Below alpha 250 the box is see-through; otherwise the opaque
                            // background brush is used.
                            g.FillRectangle(m_currentOpaque < 250 ? m_bgBrushTransparent : m_bgBrush, currentRect[j]);
                            g.DrawString(str, m_minMaxFont, m_minMaxBrush, currentRect[j], stringFormat);
                            PaintRect(g, prop.CurrentPen, currentRect[j]);
                        }
                    }
                }
                g.ResetClip();
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Dashed lines at 1/2, 1/4 and 3/4 of the plot height. Example: height 100 gives Y + 50, Y
        /// + 25 and Y + 75.
        /// </summary>
        private void PaintGrid(Graphics g)
        {
            try
            {
                g.DrawLine(m_gridPenDash, m_plotrect.X, m_plotrect.Y + m_plotrect.Height / 2,
                    m_plotrect.X + m_plotrect.Width - 1, m_plotrect.Y + m_plotrect.Height / 2);
                g.DrawLine(m_gridPenDash, m_plotrect.X, m_plotrect.Y + m_plotrect.Height / 2 - (m_plotrect.Height / 2) / 2,
                    m_plotrect.X + m_plotrect.Width - 1, m_plotrect.Y + m_plotrect.Height / 2 - (m_plotrect.Height / 2) / 2);
                g.DrawLine(m_gridPenDash, m_plotrect.X, m_plotrect.Y + m_plotrect.Height / 2 + (m_plotrect.Height / 2) / 2,
                    m_plotrect.X + m_plotrect.Width - 1, m_plotrect.Y + m_plotrect.Height / 2 + (m_plotrect.Height / 2) / 2);
            }
            catch (Exception ex) { AddLog(ex); }
        }

        private void PaintLegends(Graphics g)
        {
            try
            {
                if (m_footerVisible)
                {
                    int col = 0;
                    StringFormat stringFormat = new StringFormat();
                    stringFormat.LineAlignment = StringAlignment.Center;
                    stringFormat.Alignment = StringAlignment.Far;
                    Rectangle rect, outrect;
                    for (int i = 0; i < m_dataArray.Length; i++)
                    {
                        for (int j = 0; j < PointsData.GetCurvesCnt(); j++)
                        {
                            col = i * PointsData.GetCurvesCnt() + j;
                            CurveDataProperties prop = m_dataArray[i].GetProperties(j);
                            if (prop.Enable || prop.Current)
                            {
                                if (prop.Legend)
                                {
                                    rect = m_legendRect[col];
                                    rect.Y += m_footerrect.Y;
                                    outrect = rect;
                                    outrect.Width = outrect.Height;
                                    outrect.Inflate(-2, -2);
                                    g.FillRectangle(prop.Brush, outrect);
                                    g.DrawString(prop.Name, m_minMaxFont, m_minMaxBrush, rect, stringFormat);
                                    if (m_drawRects) PaintRect(g, System.Drawing.Pens.Red, rect);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Builds the three scale strings, max at [0], min at [1] and midpoint at [2];
        /// MAX_GROUP_CNT + 1 equals 3 here. Example: min 0, max 10 give "10", "0", "5". All sizes
        /// get the widest width so the column aligns. Returns that width and the height of the max
        /// label.
        /// </summary>
        private Size CalcMinMaxSizes(float min, float max, string[] strValues, Size[] sizes)
        {
            try
            {
                int i;
                int maxWidth;
                string format = m_currentFormat;
                strValues[0] = max.ToString(format);
                strValues[1] = min.ToString(format);
                strValues[2] = (min + ((max - min) / 2)).ToString(format);
                for (i = 0; i < MAX_GROUP_CNT + 1; i++)
                {
                    sizes[i] = TextRenderer.MeasureText(strValues[i], m_minMaxFont);
                }
                maxWidth = Math.Max(sizes[0].Width, sizes[1].Width);
                maxWidth = Math.Max(sizes[2].Width, maxWidth);
                for (i = 0; i < MAX_GROUP_CNT + 1; i++)
                {
                    sizes[i].Width = maxWidth;
                }
                return new Size(maxWidth, sizes[0].Height);
            }
            catch (Exception ex) { AddLog(ex); }
            return new Size();
        }

        private void PaintRect(Graphics g, Pen pen, Rectangle rect)
        {
            try
            {
                // DrawRectangle outlines one pixel wider and taller than the size given, hence the
                // −1.
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Order matters: client buffer (background, border, scale labels, header, legends), then
        /// plot buffer, then grid, value boxes and sprites drawn directly on top. Items drawn last
        /// are never scrolled with the plot image.
        /// </summary>
        private void Oscill_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                lock (m_sync)
                {
                Graphics g = e.Graphics;
                if (m_repaintClient)
                {
                    m_repaintClient = false;
                    RepaintClient();
                }
                m_clientdc.Render(g);

                // The flag is cleared before the rebuild. A rebuild that fails (empty plot rect)
                // is not retried until something sets it again.
                if (m_repaintPlot)
                {
                    m_repaintPlot = false;
                    if (RepaintPlot())
                    {
                        m_plotdcready = true;
                    }
                }

                if (m_plotdcready)
                {
                    m_plotdcw.Render(g);
                }
                PaintGrid(g);
                PaintCurrent(g);
                PaintSprites(g);
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        private void RepaintClient()
        {
            try
            {
                Rectangle plotrect = m_plotrect;
                Graphics g = m_clientdc.Graphics;
                if (m_clientrect.Width > 0 && m_clientrect.Height > 0)
                {
                    g.FillRectangle(m_bgBrush, m_clientrect);
                    if (m_selectFrame)
                    {
                        PaintRect(g, m_selectFramePen, m_clientrect);
                    }
                    if (m_drawRects)
                    {
                        PaintRect(g, Pens.Red, m_headerrect);
                        PaintRect(g, Pens.Green, m_footerrect);
                        PaintRect(g, Pens.Blue, m_leftrect);
                        PaintRect(g, Pens.Yellow, m_rightrect);
                        PaintRect(g, Pens.Violet, m_plotrect);
                    }
                    // The border sits 1 px outside the plot so rendering the plot buffer does not
                    // cover it.
                    plotrect.Inflate(1, 1);
                    PaintRect(g, m_gridPen, plotrect);
                    RepainLeft(g);
                    RepainRight(g);
                    RepaintHeader(g);
                    PaintLegends(g);
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        private void RepainLeft(Graphics g)
        {
            try
            {
                int i;
                Rectangle[] rect = new Rectangle[MAX_GROUP_CNT + 1];
                if (m_leftrect.Width > 0 && m_leftrect.Height > 0)
                {
                    StringFormat stringFormat = new StringFormat();
                    // Left labels are right-aligned toward the plot; the right column uses Near
                    // for the same reason.
                    stringFormat.Alignment = StringAlignment.Far;
                    rect[0] = new Rectangle(m_leftrect.X + m_minMaxOffsetXFar, m_leftrect.Y + m_minMaxOffsetY, m_minMaxSizes_L[0].Width, m_minMaxSizes_L[0].Height);
                    rect[1] = new Rectangle(m_leftrect.X + m_minMaxOffsetXFar, m_leftrect.Y + m_leftrect.Height - m_minMaxSizes_L[1].Height - m_minMaxOffsetY - 1, m_minMaxSizes_L[1].Width, m_minMaxSizes_L[1].Height);
                    rect[2] = new Rectangle(m_leftrect.X + m_minMaxOffsetXFar, m_leftrect.Y + m_leftrect.Height / 2 - m_minMaxSizes_L[2].Height / 2, m_minMaxSizes_L[2].Width, m_minMaxSizes_L[2].Height);
                    for (i = 0; i < rect.Length; i++)
                    {
                        g.DrawString(m_minMaxStrValues_L[i], m_minMaxFont, m_minMaxBrush, rect[i], stringFormat);
                        if (m_drawRects) PaintRect(g, System.Drawing.Pens.Red, rect[i]);
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        private void RepainRight(Graphics g)
        {
            try
            {
                int i;
                Rectangle[] rect = new Rectangle[MAX_GROUP_CNT + 1];
                if (m_rightrect.Width > 0 && m_rightrect.Height > 0)
                {
                    StringFormat stringFormat = new StringFormat();
                    stringFormat.Alignment = StringAlignment.Near;
                    rect[0] = new Rectangle(m_rightrect.X + m_minMaxOffsetXNear, m_rightrect.Y + m_minMaxOffsetY, m_minMaxSizes_R[0].Width, m_minMaxSizes_R[0].Height);
                    rect[1] = new Rectangle(m_rightrect.X + m_minMaxOffsetXNear, m_rightrect.Y + m_rightrect.Height - m_minMaxSizes_R[1].Height - m_minMaxOffsetY - 1, m_minMaxSizes_R[1].Width, m_minMaxSizes_R[1].Height);
                    rect[2] = new Rectangle(m_rightrect.X + m_minMaxOffsetXNear, m_rightrect.Y + m_rightrect.Height / 2 - m_minMaxSizes_R[2].Height / 2, m_minMaxSizes_R[2].Width, m_minMaxSizes_R[2].Height);
                    for (i = 0; i < rect.Length; i++)
                    {
                        g.DrawString(m_minMaxStrValues_R[i], m_minMaxFont, m_minMaxBrush, rect[i], stringFormat);
                        if (m_drawRects) PaintRect(g, System.Drawing.Pens.Red, rect[i]);
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        private void RepaintHeader(Graphics g)
        {
            try
            {
                if (m_headerVisible && m_headerrect.Width > 0 && m_headerrect.Height > 0 && m_headerText != "")
                {
                    StringFormat stringFormat = new StringFormat();
                    stringFormat.LineAlignment = StringAlignment.Center;
                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString(m_headerText, m_headerTextFont, m_headerTextBrush, m_headerrect, stringFormat);
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        /// <summary>
        /// Computes each sprite's rect on every paint and stores it in m_spritesRect for the mouse
        /// handlers, so hit areas follow the last paint. Right aligns place the image's left edge
        /// pos.X + 1 px from the right edge. Bottom aligns place its top pos.Y px above the bottom.
        /// Middle aligns ignore pos.X.
        /// </summary>
        private void PaintSprites(Graphics g)
        {
            try
            {
                Rectangle imageRect = new Rectangle();
                Rectangle plotrect = m_plotrect;
                Sprite sprite = null;
                if (m_sprites != null)
                {
                    for (int i = 0; i < m_sprites.Length; i++)
                    {
                        sprite = m_sprites[i];
                        if (sprite.m_bmp != null && sprite.m_visible)
                        {
                            if (sprite.m_baseRect == Sprite.BaseRect.clientRect)
                            {
                                plotrect = m_clientrect;
                            }
                            else
                            {
                                plotrect = m_plotrect;
                            }
                            switch (sprite.m_align)
                            {
                                case Sprite.Align.topLeft:
                                    imageRect.X = plotrect.X + sprite.m_pos.X;
                                    imageRect.Y = plotrect.Y + sprite.m_pos.Y;
                                    imageRect.Width = sprite.m_bmp.Width;
                                    imageRect.Height = sprite.m_bmp.Height;
                                    break;
                                case Sprite.Align.topRight:
                                    imageRect.X = plotrect.X + plotrect.Width - sprite.m_pos.X - 1;
                                    imageRect.Y = plotrect.Y + sprite.m_pos.Y;
                                    imageRect.Width = sprite.m_bmp.Width;
                                    imageRect.Height = sprite.m_bmp.Height;
                                    break;
                                case Sprite.Align.topMiddle:
                                    imageRect.X = plotrect.X + plotrect.Width / 2 - sprite.m_bmp.Width / 2 - 1;
                                    imageRect.Y = plotrect.Y + sprite.m_pos.Y;
                                    imageRect.Width = sprite.m_bmp.Width;
                                    imageRect.Height = sprite.m_bmp.Height;
                                    break;
                                case Sprite.Align.bottomLeft:
                                    imageRect.X = plotrect.X + sprite.m_pos.X;
                                    imageRect.Y = plotrect.Y + plotrect.Height - sprite.m_pos.Y;
                                    imageRect.Width = sprite.m_bmp.Width;
                                    imageRect.Height = sprite.m_bmp.Height;
                                    break;
                                case Sprite.Align.bottomRight:
                                    imageRect.X = plotrect.X + plotrect.Width - sprite.m_pos.X - 1;
                                    imageRect.Y = plotrect.Y + plotrect.Height - sprite.m_pos.Y;
                                    imageRect.Width = sprite.m_bmp.Width;
                                    imageRect.Height = sprite.m_bmp.Height;
                                    break;
                                case Sprite.Align.bottomMiddle:
                                    imageRect.X = plotrect.X + plotrect.Width / 2 - sprite.m_bmp.Width / 2 - 1;
                                    imageRect.Y = plotrect.Y + plotrect.Height - sprite.m_pos.Y;
                                    imageRect.Width = sprite.m_bmp.Width;
                                    imageRect.Height = sprite.m_bmp.Height;
                                    break;
                                case Sprite.Align.centerMiddle:
                                    imageRect.X = plotrect.X + plotrect.Width / 2 - sprite.m_bmp.Width / 2 - 1;
                                    imageRect.Y = plotrect.Y + plotrect.Height / 2 - sprite.m_bmp.Height / 2 - 1;
                                    imageRect.Width = sprite.m_bmp.Width;
                                    imageRect.Height = sprite.m_bmp.Height;
                                    break;
                                default:
                                    imageRect.Width = 0;
                                    imageRect.Height = 0;
                                    break;
                            }
                            m_spritesRect[i] = imageRect;
                            if (imageRect.Width != 0 && imageRect.Height != 0)
                            {
                                g.SetClip(plotrect);
                                g.DrawImage(sprite.m_bmp, imageRect);
                                g.ResetClip();
                            }
                        }
                        else
                        {
                            // Hidden or image-less sprites get an empty rect, so mouse handlers
                            // never hit them.
                            m_spritesRect[i].Width = 0;
                            m_spritesRect[i].Height = 0;
                        }
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        internal void ShowTooltip(string title, ToolTipIcon icon, string text, Point point)
        {
            try
            {
                toolTip1.ToolTipTitle = title;
                toolTip1.ToolTipIcon = icon;
                // Shown 10 px down-right of the pointer for 1500 ms.
                toolTip1.Show(text, this, point.X + 10, point.Y + 10, 1500);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Tooltips and move callbacks fire only when both X and Y differ from the last tooltip
        /// point. Sprite callbacks get coordinates relative to the image's top-left.
        /// </summary>
        private void Oscill_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Rectangle[] currentRect = null;
                for (int i = 0; i < m_dataArray.Length; i++)
                {
                    currentRect = (i == 0) ? m_currentRect_L : m_currentRect_R;
                    for (int j = 0; j < PointsData.GetCurvesCnt(); j++)
                    {
                        CurveDataProperties prop = m_dataArray[i].GetProperties(j);
                        if (prop.Current && currentRect[j].Width > 0 && currentRect[j].Height > 0 && currentRect[j].Contains(e.X, e.Y))
                        {
                            if (tooltipPoint.X != e.X && tooltipPoint.Y != e.Y)
                            {
                                tooltipPoint.X = e.X;
                                tooltipPoint.Y = e.Y;
                                ShowTooltip("", ToolTipIcon.None, prop.Name, tooltipPoint);
                            }
                            // Leaves only this group's loop; the other group is still checked.
                            break;
                        }
                    }
                }

                if (m_sprites != null)
                {
                    for (int i = 0; i < m_sprites.Length; i++)
                    {
                        Sprite sprite = m_sprites[i];
                        if (sprite.m_bmp != null && sprite.m_visible && m_spritesRect[i].Contains(e.X, e.Y))
                        {
                            if (tooltipPoint.X != e.X && tooltipPoint.Y != e.Y)
                            {
                                if (sprite.callOnMouseMove != null)
                                {
                                    sprite.callOnMouseMove(sprite, e.X - m_spritesRect[i].X, e.Y - m_spritesRect[i].Y);
                                }
                                if (!sprite.m_tooltipstr.Equals(""))
                                {
                                    tooltipPoint.X = e.X;
                                    tooltipPoint.Y = e.Y;
                                    ShowTooltip(sprite.m_tooltiptitle, sprite.m_tooltipicon, sprite.m_tooltipstr, tooltipPoint);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { AddLog(ex); }
        }

        private void Oscill_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (m_sprites != null)
                {
                    for (int i = 0; i < m_sprites.Length; i++)
                    {
                        Sprite sprite = m_sprites[i];
                        if (sprite.m_bmp != null && sprite.m_visible && m_spritesRect[i].Contains(e.X, e.Y))
                        {
                            if (sprite.callOnDoubleClick != null)
                            {
                                sprite.callOnDoubleClick(sprite, e.X - m_spritesRect[i].X, e.Y - m_spritesRect[i].Y);
                            }
                        }
                    }
                }
            }

            catch (Exception ex) { AddLog(ex); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            toolTip1 = new ToolTip(components);
            SuspendLayout();
            toolTip1.AutoPopDelay = 2500;
            toolTip1.InitialDelay = 500;
            toolTip1.ReshowDelay = 100;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "Oscill";
            Size = new Size(317, 121);
            Paint += new PaintEventHandler(Oscill_Paint);
            MouseMove += new MouseEventHandler(Oscill_MouseMove);
            MouseDoubleClick += new MouseEventHandler(Oscill_MouseDoubleClick);
            SizeChanged += new EventHandler(Oscill_SizeChanged);
            ResumeLayout(false);
        }
    }
}
