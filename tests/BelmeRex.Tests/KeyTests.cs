using System;
using System.Linq;
using CommonNamespace;
using OscillNamespace;
using Xunit;

namespace BelmeRex.Tests
{
    /// <summary>
    /// The electronic key's refusal with no key present (no HID API here either), and the sample
    /// store behind the chart.
    /// </summary>
    public class KeyTests
    {
        private static AutorizationClass NewAuth()
        {
            // Server key enabled, so both key types are asked for.
            return new AutorizationClass(new AuthorizationKeySettings { UseServerKey = 1 });
        }

        [Fact]
        public void NoKey_FindAnyKeyAnswersNone()
        {
            string strError = "";
            Assert.Equal(AutorizationClass.KeyType.None_KeyType, NewAuth().FindAnyKey(ref strError));
            Assert.NotEqual("", strError);
        }

        [Fact]
        public void NoKey_CryptLeavesDataAndAnswersFalse()
        {
            AutorizationClass auth = NewAuth();
            byte[] original = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
            byte[] buf = (byte[])original.Clone();

            string strError = "";
            Assert.False(auth.CryptDataAccessKey(buf, 16, ref strError));
            Assert.Equal(original, buf);
            Assert.NotEqual("", strError);

            strError = "";
            Assert.False(auth.CryptDataServerKey(buf, 16, ref strError));
            Assert.Equal(original, buf);
            Assert.NotEqual("", strError);
        }

        private static PointsData Sample(float val)
        {
            PointsData data = new PointsData();
            data.GetData(0).Val = val;
            return data;
        }

        private static float[] Values(PointsDataArray array)
        {
            return Enumerable.Range(0, array.GetCount()).Select(i => array.GetAt(i).GetData(0).Val).ToArray();
        }

        [Fact]
        public void ChartSamples_KeepNewestUpToMaxPoints()
        {
            PointsDataArray array = new PointsDataArray();
            array.Alloc(3);
            for (int i = 1; i <= 5; i++)
            {
                array.Add(Sample(i));
            }
            Assert.Equal(new float[] { 3, 4, 5 }, Values(array));

            // A smaller MaxPoints keeps the newest samples, oldest first.
            array.Alloc(2);
            Assert.Equal(new float[] { 4, 5 }, Values(array));
        }
    }
}
