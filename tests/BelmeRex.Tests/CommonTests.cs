using System;
using BelmeRex.Modem;
using CommonNamespace;
using Xunit;

namespace BelmeRex.Tests
{
    /// <summary>
    /// Checksums and coding of the Modbus frames, and the helpers that lay out the modem's data blocks.
    /// </summary>
    public class CommonTests
    {
        [Fact]
        public void Crc16_ModbusRtuFrame()
        {
            // Read 10 holding registers from 0 at address 1: the CRC goes out as C5 CD.
            byte[] frame = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0x00, 0x00 };
            ushort crc = CheckSumm.Crc16(frame, 6);
            frame[6] = (byte)crc;
            frame[7] = (byte)(crc >> 8);

            Assert.Equal(new byte[] { 0xC5, 0xCD }, new[] { frame[6], frame[7] });
            // The receiver's check (CommunicationProtocol.AnalizeBuffer_ModbusRTU).
            Assert.Equal(CheckSumm.Crc16(frame, 6), BitConverter.ToUInt16(frame, 6));
        }

        [Fact]
        public void ModbusAscii_LrcAndHexRoundTrip()
        {
            // The body between ':' and CR LF, coded as CommunicationProtocol.PrepareBuffer does for
            // modbusascii: data as hex, then the LRC as hex. 01 03 00 00 00 01 sums to 5, so the LRC is FB.
            byte[] data = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 };
            byte[] lrc = { (byte)CheckSumm.Crc(data, data.Length) };
            byte[] ascii = new byte[14];
            for (int j = 0; j < data.Length; j++)
                CodeConverter.BinByteToAsciiByte(data, j, ascii, j * 2);
            CodeConverter.BinByteToAsciiByte(lrc, 0, ascii, 12);

            Assert.Equal("010300000001FB", System.Text.Encoding.ASCII.GetString(ascii));

            // And back as AnalizeBuffer_ModbusASCII decodes a reply; lower-case digits too.
            byte[] reply = System.Text.Encoding.ASCII.GetBytes("0103023a7c44");
            byte[] bin = new byte[6];
            for (int j = 0; j < reply.Length; j += 2)
                CodeConverter.AsciiByteToBinByte(reply, j, bin, j / 2);

            Assert.Equal(new byte[] { 0x01, 0x03, 0x02, 0x3A, 0x7C, 0x44 }, bin);
            Assert.Equal(bin[5], CheckSumm.Crc(bin, 5));
        }

        [Fact]
        public void ModemText_Code1251CutToFieldAndReadToFirstZero()
        {
            // Passwords are code page 1251 text, cut to the 6-byte field and read up to the first 0.
            ModemDevice_UserPass pass = new ModemDevice_UserPass();
            pass.StrPassword = "пароль7";
            byte[] field = new byte[ModemDevice_UserPass.USER_PASSWORD_SIZE];
            pass.ToBuffer(field, 0, null);
            Assert.Equal(new byte[] { 0xEF, 0xE0, 0xF0, 0xEE, 0xEB, 0xFC }, field);

            pass.StrPassword = "ab";
            pass.ToBuffer(field, 0, null);
            pass.FromBuffer(field, 0, null);
            Assert.Equal("ab", pass.StrPassword);
        }

        [Fact]
        public void FloatText_PointShownCommaOrPointAcceptedInEitherCulture()
        {
            System.Globalization.CultureInfo saved = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // The program switches the culture with the language (App.Language).
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
                Assert.Equal("1.500", FloatFormatter.Set(1.5f, "F3"));
                Assert.Equal(2.25f, FloatFormatter.Get("2,25"));
                Assert.Equal(2.25, FloatFormatter.GetD("2.25"));
                Assert.Throws<FormatException>(() => FloatFormatter.Get("2,2,5x"));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
