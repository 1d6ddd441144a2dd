using System;
using System.Diagnostics;

namespace ZalveZa.Tests
{
    /// <summary>
    /// Starts the program and the world server stand-in under mono, as the README does.
    /// </summary>
    static class Processes
    {
        public static Process Mono(String exe, String args = "")
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", exe + " " + args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return Process.Start(info);
        }

        public static Process WorldServer(int port)
        {
            Process server = Mono("WorldServer.exe", port.ToString());
            // The stand-in prints one line once it listens.
            server.StandardOutput.ReadLine();
            return server;
        }
    }
}
