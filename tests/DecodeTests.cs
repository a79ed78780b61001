/*
 * Checks how TPGEContainer decodes frames and encodes them again. Frames go in as bytes and come
 * back as a DataTable of fields, with the field name in column 1 and its value in column 2; Values
 * turns that into a dictionary. The position tests pair the even frame from ReceiveTests with an
 * odd one, passing in the raw latitude and longitude of the odd frame. The encoding tests load a
 * frame into mask 8, edit its fields, then read the frame back from GetEncodingFrame and decode it
 * again.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class DecodeTests
    {
        private const string Odd = "8D4840D658C386435CC412692AD6";
        private const string Identification = "8D4840D6202CC371C32CE0576098";
        private const string Velocity = "8D485020994409940838175B284F";

        private readonly TPGEContainer container = new TPGEContainer();
        private readonly byte[] even = System.Convert.FromHexString(ReceiveTests.Position);
        private readonly byte[] odd = System.Convert.FromHexString(Odd);

        // Field name to Value (column 2).
        private static Dictionary<string, string> Values(DataTable table)
        {
            // ToDictionary throws on a repeated name, so each table used here must list every
            // field name once.
            return table.Rows.Cast<DataRow>().ToDictionary(r => r[1].ToString(), r => r[2].ToString());
        }

        private static int FieldId(DataTable table, string name)
        {
            // Single throws unless exactly one row carries the name; column 0 holds the field id
            // that UpdateDecodedField takes.
            return int.Parse(table.Rows.Cast<DataRow>().Single(r => r[1].ToString() == name)[0].ToString());
        }

        [Fact]
        public void FramesDecodeIntoTheirFields()
        {
            Dictionary<string, string> position = Values(container.GetSquitterIDFieldsCollection(even));
            Assert.Equal("4840D6", position["AA"]);
            Assert.Equal("38000", position["ALT"]);
            Assert.Equal("Level 2+, airborne", position["CA"]);
            Assert.Equal("93000", position["LAT"]);

            Dictionary<string, string> allCall = Values(container.GetSquitterIDFieldsCollection(System.Convert.FromHexString(ReceiveTests.AllCall)));
            // The all-call reply yields only these four fields.
            Assert.Equal(new[] { "DF", "CA", "AA", "PI" }, allCall.Keys);
            Assert.Equal("4840D6", allCall["AA"]);
            // Joins the values of fields C1 to C7 into one identification string.
            Assert.Equal("KLM1023", string.Concat(Enumerable.Range(1, 7).Select(i => Values(container.GetSquitterIDFieldsCollection(System.Convert.FromHexString(Identification)))["C" + i])));
            Assert.Equal("4840D6", Values(container.XPDR_GetSquitterIDFieldsCollection(System.Convert.FromHexString(Identification)))["AA"]);

            DataTable l17 = container.GetMaskIDFieldsCollection(8, even);
            // The mask table has 17 columns, ValueInvalid among them.
            Assert.Equal(17, l17.Columns.Count);
            Assert.Equal("False", l17.Rows[0]["ValueInvalid"]);
            Assert.Equal("38000", Values(l17)["ALT"]);

            // Raw latitude and longitude of the odd frame, read through mask 8 at start bits 55
            // and 72.
            int oddLat = container.GetFieldValue(8, 55, odd);
            int oddLon = container.GetDecodeFieldValue(8, 72, odd);
            Assert.Equal(74158, oddLat);
            Assert.Equal(50194, oddLon);
            Dictionary<string, string> pair = Values(container.GetMaskIDFieldsCollection(8, even, oddLat, oddLon));
            Assert.Equal("52.25720", pair["LAT"]);
            Assert.Equal("3.91937", pair["LON"]);
            // Here the odd frame comes before the even one, and the position differs from the one
            // above from the second decimal on, so the order of the two frames matters.
            Dictionary<string, string> raw = Values(container.GetSquitterIDFieldsCollection(8, odd, even));
            Assert.Equal("52.26578", raw["LAT"]);
            Assert.Equal("3.93891", raw["LON"]);
            // Bits 33 to 88 keep just these fields, and the odd frame's raw values still resolve
            // the position.
            Dictionary<string, string> me = Values(container.GetMaskIDMEFieldsCollection(8, even, 33, 88, oddLat, oddLon));
            Assert.Equal(new[] { "TC", "SS", "SAF", "ALT", "T", "F", "LAT", "LON" }, me.Keys);
            Assert.Equal("52.25720", me["LAT"]);
        }

        [Fact]
        public void BitRangeLimitsTheFields()
        {
            // Fields that don't lie inside bits 40 to 60, such as TC, SS and LAT, are left out.
            Assert.Equal(new[] { "SAF", "ALT", "T", "F" }, Values(container.GetMaskIDMEFieldsCollection(8, even, 40, 60)).Keys);
        }

        [Fact]
        public void ValueOutsideLowHighIsInvalid()
        {
            byte[] velocity = System.Convert.FromHexString(Velocity);
            DataTable fields = container.GetSquitterIDFieldsCollection(velocity);
            // Column 13 reads "False" for the velocity frame and "True" for the frame built with
            // 1023 in its last tuple, whose value lies outside the allowed range.
            Assert.Equal("False", fields.Rows.Cast<DataRow>().Single(r => r[1].ToString() == "VEW")[13]);
            byte[] tooFast = Frames.Build(112, (1, 5, 17), (33, 5, 19), (38, 3, 1), (47, 10, 1023));
            fields = container.GetSquitterIDFieldsCollection(tooFast);
            Assert.Equal("True", fields.Rows.Cast<DataRow>().Single(r => r[1].ToString() == "VEW")[13]);
        }

        [Fact]
        public void FrameThatNoMaskMatchesGivesNoRows()
        {
            // The three 0xFF bytes match no mask; the built frame is matched by
            // GetSquitterIDFieldsCollection but not by the XPDR_ variant.
            Assert.Empty(container.GetSquitterIDFieldsCollection(new byte[] { 0xFF, 0xFF, 0xFF }).Rows);
            Assert.NotEmpty(container.GetSquitterIDFieldsCollection(Frames.Build(56, (1, 5, 0))).Rows);
            Assert.Empty(container.XPDR_GetSquitterIDFieldsCollection(Frames.Build(56, (1, 5, 0))).Rows);
        }

        [Fact]
        public void EditedFieldsComeBackInTheEncodedFrame()
        {
            DataTable fields = container.GetMaskIDFieldsCollection(8, even);
            // Loading mask 8's fields also sets the frame that GetEncodingFrame returns, and
            // before any edit it equals the input.
            Assert.Equal(even, (byte[])container.GetEncodingFrame(8)[0]);

            // Edits go into column 2 as text; SS takes an attribute name rather than a number.
            fields.Rows.Cast<DataRow>().Single(r => r[1].ToString() == "ALT")[2] = "35000";
            fields.Rows.Cast<DataRow>().Single(r => r[1].ToString() == "SS")[2] = "Permanent alert";
            container.UpdateDecodedFields(fields);
            container.UpdateDecodedField(FieldId(fields, "AA"), 123456, 1);
            container.UpdateDecodedNameField("T", 1);
            byte[] encoded = (byte[])container.GetEncodingFrame(8)[0];
            Dictionary<string, string> decoded = Values(container.GetSquitterIDFieldsCollection(encoded));
            Assert.Equal("35000", decoded["ALT"]);
            Assert.Equal("Permanent alert", decoded["SS"]);
            Assert.Equal("123456", decoded["AA"]);
            Assert.Equal("1", decoded["T"]);
            // LAT was not edited and keeps its value, so only the changed fields are rewritten.
            Assert.Equal("93000", decoded["LAT"]);

            // ALT is addressed here by its start bit, 41.
            container.UpdateDecodedFieldByStartBit(41, 12000);
            Assert.Equal("12000", Values(container.GetSquitterIDFieldsCollection((byte[])container.GetEncodingFrame(8)[0]))["ALT"]);
        }

        [Fact]
        public void ModeCReplyUpdateBlanksValuesAlreadyHeld()
        {
            DataTable fields = container.GetMaskIDFieldsCollection(8, even);
            fields.Rows.Cast<DataRow>().Single(r => r[1].ToString() == "ALT")[2] = "35000";
            fields.Rows.Cast<DataRow>().Single(r => r[1].ToString() == "LON")[2] = "100";
            // This update keeps the edited ALT, but the other fields, the edited LON included,
            // come back as zeros.
            container.UpdateModeCReplyDecodedFields(fields);
            byte[] encoded = (byte[])container.GetEncodingFrame(8)[0];
            Dictionary<string, string> decoded = Values(container.GetSquitterIDFieldsCollection(encoded));
            Assert.Equal("35000", decoded["ALT"]);
            Assert.Equal("0", decoded["LON"]);
            Assert.Equal("0", decoded["LAT"]);
            Assert.Equal("000000", decoded["AA"]);
        }

        [Fact]
        public void UatMessagesDecodeWithTheirPayloadMask()
        {
            container.TruncateRcvdTables();
            container.AddRcvdUAT(Frames.Build(144, (9, 24, 0xA1B2C3), (33, 23, 2446000), (81, 12, 1441)));
            // The connection is opened before GetLastDataReceivedPage and closed only once the
            // reader is disposed.
            container.OpenConnection();
            int id;
            using (SqlDataReader reader = container.GetLastDataReceivedPage(int.MaxValue, 0))
            {
                reader.Read();
                id = (int)reader["id"];
            }
            container.CloseConnection();

            Dictionary<string, string> fields = Values(container.GetUATIDFieldsCollection(id));
            Assert.Equal("A1B2C3", fields["ADDR"]);
            Assert.Equal("52.48547", fields["LAT"]);
            Assert.Equal("36025", fields["ALT"]);

            // With second argument 0 the payload mask gives no rows. With 1 it gives default
            // fields, ADDR all zeros, and sets mask 22's encoding frame to what Frames.Build(144)
            // gives with no fields.
            Assert.Empty(container.GetUATPLMaskIDFieldsCollection(22, 0).Rows);
            DataTable defaults = container.GetUATPLMaskIDFieldsCollection(22, 1);
            Assert.Equal(17, defaults.Columns.Count);
            Assert.Equal("000000", Values(defaults)["ADDR"]);
            Assert.Equal(Frames.Build(144), (byte[])container.GetEncodingFrame(22)[0]);
            // Once the UAT table is truncated, the stored id no longer decodes.
            container.TruncateUATRcvdTable();
            Assert.Empty(container.GetUATIDFieldsCollection(id).Rows);
        }
    }
}
