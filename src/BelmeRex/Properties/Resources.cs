using System.IO;

namespace BelmeRex.Properties
{
    /// <summary>
    /// Files embedded in the assembly. Each property reads its manifest resource anew on every call.
    /// The project file embeds Properties/QuickStart_en.chm and QuickStart_ru.chm under these
    /// logical names.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// English quick start help (.chm), written out by MainWindow.Help_CheckFilesExist.
        /// </summary>
        internal static byte[] QuickStart_en { get { return GetBytes("QuickStart_en.chm"); } }

        /// <summary>
        /// Russian quick start help (.chm).
        /// </summary>
        internal static byte[] QuickStart_ru { get { return GetBytes("QuickStart_ru.chm"); } }

        private static byte[] GetBytes(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                    return null;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }
    }
}
