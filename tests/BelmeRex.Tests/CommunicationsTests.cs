using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CommonNamespace;
using Communications;
using Xunit;

namespace BelmeRex.Tests
{
    /// <summary>
    /// SocketClass (the ipnet transport) against a listener on 127.0.0.1 started by each test, and
    /// the BLE transport's frame reading.
    /// </summary>
    public class CommunicationsTests
    {
        private static TcpListener StartListener()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        }

        private static int PortOf(TcpListener listener)
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void Socket_CarriesBytesBothWays()
        {
            TcpListener listener = StartListener();
            SocketClass socket = new SocketClass();
            try
            {
                Assert.Equal(ILoggerDescription.TypeError.no_error, socket.OpenSocket("127.0.0.1", PortOf(listener)));
                using TcpClient server = listener.AcceptTcpClient();
                NetworkStream stream = server.GetStream();
                stream.ReadTimeout = 5000;

                byte[] request = { 0x01, 0x03, 0x00, 0x10, 0x00, 0x02 };
                Assert.Equal(ILoggerDescription.TypeError.no_error, socket.WriteData(new byte[] { 0xFF, 0x01, 0x03, 0x00, 0x10, 0x00, 0x02 }, 1, 6));
                byte[] got = new byte[6];
                int n = 0;
                while (n < got.Length)
                    n += stream.Read(got, n, got.Length - n);
                Assert.Equal(request, got);

                stream.Write(new byte[] { 0x01, 0x03, 0x04, 0xAA, 0xBB }, 0, 5);
                byte[] buf = new byte[10];
                int read = 0, total = 0;
                bool stop = false;
                while (total < 5)
                {
                    Assert.Equal(ILoggerDescription.TypeError.no_error, socket.ReadAnyData(buf, 2 + total, buf.Length - 2 - total, 5000, ref read, ref stop));
                    total += read;
                }
                Assert.Equal(new byte[] { 0, 0, 0x01, 0x03, 0x04, 0xAA, 0xBB, 0, 0, 0 }, buf);
            }
            finally
            {
                socket.CloseSocket();
                listener.Stop();
            }
        }

        [Fact]
        public void Socket_ReadEndsOnTimeoutAndOnStop()
        {
            TcpListener listener = StartListener();
            SocketClass socket = new SocketClass();
            try
            {
                Assert.Equal(ILoggerDescription.TypeError.no_error, socket.OpenSocket("127.0.0.1", PortOf(listener)));
                using TcpClient server = listener.AcceptTcpClient();
                byte[] buf = new byte[16];
                int read = -1;
                bool stop = false;

                Stopwatch sw = Stopwatch.StartNew();
                Assert.Equal(ILoggerDescription.TypeError.timeout_error, socket.ReadAnyData(buf, 0, buf.Length, 200, ref read, ref stop));
                Assert.Equal(0, read);
                Assert.InRange(sw.ElapsedMilliseconds, 190, 3000);

                // Set from another thread while the read waits with a long timeout.
                Task.Run(() => { Thread.Sleep(150); stop = true; });
                sw.Restart();
                Assert.Equal(ILoggerDescription.TypeError.commerror_error, socket.ReadAnyData(buf, 0, buf.Length, 10000, ref read, ref stop));
                Assert.Equal(0, read);
                Assert.InRange(sw.ElapsedMilliseconds, 100, 3000);
            }
            finally
            {
                socket.CloseSocket();
                listener.Stop();
            }
        }

        [Fact]
        public void Socket_RefusedConnectionGivesCommErrorWithText()
        {
            TcpListener listener = StartListener();
            int port = PortOf(listener);
            listener.Stop();

            SocketClass socket = new SocketClass();
            Assert.Equal(ILoggerDescription.TypeError.commerror_error, socket.OpenSocket("127.0.0.1", port));
            Assert.False(string.IsNullOrEmpty(socket.GetStrLastError()));
        }

        /// <summary>
        /// Two BLE frames merged into one notification: each read returns one of them, in order,
        /// at the offset it is given. The bytes are put where the notification handler puts them.
        /// </summary>
        [Fact]
        public void Ble_MergedFramesAreReadOneByOneAtTheGivenOffset()
        {
            BindingFlags priv = BindingFlags.Instance | BindingFlags.NonPublic;
            BluetoothLEClass ble = new BluetoothLEClass();
            GC.SuppressFinalize(ble);
            byte[] merged = new byte[0];
            foreach (byte[] payload in new[] { new byte[] { 0x01, 0x7A, 0x03 }, new byte[] { 0x04, 0x05 } })
            {
                typeof(BluetoothLEClass).GetMethod("PrepareWriteBuffer", priv).Invoke(ble, new object[] { payload, 0, payload.Length });
                byte[] frame = (byte[])typeof(BluetoothLEClass).GetField("_writeBuffer", priv).GetValue(ble);
                int length = (int)typeof(BluetoothLEClass).GetField("_writeLength", priv).GetValue(ble);
                merged = merged.Concat(frame.Take(length)).ToArray();
            }
            merged.CopyTo((byte[])typeof(BluetoothLEClass).GetField("_readBuffer", priv).GetValue(ble), 0);
            typeof(BluetoothLEClass).GetField("_readLength", priv).SetValue(ble, merged.Length);
            ((AutoResetEvent)typeof(BluetoothLEClass).GetField("_onRecevedEvent", priv).GetValue(ble)).Set();

            byte[] buffer = new byte[16];
            int read = 0;
            bool stop = false;
            Assert.Equal(ILoggerDescription.TypeError.no_error, ble.ReadAnyData(buffer, 3, buffer.Length - 3, 1000, ref read, ref stop));
            Assert.Equal(new byte[] { 0, 0, 0, 0x01, 0x7A, 0x03 }, buffer.Take(3 + read).ToArray());
            Assert.Equal(ILoggerDescription.TypeError.no_error, ble.ReadAnyData(buffer, 0, buffer.Length, 1000, ref read, ref stop));
            Assert.Equal(new byte[] { 0x04, 0x05 }, buffer.Take(read).ToArray());
        }
    }
}
