using System;
using System.IO;
using AutoUpdate;

namespace Utils
{
    public static class OperateINI
    {
        /// <summary>
        /// Reads a value of an INI file through IniFiles: with isSystem the program's own
        /// config.ini in its folder, else the file named by fileName. An empty value gives the
        /// default.
        /// </summary>
        public static string ReadString(string section, string key, string defaultValue, bool isSystem, string fileName)
        {
            string path = isSystem ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini") : fileName;
            string value = new IniFiles(path).IniReadvalue(section, key);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
