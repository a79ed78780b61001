/*
 * Drives TPGEContainer's ATE frame handling against its database. Before every test, the
 * constructor truncates the received tables and switches addresses to hex format, because xUnit
 * builds a new instance per test. Hand-built frames go in through AddATEFrame, and the tests check
 * the line tables, groups, delay, jitter, reply rate and reply data derived from them, plus the
 * DO-317 target store.
 */
using System.Collections;
using System.Data;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class AteTests
    {
        private const string Reply = "20000000001234";
        private const string SecondReply = "28000000005678";

        private readonly TPGEContainer container = new TPGEContainer();

        public AteTests()
        {
            container.TruncateRcvdTables();
            container.SetMsAddressHexFormat(1);
        }

        private void Line(int mode, int ant, int ws, int quad, int slot, int second, int delay, string reply)
        {
            // The frame holds the mode, ant, ws, quad, slot and second bytes, then the delay as
            // two big-endian bytes (100 gives 0x00 0x64), then address bytes 48 40 D6, then the
            // reply bytes decoded from hex. An empty reply adds nothing.
            byte[] head = { (byte)mode, (byte)ant, (byte)ws, (byte)quad, (byte)slot, (byte)second, (byte)(delay >> 8), (byte)delay, 0x48, 0x40, 0xD6 };
            container.AddATEFrame(head.Concat(System.Convert.FromHexString(reply)).ToArray());
        }

        private void Lines()
        {
            // There are five mode 1 lines with delays 100, 110, 120 and 130, plus one with delay 0
            // and no reply. Two mode 2 lines follow, and the last of them carries SecondReply.
            Line(1, 0, 1, 2, 0, 0, 100, Reply);
            Line(1, 0, 1, 2, 1, 0, 110, Reply);
            Line(1, 0, 1, 2, 2, 0, 120, Reply);
            Line(1, 1, 2, 3, 3, 0, 130, Reply);
            Line(1, 0, 1, 2, 0, 0, 0, "");
            Line(2, 0, 1, 2, 0, 1, 200, Reply);
            Line(2, 0, 1, 2, 1, 1, 210, SecondReply);
        }

        [Fact]
        public void ReplyFiguresComeFromTheLines()
        {
            Lines();
            DataTable lines = container.GetLastATELines(false);
            // Lines come back newest first, so the two mode 2 lines lead.
            Assert.Equal(new[] { "2", "2", "1", "1", "1", "1", "1" }, lines.Rows.Cast<DataRow>().Select(r => r["Mode"].ToString()));
            Assert.Equal("4840D6", lines.Rows[0]["AA"]);
            // These are the distinct mode:ant:ws:quad groups, also newest first.
            Assert.Equal(new[] { "2:0:1:2", "1:0:1:2", "1:1:2:3" },
                container.GetWSGroup().Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1] + ":" + r[2] + ":" + r[3]));
            Assert.Equal(new[] { "1", "2" }, container.GetLastATEFrames(3, 1).Rows.Cast<DataRow>().Select(r => r["Mode"].ToString()).Distinct());

            // 115 is the mean of the four mode 1 delays, (100+110+120+130)/4, and 30 is their
            // spread, 130-100.
            Assert.Equal(115, container.GetReplyDelay(1));
            Assert.Equal(30, container.GetReplyJitter(1));
            DataRow counts = container.GetIntRplCnts(1).Rows[0];
            // There are five mode 1 lines, and four of them carry a reply. The same 4 of 5 gives
            // the 80 percent checked below.
            Assert.Equal(5, counts[1]);
            Assert.Equal(4, counts[2]);
            Assert.Equal(SecondReply, container.GetReplyContent());

            Assert.True(container.getReplyDelayDblInt(0, 4, 4, out int delay, out int jitter, out int jitterMax));
            Assert.Equal((115, 10, 15), (delay, jitter, jitterMax));
            Assert.True(container.getReplyDelaySlot(1, 4, 2, 2, out delay, out jitter, out jitterMax));
            Assert.Equal((160, 50, 50), (delay, jitter, jitterMax));
            Assert.True(container.getReplyDataSlot(1, 4, out int aa, out byte[] data));
            Assert.Equal(0x4840D6, aa);
            // The seven reply bytes come back padded with zeros to fourteen.
            Assert.Equal(SecondReply + new string('0', 14), System.Convert.ToHexString(data));
            Assert.True(container.getReplyPercentDblInt(0, out double percent));
            Assert.Equal(80.0, percent);

            container.TruncateAteLinesTable();
            Assert.Empty(container.GetLastATELines(false).Rows);
        }

        [Fact]
        public void DistantSampleCountsWeighTwoCalls()
        {
            Lines();
            Assert.True(container.getReplyDelayDblInt(0, 10, 2, out int delay, out int jitter, out int jitterMax));
            // The expected delay is a weighted mean, (920 + 250) / 10 = 117. Swapping the counts
            // below weights the jitter instead, as (80 + 10) / 10 = 9.
            Assert.Equal(((115 * 8 + 125 * 2) / 10, 5, 5), (delay, jitter, jitterMax));
            Assert.True(container.getReplyDelayDblInt(0, 2, 10, out delay, out jitter, out jitterMax));
            Assert.Equal((125, (10 * 8 + 5 * 2) / 10, 15), (delay, jitter, jitterMax));
        }

        [Fact]
        public void NoSamplesGiveFalse()
        {
            Line(1, 0, 1, 2, 0, 0, 0, "");
            // A line with delay 0 and no reply gives no sample, so these getters return false with
            // zeroed outputs. The reply percentage still succeeds, at 0.
            Assert.False(container.getReplyDelayDblInt(1, 4, 4, out int delay, out int jitter, out int jitterMax));
            Assert.Equal((0, 0, 0), (delay, jitter, jitterMax));
            Assert.False(container.getReplyDelaySlot(0, 4, 4, 4, out delay, out jitter, out jitterMax));
            Assert.False(container.getReplyDataSlot(0, 4, out int aa, out byte[] data));
            Assert.True(container.getReplyPercentDblInt(0, out double percent));
            Assert.Equal(0.0, percent);
        }

        [Fact]
        public void UpdateShowsALineOnce()
        {
            Line(1, 0, 1, 2, 0, 0, 100, Reply);
            // Passing true returns only lines not yet returned by an earlier true call, while
            // false still returns every line.
            Assert.Single(container.GetLastATELines(true).Rows);
            Assert.Empty(container.GetLastATELines(true).Rows);
            Line(3, 0, 1, 2, 0, 0, 100, Reply);
            Assert.Equal("3", container.GetLastATELines(true).Rows.Cast<DataRow>().Single()["Mode"]);
            Assert.Equal(2, container.GetLastATELines(false).Rows.Count);
        }

        [Fact]
        public void DO317TargetsKeepTheirLastData()
        {
            container.AddDO317Target(1, new byte[] { 1, 2, 3 });
            container.AddDO317Target(2, new byte[] { 4, 5 });
            container.AddDO317Target(1, new byte[] { 6 });
            ArrayList targets = container.GetDO317Data();
            // A repeated target id replaces its data but keeps its first position, and
            // GetSimulaData yields the same list.
            Assert.Equal(new[] { new byte[] { 6 }, new byte[] { 4, 5 } }, targets.Cast<byte[]>());
            Assert.Equal(targets.Cast<byte[]>(), container.GetSimulaData().Cast<byte[]>());
        }
    }
}
