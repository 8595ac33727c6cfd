/*
 * Tests that Updater.CheckForUpdates looks for updater.exe in the current directory. With no
 * updater.exe there, the call must not throw. On Unix the test then writes a shell script named
 * updater.exe that prints each of its arguments to args.txt, and it compares those lines with the
 * expected argument list. The current directory is switched to a fresh temp folder for the test
 * and restored in the finally block.
 */
using System;
using System.IO;
using System.Threading;
using Talsara.Update;
using Xunit;

namespace Lie.Tests.TalsaraUpdate
{
    public class UpdaterTests
    {
        [Fact]
        public void CheckForUpdatesStartsTheUpdaterWithTheUrlAndSwallowsAStartFailure()
        {
            string folder = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                // No updater.exe here: the start fails and is only logged.
                Updater.CheckForUpdates("http://localhost/updates.txt");

                string argsFile = Path.Combine(folder, "args.txt");
                string script = Path.Combine(folder, "updater.exe");
                // printf writes each argument on its own line, so ReadAllLines gives back the
                // argument list.
                File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"" + argsFile + "\"\n");
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // The script relies on its shebang line, so it is only marked executable and
                    // run on Unix.
                    System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
                    Updater.CheckForUpdates("http://localhost/updates.txt");
                    // The updater runs on its own, so this polls at most 100 times 50 ms, five
                    // seconds in all, for the file; the next 100 ms give the script time to finish
                    // writing it.
                    for (int i = 0; i < 100 && !File.Exists(argsFile); i++)
                    {
                        Thread.Sleep(50);
                    }
                    Thread.Sleep(100);
                    Assert.Equal(new[] { "/checknow", "-minuseractions", "-url", "http://localhost/updates.txt" },
                        File.ReadAllLines(argsFile));
                }
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }
    }
}
