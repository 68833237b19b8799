/*
 * Reads optional application settings with built-in fallbacks and queries the local machine,
 * through WMI classes and DNS, for a processor id, a disk model, an IPv4 address and a network
 * adapter's MAC address. Each setting is looked up again on every read, because the class holds no
 * cached values. The machine queries share no state and can be called in any order.
 */
using System;
using System.Management;

namespace Brarano.Common
{
    public static class BaseSystemInfo
    {
        #region ========属性========

        /// <summary>
        /// True only when the LogSQL setting is exactly "Y"; "y", a missing key or any other value
        /// gives false.
        /// </summary>
        public static bool LogSQL
        {
            get { return IsLogSQL(); }
        }

        public static string DateTimeFormat
        {
            get
            {
                // A blank or missing DateTimeFormat setting falls back to a 24-hour year-month-day
                // pattern.
                return string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["DateTimeFormat"]) ? "yyyy-MM-dd HH:mm:ss" : System.Configuration.ConfigurationManager.AppSettings["DateTimeFormat"];
            }
        }

        public static string StartupPath
        {
            // Falls back to "C:" when the StartupPath setting is blank or missing.
            get { return string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["StartupPath"]) ? "C:" : System.Configuration.ConfigurationManager.AppSettings["StartupPath"]; }
        }

        #endregion

        #region ===是否记录日志===
        private static bool IsLogSQL()
        {
            return "Y".Equals(System.Configuration.ConfigurationManager.AppSettings["LogSQL"]);
        }
        #endregion

        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCPUSerialNo()
        {
            string result = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_Processor");
            foreach (ManagementObject mo in mc.GetInstances())
            {
                // Only the first processor instance is read, because the loop breaks after it;
                // with no instances the result stays empty.
                result = mo.Properties["ProcessorId"].Value.ToString();
                break;
            }
            return result;
        }

        /// <summary>
        /// 获取硬盘序列号
        /// </summary>
        /// <returns></returns>
        public static string GetHardDiskInfo()
        {
            string result = string.Empty;
            ManagementClass cimobject = new ManagementClass("Win32_DiskDrive");
            foreach (ManagementObject mo in cimobject.GetInstances())
            {
                // Returns the Model property of the first disk drive instance; with no drive
                // listed the result stays empty.
                result = (string)mo.Properties["Model"].Value;
                break;
            }
            return result;
        }

        /// <summary>
        /// 获取机器IP地址
        /// </summary>
        /// <returns></returns>
        public static string GetIPAddress()
        {
            string result = string.Empty;
            System.Net.IPAddress[] addressList = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
            foreach (System.Net.IPAddress ip in addressList)
            {
                // The loop never breaks, so the last IPv4 address in the list wins. IPv6 entries
                // are skipped, and with no IPv4 address the result is empty.
                if (ip.AddressFamily.Equals(System.Net.Sockets.AddressFamily.InterNetwork))
                {
                    result = ip.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// 获取登陆用户的MAC地址
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            string result = string.Empty;
            ManagementClass MC = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection MOC = MC.GetInstances();
            foreach (ManagementObject MO in MOC)
            {
                // Returns the MAC of the first adapter whose IPEnabled is true; if no adapter is
                // enabled, an empty string comes back.
                if ((bool)MO["IPEnabled"])
                {
                    return MO["MacAddress"].ToString();
                }
            }
            return result;
        }
    }
}
