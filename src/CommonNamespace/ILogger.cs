using System;

namespace CommonNamespace
{
    /// <summary>
    /// Receiver of the reports of the communication layers and the device: errors, information,
    /// the raw exchange, the connection status and the writing state. MainManager implements it
    /// and forwards everything to the main window.
    /// </summary>
    public interface ILogger
    {
        void OnException(ILoggerDescription.ExceptionSource source, string message);

        void OnInformation(ILoggerDescription.ExceptionSource source, string message);

        /// <summary>
        /// count bytes of buffer from offset, sent (isOut) or received.
        /// </summary>
        void OnDataExchange(string header, byte[] buffer, int offset, int count, bool isOut);

        void OnConnectionsStatusChanged(ILoggerDescription.ConnectionStatus status);

        /// <summary>
        /// True while data is being written to the device.
        /// </summary>
        void OnWriting(bool active);
    }
}
