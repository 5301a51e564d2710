// Tests of HydraDeploy-UI's jobs: each starts the built program with mono, with its own APSTHOME folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace HydraDeployUI.Tests
{
    /// <summary>
    /// Each test runs the real program as a child process and checks its exit code and the files it
    /// leaves in this instance's APSTHOME folder.
    /// </summary>
    public class DeployTests
    {
        /// <summary>
        /// the program's output folder, beside this test assembly's in the same configuration
        /// </summary>
        private static readonly string strProgramDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
            "..", "..", "..", "..", "..", "src", "HydraDeploy-UI", "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48"));

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh temporary APSTHOME
        /// and cannot see another test's log or hydraDeploy.txt.
        /// </summary>
        private readonly string strApstHome = Directory.CreateTempSubdirectory("apsthome").FullName;

        /// <summary>
        /// start HydraDeploy-UI.exe from a folder with APSTHOME set, return its exit code
        /// </summary>
        private int runProgram(string strDir, params string[] args)
        {
            // UseShellExecute must be false for the Environment setting below to apply.
            ProcessStartInfo info = new ProcessStartInfo("mono") { UseShellExecute = false };
            // ArgumentList hands each argument over separately, so spaces, quotes and trailing
            // backslashes arrive unchanged.
            info.ArgumentList.Add(Path.Combine(strDir, "HydraDeploy-UI.exe"));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.Environment["APSTHOME"] = strApstHome;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private string readLog()
        {
            return File.ReadAllText(Path.Combine(strApstHome, "HydradeployUILog.txt"));
        }

        [Fact]
        public void deployHandsParametersOnAndExitsWithItsCode()
        {
            // The space, embedded quotes and trailing backslash check that the arguments survive
            // being passed on to the deploy tool; the stub returns 3 from "-exitcode=3".
            int exitCode = runProgram(strProgramDir, "-site=a b", "-note=say \"hi\"", "-path=c:\\dir\\", "-exitcode=3");

            Assert.Equal(3, exitCode);
            string[] received = File.ReadAllLines(Path.Combine(strApstHome, "hydraDeploy.txt")).Select(s => s.TrimStart('-')).ToArray();
            // Leading dashes are stripped and the lines sorted ordinally, so forwarding order and
            // dash style do not matter.
            Assert.Equal(new[] { "exitcode=3", "note=say \"hi\"", "path=c:\\dir\\", "site=a b" }, received.OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void missingDeployToolEndsWithError()
        {
            string strDir = Directory.CreateTempSubdirectory("nodeploy").FullName;
            // The case-sensitive prefix skips the deploy tool's files but keeps
            // HydraDeploy-UI.exe, whose capital letters differ.
            foreach (string strFile in Directory.GetFiles(strProgramDir).Where(f => !Path.GetFileName(f).StartsWith("hydraDeploy.")))
            {
                File.Copy(strFile, Path.Combine(strDir, Path.GetFileName(strFile)));
            }

            Assert.Equal(255, runProgram(strDir, "-a=b"));
            Assert.Contains("hydraDeploy.exe is not exist", readLog());
        }

        [Fact]
        public void logIsWrittenAndStartedAnewWhenOver50MB()
        {
            using (FileStream big = File.Create(Path.Combine(strApstHome, "HydradeployUILog.txt")))
            {
                // The file is 52,428,801 bytes, one byte over 50 MB, and filled with zero bytes,
                // so the StartsWith check below fails if the program appends instead of starting
                // anew.
                big.SetLength(1024 * 1024 * 50 + 1);
            }

            runProgram(strProgramDir, "-exitcode=7");

            string strLog = readLog();
            Assert.StartsWith("[HydraDeployUI]: Start on ", strLog, StringComparison.Ordinal);
            Assert.Contains("exit with errorcode = 7", strLog);
            Assert.DoesNotContain("set icon exception", strLog);
        }
    }
}
