/*
 * Checks how received frames are stored and listed. Add puts an antenna byte in front of each hex
 * frame before AddRcvdSquitter. The listings then give rows with type, mask name, address,
 * antenna, data and time. Reset runs from the constructor, empties the received tables and
 * restores the trap, highlight, pattern, relative-time and address-format settings, so each test
 * starts from the same state whatever an earlier one changed.
 */
using System.Data;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class ReceiveTests
    {
        /// <summary>
        /// Public so that DecodeTests decodes the same frames.
        /// </summary>
        public const string Position = "8D4840D658C382D690C8AC2863A7";
        public const string Identity = "28000000001234";
        public const string AllCall = "5D4840D6000000";

        private readonly TPGEContainer container = new TPGEContainer();

        public ReceiveTests()
        {
            Reset(container);
        }

        internal static void Reset(TPGEContainer container)
        {
            container.TruncateRcvdTables();
            container.SetTrapMask(1);
            container.SetHiLiteMask(0);
            container.SetMaskPattern(new byte[7], 0, new byte[7], 0);
            container.SetRelativeTime(0);
            container.SetMsAddressHexFormat(0);
        }

        internal static void Add(TPGEContainer container, int antenna, string frame)
        {
            // The antenna number goes first as one byte, then the frame bytes.
            container.AddRcvdSquitter(new[] { (byte)antenna }.Concat(System.Convert.FromHexString(frame)).ToArray());
        }

        private static string[] Column(DataTable table, int index)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[index].ToString()).ToArray();
        }

        [Fact]
        public void ReceivedFramesAreListed()
        {
            Add(container, 1, Position);
            Add(container, 2, Identity);
            Add(container, 2, AllCall);
            Add(container, 3, Position);
            container.AddRcvdUAT(new byte[18]);

            DataTable last = container.GetLastRcvdSquitters(false);
            Assert.Equal(new[] { "DF17 Airborne Position", "DF11 All-Call Reply", "DF5 Surveillance Identity Reply" }, Column(last, 2));
            Assert.Equal(new[] { "DF17", "DF11", "DF5" }, Column(last, 1));
            // Addresses show in decimal: 4735190 is 0x4840D6 and 4660 is 0x1234. Rows run newest
            // first, and the repeated position frame is listed once, with antenna 3 from its later
            // copy.
            Assert.Equal(new[] { "4735190", "4735190", "4660" }, Column(last, 3));
            Assert.Equal(new[] { "3", "2", "2" }, Column(last, 4));
            Assert.Equal(new[] { "112", "56", "56" }, Column(last, 8));
            Assert.Equal(Column(last, 0), Column(container.GetLastContinuousRcvdSquitters(), 0));

            DataTable lastTwo = container.GetRcvdSquitters(2, 0, 1);
            // The 28-digit position data carries a trailing space; the 14-digit all-call data has
            // none.
            Assert.Equal(new[] { AllCall, Position + " " }, Column(lastTwo, 5));
            Assert.Equal(new[] { "DF5 Surveillance Identity Reply" }, Column(container.GetRcvdReplySquitters(), 2));

            Assert.Equal(4, container.GetLastUpdateRcvdSquitters().Rows.Count);
            // Reading the update takes the new frames, so GetLastRcvdSquitters(true) finds none
            // afterwards.
            Assert.Empty(container.GetLastRcvdSquitters(true).Rows);
            // GetParsedFrames keeps every frame in arrival order, repeats included.
            Assert.Equal(new[] { Position, Identity, AllCall, Position }, Column(container.GetParsedFrames(), 3));

            container.TruncateRcvdTables();
            Assert.Empty(container.GetParsedFrames().Rows);
            Add(container, 1, Identity);
            container.TruncateRcvdTable();
            Assert.Empty(container.GetParsedFrames().Rows);
        }

        [Fact]
        public void UntrappedAndFilteredFramesAreNotKept()
        {
            // With mask 3 untrapped the identity frame is dropped and the all-call frame is kept.
            container.SetTrapMaskID(3, 0);
            Add(container, 1, Identity);
            Add(container, 1, AllCall);
            container.SetTrapMask(1);
            // With the flags at 1 the pattern rejects the second all-call frame and passes the
            // position frame; with the flags at 0 it stops filtering, and the identity frame is
            // kept.
            container.SetMaskPattern(new byte[] { 0xF8 }, 1, new byte[] { 0x88 }, 1);
            Add(container, 1, AllCall);
            Add(container, 1, Position);
            container.SetMaskPattern(new byte[] { 0xF8 }, 0, new byte[] { 0x88 }, 0);
            Add(container, 1, Identity);
            Assert.Equal(new[] { AllCall, Position, Identity }, Column(container.GetParsedFrames(), 3));
        }

        [Fact]
        public void UpdatesShowAFrameOnce()
        {
            Add(container, 1, Identity);
            // Each call to GetLastUpdateRcvdSquitters returns only frames it has not returned
            // before.
            Assert.Single(container.GetLastRcvdSquitters(true).Rows);
            Assert.Single(container.GetLastUpdateRcvdSquitters().Rows);
            Assert.Empty(container.GetLastUpdateRcvdSquitters().Rows);
            Add(container, 1, AllCall);
            Assert.Equal(new[] { AllCall }, Column(container.GetLastUpdateRcvdSquitters(), 5));
        }

        [Fact]
        public void LongDataIsSpacedEvery28HexDigits()
        {
            Add(container, 1, Position);
            Assert.Equal(Position + " ", container.GetLastRcvdSquitters(false).Rows[0][5]);
            Assert.Equal(Position + " ", container.GetLastUpdateRcvdSquitters().Rows[0][5]);
            Assert.Equal(Position + " ", container.GetRcvdSquitters(1, 0, 0).Rows[0][5]);
        }

        [Fact]
        public void HexAddressAndRelativeTimeChangeTheListing()
        {
            Add(container, 1, Position);
            // The pause makes the later frame's relative time at least 20 ms.
            System.Threading.Thread.Sleep(20);
            Add(container, 1, Identity);
            container.SetMsAddressHexFormat(1);
            container.SetRelativeTime(1);
            DataTable listing = container.GetLastRcvdSquitters(false);
            Assert.Equal(new[] { "001234", "4840D6" }, Column(listing, 3));
            // Row 1 is the older frame and the base for relative time, so it reads 0.
            Assert.Equal("0", listing.Rows[1][6].ToString());
            Assert.True(long.Parse(listing.Rows[0][6].ToString()) >= 20);

            DataTable relative = container.GetRcvdSquitters(1, 1, 0);
            Assert.Equal("0", relative.Rows[0][6]);
            container.SetRelativeTime(0);
            container.SetMsAddressHexFormat(0);
            // With relative time off, the column holds an absolute count above 10^12.
            Assert.True(long.Parse(container.GetLastRcvdSquitters(false).Rows[1][6].ToString()) > 1000000000000);
        }
    }
}
