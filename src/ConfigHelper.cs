using System.Configuration;

namespace EIS.Core.Utilites
{
    /// <summary>
    /// 配置文件帮助类
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// 读取程序配置文件appSettings中的值
        /// </summary>
        /// <param name="key">键名</param>
        /// <returns>键值，没有该键时为null</returns>
        public static string GetAppSettingValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
