/*
 * Checks TPGEContainer's altitude, identity and vertical-rate code conversions through round trips
 * and fixed values. Altitude encoding takes a second argument of 1 or 0, and each setting accepts
 * a different set of altitudes. Identity codes take a width argument of 13 or 12.
 */
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class CodingTests
    {
        private readonly TPGEContainer container = new TPGEContainer();

        [Fact]
        public void AltitudeAndIdentityCodesRoundTrip()
        {
            foreach (int feet in new[] { -1000, 0, 12300, 35000, 50175 })
            {
                Assert.Equal(feet.ToString(), container.GetDecodeAltitude(container.GetEncodeAltitude(feet, 1)));
            }
            foreach (int feet in new[] { -1200, -700, 0, 12300, 35000, 126700 })
            {
                Assert.Equal(feet.ToString(), container.GetDecodeAltitude(container.GetEncodeAltitude(feet, 0)));
            }
            foreach (string squawk in new[] { "7700", "1234", "0017" })
            {
                // Parses the squawk as octal, so "7700" becomes 4032; the round trip must return
                // all four digits, with leading zeros kept as in "0017".
                int value = System.Convert.ToInt32(squawk, 8);
                Assert.Equal(squawk, container.GetModeACode(container.SetModeACode(value, 13), 13));
                Assert.Equal(squawk, container.GetModeACode(container.SetModeACode(value, 12), 12));
            }
            Assert.Equal("5124", container.GetModeACode(container.GetACEncode(35000), 12));
        }

        [Fact]
        public void KnownCodesFollowAnnex10()
        {
            Assert.Equal(0x1838, container.GetEncodeAltitude(38000, 1));
            Assert.Equal("38000", container.GetDecodeAltitude(0x1838));
            Assert.Equal(0x40A, container.GetEncodeAltitude(0, 0));
            Assert.Equal(0x100, container.GetEncodeAltitude(-1200, 0));
            // Octal 7777 sets every digit, and with width 13 the expected code has all 13 bits set
            // except 0x40.
            Assert.Equal(0x1FFF - 0x40, container.SetModeACode(System.Convert.ToInt32("7777", 8), 13));
        }

        [Fact]
        public void InvalidAndOutOfRangeCodes()
        {
            // Codes that cannot be decoded give an empty string, and altitudes outside the
            // encodable range give 0.
            Assert.Equal("", container.GetDecodeAltitude(0x0001));
            Assert.Equal("", container.GetDecodeAltitude(0x0040));
            Assert.Equal(0, container.GetEncodeAltitude(60000, 1));
            Assert.Equal(0, container.GetACEncode(130000));
        }

        [Fact]
        public void VerticalRateSignAndTop()
        {
            Assert.Equal(41, container.GetEncodeDBA(1000));
            // A negative rate adds 128 to the magnitude code; rates past the top stop at 127, and
            // zero encodes as 1.
            Assert.Equal(128 + 41, container.GetEncodeDBA(-1000));
            Assert.Equal(127, container.GetEncodeDBA(5000));
            Assert.Equal(1, container.GetEncodeDBA(0));
        }
    }
}
