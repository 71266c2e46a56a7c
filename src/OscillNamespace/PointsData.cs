namespace OscillNamespace
{
    /// <summary>
    /// One sample of a curve group: a value per curve plus the two label markers and the not-valid
    /// band flag.
    /// </summary>
    class PointsData
    {
        private const int CURVES_CNT = 4;

        private PointData[] m_data = new PointData[CURVES_CNT];

        public bool Label1;
        public bool Label2;
        public bool NotValid;

        public PointsData()
        {
            for (int i = 0; i < m_data.Length; i++)
            {
                m_data[i] = new PointData();
            }
        }

        /// <summary>
        /// Curves per group, the same for every sample.
        /// </summary>
        public static int GetCurvesCnt()
        {
            return CURVES_CNT;
        }

        public PointData GetData(int curve)
        {
            return m_data[curve];
        }

        /// <summary>
        /// Copies the values and flags, so the source can be refilled afterwards.
        /// </summary>
        public void CopyFrom(PointsData src)
        {
            for (int i = 0; i < m_data.Length; i++)
            {
                m_data[i].Val = src.m_data[i].Val;
            }
            Label1 = src.Label1;
            Label2 = src.Label2;
            NotValid = src.NotValid;
        }
    }
}
