using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xunit;

namespace ZalveZa.Tests
{
    // Both tests use the program's fixed port 4011, so they stay in one class and run in turn.
    public class ProgramTests
    {
        private static String Run()
        {
            using (Process program = Processes.Mono("ZalveZa.exe"))
            {
                // Reading the output while waiting keeps a full output pipe from stalling the
                // program.
                Task<String> output = program.StandardOutput.ReadToEndAsync();
                bool exited = program.WaitForExit(120000);
                if (!exited)
                    program.Kill();
                Assert.True(exited, "the program did not end: " + output.Result);
                return output.Result;
            }
        }

        [Fact]
        public void RunCompletesEveryLeafletGoalAndEnds()
        {
            using (Process server = Processes.WorldServer(4011))
            {
                try
                {
                    String output = Run();
                    Assert.Contains("[SUCCESS]", output);
                    Assert.Matches(@"Creature created ID: \S+Name: \S+", output);
                    Assert.Matches(@"The leaflet is: (\w+ \d+ ?)+", output);
                    Assert.Contains("GOALS COMPLETED !!!", output);
                    Assert.Contains("THE GAME IS OVER !!!", output);
                }
                finally
                {
                    // Done in finally so that, even after a failed assertion, the other test never
                    // finds a server listening.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void RunWithoutServerPrintsConnectionErrorAndEnds()
        {
            // With no server on the port, the program must print the connection error and still
            // end within the time limit.
            String output = Run();
            Assert.Contains("[ERROR] Is is not possible to connect to server: ", output);
            Assert.DoesNotContain("[SUCCESS]", output);
        }
    }
}
