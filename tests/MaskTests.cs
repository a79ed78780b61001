/*
 * Checks how TPGEContainer names masks, lists them by type, register, pattern or category, and
 * picks the mask that fits a frame. The collection methods fill a named table in the caller's
 * DataSet, while the GetDataTable and GetDefault methods return a table. MaskIds sorts the ids in
 * column 0, so each check ignores row order.
 */
using System.Collections;
using System.Data;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class MaskTests
    {
        private readonly TPGEContainer container = new TPGEContainer();

        private static int[] MaskIds(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r[0])).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void FrameTypesMasksAndDescriptiveValues()
        {
            Assert.Equal(17, container.GetTypeMaskID("DF17"));
            Assert.Equal(11, container.GetDF20MaskID());
            Assert.Equal(12, container.GetDF21MaskID());
            Assert.Equal("DF20", container.GetMaskIDName(11));
            Assert.Equal(8, container.GetMaskIDbyMaskName("DF17 Airborne Position"));

            DataSet dset = new DataSet();
            // Type values 17 and 18 give masks 6 to 10; the empty last argument adds no condition.
            container.GetCollectionMaskByMode(true, new byte[] { 17, 18 }, dset, "masks", "");
            Assert.Equal(new[] { 6, 7, 8, 9, 10 }, MaskIds(dset.Tables["masks"]));
            DataRow position = dset.Tables["masks"].Rows.Cast<DataRow>().Single(r => (int)r[0] == 8);
            // The Frame column holds the mask as a 28-digit hex string.
            Assert.Equal("8800000058000000000000000000", position["Frame"]);

            byte[] identification = Frames.Build(112, (1, 5, 17), (6, 3, 5), (9, 24, 0x4840D6), (33, 5, 4));
            // GetMSDataMaskId gives the id and name; GetMaskInfo with 0 adds a description.
            Assert.Equal(new object[] { 7, "DF17 Aircraft Identification" }, container.GetMSDataMaskId(identification).ToArray());
            Assert.Equal(new object[] { 7, "DF17 Aircraft Identification", "ADS-B identification and category, TC 4" },
                container.GetMaskInfo(identification, 0).ToArray());

            ArrayList names = new ArrayList();
            ArrayList values = new ArrayList();
            // Fills names and values by reference, one entry per attribute; entry 5 pairs the name
            // with value 5, and GetAttributeValue finds that value from the name.
            container.GetListOFAttributtes(2, 0, ref names, ref values);
            Assert.Equal(8, names.Count);
            Assert.Equal("Level 2+, airborne", names[5]);
            Assert.Equal(5, values[5]);
            Assert.Equal(5, container.GetAttributeValue(2, 0, "Level 2+, airborne"));

            Assert.Equal(new[] { 7, 8, 9 }, MaskIds(container.GetDefaultSquitters(17)));
            Assert.Equal(new[] { 13, 14 }, MaskIds(container.GetDefaultBDSRegisters(20)));
            Assert.Equal(new[] { 11, 12, 13, 14 }, MaskIds(container.GetDefaultPattern(3)));
            // Of the masks for types 20 and 21, only mask 14 goes with register 32.
            Assert.Equal(new[] { 14 }, MaskIds(container.GetCollectionBDSMaskByRegister(new byte[] { 20, 21 }, 32)));
            Assert.Equal(new[] { 11, 13, 14 }, MaskIds(container.GetDataTableBDSMask(new byte[] { 20 })));
            Assert.Equal(new[] { 8 }, MaskIds(container.GetSquitterByMaskID(8)));
            Assert.Equal(new[] { 11 }, MaskIds(container.GetSquitterByMaskName("DF20")));
            Assert.Equal(new[] { 22 }, MaskIds(container.GetUATPayLoadMaskID("Basic ADS-B")));
            Assert.Equal(new[] { 19 }, MaskIds(container.GetDataTableBroadcastsMask()));

            dset = new DataSet();
            container.GetCollectionADSBMask(true, dset, "adsb");
            container.GetCollectionBDSMask(new byte[] { 21 }, dset, "bds");
            container.GetCollectionGndStationMask(dset, "ground");
            container.GetCollectionBroadCastsMask(dset, "broadcasts");
            Assert.Equal(new[] { 7, 8, 9 }, MaskIds(dset.Tables["adsb"]));
            Assert.Equal(new[] { 12 }, MaskIds(dset.Tables["bds"]));
            Assert.Equal(new[] { 21 }, MaskIds(dset.Tables["ground"]));
            Assert.Equal(new[] { 19 }, MaskIds(dset.Tables["broadcasts"]));
        }

        [Fact]
        public void NonFFSCollectionsLeaveFFSGroupsOut()
        {
            DataSet dset = new DataSet();
            container.GetCollectionMaskByMode(true, new byte[] { 4, 36 }, dset, "all", "");
            // Passing false drops mask 16 for the same two types. The last argument acts as an
            // extra condition on binMask, here keeping only ids above 2.
            container.GetCollectionMaskByMode(false, new byte[] { 4, 36 }, dset, "xpdr", "");
            container.GetCollectionMaskByMode(true, new byte[] { 4, 36 }, dset, "expr", " AND binMask.maskId > 2");
            Assert.Equal(new[] { 2, 16 }, MaskIds(dset.Tables["all"]));
            Assert.Equal(new[] { 2 }, MaskIds(dset.Tables["xpdr"]));
            Assert.Equal(new[] { 16 }, MaskIds(dset.Tables["expr"]));
        }

        [Fact]
        public void LowerCasePatternsFindTheirMasks()
        {
            Assert.Equal(new[] { 4 }, MaskIds(container.GetDataTableDF16Mask()));
            Assert.Equal(new[] { 15 }, MaskIds(container.GetDataTableUF0Mask()));
            Assert.Equal(new[] { 20 }, MaskIds(container.GetDataTableCoordinationsMask()));
            DataSet dset = new DataSet();
            container.GetCollectionDF16RepliesMask(dset, "df16");
            container.GetCollectionUF0Mask(dset, "uf0");
            container.GetCollectionCoordinationsMask(dset, "coordination");
            Assert.Equal(new[] { 4 }, MaskIds(dset.Tables["df16"]));
            Assert.Equal(new[] { 15 }, MaskIds(dset.Tables["uf0"]));
            Assert.Equal(new[] { 20 }, MaskIds(dset.Tables["coordination"]));
        }

        [Fact]
        public void MostSpecificMaskWins()
        {
            // The two built frames differ in one value: the position frame matches the specific
            // mask 8, and the other falls back to mask 6.
            byte[] position = Frames.Build(112, (1, 5, 17), (33, 5, 11));
            byte[] otherSquitter = Frames.Build(112, (1, 5, 17), (33, 5, 29));
            byte[] altitudeReply = Frames.Build(56, (1, 5, 4));
            byte[] altitudeRequest = Frames.Build(56, (1, 5, 4));
            Assert.Equal(8, container.GetMSDataMaskId(position)[0]);
            Assert.Equal(6, container.GetMSDataMaskId(otherSquitter)[0]);
            // altitudeReply and altitudeRequest hold the same bytes; GetMSDataMaskId resolves them
            // to mask 2, and GetMaskInfo with second argument 1 to mask 16.
            Assert.Equal(2, container.GetMSDataMaskId(altitudeReply)[0]);
            Assert.Equal(16, container.GetMaskInfo(altitudeRequest, 1)[0]);
            // A frame that matches nothing gives an empty list.
            Assert.Empty(container.GetMSDataMaskId(new byte[] { 0xFF, 0xFF, 0xFF }));
        }

        [Fact]
        public void UnknownMaskNameGivesZero()
        {
            // Both null and an unknown name give 0 instead of throwing.
            Assert.Equal(0, container.GetMaskIDbyMaskName(null));
            Assert.Equal(0, container.GetMaskIDbyMaskName("No such mask"));
        }
    }
}
