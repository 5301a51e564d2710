// Stand-in for hydraDeploy.exe, the deploy tool that HydraDeploy-UI starts: it records its arguments and exits with the code it is given.
using System;
using System.IO;

namespace HydraDeployStub
{
    static class Program
    {
        /// <summary>
        /// write each argument to %APSTHOME%\hydraDeploy.txt, exit with the exitcode parameter
        /// </summary>
        private static int Main(string[] args)
        {
            string strFile = Path.Combine(Environment.GetEnvironmentVariable("APSTHOME"), "hydraDeploy.txt");
            File.WriteAllLines(strFile, args);

            int exitCode = 0;
            foreach (string arg in args)
            {
                string[] pair = arg.TrimStart('-').Split(new char[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Equals("exitcode", StringComparison.OrdinalIgnoreCase))
                {
                    exitCode = int.Parse(pair[1]);
                }
            }
            return exitCode;
        }
    }
}
