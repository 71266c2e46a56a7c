using System;
using System.IO;
using BelmeRex.Modem;
using CommonNamespace;
using Xunit;

namespace BelmeRex.Tests
{
    /// <summary>
    /// The modem's data blocks: the settings image and its CRC, the .astbin settings file, the
    /// event log blocks, the service command block and versions.txt.
    /// </summary>
    public class ModemTests
    {
        private static ModemDevice_Settings MakeSettings()
        {
            ModemDevice_Settings s = new ModemDevice_Settings();
            s.Abonent[0].SilenceTimeout = 600;
            s.Abonent[1].Server[2].Url = "srv.example.org";
            s.Abonent[1].Server[2].Port = 5020;
            s.Sim[1].Apn = "internet.apn";
            s.SntpServer.Port = 123;
            s.SystemSettings.Timezone = -180;
            s.SMS.PhoneNumber = "+70001112233";
            s.SMS.DpInformers[1].OffMessage = "door closed";
            s.Permissions.Flags = 0x0000000A;
            s.Slaves.Slaves[3].NetAddr = 17;
            s.Inputs.PMeasHighLevel = 6.25f;
            s.Descr.Descr = "pump station 4";
            return s;
        }

        private static void AssertSettings(ModemDevice_Settings s)
        {
            Assert.Equal(600u, s.Abonent[0].SilenceTimeout);
            Assert.Equal("srv.example.org", s.Abonent[1].Server[2].Url);
            Assert.Equal(5020, s.Abonent[1].Server[2].Port);
            Assert.Equal("internet.apn", s.Sim[1].Apn);
            Assert.Equal(123, s.SntpServer.Port);
            Assert.Equal(-180, s.SystemSettings.Timezone);
            Assert.Equal("+70001112233", s.SMS.PhoneNumber);
            Assert.Equal("door closed", s.SMS.DpInformers[1].OffMessage);
            Assert.Equal(0x0000000Au, s.Permissions.Flags);
            Assert.Equal(17, s.Slaves.Slaves[3].NetAddr);
            Assert.Equal(6.25f, s.Inputs.PMeasHighLevel);
            Assert.Equal("pump station 4", s.Descr.Descr);
        }

        [Fact]
        public void SettingsImage_RoundTripsAndItsCrcFollowsTheBytes()
        {
            ModemDevice_Settings settings = MakeSettings();
            byte[] image = new byte[ModemDevice_Settings.Size];
            Assert.Equal(ModemDevice_Settings.Size, settings.ToBuffer(image, 0, null));

            ModemDevice_Settings back = new ModemDevice_Settings();
            Assert.Equal(ModemDevice_Settings.Size, back.FromBuffer(image, 0, null));
            AssertSettings(back);

            // The CRC the stop-write command carries (ModemDevice.cs, CheckSumm.Crc16 over the image).
            byte[] again = new byte[ModemDevice_Settings.Size];
            back.ToBuffer(again, 0, null);
            ushort crc = CheckSumm.Crc16(image, ModemDevice_Settings.Size);
            Assert.Equal(crc, CheckSumm.Crc16(again, ModemDevice_Settings.Size));
            again[again.Length / 2] ^= 0x01;
            Assert.NotEqual(crc, CheckSumm.Crc16(again, ModemDevice_Settings.Size));
        }

        [Fact]
        public void SettingsForWrite_StartsFromEverySettingReadFromTheModem()
        {
            // The Settings page's Write copies the read settings into Settings4Write before its
            // controls are collected, so nothing the page does not show may be lost on the copy.
            byte[] read = new byte[ModemDevice_Settings.Size];
            new Random(7).NextBytes(read);
            ModemDevice_Settings settings = new ModemDevice_Settings();
            settings.FromBuffer(read, 0, null);
            ModemDevice_Settings settings4Write = new ModemDevice_Settings();
            settings4Write.CopyFrom(settings);

            byte[] expected = new byte[ModemDevice_Settings.Size];
            byte[] written = new byte[ModemDevice_Settings.Size];
            settings.ToBuffer(expected, 0, null);
            settings4Write.ToBuffer(written, 0, null);
            Assert.Equal(expected, written);
        }

        [Fact]
        public void SettingsFile_SaveThenOpenRestoresVersionAndSettings()
        {
            string path = Path.GetTempFileName();
            try
            {
                ModemDevice_Version version = new ModemDevice_Version();
                version.DeviceType = 0x170C;
                version.SoftwareVersion = 0x0102;
                version.Serial = 123456;
                version.StrTextVers = "12 Mar 2021";
                version.Manuf.Modification = 1;
                version.Manuf.StrModel = "11SV";
                version.GsmImei = "356938035643809";
                ModemDevice_SettingsSaver.SaveToBinFile(path, version, MakeSettings(), null);

                ModemDevice_Version v = new ModemDevice_Version();
                ModemDevice_Settings s = new ModemDevice_Settings();
                Assert.True(ModemDevice_SettingsSaver.OpenFromBinFile(path, v, s, null));
                Assert.Equal(0x170C, v.DeviceType);
                Assert.Equal(0x0102, v.SoftwareVersion);
                Assert.Equal(123456u, v.Serial);
                Assert.Equal("12 Mar 2021", v.StrTextVers);
                Assert.Equal(1, v.Manuf.Modification);
                Assert.Equal("11SV", v.Manuf.StrModel);
                Assert.Equal("356938035643809", v.GsmImei);
                AssertSettings(s);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SettingsFile_DamagedOrForeignAnswersFalseAndLeavesObjects()
        {
            string path = Path.GetTempFileName();
            try
            {
                ModemDevice_SettingsSaver.SaveToBinFile(path, new ModemDevice_Version(), MakeSettings(), null);
                byte[] good = File.ReadAllBytes(path);

                byte[] damaged = (byte[])good.Clone();
                damaged[damaged.Length / 2] ^= 0x40;
                byte[] foreignSignature = (byte[])good.Clone();
                foreignSignature[0] = (byte)'X';
                int crcAt = foreignSignature.Length - 2;
                BitConverter.GetBytes(CheckSumm.Crc16(foreignSignature, crcAt)).CopyTo(foreignSignature, crcAt);
                byte[] truncated = new byte[good.Length - 10];
                Array.Copy(good, truncated, truncated.Length);
                byte[] text = System.Text.Encoding.ASCII.GetBytes("[Settings]\r\nApn=internet\r\n");

                foreach (byte[] content in new[] { damaged, foreignSignature, truncated, text })
                {
                    File.WriteAllBytes(path, content);
                    ModemDevice_Version v = new ModemDevice_Version();
                    v.SoftwareVersion = 0x0777;
                    ModemDevice_Settings s = new ModemDevice_Settings();
                    s.Descr.Descr = "kept";

                    Assert.False(ModemDevice_SettingsSaver.OpenFromBinFile(path, v, s, null));
                    Assert.Equal(0x0777, v.SoftwareVersion);
                    Assert.Equal("kept", s.Descr.Descr);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EventLog_RecordAndInfoBlocksRead()
        {
            int off = ModemDevice_RegisterRecord.Size; // the second record of a batch
            byte[] buf = new byte[ModemDevice_RegisterRecord.Size * 2];
            BitConverter.GetBytes(41u).CopyTo(buf, off + 0);
            new byte[] { 15, 3, 23, 10, 20, 30 }.CopyTo(buf, off + 4);
            BitConverter.GetBytes((ushort)ModemDevice_RegisterRecord.tRegisterRecType.voltage_regtype).CopyTo(buf, off + 10);
            buf[off + 12] = (byte)ModemDevice_RegisterRecord.tTransition.offOn_transition;
            BitConverter.GetBytes(3.3f).CopyTo(buf, off + 12 + 4);
            buf[off + 12 + 39] = 0x5A;
            BitConverter.GetBytes((ushort)((4 << 6) | (1 << 4) | 1)).CopyTo(buf, off + 52);
            BitConverter.GetBytes((ushort)3600).CopyTo(buf, off + 54);
            BitConverter.GetBytes(2500000u).CopyTo(buf, off + 56);
            BitConverter.GetBytes(12.5f).CopyTo(buf, off + 60);

            ModemDevice_RegisterRecord rec = new ModemDevice_RegisterRecord();
            Assert.Equal(ModemDevice_RegisterRecord.Size, rec.FromBuffer(buf, off, null));
            Assert.Equal(41u, rec.ArchCounter);
            Assert.Equal(new byte[] { 15, 3, 23, 10, 20, 30 }, new[] { rec.Chrono.Day, rec.Chrono.Mon, rec.Chrono.Year, rec.Chrono.Hour, rec.Chrono.Min, rec.Chrono.Sec });
            Assert.Equal(ModemDevice_RegisterRecord.tRegisterRecType.voltage_regtype, (ModemDevice_RegisterRecord.tRegisterRecType)rec.Event);
            Assert.Equal(1, rec.Data[0]);
            Assert.Equal(3.3f, BitConverter.ToSingle(rec.Data, 4));
            Assert.Equal(0x5A, rec.Data[39]);
            Assert.Equal(1, rec.Bits & 15);
            Assert.Equal(1, (rec.Bits >> 4) & 3);
            Assert.Equal(4, (rec.Bits >> 6) & 15);
            Assert.Equal(3600, rec.Voltage);
            Assert.Equal(2500000u, rec.BatCapLeft);
            Assert.Equal(12.5f, rec.ConsumptionMom);
            // Five records go in one 0x48 frame of at most 171 registers.
            Assert.True(ModemDevice_RegisterRecord.Size / 2 * ModemDevice.MaxRegisterRecords <= 171);

            byte[] info = new byte[ModemDevice_ArchAsyncInfo.Size];
            BitConverter.GetBytes(5321u).CopyTo(info, 0);
            BitConverter.GetBytes((ushort)1).CopyTo(info, 4);
            BitConverter.GetBytes((ushort)250).CopyTo(info, 6);
            BitConverter.GetBytes((ushort)1000).CopyTo(info, 8);
            ModemDevice_ArchAsyncInfo arch = new ModemDevice_ArchAsyncInfo();
            Assert.Equal((int)ModemDevice_ArchAsyncInfo.Size, arch.FromBuffer(info, 0, null));
            Assert.Equal(5321u, arch.TotalCounter);
            Assert.True(Bits.GET_BIT(arch.ArchInfo[0].Bits, 0));
            Assert.Equal(250, arch.ArchInfo[0].IndexToWrite);
            Assert.Equal(1000, arch.ArchInfo[0].MaxCount);
        }

        [Fact]
        public void ServiceCmd_ToBufferPutsFieldsAtTheirOffsets()
        {
            ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();
            cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.stop_write_settings_service_cmd;
            cmd.UShort = 0xBEEF;
            cmd.ULong = 0x12345678;
            cmd.Float = 1.5f;
            cmd.Chrono.Day = 31; cmd.Chrono.Mon = 12; cmd.Chrono.Year = 24;
            cmd.Chrono.Hour = 23; cmd.Chrono.Min = 59; cmd.Chrono.Sec = 58;

            byte[] buf = new byte[ModemDevice_ServiceCmd.Size + 4];
            Assert.Equal(ModemDevice_ServiceCmd.Size, cmd.ToBuffer(buf, 4, null));
            Assert.Equal(28, BitConverter.ToUInt16(buf, 4 + 0));
            Assert.Equal(0xBEEF, BitConverter.ToUInt16(buf, 4 + 2));
            Assert.Equal(0x12345678u, BitConverter.ToUInt32(buf, 4 + 4));
            Assert.Equal(1.5f, BitConverter.ToSingle(buf, 4 + 8));
            Assert.Equal(new byte[] { 31, 12, 24, 23, 59, 58 }, buf[(4 + 12)..(4 + 18)]);
            Assert.Equal(0, buf[4 + 18]);
        }

        [Fact]
        public void VersionsFile_SaveLoadAndMatchConnectedVersion()
        {
            string path = Path.GetTempFileName();
            try
            {
                ModemDevice_VersionControlArray list = new ModemDevice_VersionControlArray();
                list.Array.Add(new ModemDevice_VersionControl("AST", "011", 0x0100, 0x0101, "12 Mar 2021"));
                list.Save(path);

                ModemDevice_VersionControlArray loaded = new ModemDevice_VersionControlArray();
                Assert.True(loaded.Load(path));
                Assert.Single(loaded.Array);

                ModemDevice_Version version = new ModemDevice_Version();
                version.DeviceType = (ushort)ModemDevice_Version.tDeviceType.AST_MODEM;
                version.Manuf.Modification = (byte)ModemDevice_ManufDataInt.Modifications._011_modification;
                version.HardwareVersion = 0x0100;
                version.SoftwareVersion = 0x0101;
                version.StrTextVers = "12 Mar 2021";
                ModemDevice_VersionControl connected = ModemDevice_VersionControl.MakeInstance(version);
                Assert.False(connected.Unsupported);
                Assert.True(loaded.Array[0].Equals(connected));
                version.SoftwareVersion = 0x0102;
                Assert.False(loaded.Array[0].Equals(ModemDevice_VersionControl.MakeInstance(version)));
                version.DeviceType = (ushort)ModemDevice_Version.tDeviceType.TV7;
                Assert.True(ModemDevice_VersionControl.MakeInstance(version).Unsupported);

                File.WriteAllText(path, "AST;011;0x0100;0x0101;12 Mar 2021\r\nnot a version line\r\n");
                Assert.False(loaded.Load(path));
                Assert.Single(loaded.Array);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
