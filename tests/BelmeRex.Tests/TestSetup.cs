using System.Runtime.CompilerServices;
using System.Text;

namespace BelmeRex.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// What App does at start: code page 1251 (the modem's text fields) comes from this provider.
        /// </summary>
        [ModuleInitializer]
        internal static void RegisterCodePages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
