/*
 * Launcher logic for the invoice client: Application_Startup reads the client's config file and an
 * INI file in the startup folder, then starts EIS.Client.exe, starts an updater executable, or
 * starts nothing, and shuts this application down. The update decision compares a version string
 * returned by UpgradeService with the local version from VersionHelper, after a once-a-day
 * shortcut based on dates stored in EIS.ini. Any exception in that sequence falls back to
 * launching the client. ExistRunningInstance separately uses user32 calls to find another process
 * with the same name and bring its window forward.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;
using EIS.Core.Utilites;
using 增值税电子普通发票软件.UpgradeSvc;

namespace 增值税电子普通发票软件
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        #region API

        /// <summary>
        /// Fills lpText with the title of hWnd, copying at most nCount - 1 characters plus a
        /// terminating null.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetWindowText", SetLastError = false)]
        private static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpText, int nCount);

        /// <summary>
        /// 显示或隐藏窗口
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="State">窗口状态 </param>
        /// <returns>操作是否成功</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ShowWindow(IntPtr hWnd, Int16 State);

        /// <summary> 
        /// 将窗口设为前台窗口
        /// </summary> 
        /// <param name="hwnd">窗口句柄</param> 
        [DllImport("User32.dll")]
        public static extern void SetForegroundWindow(IntPtr hwnd);

        /// <summary> 
        /// 异步显示窗口
        /// </summary> 
        /// <param name="hWnd">窗口句柄</param> 
        /// <param name="cmdShow">窗口状态</param>
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        /// <summary>
        /// Show commands passed to ShowWindowAsync; ExistRunningInstance uses the first two.
        /// </summary>
        private const int WS_SHOWNORMAL = 1; //将窗口设置为缺省大小和位置；
        private const int WS_SHOWMAXIMIZED = 3; //将窗口最大化并激活；
        private const int SW_RESTORE = 9;      //将一个最小化了的窗口恢复到最大化或者原来的位置和大小，同时激活该窗口；
        /// <summary>
        /// Index of the extended window style for GetWindowLong/SetWindowLong; the two WS_EX_ flags
        /// are bits within that style, where APPWINDOW puts a window on the taskbar and TOOLWINDOW
        /// keeps it off.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_APPWINDOW = 0x00040000;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int SW_SHOW = 5;//显示窗口；


        /// <summary>
        /// 更改窗口属性
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 SetWindowLong(IntPtr hwnd, int nIndex, UInt32 newLong);

        /// <summary>
        /// Reads a window value such as the extended style at GWL_EXSTYLE; pairs with SetWindowLong
        /// to change individual style bits.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 GetWindowLong(IntPtr hwnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        /// <summary>
        /// Win32 message code for a left-button double-click, used as the msg argument of
        /// SendMessage.
        /// </summary>
        public const int WM_LBUTTONDBLCLK = 0x0203;//双击左键
        #endregion
        /// <summary>
        /// 判断是否已经开启程序
        /// </summary>
        /// <returns>true:已经开启 false:没有开启</returns>
        private static bool ExistRunningInstance()
        {
            // Expected title of the main window; the fallback applies only when the setting lookup
            // returns null.
            string strFormText = ConfigHelper.GetAppSettingValue("ClientName") ?? "增值税电子普通发票软件";
            Process processCur = Process.GetCurrentProcess();
            // Matching is by process name, so the current process is in the list and is skipped by
            // the Id check below.
            Process[] processes = Process.GetProcessesByName(processCur.ProcessName);
            foreach (Process processTmp in processes)
            {
                // Only the first other instance found is handled, since the loop returns true
                // right after it.
                if (processTmp.Id != processCur.Id)
                {
                    // Titles longer than 49 characters are truncated and then cannot match either
                    // expected title.
                    var builder = new System.Text.StringBuilder(50);
                    GetWindowText(processTmp.MainWindowHandle, builder, builder.Capacity);
                    var title = builder.ToString();

                    // A window titled as the client is shown maximized, a login window at normal
                    // size; any other title, for example an empty one when the process has no main
                    // window, only gets a message pointing the user to the tray icon.
                    if (title == strFormText)
                        ShowWindowAsync(processTmp.MainWindowHandle, WS_SHOWMAXIMIZED); //显示主窗口
                    else if (title == "登录")
                        ShowWindowAsync(processTmp.MainWindowHandle, WS_SHOWNORMAL);// 显示登录窗口
                    else 
                        MessageBox.Show("客户端已经开启，请双击托盘图标打开！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);

                    // Runs in all three cases, so the other instance is brought forward even after
                    // the message box.
                    SetForegroundWindow(processTmp.MainWindowHandle);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 程序启动时升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();//创建Xml文档对象 
                // With no resolver, external resources referenced by the document are not fetched
                // while loading.
                xDoc.XmlResolver = null;
                string path = System.Windows.Forms.Application.StartupPath + "/EIS.Client.exe.config";
                xDoc.Load(path); //加载Xml文档 

                XmlNode xNode2;
                // If no appSettings element exists, xNode2 is null and the loop throws, which
                // lands in the outer catch and launches the client.
                xNode2 = xDoc.SelectSingleNode("//appSettings"); //获取配置名称的节点对象 

                foreach (XmlNode xNode1 in xNode2.ChildNodes) //遍历配置名称节点的所有子节点 
                {
                    // Comments are skipped because the cast below would fail on them; any other
                    // non-element child would throw and also end in the catch.
                    if (xNode1.NodeType != XmlNodeType.Comment) //如果不是注释就进入 
                    {
                        XmlElement xe = (XmlElement)xNode1; //是则转换为XmlElement对象 
                        if (xe.GetAttribute("key") == "Initialized") //如果找到需要的节点  
                        {
                            string strurl = xe.GetAttribute("value");   //获得其中的一个属性值  
                            // Only a case-insensitive "false" sends the user straight to the
                            // client; a missing key or any other value continues to the date
                            // checks.
                            if (strurl.ToLower() == "false")
                            {
                                System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                                Current.Shutdown();
                                return;
                            }
                        }
                    }

                }

                //获取升级文件的路径
                string filepath = System.Windows.Forms.Application.StartupPath + "\\EIS.ini";
                MyINIFile inifile = new MyINIFile(filepath);
                //取出文件中的值
                string uncheckdate = inifile.IniReadValue("VersionCheck", "UnCheckDate");
                string checkeddate = inifile.IniReadValue("VersionCheck", "CheckedDate");

                //判断如果已经检查过更新了，则不进行检查
                if (uncheckdate == DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                    Current.Shutdown();
                    return;
                }

                //判断如果今天已经检查和更新了版本那么就不再检查了
                if (checkeddate == DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                    Current.Shutdown();
                    return;
                }
                else
                {//检查更新
                    //检查是否有新版本
                    UpgradeService gmtaxpublisher = new UpgradeService();
                    //远程最高版本
                    string remoteVersion = gmtaxpublisher.GetEISClientVer();
                    //本地版本
                    string localversion = EIS.Common.Library.Enumerations.VersionHelper.GetVersionInfo().Version;
                    //拆分版本
                    string[] remoteversions = remoteVersion.Split('.');
                    string[] localversions = localversion.ToString().Split('.');
                    // Both versions must have exactly four dot-separated parts; otherwise the
                    // client starts without any comparison.
                    if (remoteversions.Length != 4 || localversions.Length != 4)
                    {
                        System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                        Current.Shutdown();
                        return;
                    }
                    //第三位不同时不检查更新
                    if (remoteversions[2] != localversions[2])
                    {
                        System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                        Current.Shutdown();
                        return;
                    }


                    //在版本号前面加1再去掉'.'
                    long n_remoteVersion;
                    long n_localVersion;
                    if (!long.TryParse("1" + remoteversions[0].PadLeft(4, '0') + remoteversions[1].PadLeft(4, '0') + remoteversions[3].PadLeft(8, '0'),
                        out n_remoteVersion) || !long.TryParse("1" + localversions[0].PadLeft(4, '0') + localversions[1].PadLeft(4, '0') + localversions[3].PadLeft(8, '0'), out n_localVersion))
                    {
                        System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                        Current.Shutdown();
                        return;
                    }
                    //判断本地版本是否是是最新的
                    if (n_remoteVersion > n_localVersion)
                    {
                        //该方法会返回这个窗口请求退出的方式
                        MessageBoxResult result = MessageBox.Show("客户端发现新的版本，你想现在升级吗？", "系统提示", MessageBoxButton.YesNo, MessageBoxImage.Information);
                        if (result == MessageBoxResult.Yes)
                        {
                            //打开升级程序
                            try
                            {
                                // If EIS.UpdateApp.exe cannot be started, Process.Start throws and
                                // the catch tries the second updater name.
                                System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.UpdateApp.exe");
                                Current.Shutdown();
                                return;
                            }
                            catch (Exception)
                            {
                                System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\BRASATEC.TALTERIO.EIS.UpdateApp.exe");
                                Current.Shutdown();
                                return;
                            }
                        }
                        else
                        {
                            //判断是否强行升级
                            string strIsMustUpdate = gmtaxpublisher.GetIsMustUpdate();
                            // When the update is mandatory and the user declined, the application
                            // shuts down without starting the client; any other value starts the
                            // client.
                            if (strIsMustUpdate.ToLower() == "true")
                            {
                                Current.Shutdown();
                            }
                            else
                            {
                                System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                                Current.Shutdown();
                                return;
                            }
                        }
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                        Current.Shutdown();
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception above, such as a missing file, a failed service call or a bad
                // cast, ends here and starts the client.
                System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\EIS.Client.exe");
                Current.Shutdown();
                return;
            }
        }
    }
}
