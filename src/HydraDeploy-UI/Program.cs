using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

namespace HydraDeployUI
{
    static class Program
    {
        private static Mutex _m = null;
        /// <summary>
        /// write log
        /// </summary>
        public static void logIt(string s)
        {
            try
            {
                //append app name
                string strAppName = string.Format("[HydraDeployUI]: {0}", s);

                Trace.WriteLine(strAppName);
            }
            catch (Exception ex)
            {

            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            #region Mutex, only running single instance
            bool createdNew = false;
            //create the mutex and learn in the same step whether it is new
            try
            {
                _m = new Mutex(true, "fd_hydraDeployUI_101613", out createdNew);
            }
            catch (WaitHandleCannotBeOpenedException e)
            {
                createdNew = true;
            }
            catch (System.Exception e)
            {

            }

            if (!createdNew)
            {
                //one instance is already running, so, we have to close
                logIt("There is hydraDeployUI is running now");
                //close process
                System.Environment.Exit(100000);
            }
            #endregion Mutex

            //use gdi+ ,display nice ,if present, win2000 is not surpport ,sorry!!!
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form1 f = new Form1(args);

            Application.Run();
        }

    }
}
