/*
 * Holds one authorization record, a 16-byte array followed by a 32-bit timestamp, and moves it to
 * and from a byte buffer in that order. Size (16 + 4 = 20 bytes) and Addr give the record's length
 * and address for the parameter table.
 */
using CommonNamespace;
using System;

namespace BelmeRex.Modem
{
    class ModemDevice_Authorization
    {        
        private uint _timestamp;

        /// <summary>
        /// The setter replaces the array object itself. FromBuffer and ToBuffer copy _array.Length
        /// bytes, so an array of another length changes how many bytes they move.
        /// </summary>
        public byte[] Array
        {
            get { return _array;  }            
            set { _array = value;  }
        }

        public uint Timestamp
        {
            get { return _timestamp;  }
            set { _timestamp = value;  }
        }

        public static int Size
        {
            get { return ModemDevice_ParamsDescr.Param.AUTORIZATION_STRUCT_SIZE; }
        }

        public static ushort Addr
        {
            get { return 1920; }
        }
        
        private byte[] _array = new byte[ModemDevice_ParamsDescr.Param.AUTORIZATION_ARRAY_SIZE];

        public ModemDevice_Authorization()
        {
            this.Clear();
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Returns the number of bytes consumed, 16 + 4 = 20 on success. If the buffer is too
        /// short, the exception is logged and the count reached so far is returned: 0 when the
        /// array copy fails, 16 when only the timestamp read fails.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int index = 0;

            try
            {
                System.Array.Copy(buffer, offset + index, _array, 0, _array.Length);
                index += _array.Length;

                _timestamp = BitConverter.ToUInt32(buffer, offset + index);
                index += System.Runtime.InteropServices.Marshal.SizeOf(_timestamp);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return index;
        }

        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int index = 0;

            try
            {
                System.Array.Copy(_array, 0, buffer, offset + index, _array.Length);
                index += _array.Length;

                // index is passed by ref, so the count returned after this call comes from the
                // helper's update rather than from an explicit addition here.
                Common.UInt32ToBuffer(_timestamp, buffer, offset + index, ref index);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return index;
        }

    }

}
