/*
 * Collects a snapshot of this machine's runtime details and reports it to a server as a GET
 * request. getInfo reads the version from UpdateList.xml in the startup folder and, only when that
 * version is present and not blank, fills a MachineInfo with the current time, total memory,
 * runtime, OS and processor count. upgradeInfo serializes the result to JSON, Base64-encodes it
 * next to a Base64 token and sends both to an address built from INI settings.
 */
using AutoUpdate;
using FSLib.Network.Http;
using FSLib.Network.Http.ResponseStreamContent;
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using Utils;

namespace view
{
    public class HardwareInfo
    {
        /// <summary>
        /// These static readonly values are read once, when the type is first used, so later edits
        /// to the INI file take effect only after a restart.
        /// </summary>
        private static readonly string BaseAddress = Utils.OperateINI.ReadString("SYSTEM", "BaseAddress", "", true, "");
        private static readonly string PostInterFace = Utils.OperateINI.ReadString("SYSTEM", "PostInterFace", "", true, "");
        private static readonly string UpgradeInterFace = Utils.OperateINI.ReadString("SYSTEM", "UpgradeInterFace", "", true, "");

        /// <summary>
        /// Returns an empty MachineInfo when the XML file is missing or its version is blank, and
        /// returns null only when reading the file or gathering a value throws.
        /// </summary>
        private MachineInfo getInfo()
        {
            MachineInfo mi = new MachineInfo();
            string path = Application.StartupPath + "\\UpdateList.xml";
            XmlFiles xml = null;
            if (File.Exists(path))
            {

                try
                {
                    xml = new XmlFiles(path);

                    string versionStr = xml.GetNodeValue("AutoUpdater/Application/Version");
                    if (!string.IsNullOrWhiteSpace(versionStr))
                    {
                        mi.upgradeversion = versionStr;
                        // The time of collection in local time at minute precision, not a time
                        // taken from the file.
                        mi.upgradedate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                        mi.currentdir = "";
                        // For example, 8589934592 bytes of modules gives 8192, sent as "8192M".
                        mi.memory = GetPhisicalMemory() + "M";

                        mi.netversion = System.Environment.Version.ToString();
                        mi.osversion = System.Environment.OSVersion.ToString();
                        mi.processcount = System.Environment.ProcessorCount.ToString();

                    }




                }
                catch (Exception)
                {

                    // Any failure, including one from the WMI memory query, discards the partial
                    // object so nothing is uploaded.
                    mi = null;
                }
            }
            return mi;
        }
        /// <summary>  
        /// 获取总physical内存  
        /// </summary>  
        /// <returns></returns>  
        private static int GetPhisicalMemory()
        {


            #region win32_PhysicalMemory.Capacity
            using (ManagementObjectSearcher moSearcher_Phisical = new ManagementObjectSearcher())
            {
                // Win32_PhysicalMemory returns one row per memory module, and only its Capacity
                // column in bytes is fetched.
                moSearcher_Phisical.Query = new SelectQuery("Win32_PhysicalMemory ", "", new string[] { "Capacity" });
                using (ManagementObjectCollection moReturnCollection_Phisical = moSearcher_Phisical.Get())
                using (ManagementObjectCollection.ManagementObjectEnumerator moReturnEnumerator_Phisical = moReturnCollection_Phisical.GetEnumerator())
                {
                    // Kept as a long because summed byte counts pass the int range at 2 GiB.
                    long totalPhy = 0;
                    while (moReturnEnumerator_Phisical.MoveNext())
                    {
                        ManagementBaseObject mo_Phisical = moReturnEnumerator_Phisical.Current;
                        if (mo_Phisical.Properties["Capacity"].Value != null)
                        {
                            try
                            {
                                totalPhy += long.Parse(mo_Phisical.Properties["Capacity"].Value.ToString());
                            }
                            catch
                            {

                                // A single unreadable capacity makes the whole result 0 instead of
                                // a partial sum.
                                return 0;
                            }
                        }
                    }
                    // Converts bytes to MiB, for example two 4294967296-byte modules give 8192.
                    return (int)(totalPhy / (1024 * 1024));
                }
            }

            #endregion

        }

        /// <summary> 
        /// 上传客户端信息
        /// </summary> 
        public void upgradeInfo(string uid)
        {
            // Only a null result stops the upload; an object with no fields set is still sent.
            MachineInfo mi = getInfo();
            if (mi != null)
            {
                string info = Brarano.Common.Utilities.JSONHelper.GetJSON<MachineInfo>(mi);

                string json = "{\"appid\":\"YOUR_APP_ID\",\"ts\":\"1457450385\",\"sign\":\"YOUR_SIGN\"}";


                string token = Utils.CommUtils.EncodeBase64("UTF-8", json);
                // Both the payload and the token are Base64 text, URL-encoded into the query string
                // so that '+', '/' and '=' reach the server as they are.
                string sendData = Utils.CommUtils.EncodeBase64("UTF-8", info);

                string tempUri = BaseAddress + "/" + UpgradeInterFace + "/?uid=" + uid + "&data=" + Uri.EscapeDataString(sendData) + "&token=" + Uri.EscapeDataString(token) + "";
                HttpClient httpclient = new HttpClient();

                // The response is typed as a string, but neither the body nor the outcome of Send
                // is examined here.
                var httpContext = httpclient.Create<string>(HttpMethod.GET, tempUri, null);

                httpContext.Send();
            }
        }

      


    }
}
