using System;

namespace CommonNamespace
{
    /// <summary>
    /// The codes that travel through ILogger and the exchange functions.
    /// </summary>
    public class ILoggerDescription
    {
        /// <summary>
        /// Result of a communication or protocol step.
        /// </summary>
        public enum TypeError
        {
            no_error,
            logicerror_error,
            commerror_error,
            timeout_error,
            protcomm_error,
            checksumm_error
        }

        /// <summary>
        /// connected: the link is open; paired: the device answers on it. size is the count of
        /// the states, not a state.
        /// </summary>
        public enum ConnectionStatus
        {
            disconnected,
            connected,
            paired,
            size
        }

        /// <summary>
        /// The part of the program that reports.
        /// </summary>
        public enum ExceptionSource
        {
            CommonFunctions,
            CommunicationChannel,
            ModbusProtocol,
            MainManager
        }
    }
}
