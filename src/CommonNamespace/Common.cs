using System;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CommonNamespace
{
    /// <summary>
    /// Helpers for the device's data blocks: fixed-width text fields in code page 1251, numbers in
    /// host byte order (low byte first) with a running counter, and a few small utilities.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Code page 1251: App registers its provider at start.
        /// </summary>
        private static Encoding _encoding { get { return Encoding.GetEncoding(1251); } }

        /// <summary>
        /// Text of the len-byte field at offset, up to its first zero byte.
        /// </summary>
        public static string GetStringFromByteArray(byte[] buffer, int offset, int len)
        {
            int count = Array.IndexOf(buffer, (byte)0, offset, len);
            if (count < 0)
                count = len;
            else
                count -= offset;
            return _encoding.GetString(buffer, offset, count);
        }

        /// <summary>
        /// Writes str into the len-byte field at offset: cut to len bytes, the rest zero-filled.
        /// Does not move any counter; the callers advance by len themselves.
        /// </summary>
        public static void PutStringToByteArray(string str, byte[] buffer, int offset, int len)
        {
            byte[] bytes = _encoding.GetBytes(str ?? "");
            int count = Math.Min(bytes.Length, len);
            Array.Clear(buffer, offset, len);
            Array.Copy(bytes, 0, buffer, offset, count);
        }

        public static void UInt16ToBuffer(ushort value, byte[] buffer, int offset, ref int counter)
        {
            PutBytes(BitConverter.GetBytes(value), buffer, offset, ref counter);
        }

        public static void Int16ToBuffer(short value, byte[] buffer, int offset, ref int counter)
        {
            PutBytes(BitConverter.GetBytes(value), buffer, offset, ref counter);
        }

        public static void UInt32ToBuffer(uint value, byte[] buffer, int offset, ref int counter)
        {
            PutBytes(BitConverter.GetBytes(value), buffer, offset, ref counter);
        }

        public static void FloatToBuffer(float value, byte[] buffer, int offset, ref int counter)
        {
            PutBytes(BitConverter.GetBytes(value), buffer, offset, ref counter);
        }

        /// <summary>
        /// Copies bytes to offset and advances counter by their number.
        /// </summary>
        private static void PutBytes(byte[] bytes, byte[] buffer, int offset, ref int counter)
        {
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            counter += bytes.Length;
        }

        /// <summary>
        /// True when len bytes of a from aoffset equal those of b from boffset.
        /// </summary>
        public static bool CompareArrays(byte[] a, int aoffset, byte[] b, int boffset, int len)
        {
            for (int i = 0; i < len; i++)
            {
                if (a[aoffset + i] != b[boffset + i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The index after idx in the ring min..max: max is followed by min.
        /// </summary>
        public static int GetNextIdx(int idx, int min, int max)
        {
            idx++;
            if (idx > max)
                idx = min;
            return idx;
        }

        /// <summary>
        /// One monitor line: the header, then the bytes as hex pairs. The direction is already in
        /// the header, so isOut does not change the text.
        /// </summary>
        public static string ShowHexBuffer(string header, byte[] buffer, int offset, int count, bool isOut)
        {
            StringBuilder sb = new StringBuilder(header);
            for (int i = 0; i < count; i++)
            {
                sb.Append(' ');
                sb.Append(buffer[offset + i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static ImageSource ImageSourceFromBitmap(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the stream now, so it can be closed on return.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
