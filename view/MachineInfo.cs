/*
 * A data carrier that HardwareInfo.getInfo fills and serializes to JSON; it holds every value,
 * including memory and processor count, as text.
 */
namespace view
{
    /// <summary>
    /// 升级客户端信息
    /// </summary>
    public class MachineInfo
    {
        public string osversion { set; get; }

        public string netversion { set; get; }

        public string currentdir { set; get; }

        public string memory { set; get; }

        public string processcount { set; get; }

        public string upgradedate { set; get; }

        public string upgradeversion { set; get; }


    }
}
