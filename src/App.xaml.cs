/*
 * Starts the WPF client. On startup it first checks for another process named PAY.Client; if it
 * finds one, it brings that process's window forward and shuts this one down. It then copies the
 * zh-CN string resources into the application resources and sets the global JSON date format. A
 * separate startup handler deletes day-old files from the local cache folder on a background
 * worker. The dispatcher exception handler marks the exception as handled on each branch and shows
 * either a connectivity message or an error window with the stack trace, so the application keeps
 * running.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using PAY.Client.Properties;
using PAY.Client.Utils;
using PAY.Client.Views;
using Language = PAY.Client.Utils.Language;
using Newtonsoft.Json;
using System.Globalization;
using TMS.Client.Utils;

namespace PAY.Client
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Win32 entry point that CheckIsLogined uses to bring another instance's main window to
        /// the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before base.OnStartup, which raises the Startup event, so the
            // duplicate-instance check comes before any Startup handlers.
            CheckIsLogined();
            base.OnStartup(e);
            // The culture is set before the resource set is read. GetResourceSet with tryParents
            // true falls back to parent cultures for missing entries.
            PAY.Client.Properties.Resources.Culture = new CultureInfo("zh-CN");

            // 语言资源放入应用资源，供界面和 ResourceUtils 查找
            foreach (DictionaryEntry entry in PAY.Client.Properties.Resources.ResourceManager.GetResourceSet(PAY.Client.Properties.Resources.Culture, true, true))
            {
                // Each entry is stored under its resource name and overwrites an existing
                // application resource with the same key.
                Resources[entry.Key] = entry.Value;
            }

            // Applies to every Newtonsoft call that passes no settings of its own, so dates
            // serialize to the second in one format.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd HH:mm:ss" };
        }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            //删除过期文件
            var backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.DoWork += (s, args) =>
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "cache\\";
                DirectoryInfo folder = new DirectoryInfo(path);
                if (folder.Exists)
                {
                    var fileItems = folder.GetFiles();
                    foreach (var item in fileItems)
                    {
                        // Duration makes the difference absolute, so future creation times count
                        // as well. Days counts whole days: a file 25 hours old gives 1 and is
                        // deleted, while one 23 hours old gives 0 and is kept.
                        var dif = DateTime.Now.Subtract(item.CreationTime).Duration();
                        if (dif.Days >= 1)
                        {
                            // A file that cannot be deleted is skipped and the loop moves on.
                            try
                            {
                                item.Delete();
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
            };
            backgroundWorker.RunWorkerAsync();
        }

        void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Connectivity is checked first, so while the base URL is unreachable any exception
            // only shows the unreachable message.
            if (!NetWorkUtils.IsConnected(Constant.BaseUrl))
            {
                MessageBox.Show(Language.TryGet("Lang.UnAccessable"));
                e.Handled = true;
            }
            else
            {

                if (e != null)
                {
                    // Exceptions with these two HResult codes are handled without showing
                    // anything.
                    if (e.Exception.HResult.Equals(-2147221040))
                    {
                        e.Handled = true;
                    }
                    else if (e.Exception.HResult.Equals(unchecked((int)0x80040154)))
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        // Any other exception is shown in a modal window with its message and
                        // stack trace, and the handler blocks until that window is closed.
                        e.Handled = true;
                        var window = new TextWindow();
                        window.Title = Language.Get("Lang.ErrorTips");
                        window.Text = Language.Get("Lang.ExceptionTips") + ": " + e.Exception.Message + "\r\n" + e.Exception.StackTrace;
                        window.ShowDialog();
                    }

                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        //检查多开应用
        void CheckIsLogined()
        {
            // Errors from querying processes are ignored, and startup continues.
            try
            {
                var processName = "PAY.Client";
                var clientProcesses = System.Diagnostics.Process.GetProcessesByName(processName);
                // More than one match means at least one other instance is running besides this
                // process.
                if (clientProcesses.Length > 1)
                {
                    var currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
                    foreach (var item in clientProcesses)
                    {
                        if (item.Id != currentProcessId)
                        {
                            var hWnd = item.MainWindowHandle;
                            App.SwitchToThisWindow(hWnd, true);
                        }
                    }
                    App.Current.Shutdown();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
