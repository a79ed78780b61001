/*
 * Checks per-mask trap and highlight settings and the filter group listings. SetTrapMask(1) and
 * SetHiLiteMask(0) return every mask to trapped and unhighlighted. The first test ends with that
 * reset, so the shared database keeps no filter state from it.
 */
using System.Data;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class FilterTests
    {
        private readonly TPGEContainer container = new TPGEContainer();

        private static int Flag(DataTable table, int maskId)
        {
            // Returns column 2 of the mask's row, which holds the trap flag or the highlight value
            // depending on the table.
            return System.Convert.ToInt32(table.Rows.Cast<DataRow>().Single(r => (int)r[0] == maskId)[2]);
        }

        private static bool Lists(DataTable table, int maskId)
        {
            return table.Rows.Cast<DataRow>().Any(r => (int)r[0] == maskId);
        }

        [Fact]
        public void TrapAndHighlightShowInListsAndGroups()
        {
            container.SetTrapMask(1);
            container.SetHiLiteMask(0);
            // Untraps mask 8 and highlights mask 9 with value 3, so the two masks show opposite
            // results in every listing below.
            container.SetTrapMaskID(8, 0);
            container.SetHiLiteMaskID(9, 3);

            Assert.False(Lists(container.GetMasksTrappedCollection(), 8));
            Assert.True(Lists(container.GetMasksTrappedCollection(), 9));
            Assert.Equal(0, Flag(container.GetFilteredMasksCollection(2), 8));
            Assert.Equal(1, Flag(container.GetFilteredMasksCollection(2), 9));
            Assert.Equal(new[] { 9 }, container.GetMasksHilitedCollection().Rows.Cast<DataRow>().Select(r => (int)r[0]));
            Assert.Equal(3, Flag(container.GetHiLiteMasksCollection(2), 9));
            Assert.Equal(0, Flag(container.GetHiLiteMasksCollection(2), 8));

            container.SetTrapMask(1);
            container.SetHiLiteMask(0);
            Assert.True(Lists(container.GetMasksTrappedCollection(), 8));
            Assert.Empty(container.GetMasksHilitedCollection().Rows);
        }

        [Fact]
        public void NonFFSFilterGroupsLeaveFFSGroupsOut()
        {
            DataTable all = container.GetFilterGroupsCollection(true);
            DataTable xpdr = container.GetFilterGroupsCollection(false);
            Assert.Equal(6, all.Rows.Count);
            // With false, groups 4 and 5 are dropped and the other four remain in order.
            Assert.Equal(new[] { 1, 2, 3, 6 }, xpdr.Rows.Cast<DataRow>().Select(r => (int)r["GroupId"]));
        }
    }
}
