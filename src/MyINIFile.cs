/*
 * Reads one value from a text INI file. The constructor only stores the path, and each
 * IniReadValue call rereads the whole file, tracking the latest section header and returning the
 * first key that matches within that section.
 */
using System;
using System.IO;

namespace 增值税电子普通发票软件
{
    /// <summary>
    /// INI文件读取类
    /// </summary>
    public class MyINIFile
    {
        /// <summary>
        /// INI文件路径
        /// </summary>
        private string path;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="INIPath">INI文件路径</param>
        public MyINIFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// 读取INI文件中的值，节名和键名不分大小写
        /// </summary>
        /// <param name="Section">节名</param>
        /// <param name="Key">键名</param>
        /// <returns>键值，文件、节或键不存在时为空串</returns>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path))
                return "";
            // Stays null until the first [section] line, so keys above any header match only when
            // Section itself is null.
            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                // Only the first '=' splits the line, so a value may contain '='. The test eq > 0
                // skips lines with no '=' and lines with an empty key. For example, " checkeddate
                // = 2026-12-12 " gives the key "checkeddate" and the value "2026-12-12".
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2).Trim();
                else if (eq > 0 && string.Equals(current, Section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return "";
        }
    }
}
