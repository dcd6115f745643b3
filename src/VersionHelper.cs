namespace EIS.Common.Library.Enumerations
{
    /// <summary>
    /// 版本信息
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// 版本号，如1.0.0.0
        /// </summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// 版本帮助类
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        /// 取本地版本：本程序集的版本
        /// </summary>
        /// <returns>版本信息</returns>
        public static VersionInfo GetVersionInfo()
        {
            return new VersionInfo { Version = typeof(VersionHelper).Assembly.GetName().Version.ToString() };
        }
    }
}
