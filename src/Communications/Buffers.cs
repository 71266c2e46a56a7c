/*
 * Holds one transmit and one receive byte array, each MaxBuffSize (2048) bytes at construction,
 * with separate length counters that callers set themselves. The properties hand out the arrays
 * directly, so callers fill them in place and then set TxLength or RxLength. The Clear methods
 * zero both the array and its length.
 */
namespace Communications
{
    class Buffers
    {
        #region constants

        public const int MaxBuffSize = 2048;

        #endregion

        #region variables

        private int _wLength;
        private int _rLength;

        private byte[] _wBuffer = new byte[MaxBuffSize];
        private byte[] _rBuffer = new byte[MaxBuffSize];
        #endregion

        #region constructor

        public Buffers()
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// The setter swaps in the caller's array, which may be shorter or longer than MaxBuffSize.
        /// </summary>
        public byte[] TxBuffer
        {
            get 
            { 
                return _wBuffer; 
            }
            set 
            {
                _wBuffer = value;
            }
        }
        
        public byte[] RxBuffer
        {
            get 
            { 
                return _rBuffer; 
            }
            set 
            {
                _rBuffer = value; 
            }
        }
        
        public int TxLength
        {
            get 
            { 
                return _wLength; 
            }
            set 
            {
                _wLength = value;
            }
        }

        public int RxLength
        {
            get 
            { 
                return _rLength; 
            }
            set 
            {
                _rLength = value; 
            }
        }

        /// <summary>
        /// Zeroes the whole current array, whatever its size after a setter replaced it, then
        /// resets the length. Nothing here checks that the lengths stay within the arrays.
        /// </summary>
        public void ClearTx()
        {
            for (int i = 0; i < _wBuffer.Length; i++)
            {
                _wBuffer[i] = 0x00;
            }
            _wLength = 0x00;
        }

        public void ClearRx()
        {
            for (int i = 0; i < _rBuffer.Length; i++)
            {
                _rBuffer[i] = 0x00;
            }
            _rLength = 0x00;
        }

        public void Clear()
        {
            ClearTx();
            ClearRx();
        }
        #endregion
    }
}
