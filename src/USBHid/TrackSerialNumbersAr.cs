namespace USBHid
{
    /// <summary>
    /// The devices found by HIDDevice.GetSerNums: Cnt entries of SerialNumList are valid.
    /// </summary>
    class TrackSerialNumbersAr
    {
        private const int MAX_DEVICES = 6;

        public int Cnt;
        public TrackSerialNumbers[] SerialNumList = new TrackSerialNumbers[MAX_DEVICES];

        public TrackSerialNumbersAr()
        {
            Clear();
        }

        public void Clear()
        {
            Cnt = 0;
            for (int i = 0; i < SerialNumList.Length; i++)
            {
                SerialNumList[i] = new TrackSerialNumbers();
            }
        }
    }
}
