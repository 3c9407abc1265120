/*
 * At construction, works out a first-launch time from the creation time of "audioclips.db" in the
 * user's Personal folder, or else of the application's base directory. It then turns the
 * "PackageChannel" app setting into a platform value, stores it in the AppDomain and reports the
 * launch to the NetPowAnalysis manager. Handlers for UI-thread, unobserved-task and AppDomain
 * exceptions each send the error text to both analytics services; the UI and task handlers also
 * show it in a message box. OnStartup keeps one instance: a second copy raises the running window
 * and exits.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NetPowAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using AudioClips.DeskTop.NF.Help;

namespace AudioClips.Desktop
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public static string FirstLaunchTime { get; set; }
        public static GoogleAnalysis.Shared.DataServicesPlatform platform { get; set; }

        public App()
        {
            #region 软件首次启动时间

            // The base directory's creation time is read only in the fallback branch, when the
            // database file does not exist yet.
            DirectoryInfo info = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            long FirstLaunchUnixTime;
            // The database file's creation time stands in for the first launch, so first-launch
            // time survives reinstalls into a new directory.
            string audioClipsDBPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "audioclips.db");
            if (File.Exists(audioClipsDBPath))
            {
                FileInfo file = new FileInfo(audioClipsDBPath);
                // CreationTime is local time, and the cast to DateTimeOffset applies the local
                // offset, so the Unix milliseconds come out in UTC.
                FirstLaunchUnixTime = ((DateTimeOffset)file.CreationTime).ToUnixTimeMilliseconds();
                FirstLaunchTime = file.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                FirstLaunchUnixTime = ((DateTimeOffset)info.CreationTime).ToUnixTimeMilliseconds();
                FirstLaunchTime = info.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // The current time is reported as this launch time.
            long LastLaunchUnixTime = DateTimeOffset.Now.ToUnixTimeMilliseconds(); //应用本次启动时间

            // The setting must exist, or ToString on null throws inside the constructor before any
            // exception handler is attached.
            string channelName = System.Configuration.ConfigurationManager.AppSettings["PackageChannel"].ToString();
            // Enum.Parse is case-sensitive here and throws ArgumentException when the channel name
            // matches no member.
            platform = (GoogleAnalysis.Shared.DataServicesPlatform)Enum.Parse(typeof(GoogleAnalysis.Shared.DataServicesPlatform), channelName);
            // Stored as an int under "ChannelName" so other code can read it with
            // AppDomain.GetData without referencing the enum type.
            AppDomain.CurrentDomain.SetData("ChannelName", (int)platform);    
            NetPowAnalysisManager.ReportAppLaunch(ConstantHelper.SystemInfo.PackName, ConstantHelper.SystemInfo.Version,platform, FirstLaunchUnixTime, LastLaunchUnixTime);

            #endregion 软件首次启动时间

            //调用入口方法
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            //Task线程内未捕获异常处理事件
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            //非UI线程未捕获异常处理事件(例如自己创建的一个子线程)
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// 非UI线程未捕获异常处理事件(例如自己创建的一个子线程)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Any failure while logging or reporting is swallowed, so the handler itself never
            // throws.
            try
            {
                System.Text.StringBuilder log = new System.Text.StringBuilder();
                // IsTerminating is true when the runtime will end the process after this handler
                // returns.
                if (e.IsTerminating)
                {
                    log.Append("程序发生致命错误，将终止，请联系运营商！\n");
                }
                log.Append("捕获未处理异常：");
                // ExceptionObject may be any object; only real Exception instances go to
                // ReportException, others are only appended as text.
                if (e.ExceptionObject is Exception exception)
                {
                    log.Append(exception.ToString());
                    NetPowAnalysisManager.ReportException(exception);
                }
                else
                {
                    log.Append(e.ExceptionObject);
                }
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(log.ToString());
            }
            catch
            {

            }
        }

        /// <summary>
        /// Task线程内未捕获异常处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                MessageBox.Show("捕获线程内未处理异常：" + e.Exception.Message + "\r\n" + e.Exception.StackTrace);
                string log = "捕获线程内未处理异常：" + e.Exception.ToString();
                
                // Marking the exception observed keeps the runtime's escalation policy from
                // treating it as unhandled.
                e.SetObserved();
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(log);
                NetPowAnalysisManager.ReportException(e.Exception);
            }
            catch
            { }
        }

        /// <summary>
        /// 捕获调度器异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Marking it handled keeps the dispatcher loop running instead of ending the
                // application.
                e.Handled = true;//容错机制，防止程序奔溃。
                MessageBox.Show("捕获未处理异常:" + e.Exception.Message + "\r\n" + e.Exception.StackTrace);
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(e.Exception.ToString());
                NetPowAnalysisManager.ReportException(e.Exception);
            }
            catch (Exception exp)
            {
                // Reached only if showing the box or reporting throws; e.Handled was already set
                // at the top.
                MessageBox.Show("程序发生致命错误，将终止，请联系运营商！\r\n" + e.Exception.StackTrace);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The current process is included in the result, so a count above one means another
            // copy is running.
            Process[] processes = Process.GetProcessesByName("AudioClips.DeskTop.NF");
            if (processes.Count() > 1)
            {
                Process current = Process.GetCurrentProcess();
                // Takes the first process that is not this one and uses its main window handle.
                IntPtr handle = processes.First(p => p.Id != current.Id).MainWindowHandle;
                // 1 is the Win32 SW_SHOWNORMAL command, which restores a minimized window before
                // it is brought forward.
                TopMostTool.ShowWindowAsync(handle, 1);
                TopMostTool.SetForegroundWindow(handle);
                Environment.Exit(0);
            }
        }

        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);
    }
}
