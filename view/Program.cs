/*
 * Starts the application as a single instance with administrator rights. It refuses to start when
 * another process with the same name is running. If the user is already elevated it runs the Shell
 * window; otherwise it relaunches its own executable with the "runas" verb and exits, so only the
 * elevated copy shows the UI. Any startup exception is logged and shown to the user.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;
using Utils;
using Utils.ClientLog;

namespace view
{
    internal static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        private static void Main()
        {
            try
            {
                // UnhandledExceptionMode enumeration to change 
                // the unhandled exception mode.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

                String processName = Process.GetCurrentProcess().ProcessName;
                Process[] myProcesses = Process.GetProcessesByName(processName);

                // GetUpperBound(0) > 0 means the array has at least two entries: this process and
                // one more with the same name.
                if (myProcesses.GetUpperBound(0) > 0)
                {
                    MessageBox.Show("系统已经在运行中，如果要重新启动，请从进程中关闭...", "系统警告",
                                   MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }


                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                WindowsIdentity current = WindowsIdentity.GetCurrent();
                WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
                if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    Application.Run(new Shell());
                }
                else
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();

                    startInfo.UseShellExecute = true;
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    startInfo.FileName = Application.ExecutablePath;
                    // The "runas" verb asks the shell to start the new process elevated, which
                    // needs UseShellExecute set to true.
                    startInfo.Verb = "runas";
                    try
                    {
                        Process.Start(startInfo);
                    }
                    catch
                    {
                        // Process.Start throws if the user declines the elevation prompt; this
                        // copy then returns without showing a window.
                        return;
                    }
                    // No message loop has started yet, so Main ends and this unelevated process
                    // terminates.
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                MessageBox.Show("系统启动失败,请尝试重启软件！\n"+ex.Message);
            }
        }

        private static void Application_Idle(object sender, EventArgs e)
        {
            // The handler unsubscribes itself, so it runs at most once for each time it is
            // attached.
            Application.Idle -= new EventHandler(Application_Idle);
        }
    }
}
