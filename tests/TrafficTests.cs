/*
 * Exercises the container's traffic queries against one set of received frames: four hex frames
 * added through ReceiveTests with 1 or 2 as the second argument, plus one all-zero 18-byte UAT
 * frame. Counts grouped by mask and by reply format, first-seen logs, raw-ID lookups and a reader
 * report are all checked against that same set, so each expected value can be traced back to the
 * adds at the top.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class TrafficTests
    {
        [Fact]
        public void CountsAndLogsOfReceivedFrames()
        {
            TPGEContainer container = new TPGEContainer();
            ReceiveTests.Reset(container);
            ReceiveTests.Add(container, 1, ReceiveTests.Position);
            ReceiveTests.Add(container, 1, ReceiveTests.Identity);
            ReceiveTests.Add(container, 2, ReceiveTests.AllCall);
            ReceiveTests.Add(container, 2, ReceiveTests.Position);
            // Pauses so the UAT frame is added at least 20 ms after the four hex frames.
            System.Threading.Thread.Sleep(20);
            container.AddRcvdUAT(new byte[18]);

            DataTable counts = container.GetSquitterCount(60000);
            // Each entry joins column 1 and column 3 of a row; the two Position frames land in the
            // single mask-8 row with count 2.
            Assert.Equal(new[] { "3:1", "5:1", "8:2" }, counts.Rows.Cast<DataRow>().Select(r => r[1] + ":" + r[3]));
            DataTable times = container.GetSquitterTime(new uint[] { 8, 4 }, 60);
            Assert.Equal(2, times.Rows.Count);
            Assert.All(times.Rows.Cast<DataRow>(), r => Assert.Equal(8, r["MaskId"]));
            // Masks 5 and 8 together match three of the received frames.
            Assert.Equal(3, container.GetCaptureCount(new uint[] { 5, 8 }, 60000).Rows.Count);

            DataTable byReply = container.GeCountByIntReply();
            // Rows are sorted on column 0 so the check does not depend on the order the container
            // returns them in.
            Assert.Equal(new[] { "5:DF5:1", "17:DF17:2" }, byReply.Rows.Cast<DataRow>().OrderBy(r => (int)r[0]).Select(r => r[0] + ":" + r[1] + ":" + r[2]));
            Assert.Equal(3, container.GetCountByType());
            Assert.Equal(new[] { 1, 1, 2 }, container.GetMsgTypeCnts().Rows.Cast<DataRow>().Select(r => (int)r[0]));

            DataTable firsts = container.GetRecordDataLog(60000);
            Assert.Equal(new[] { 17, 5, 11 }, firsts.Rows.Cast<DataRow>().Select(r => (int)r["TypeId"]));
            int firstPosition = (int)container.GetInterrogationDataLog(60000, 8).Rows[0]["SquitterID"];
            // Starting from the first Position frame's ID, row 0 carries Antenna 2, the value the
            // second Position frame was added with.
            DataTable next = container.GetReceivedDataLog(firstPosition, 8);
            Assert.Equal(2, next.Rows[0]["Antenna"]);

            int lastId = container.GetLastRawID(0);
            // The four hex frames take consecutive IDs from firstPosition, so the last is
            // firstPosition + 3; the UAT frame does not move this value.
            Assert.Equal(firstPosition + 3, lastId);
            Assert.Equal(lastId, container.GetLastRawID(lastId));

            // The reader needs an open connection, so it is opened first and closed only after the
            // using block has disposed the reader.
            container.OpenConnection();
            List<string> report = new List<string>();
            using (SqlDataReader reader = container.GetLastDataReceivedPage(firstPosition, 0))
            {
                while (reader.Read())
                {
                    report.Add(reader["source"] + ":" + reader["data"]);
                }
            }
            container.CloseConnection();
            // The report starts after firstPosition, so the first Position frame is absent; the
            // 18-byte UAT frame shows as 36 zeros, two characters per byte.
            Assert.Equal(new[] { "UFDF:" + ReceiveTests.Identity, "UFDF:" + ReceiveTests.AllCall, "UFDF:" + ReceiveTests.Position, "UAT:" + new string('0', 36) }, report);
        }
    }
}
