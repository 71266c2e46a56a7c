using System;
using System.Collections.Generic;

namespace CommonNamespace
{
    /// <summary>
    /// The possible values of an enumerated parameter: for each index a text to show and the
    /// value the device stores.
    /// </summary>
    class ListDescriptor
    {
        private List<string> _display = new List<string>();
        private List<object> _internal = new List<object>();

        /// <summary>
        /// Index of the first entry whose internal value equals value, or -1.
        /// </summary>
        public int Find(object value)
        {
            for (int i = 0; i < _internal.Count; i++)
            {
                if (object.Equals(_internal[i], value))
                    return i;
            }
            return -1;
        }

        public int GetLength()
        {
            return _internal.Count;
        }

        public string GetValueDisplay(int index)
        {
            return _display[index];
        }

        public object GetValueInternal(int index)
        {
            return _internal[index];
        }
    }
}
