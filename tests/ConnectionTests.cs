/*
 * Checks that TPGEContainer reaches its database with the default connection string and with one
 * built from a machine name. It also checks that repeated opens and closes don't throw, and that a
 * host that never resolves reports not connected instead of throwing.
 */
using TPGEContainers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TPGEContainers.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectsThroughDefaultAndMachineStrings()
        {
            TPGEContainer container = new TPGEContainer();
            Assert.True(container.IsConnectedToDB());

            container.CreateConnectionString("localhost");
            Assert.True(container.IsConnectedToDB());

            container.OpenConnection();
            container.OpenConnection();
            container.CloseConnection();
            container.OpenConnection();
            container.CloseConnection();
        }

        [Fact]
        public void MachineWithoutServerIsNotConnected()
        {
            TPGEContainer container = new TPGEContainer();
            container.CreateConnectionString("no-such-machine.invalid");
            Assert.False(container.IsConnectedToDB());
        }
    }
}
