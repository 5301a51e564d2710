/*
 * Runs its whole job from the Form1 constructor: it opens an appending trace log, shows a tray
 * icon and balloon, parses the command line with InstallContext into the static _args dictionary,
 * and passes those pairs to hydraDeploy.exe in the startup folder. It waits for that child
 * process, ends the process with the child's exit code and closes the log before exiting. Because
 * Environment.Exit is called inside the constructor, the form is never shown. The static logfile
 * set by redirectLog is flushed and closed by logFileClose, so redirectLog must run first.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Install;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace HydraDeployUI
{

    public partial class Form1 : Form
    {
        /// <summary>
        /// setIcon maps each status to an .ico file, and any unlisted value falls back to the idle
        /// icon.
        /// </summary>
        public enum ICON_STATUS
        {
            ICON_IDLE=0,
            ICON_Deploy,
        }
        public static StringDictionary _args = new StringDictionary();
        public static TextWriterTraceListener logfile = null;  //Log File os have to put here for close

        public static string exePath = Application.StartupPath;

        public NotifyIcon notifyIcon;  //显示在状态栏的图标

        /// <summary>
        /// Merges the pairs into the shared _args, and a key already present takes the new value.
        /// StringDictionary compares keys case-insensitively and stores them in lowercase, so the
        /// child process receives lowercase keys.
        /// </summary>
        public void saveParameters(StringDictionary arg)
        {
            foreach (string key in arg.Keys)
            {
                if (_args.ContainsKey(key))
                {
                    _args[key] = arg[key];
                }
                else
                {
                    _args.Add(key, arg[key]);
                }
            }
        }

        /// <summary>
        /// create log file
        /// </summary>
        public void redirectLog()
        {
            // Every failure is swallowed, which leaves logfile null, and logFileClose then skips
            // the close. If APSTHOME is unset, Path.Combine gets null and throws, so no log is
            // created.
            try
            {
                //string directory 
                string strDirectory = System.Environment.GetEnvironmentVariable("APSTHOME");
                
                //first check whether log file is bigger than 50M : remove
                string strFile = Path.Combine(strDirectory, "HydradeployUILog.txt");
                if (File.Exists(strFile))
                {
                    FileInfo f = new FileInfo(strFile);
                    long sizeOfFile = f.Length;
                    // The limit is 50 × 1024 × 1024 = 52,428,800 bytes; a larger log is deleted so
                    // that logging restarts with an empty file.
                    if (sizeOfFile > 1024 * 1024 * 50)
                    {
                        //remove this file
                        File.Delete(strFile);
                    }
                }

                // The second argument true opens the writer in append mode, and the listener then
                // owns this writer.
                StreamWriter output = new StreamWriter(strFile, true);

                logfile = new TextWriterTraceListener(output);

                System.Diagnostics.Trace.Listeners.Add(logfile);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public Form1(String[] args)
        {
            InitializeComponent();

            redirectLog();
            Program.logIt(getVersionAndTime("Start"));
            //set icon
            setIcon(Form1.ICON_STATUS.ICON_Deploy);

            //get version for value
            string strVersion = string.Format("Version: {0}", Assembly.GetExecutingAssembly().GetName().Version.ToString());

            showBalloonTips(strVersion, 2000);

            //获得参数
            InstallContext arg = new InstallContext(null, args);
            // InstallContext parses switches such as -name=value into its Parameters dictionary,
            // which is then copied into _args.
            saveParameters(arg.Parameters);

            //call deploy.exe
            int iExitCode = callDeploy(_args);

            //when close ,clean the system.
            Form1_FormClosed(this, null);

            // This two-second pause comes after the tray icon is disposed and before the log is
            // closed and the process exits.
            Thread.Sleep(2000);

            //close log file
            logFileClose(string.Format("HydraDeployUI exit with errorcode = {0}", iExitCode));

            //退出程序
            Environment.Exit(iExitCode);
          
        }

        /// <summary>
        /// call hydradeploy.exe
        /// </summary>
        public int callDeploy(StringDictionary args)
        {
            //default is error
            int exitCode = -1;
            // exitCode stays -1 when hydraDeploy.exe is missing or when starting or waiting on it
            // throws. Either way, -1 becomes this program's own exit code.
            try
            {
                //set ballong tips
                string strVersion = string.Format("Version:{0}, Deploying", Assembly.GetExecutingAssembly().GetName().Version.ToString());
                showBalloonTips(strVersion, 10000);

                StringBuilder sb = new StringBuilder();

                // Each pair becomes -key="value" followed by a space, so the command line ends
                // with a space. The pairs appear in the dictionary's enumeration order, which is
                // not the order of the original arguments.
                foreach (string key in args.Keys)
                {
                    sb.Append(string.Format("-{0}=\"{1}\"", key, escapeArgument(args[key])));
                    sb.Append(" ");
                }

                string strAppPath = Path.Combine(Application.StartupPath, "hydraDeploy.exe");

                Program.logIt(string.Format("call deploy.exe commanline is {0}", sb));
                //check if is exits
                if (File.Exists(strAppPath))
                {
                    //call hydraDeploy.EXE using process
                    Process deployProcess = new Process();
                    deployProcess.StartInfo.FileName = strAppPath;
                    // CreateNoWindow and the Hidden window style keep the child console out of
                    // sight, and WaitForExit blocks the constructor until the child ends.
                    deployProcess.StartInfo.CreateNoWindow = true;
                    deployProcess.StartInfo.Arguments = sb.ToString();
                    deployProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    deployProcess.Start();
                    deployProcess.WaitForExit();

                    //read exitcode
                    exitCode = deployProcess.ExitCode;
                }
                else
                {
                    Program.logIt(string.Format("{0} is not exist", strAppPath));
                }
            }
            catch (Exception ex)
            {
                Program.logIt("call hydraDeploy.exe exception " + ex.ToString());
                exitCode = -1;
            }

            Program.logIt(string.Format("call hydraDeploy.exe return code {0}", exitCode));
            return exitCode;
        }

        /// <summary>
        /// escape a value for use inside a quoted command line argument
        /// </summary>
        private static string escapeArgument(string value)
        {
            // Follows the Windows rule for quoted arguments. Backslashes are counted and held back
            // until the next character is known; before a quote they are doubled and one more is
            // added to escape it. For example a\"b becomes a\\\"b, while backslashes before any
            // other character are kept as they are.
            if (value == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                sb.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled because a closing quote follows the value. For
            // example C:\dir\ becomes C:\dir\\, so the closing quote is not escaped.
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        /// <summary>
        /// gen verions infomation
        /// </summary>
        private static string getVersionAndTime(string str)
        {
            // Produces "<str> on <timestamp> version is: <version>", with two spaces between the
            // date and the time.
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return string.Format("{0} on {1} version is: {2}", str,
                    DateTime.Now.ToString("yyyy/MM/dd  HH:mm:ss"), version);
        }

        /// <summary>
        /// 显示提示气泡
        /// </summary>
        ///<param name="Message">气泡中显示的文字</param>
        ///<param name="timeout">气泡显示的时间</param>
        public void showBalloonTips(string Message, int timeout)
        {
            // Failures are logged rather than thrown, including when notifyIcon is null; a balloon
            // can only show once the icon is visible.
            try
            {
                notifyIcon.BalloonTipTitle = "Fentelix Deploy";
                notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.None;
                notifyIcon.BalloonTipText = Message;
                notifyIcon.Visible = true;
                notifyIcon.ShowBalloonTip(timeout);
            }
            catch (System.Exception e)
            {
                Program.logIt("showBalloonTips() failed with " + e);
            }
        }

        /// <summary>
        /// close log file
        /// </summary>
        private static void logFileClose(string strMessage)
        {
            Program.logIt(getVersionAndTime(strMessage));

            Program.logIt("***********************************************************************************************\n");
            // The listener is flushed and closed, which also closes the StreamWriter opened in
            // redirectLog.
            if (logfile != null)
            {
                logfile.Flush();
                logfile.Close();
            }
        }

        /// <summary>
        /// 设置ICON
        /// </summary>
        private void setIcon(ICON_STATUS index)
        {
            // Icons are read from an icon subfolder of the startup directory, and a missing or
            // unreadable file is logged instead of stopping the constructor.
            try
            {
                switch (index)
                {
                    case ICON_STATUS.ICON_IDLE:
                    default:
                        {
                            //load icon for status
                            string iconPath = Path.Combine(exePath, "icon", "idle.ico");
                            notifyIcon.Icon = new Icon(iconPath);
                        }
                        break;
                    case ICON_STATUS.ICON_Deploy:
                        {
                            //load icon for status
                            string iconPath = Path.Combine(exePath, "icon", "deploy.ico");
                            notifyIcon.Icon = new Icon(iconPath);
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                Program.logIt("set icon exception " + e.ToString());
            }
        }

        #region kill process
        public void kill_process(string ProcessName)
        {
            try
            {
                // Strips the extension because Process.ProcessName has none; for example
                // hydraDeploy.exe is matched against hydraDeploy. The match ignores case.
                ProcessName = Path.GetFileNameWithoutExtension(ProcessName);
                Process[] processes = Process.GetProcesses();
                foreach (Process pro in processes)
                {
                    if (pro.ProcessName.ToLower().Equals(ProcessName.ToLower()))
                    {
                        // Only the first matching process is killed, and the method returns at
                        // once.
                        pro.Kill(); return;
                    }
                }
            }
            catch (System.Exception e)
            {
                Program.logIt(" kill_process failed with " + e);
            }
        }
        #endregion

        /// <summary>
        /// The constructor calls this handler directly with a null event argument. Disposing
        /// notifyIcon removes the tray icon, and the form itself is disposed afterwards.
        /// </summary>
        private void Form1_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            try
            {
                Program.logIt("object is " + sender);

                //dispose
                notifyIcon.Dispose();
                base.Dispose();
            }
            catch (System.Exception ex)
            {
                Program.logIt("Form1_FormClosed exception " + ex.ToString());
            }
        }

        #region mouse event
        /// <summary>
        /// 鼠标事件
        /// </summary>
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left click on the tray icon shows the balloon text last set by showBalloonTips
            // again, for 15 seconds.
            if (e.Button == MouseButtons.Left)
            {
                NotifyIcon notify = (NotifyIcon)sender;
                notify.ShowBalloonTip(15000);//气泡显示时间  
            }
        }
        #endregion
    }
}
