/*
 * Tests transponder message selection, group activation, extracted data rates, session writes and
 * DME and power lookups on TPGEContainer. Before every XpdrTests fact, the shared data is reset
 * through ReceiveTests, the default message selection is restored and groups 1 and 2 are switched
 * on, so each fact starts from the same state. LookupTests needs no setup because it only converts
 * values or writes a session variable and reads it back.
 */
using System.Data;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class XpdrTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so this field and the constructor's setup are
        /// fresh every time.
        /// </summary>
        private readonly TPGEContainer container = new TPGEContainer();

        public XpdrTests()
        {
            ReceiveTests.Reset(container);
            container.InitializeMessagesSelected();
            container.SetXPDRTrapGroupID(1, 1);
            container.SetXPDRTrapGroupID(2, 1);
        }

        /// <summary>
        /// Reads column 0 of every row as an int, keeping the order the container returned.
        /// </summary>
        private static int[] Ids(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
        }

        [Fact]
        public void SelectedMessagesAndTheirRates()
        {
            // Turning message 4 on and message 1 off changes the selection from the default 1, 5
            // to 5, 4.
            container.SetXPDRTrapMessageID(4, 1);
            container.SetXPDRTrapMessageID(1, 0);
            Assert.Equal(new[] { 5, 4 }, Ids(container.GetXPDRMessageSelected(null, null)));
            Assert.Equal(2, container.GetXPDRMessageGroupActive());
            Assert.Equal(new[] { 1, 2, 3 }, Ids(container.GetXPDRFilterGroup()));
            Assert.Equal(new[] { 5, 4, 6 }, Ids(container.GetXPDRMessagesFilterGroup(2)));

            ReceiveTests.Add(container, 1, ReceiveTests.Position);
            ReceiveTests.Add(container, 1, ReceiveTests.Position);
            // A third frame that is neither Position nor Identity.
            ReceiveTests.Add(container, 1, "8D4840D6202CC371C32CE0576098");
            ReceiveTests.Add(container, 1, ReceiveTests.Identity);
            // Two extraction passes run over the same four frames before the rates in column 2 are
            // read.
            container.ExtractXpdrSquitters();
            container.ExtractXpdrSquitters();
            Assert.Equal(new[] { "4:1", "5:2" }, container.GetXPDRDataRate(null, null).Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[2]));
            // Sleeping more than a second lets RemoveOldXpdrSquitters drop everything extracted
            // above, so both rates fall to 0 while the message rows remain.
            System.Threading.Thread.Sleep(1100);
            container.RemoveOldXpdrSquitters();
            Assert.Equal(new[] { "4:0", "5:0" }, container.GetXPDRDataRate(null, null).Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[2]));

            // Both writes are checked directly in their tables, with generator 2 mapped to antenna
            // 3.
            container.SetXPDRTrigger(1);
            container.SetGenAntenna(2, 3);
            Assert.Equal(1, Database.Scalar("SELECT intValue FROM sessionVariables WHERE varName = 'xpdrTrigger'"));
            Assert.Equal(3, Database.Scalar("SELECT antenna FROM generatorAntenna WHERE gen = 2"));

            // Re-initialising restores the default selection of messages 1 and 5, undoing the
            // changes made at the start of this fact.
            container.InitializeMessagesSelected();
            Assert.Equal(new[] { 1, 5 }, Ids(container.GetXPDRMessageSelected(null, null)));
        }

        [Fact]
        public void MessagesOfInactiveGroupsAreNotActive()
        {
            Assert.Equal(2, container.GetXPDRMessageGroupActive());
            // Switching group 2 off leaves one active group and shows Active as 0 on the second
            // filter-group row; the last line switches it back on.
            container.SetXPDRTrapGroupID(2, 0);
            Assert.Equal(1, container.GetXPDRMessageGroupActive());
            Assert.Equal("0", container.GetXPDRFilterGroup().Rows[1]["Active"].ToString());
            container.SetXPDRTrapGroupID(2, 1);
        }
    }

    public class LookupTests
    {
        private readonly TPGEContainer container = new TPGEContainer();

        [Fact]
        public void DmeChannelsAndPowerCorrections()
        {
            // Each Y channel sits 0.05 above the X channel with the same number: 17X is 108.0 and
            // 17Y is 108.05.
            Assert.Equal("17X", container.GetDMEChannel(108.0));
            Assert.Equal(108.05, container.GetDMEVOR("17Y"));
            Assert.Equal("70X", container.GetDMEChannel(112.30));
            Assert.Equal(112.30, container.GetDMEVOR("70X"));
            Assert.Equal("126Y", container.GetDMEChannel(117.95));
            // For input 30 the three lookups give value 120, path 2 and power -30.
            Assert.Equal(120, container.GetPowerCorrectionValue(30));
            Assert.Equal(2, container.GetPowerCorrectionPath(30));
            Assert.Equal(-30, container.GetPowerCorrectionPwr(30));
        }

        [Fact]
        public void UnknownChannelGivesTheDefault()
        {
            // An unknown channel and null both fall back to 108.0, while a frequency with no
            // channel gives an empty string.
            Assert.Equal(108.0, container.GetDMEVOR("65X"));
            Assert.Equal(108.0, container.GetDMEVOR(null));
            Assert.Equal("", container.GetDMEChannel(118.0));
        }

        [Fact]
        public void SqlChangesRowsThatGettersShow()
        {
            // ExecuteSQLCommand and ExecuteCalExecStr both run the given statement, and
            // GetOwnHeading reads the changed row back.
            container.ExecuteSQLCommand("UPDATE sessionVariables SET floatValue = 12.5 WHERE varName = 'ownHeading'");
            Assert.Equal(12.5, container.GetOwnHeading());
            container.ExecuteCalExecStr("UPDATE sessionVariables SET floatValue = 7 WHERE varName = 'ownHeading'");
            Assert.Equal(7, container.GetOwnHeading());
        }
    }
}
