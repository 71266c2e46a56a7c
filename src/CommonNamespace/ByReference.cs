using System;

namespace CommonNamespace
{
    // Holders that carry a value between the exchange thread and the UI thread: the worker hands
    // them over, the UI fills Value and then sets the completion flag the worker polls.

    public class StringByReference
    {
        public string Value;
    }

    public class BoolByReference
    {
        /// <summary>
        /// Polled by another thread while it waits, hence volatile.
        /// </summary>
        public volatile bool Value;
    }

    public class uintByReference
    {
        public uint Value;
    }

    public class MessageBoxResultByReference
    {
        public System.Windows.MessageBoxResult Value;
    }
}
