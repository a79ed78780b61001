/*
 * Checks that own-aircraft values and session settings written through TPGEContainer setters read
 * back unchanged. Settings that have no getter are read straight from the sessionVariables table
 * through Database.Scalar, by varName.
 */
using System.Data;
using System.Linq;
using TPGEContainers;
using Xunit;

namespace TPGEContainers.Tests
{
    public class SessionTests
    {
        [Fact]
        public void OwnAircraftAndSettingsReadBackWhatWasSet()
        {
            TPGEContainer container = new TPGEContainer();
            container.SetOwnLatitude(48.3538);
            container.SetOwnLongitude(-11.7861);
            container.SetOwnAltitude(35000);
            container.SetOwnNSVelocity(-120.5);
            container.SetOwnEWVelocity(240.25);
            container.SetOwnVerticalRate(-1500);
            container.SetOwnModeSAddress(0x4840D6);
            container.SetOwnHeading(270.5);
            container.SetDO260(2);
            container.SetOEMSelected(3);
            container.SetMsAddressHexFormat(1);
            container.SetForceGray(1);
            container.SetSquitterID(42);
            container.SetITStampCorrection(250);

            Assert.Equal(48.3538, container.GetOwnLatitude());
            Assert.Equal(-11.7861, container.GetOwnLongitude());
            Assert.Equal(35000, container.GetOwnAltitude());
            Assert.Equal(-120.5, container.GetOwnNSVelocity());
            Assert.Equal(240.25, container.GetOwnEWVelocity());
            Assert.Equal(-1500, container.GetOwnVerticalRate());
            Assert.Equal(0x4840D6, container.GetOwnModeSAddress());
            Assert.Equal(270.5, container.GetOwnHeading());
            Assert.Equal(2, container.GetDO260());
            Assert.Equal(3, container.GetOEMSelected());
            Assert.Equal(1, container.GetMsAddressHexFormat());
            // forceGray, squitterId2decode and t0 are the rows that SetForceGray, SetSquitterID
            // and SetITStampCorrection write.
            Assert.Equal(1, Database.Scalar("SELECT intValue FROM sessionVariables WHERE varName = 'forceGray'"));
            Assert.Equal(42, Database.Scalar("SELECT intValue FROM sessionVariables WHERE varName = 'squitterId2decode'"));
            Assert.Equal(250, Database.Scalar("SELECT intValue FROM sessionVariables WHERE varName = 't0'"));

            // Returns the address format to 0, the value the listing tests expect, and checks that
            // the getter sees the change.
            container.SetMsAddressHexFormat(0);
            Assert.Equal(0, container.GetMsAddressHexFormat());

            DataTable aircraft = container.GetOwnAircraft();
            // GetOwnAircraft gives one row per value, with the number in column 0. Row order is
            // not relied on, so both sides are sorted; the five values are latitude, longitude,
            // altitude and the two velocities.
            double[] values = aircraft.Rows.Cast<DataRow>().Select(r => (double)r[0]).OrderBy(v => v).ToArray();
            Assert.Equal(new[] { -120.5, -11.7861, 240.25, 35000, 48.3538 }.OrderBy(v => v), values);
        }
    }
}
