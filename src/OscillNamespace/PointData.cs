namespace OscillNamespace
{
    /// <summary>
    /// One curve's value in a sample. NaN means no value: no line is drawn to or from it and the
    /// value box shows "---".
    /// </summary>
    class PointData
    {
        public float Val = float.NaN;
    }
}
