/*
 * Checks the calibration lookups that TPGEContainer serves from the TPGE_Cal database against
 * fixed expected rows. The lookups covered are status flags, power, log-detector, path, phase and
 * frequency tables, and attenuation codes. Most results are compared as strings through Rows, so
 * the expectations depend on how each column is formatted. One test adds a temporary Cal_Info
 * record and always deletes it again, because every test reads the same database.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class CalibrationTests
    {
        private readonly TPGEContainer container = new TPGEContainer();

        /// <summary>
        /// Joins each row's values with colons, so a log-detector row holding -80, -74.5 and -79.7
        /// becomes "-80:-74.5:-79.7".
        /// </summary>
        private static string[] Rows(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => string.Join(":", r.ItemArray)).ToArray();
        }

        [Fact]
        public void CalibrationTablesAnswerTheirQueries()
        {
            DataRow info = container.GetCalInfo().Rows[0];
            Assert.Equal(new System.DateTime(2026, 11, 2, 10, 0, 0), info[0]);
            Assert.Equal("Pass", info[1]);
            Assert.True(container.CalLogDetNew());
            Assert.True(container.IsVeryLowCalibrated());
            Assert.True(container.ExistTableForQuarterResolution());

            DataTable power = container.GetPowerTable(1090, 1, 2);
            Assert.Equal(16, power.Rows.Count);
            // The power table cells are compared with strings, not numbers.
            Assert.Equal(new[] { "0", "-2.75" }, power.Rows[0].ItemArray);
            Assert.Equal(new[] { "1", "-5" }, container.GetNGPowerTable(0, 1).Rows[1].ItemArray);

            DataTable logDet = container.GetCalLogDetTable(1030, 1);
            Assert.Equal(9, logDet.Rows.Count);
            Assert.Equal("-80:-74.5:-79.7", Rows(logDet)[0]);

            Assert.Equal(-21.0, container.GetCalPathTable(2, 1030));
            Assert.Equal(new[] { "90:90", "91.5:91.25", "93:92.5", "94.5:93.75" }, Rows(container.GetCalPhaseCorrection(1)));
            // Without an argument the phase correction table has 8 rows of four values, instead of
            // the 4 two-value rows that argument 1 selects.
            Assert.Equal(8, container.GetCalPhaseCorrection().Rows.Count);
            Assert.Equal("1:0:90:90", Rows(container.GetCalPhaseCorrection())[4]);
            Assert.Equal(8, container.GetCalPhaseOffsets().Rows.Count);
            Assert.Equal(new[] { "0:12", "1:-8" }, Rows(container.GetFreqCorrection()));

            Assert.Equal(new[] { "22:1" }, Rows(container.GetCalMaxAttenuation(1090, 1, 1, -10)));
            // The two GetAttCode calls differ only in their later arguments and give codes 5633
            // and 6145 for the same -10 dB request.
            Assert.Equal(new[] { "0:5633" }, Rows(container.GetAttCode(-10.0, 1, 1, 1090, 0)));
            Assert.Equal(new[] { "0:6145" }, Rows(container.GetAttCode(-10.0, 1, 2, 1090, -10, 2)));
        }

        [Fact]
        public void PathTableBandsPickTheRowAboveOrBelow()
        {
            // Frequencies 1000 and 1050 both give -20 and 1070 and 1100 both give -23, so path 0
            // switches rows somewhere between 1050 and 1070.
            Assert.Equal(-20.0, container.GetCalPathTable(0, 1000));
            Assert.Equal(-20.0, container.GetCalPathTable(0, 1050));
            Assert.Equal(-23.0, container.GetCalPathTable(0, 1070));
            Assert.Equal(-23.0, container.GetCalPathTable(0, 1100));
            Assert.Equal(-50.0, container.GetCalPathTable(9, 1030));
        }

        [Fact]
        public void IncompleteCalibrationReadsFail()
        {
            using (SqlConnection cnn = new SqlConnection("Data Source=.\\SQLEXPRESS;Initial Catalog=TPGE_Cal;Trusted_Connection=Yes"))
            {
                cnn.Open();
                // Adds a second Cal_Info record with CalID 2 and result "Incomplete"; while it
                // exists, the first row of GetCalInfo must report "Fail".
                SqlCommand insert = new SqlCommand("INSERT INTO Cal_Info (CalID, Cal_Date, Result, ver_spare, VeryLow_Table) VALUES (@id, CAST(@date AS timestamp), @result, @spare, @veryLow)", cnn);
                insert.Parameters.AddWithValue("@id", 2);
                insert.Parameters.AddWithValue("@date", "2026-12-01 09:00");
                insert.Parameters.AddWithValue("@result", "Incomplete");
                insert.Parameters.AddWithValue("@spare", "OLD");
                insert.Parameters.AddWithValue("@veryLow", 0);
                insert.ExecuteNonQuery();
                try
                {
                    Assert.Equal("Fail", container.GetCalInfo().Rows[0][1]);
                }
                finally
                {
                    // The delete runs in finally so that a failed assertion cannot leave the extra
                    // record for later tests; the check after the block confirms that "Pass" is
                    // back.
                    SqlCommand delete = new SqlCommand("DELETE FROM Cal_Info WHERE CalID = @id", cnn);
                    delete.Parameters.AddWithValue("@id", 2);
                    delete.ExecuteNonQuery();
                }
            }
            Assert.Equal("Pass", container.GetCalInfo().Rows[0][1]);
        }

        [Fact]
        public void PowerBetweenCalibratedRowsGivesTheQuarterDbCodeBetween()
        {
            // -10.2 dB lies just below -10 dB, whose code is 5633, and gives the next code, 5634;
            // -70 dB has no calibrated row, so no rows come back.
            Assert.Equal(new[] { "0:6147" }, Rows(container.GetAttCode(-12.5, 1, 1, 1090, 0)));
            Assert.Equal(new[] { "0:5634" }, Rows(container.GetAttCode(-10.2, 1, 1, 1090, 0)));
            Assert.Empty(container.GetAttCode(-70.0, 1, 1, 1090, 0).Rows);
        }
    }
}
