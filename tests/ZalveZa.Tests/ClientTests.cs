using System;
using System.Diagnostics;
using WorldServerLibrary;
using WorldServerLibrary.Exceptions;
using Xunit;

namespace ZalveZa.Tests
{
    public class ClientTests
    {
        [Fact]
        public void ConnectWithoutServerRaisesConnectionError()
        {
            // No test starts a server on port 4013.
            Assert.Throws<WorldServerConnectionError>(() => new WorldServer("localhost", 4013).Connect());
        }

        [Fact]
        public void RefusedArgumentRaisesInvalidArgumentAndLostServerFailsStartWorld()
        {
            using (Process server = Processes.WorldServer(4012))
            {
                WorldServer client = new WorldServer("localhost", 4012);
                client.Connect();
                Assert.Throws<WorldServerInvalidArgument>(() => client.NewJewel(9, 100, 100));
                Assert.Throws<WorldServerInvalidArgument>(() => client.SendSackIt("1", "Jewel_1"));

                server.Kill();
                server.WaitForExit();
                Assert.False(new Utils().StartWorld(client));
            }
        }
    }
}
