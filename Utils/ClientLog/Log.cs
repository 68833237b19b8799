using System;
using System.IO;

namespace Utils.ClientLog
{
    public static class Log
    {
        /// <summary>
        /// Appends the time and the exception to error.log in the program's folder.
        /// </summary>
        public static void Error(Exception ex)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
        }
    }
}
