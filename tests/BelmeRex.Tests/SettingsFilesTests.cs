/*
 * Checks that the settings and page-data objects come back unchanged after being written to XML
 * files and read again, and that loading a missing, truncated or other-type file gives null. xUnit
 * makes a new instance of the class for each test. The constructor therefore creates a fresh
 * temporary folder, and Dispose deletes it afterwards. Each test builds an object, calls Save with
 * a path, then calls the static Load on the same path and compares fields.
 */
using System;
using System.IO;
using BelmeRex;
using Communications;
using Xunit;

namespace BelmeRex.Tests
{
    /// <summary>
    /// The XML files the program and its pages keep between sessions, saved and loaded through
    /// the first commit's classes.
    /// </summary>
    public class SettingsFilesTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) keeps the folder name unique, so
        /// repeated or parallel runs never share files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "belmerex-settings-" + Guid.NewGuid().ToString("N"));

        public SettingsFilesTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive flag removes the XML files the tests wrote, because Directory.Delete
            // throws on a non-empty folder without it.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AppSettingsWithConnectionListsSurviveSaveAndLoad()
        {
            AppSettings settings = new AppSettings();
            settings.Common.CommPort = "COM7";
            settings.Common.ConnType = CommunicationParams.tType.ipnet;
            CommunicationSettings ip = new CommunicationSettings();
            ip.CommunicationType = CommunicationParams.tType.ipnet;
            ip.IpAddress = "127.0.0.1";
            ip.IpPort = 5020;
            ip.Name = "Objekt 1";
            settings.ConnectionList.IpNetArray.Array.Add(ip);
            // A default entry fills a second list, while ModemArray is left empty to check that an
            // empty list loads back empty.
            settings.ConnectionList.DirectArray.Array.Add(new CommunicationSettings());

            string path = Path.Combine(_dir, "appsettings.xml");
            Assert.True(settings.Save(path));
            AppSettings loaded = AppSettings.Load(path);

            // Equals must compare the nested connection entries by value, because changing one
            // port below makes it false.
            Assert.True(settings.Equals(loaded));
            Assert.Equal("127.0.0.1", loaded.ConnectionList.IpNetArray.Array[0].IpAddress);
            Assert.Empty(loaded.ConnectionList.ModemArray.Array);

            loaded.ConnectionList.IpNetArray.Array[0].IpPort = 502;
            Assert.False(settings.Equals(loaded));
        }

        [Fact]
        public void PageDataFilesSurviveSaveAndLoad()
        {
            string service = Path.Combine(_dir, "service.xml");
            WindowCategoriesService_Data serviceData = new WindowCategoriesService_Data();
            serviceData.BatCapacity = 19.5f;
            Assert.True(serviceData.Save(service));
            // The value 19.5 is exactly representable as a float, so exact equality after the XML
            // round trip holds.
            Assert.Equal(19.5f, WindowCategoriesService_Data.Load(service).BatCapacity);

            string test = Path.Combine(_dir, "manufacturetest.xml");
            WindowCategoriesManufactureTest_Data testData = new WindowCategoriesManufactureTest_Data();
            testData.Serial = 21000042;
            testData.BatCapacity = 28;
            Assert.True(testData.Save(test));
            WindowCategoriesManufactureTest_Data testLoaded = WindowCategoriesManufactureTest_Data.Load(test);
            Assert.Equal(21000042u, testLoaded.Serial);
            Assert.Equal(28u, testLoaded.BatCapacity);

            string label = Path.Combine(_dir, "label.xml");
            WindowLabelData_Data labelData = new WindowLabelData_Data();
            labelData.Serial = 77;
            labelData.Quantity = 3;
            Assert.True(labelData.Save(label));
            WindowLabelData_Data labelLoaded = WindowLabelData_Data.Load(label);
            Assert.Equal(77u, labelLoaded.Serial);
            Assert.Equal(3u, labelLoaded.Quantity);
        }

        [Fact]
        public void MissingOrDamagedFilesLoadAsNull()
        {
            string missing = Path.Combine(_dir, "missing.xml");
            string damaged = Path.Combine(_dir, "damaged.xml");
            // Unclosed elements make this a truncated document that cannot be parsed.
            File.WriteAllText(damaged, "<AppSettings><Common>");
            string foreign = Path.Combine(_dir, "foreign.xml");
            // This is a valid file of another type, so loading it as manufacture-test data must
            // still give null rather than a default object.
            Assert.True(new WindowLabelData_Data().Save(foreign));

            Assert.Null(AppSettings.Load(missing));
            Assert.Null(AppSettings.Load(damaged));
            // Page-data Load also returns null for the same truncated file.
            Assert.Null(WindowCategoriesService_Data.Load(damaged));
            Assert.Null(WindowCategoriesManufactureTest_Data.Load(foreign));
        }
    }
}
