namespace OscillNamespace
{
    /// <summary>
    /// The stored samples of one curve group, its curve properties and its scale. Holds at most
    /// the number of samples given to Alloc: adding to a full array drops the oldest sample.
    /// </summary>
    class PointsDataArray
    {
        private PointsData[] m_points = new PointsData[0];
        private int m_first;
        private int m_count;
        private CurveDataProperties[] m_properties = new CurveDataProperties[PointsData.GetCurvesCnt()];

        /// <summary>
        /// Bottom of the scale.
        /// </summary>
        public float MinValue;
        /// <summary>
        /// Top of the scale.
        /// </summary>
        public float MaxValue;

        /// <summary>
        /// Height of the scale, MaxValue - MinValue. 0 draws no curve.
        /// </summary>
        public float RangeValue
        {
            get { return MaxValue - MinValue; }
        }

        public PointsDataArray()
        {
            for (int i = 0; i < m_properties.Length; i++)
            {
                m_properties[i] = new CurveDataProperties();
            }
        }

        /// <summary>
        /// Sets the capacity to size samples. The newest stored samples that fit are kept.
        /// </summary>
        public void Alloc(int size)
        {
            PointsData[] points = new PointsData[size > 0 ? size : 0];
            int count = m_count < points.Length ? m_count : points.Length;
            for (int i = 0; i < count; i++)
            {
                points[i] = GetAt(m_count - count + i);
            }
            m_points = points;
            m_first = 0;
            m_count = count;
        }

        public void Clear()
        {
            m_points = new PointsData[m_points.Length];
            m_first = 0;
            m_count = 0;
        }

        /// <summary>
        /// Appends a sample (kept by reference). With the array full the oldest is dropped; with
        /// no capacity allocated nothing is stored.
        /// </summary>
        public void Add(PointsData data)
        {
            if (m_points.Length == 0)
            {
                return;
            }
            if (m_count < m_points.Length)
            {
                m_points[(m_first + m_count) % m_points.Length] = data;
                m_count++;
            }
            else
            {
                m_points[m_first] = data;
                m_first = (m_first + 1) % m_points.Length;
            }
        }

        /// <summary>
        /// Sample by age: 0 is the oldest stored, GetCount() - 1 the newest.
        /// </summary>
        public PointsData GetAt(int index)
        {
            return m_points[(m_first + index) % m_points.Length];
        }

        public int GetCount()
        {
            return m_count;
        }

        /// <summary>
        /// One entry per curve, in curve order.
        /// </summary>
        public CurveDataProperties[] GetProperties()
        {
            return m_properties;
        }

        public CurveDataProperties GetProperties(int curve)
        {
            return m_properties[curve];
        }
    }
}
